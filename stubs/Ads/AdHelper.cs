// Stand-in for the ad SDK's helper (AdHelper): an ad service stand-in that says what was asked.
using UnityEngine;

/// <summary>The scene holds one; it registers itself as `instance` in Awake.</summary>
public class AdHelper : MonoBehaviour
{
    public static AdHelper instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowNativeAd()
    {
        Debug.Log("Ad: native ad shown");
    }

    public void HideNativeAd()
    {
        Debug.Log("Ad: native ad hidden");
    }
}
