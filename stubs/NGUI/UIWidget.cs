// Stand-in for NGUI's widgets (UIWidget, UI2DSprite, UILabel): plain holders of what the game sets.
using UnityEngine;

/// <summary>Base of the drawn widgets: colour, alpha (the colour's a) and draw depth.</summary>
public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;

    public float alpha
    {
        get { return color.a; }
        set { color = new Color(color.r, color.g, color.b, value); }
    }
}

/// <summary>A sprite widget: the sprite it shows and how much of it is filled.</summary>
public class UI2DSprite : UIWidget
{
    public Sprite sprite2D;
    public float fillAmount = 1f;
}

/// <summary>A text widget.</summary>
public class UILabel : UIWidget
{
    public string text = "";
}
