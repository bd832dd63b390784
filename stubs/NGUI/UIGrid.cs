// Stand-in for NGUI's grid layout (UIGrid): lays its children out in cells, then turns itself off.
using UnityEngine;

/// <summary>
/// Enabling the grid lays out its children at its next Update and then disables it again.
/// Horizontal fills rows (maxPerLine columns each), Vertical fills columns (maxPerLine rows each);
/// maxPerLine 0 means one unlimited line. Cell (column, row) sits at (column * cellWidth,
/// -row * cellHeight) in the grid's local space; each child keeps its own z.
/// </summary>
public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine = 0;

    void Update()
    {
        Reposition();
        enabled = false;
    }

    public void Reposition()
    {
        Transform self = transform;
        int index = 0;
        for (int i = 0; i < self.childCount; i++)
        {
            Transform child = self.GetChild(i);
            // Destroyed children are skipped, also those whose Destroy takes effect at this frame's end.
            if (child == null || child.gameObject.destroyPending)
            {
                continue;
            }

            int column, row;
            if (arrangement == Arrangement.Horizontal)
            {
                column = maxPerLine > 0 ? index % maxPerLine : index;
                row = maxPerLine > 0 ? index / maxPerLine : 0;
            }
            else
            {
                row = maxPerLine > 0 ? index % maxPerLine : index;
                column = maxPerLine > 0 ? index / maxPerLine : 0;
            }
            child.localPosition = new Vector3(column * cellWidth, -row * cellHeight, child.localPosition.z);
            index++;
        }
    }
}
