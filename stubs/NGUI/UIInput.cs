// Stand-in for NGUI's input field and toggle (UIInput, UIToggle): the value they hold.
using UnityEngine;

/// <summary>A text input field; the console's `set` types into `value`.</summary>
public class UIInput : MonoBehaviour
{
    public string value = "";
}

/// <summary>A check box; the console's `set` ticks `value`.</summary>
public class UIToggle : MonoBehaviour
{
    public bool value;
}
