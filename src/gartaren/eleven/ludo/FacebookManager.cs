using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace gartaren.eleven.ludo{
	/// <summary>
	/// Signs in through the Facebook SDK and hands the account's id and name to GameManager. A
	/// failed or cancelled sign-in is logged and leaves the screens as they are.
	/// </summary>
	public class FacebookManager : MonoBehaviour {
		public GameManager _gameManager;

		public void OnFBLogin(){
			// The SDK is initialised once, before the first sign-in.
			if(FB.IsInitialized){
				LogIn();
			}
			else{
				FB.Init(OnInitComplete);
			}
		}

		void OnInitComplete(){
			if(FB.IsInitialized){
				LogIn();
			}
			else{
				Debug.Log("Facebook: failed to initialise the SDK");
			}
		}

		void LogIn(){
			FB.LogInWithReadPermissions(new List<string>(){ "public_profile" }, OnLoginResult);
		}

		void OnLoginResult(ILoginResult result){
			if(result == null || !string.IsNullOrEmpty(result.Error)){
				Debug.Log("Facebook login error: " + (result == null ? "no result" : result.Error));
			}
			else if(result.Cancelled || result.AccessToken == null){
				Debug.Log("Facebook login cancelled");
			}
			else{
				string id = result.AccessToken.UserId;
				FB.API("/me?fields=id,name", HttpMethod.GET, graph => OnProfileResult(id, graph));
			}
		}

		//READS THE NAME OF THE SIGNED-IN ACCOUNT
		void OnProfileResult(string id, IGraphResult result){
			object name;
			if(result == null || !string.IsNullOrEmpty(result.Error)){
				Debug.Log("Facebook profile error: " + (result == null ? "no result" : result.Error));
			}
			else if(result.ResultDictionary == null || !result.ResultDictionary.TryGetValue("name", out name)){
				Debug.Log("Facebook profile error: no name");
			}
			else{
				_gameManager.FacebookSuccessfulCallback(id, "" + name);
				// Guests are registered in GuestSuccessfulCallback; a Facebook player once the sign-in has answered.
				_gameManager.OnSuccessfulLogin();
			}
		}
	}
}
