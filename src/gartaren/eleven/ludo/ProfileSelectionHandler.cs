using UnityEngine;

namespace gartaren.eleven.ludo{
	/// <summary>
	/// The guest profile screen: a typed name and one of the avatars. It serves the first guest
	/// login and the profile edit alike.
	/// </summary>
	public class ProfileSelectionHandler : MonoBehaviour {
		public GameManager _gameManager;
		public int selectedIndex;
		public UILabel nameInput;

		//SHOW THE CHOSEN AVATAR IN THE PREVIEW AND KEEP ITS INDEX
		public void SelectAvatar(int index){
			selectedIndex = index;
			_gameManager.existingProfile.sprite2D = _gameManager._screenManager.avatars[index];
		}

		//CONFIRM BUTTON: A NEW GUID IDENTIFIES THE GUEST
		public void OnConfirm(){
			_gameManager.GuestSuccessfulCallback(nameInput.text, selectedIndex, System.Guid.NewGuid());
		}
	}
}
