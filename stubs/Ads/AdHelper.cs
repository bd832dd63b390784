// Stand-in for the ad SDK's helper (AdHelper): an ad service stand-in that says what was asked.
using UnityEngine;

/// <summary>The scene holds one; it registers itself as `instance` in Awake.</summary>
public class AdHelper : MonoBehaviour
{
    public static AdHelper instance;

    /// <summary>Whether the native ad is showing.</summary>
    public bool nativeAdShown;

    void Awake()
    {
        instance = this;
    }

    public void ShowNativeAd()
    {
        nativeAdShown = true;
        Debug.Log("Ad: native ad shown");
    }

    public void HideNativeAd()
    {
        nativeAdShown = false;
        Debug.Log("Ad: native ad hidden");
    }
}
