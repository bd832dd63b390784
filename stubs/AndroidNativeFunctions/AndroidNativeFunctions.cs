// Stand-in for the Android native functions plug-in (AndroidNativeFunctions): a device stand-in that prints what it is asked.
using UnityEngine;

public static class AndroidNativeFunctions
{
    /// <summary>Prints what the Android share sheet would share.</summary>
    public static void ShareText(string text, string subject, string chooserTitle)
    {
        Debug.Log("Android: share \"" + subject + "\" (chooser \"" + chooserTitle + "\"):\n" + text);
    }
}
