// Stand-in for NGUI's helper class (NGUITools): AddChild only.
using UnityEngine;

public static class NGUITools
{
    /// <summary>
    /// Instantiates the prefab under the parent with a zero local position, no rotation and
    /// scale one. The copy keeps the prefab's name.
    /// </summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab);
        go.name = prefab.name;
        Transform t = go.transform;
        if (parent != null)
        {
            t.SetParent(parent.transform, false);
        }
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        return go;
    }
}
