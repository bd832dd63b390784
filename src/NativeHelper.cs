/*
 * Button handlers that show or hide the native ad through AdHelper's shared instance, writing SHOW
 * or HIDE to a label.
 */
using UnityEngine;

public class NativeHelper : MonoBehaviour {
	public UILabel status;
	// Use this for initialization
	void Start () {
	
	}
	
	public void Shownativead(){
		Debug.Log ("Show native ad button worked");
		status.text = "SHOW";
		AdHelper.instance.ShowNativeAd ();
	}

	public void Hidenativead(){
		Debug.Log ("Hide native ad button worked");
		status.text = "HIDE";
		AdHelper.instance.HideNativeAd ();

	}
}
