using UnityEngine;
using System.Collections;

namespace gartaren.eleven.ludo{
	/// <summary>
	/// Shows and hides the game's screens and fills their labels. Full screens replace each other
	/// through Show; the end, disconnected and exit screens sit under backdropOverlay and are shown
	/// over the game. A new game (a rematch too) closes the end screens in ShowGame.
	/// </summary>
	public class ScreenManager : MonoBehaviour {

		public enum Screen {
			Login, ProfileSelection, MainMenu, Versus, TeamColor, RoomSelect, LocalSettings,
			PrivateRoom, JoinRoom, JoiningRoom, CreatingRoom, RoomCreated, JoinFailed, FindingMatch,
			Game, Pause, End, Disconnected
		}

		public GameManager _gameManager;
		public ProfileHandler _profile;
		public SoundManager _sound;
		public ProfileSelectionHandler pSH;
		public Screen CurrentScreen;
		public bool fakeMultiplayer;
		public bool findingMatch;
		// Seconds of random matchmaking before bots take the empty seats.
		public float matchmakingTimeout = 20f;

		// Screens
		public GameObject loginScreen;
		public GameObject profileSelectionScreen;
		public GameObject mainMenuScreen;
		public GameObject versus_Screen;
		public GameObject teamColorScreen;
		public GameObject roomSelectScreen;
		public GameObject privateRoomScreen;
		public GameObject joinRoomScreen;
		public GameObject findingMatchingScreen;
		public GameObject waitingForFriendScreen;
		public GameObject roomCreatedScreen;
		public GameObject joinFailedScreen;
		public GameObject gameScreen;
		public GameObject endScreen;
		public GameObject localEndScreen;
		public GameObject disconnectedScreen;
		public GameObject noInternetScreen;
		public GameObject updateScreen;
		public GameObject localSettingsScreen;
		public GameObject backdropOverlay;
		public GameObject backdropOverlay2;
		public GameObject resettingBoardScreen;
		public GameObject leaveMMScreen;
		public GameObject exitScreen;
		public GameObject titleAnimation;
		public GameObject[] chatIcons;

		// Labels
		public UILabel goldLabel;
		public UILabel nameLabel;
		public UILabel levelLabel;
		public UILabel waitingLabel;
		public UILabel joinRoomString;
		public UILabel roomCodeLabel;
		public UILabel rankLabel;
		public UILabel coinsLabel;
		public UILabel disconnectedLabel;
		public UILabel chatInput;
		public UILabel[] localRankLabels;
		// Name holders of the finding-match screen; 0 is the local player.
		public UILabel[] matchNames;
		// Per team panel, in the board's team order.
		public UILabel[] chatLabels;
		public UI2DSprite[] emoticonSprites;
		public Sprite[] emoticons;
		public UI2DSprite profilePicture;
		public Sprite[] avatars;

		string[] ranks = { "1st", "2nd", "3rd", "4th" };

		/// <summary>
		/// A saved login (written by GameManager.OnFirstTimeLogin) goes straight to the main menu
		/// with its name, level and gold. Without one the login screen shows.
		/// </summary>
		void Start () {
			if(PlayerPrefs.GetString("Login") == string.Empty){
				Show(loginScreen, Screen.Login);
				return;
			}
			_gameManager.LoginMode = PlayerPrefs.GetString("Login");
			_gameManager.FBID = PlayerPrefs.GetString("PlayerID");
			_gameManager.Name = PlayerPrefs.GetString("PlayerName");
			_gameManager.PhotoIDIndex = PlayerPrefs.GetInt("PhotoID");
			_gameManager.Level = PlayerPrefs.GetInt("Level");

			nameLabel.text = _gameManager.Name;
			levelLabel.text = "Level " + _gameManager.Level;
			goldLabel.text = string.Format("{0:n0}", PlayerPrefs.GetInt("Gold"));
			profilePicture.sprite2D = avatars[_gameManager.PhotoIDIndex];
			ShowMainMenu();
		}

		/// <summary>
		/// Shows one full screen and hides every other. The no-internet and update notices close
		/// with the screen they were shown over; the popups under the overlays are left alone.
		/// </summary>
		void Show(GameObject screen, Screen current){
			GameObject[] screens = { loginScreen, profileSelectionScreen, mainMenuScreen, versus_Screen, teamColorScreen,
				roomSelectScreen, privateRoomScreen, joinRoomScreen, findingMatchingScreen, waitingForFriendScreen,
				roomCreatedScreen, joinFailedScreen, localSettingsScreen, gameScreen, noInternetScreen, updateScreen };
			for(int i = 0; i < screens.Length; i++){
				screens[i].SetActive(screens[i] == screen);
			}
			CurrentScreen = current;
		}

		void ShowMainMenu(){
			Show(mainMenuScreen, Screen.MainMenu);
			ToggleTitleAnimation(true);
		}

		/****************LOGIN****************/
		public void OnGuestLogin(){
			Show(profileSelectionScreen, Screen.ProfileSelection);
		}

		public void PostGuestLogin(int photoIndex){
			profilePicture.sprite2D = avatars[photoIndex];
			ShowMainMenu();
		}

		// Facebook players are saved with photo 0 (FacebookSuccessfulCallback), so they show that avatar.
		public void PostFacebookLogin(string id, string name){
			profilePicture.sprite2D = avatars[0];
			ShowMainMenu();
		}

		public void ToggleTitleAnimation(bool show){
			titleAnimation.SetActive(show);
		}

		// The exit popup over the main menu; GameManager.ExitGame hides both again.
		public void ShowExitScreen(){
			backdropOverlay.SetActive(true);
			exitScreen.SetActive(true);
		}

		/****************BEFORE THE MATCH****************/
		/// <summary>
		/// Local play goes to its settings screen, private rooms to the create/join choice, every
		/// other mode to the player-count choice.
		/// </summary>
		public void PreGame(){
			if(_gameManager.IsLocalMultiplayer()){
				Show(localSettingsScreen, Screen.LocalSettings);
			}
			else if(_gameManager.Mode == GameRules.Modes.PrivateOnlineMultiplayer){
				Show(privateRoomScreen, Screen.PrivateRoom);
			}
			else{
				Show(versus_Screen, Screen.Versus);
			}
		}

		public void OnSelectTeamColor(){
			Show(teamColorScreen, Screen.TeamColor);
		}

		public void SelectRoom(){
			Show(roomSelectScreen, Screen.RoomSelect);
		}

		public void CreatePrivateRoom(){
			Show(versus_Screen, Screen.Versus);
		}

		public void JoinPrivateRoom(){
			OnJoiningPrivateRoom(true);
		}

		/// <summary>
		/// Shows the room code entry, or, once the code is sent, the waiting screen.
		/// </summary>
		public void OnJoiningPrivateRoom(bool show){
			if(show){
				Show(joinRoomScreen, Screen.JoinRoom);
			}
			else{
				Show(waitingForFriendScreen, Screen.JoiningRoom);
				waitingLabel.text = "JOINING ROOM";
			}
		}

		public void PrivateRoomCreated(string code){
			Show(roomCreatedScreen, Screen.RoomCreated);
			roomCodeLabel.text = code;
		}

		public void OnRoomJoinFailed(){
			Show(joinFailedScreen, Screen.JoinFailed);
		}

		/****************MATCHMAKING****************/
		/// <summary>
		/// Random matchmaking: the holders wait for the players, and after matchmakingTimeout
		/// seconds without a full room bots are brought in.
		/// </summary>
		public void StartOnlineMultiplayerMatch(){
			findingMatch = true;
			Show(findingMatchingScreen, Screen.FindingMatch);
			leaveMMScreen.SetActive(true);
			for(int i = 0; i < matchNames.Length; i++){
				matchNames[i].text = "SEARCHING...";
			}
			ShowHolders();
			_sound.FindingMatch();
			StartCoroutine(MatchmakingTimeout());
		}

		IEnumerator MatchmakingTimeout(){
			yield return new WaitForSeconds(matchmakingTimeout);
			// AllPlayersFound or a started match has cleared the flag when the room filled in time.
			if(findingMatch){
				fakeMultiplayer = true;
				_gameManager.TriggerFakeMultiplayer();
			}
		}

		// One holder per seat of the match: 2, 3 or 4.
		void ShowHolders(){
			int players = _gameManager.IsVs2() ? 2 : (_gameManager.IsVs3() ? 3 : 4);
			for(int i = 0; i < matchNames.Length; i++){
				matchNames[i].gameObject.SetActive(i < players);
			}
		}

		public void AllPlayersFound(){
			findingMatch = false;
			Show(findingMatchingScreen, Screen.FindingMatch);
			ShowHolders();
		}

		public void LoadLocalProfile(){
			matchNames[0].text = _gameManager.Name;
			LoadProfilesIntoHolders(SeatOf(_gameManager.OnlineTag), _gameManager.LoginMode, _gameManager.FBID, _gameManager.Name, _gameManager.PhotoIDIndex, _gameManager.Level);
		}

		public void LoadOpponentProfile(int index, string mode, string id, string name, int photoID, int level, GameRules.OnlinePlayerTag tag){
			matchNames[index].text = name;
			LoadProfilesIntoHolders(SeatOf(tag), mode, id, name, photoID, level);
		}

		/// <summary>
		/// Fills the game panel of one team. Every player shows the avatar of photoID; local
		/// players come with level 0 and show none.
		/// </summary>
		public void LoadProfilesIntoHolders(int teamIndex, string mode, string id, string name, int photoID, int level){
			_profile.playerNames[teamIndex].text = name;
			_profile.playerLevels[teamIndex].text = level > 0 ? "Level " + level : string.Empty;
			_profile.playerDPs[teamIndex].sprite2D = avatars[photoID];
		}

		/// <summary>
		/// The panel of an online tag: in Vs2 Player1 is Blue and Player2 Green; otherwise Player1
		/// to Player4 are Blue, Red, Green and Yellow (the enums' order).
		/// </summary>
		int SeatOf(GameRules.OnlinePlayerTag tag){
			if(_gameManager.IsVs2()){
				return tag == GameRules.OnlinePlayerTag.Player1 ? 0 : 2;
			}
			return (int)tag;
		}

		/****************THE MATCH****************/
		public void StartSingleplayerMatch(){
			ShowGame();
		}

		public void StartLocalMultiplayerMatch(){
			ShowGame();
		}

		public void OnlineMultiplayerMatch(){
			ShowGame();
		}

		public void PrivateMultiplayerMatch(){
			ShowGame();
		}

		// The search is over, whatever started the match, and the music replaces the search sound.
		// The last game's end screens close.
		void ShowGame(){
			findingMatch = false;
			Show(gameScreen, Screen.Game);
			endScreen.SetActive(false);
			localEndScreen.SetActive(false);
			_sound.PlayBGMusic();
		}

		public void TurnOffIndicators(){
			for(int i = 0; i < _gameManager.playerPieces.Length; i++){
				if(_gameManager.playerPieces[i] != null){
					_gameManager.playerPieces[i].SetUnplayablePiece();
				}
			}
		}

		/****************THE END****************/
		/// <summary>
		/// Position counts from 0 for first. The last place of the match (1 in Vs2, 2 in Vs3, 3 in
		/// Vs4) is a loss.
		/// </summary>
		public void GameComplete(int position, int coins){
			backdropOverlay.SetActive(true);
			endScreen.SetActive(true);
			rankLabel.text = ranks[position];
			coinsLabel.text = string.Format("{0:n0}", coins);
			CurrentScreen = Screen.End;

			int lastPlace = _gameManager.IsVs2() ? 1 : (_gameManager.IsVs3() ? 2 : 3);
			if(position == lastPlace){
				_sound.OnLose();
			}
			else{
				_sound.OnWin();
			}
		}

		/// <summary>
		/// The finishing order by the players' names; a place nobody took (None) stays empty.
		/// </summary>
		public void LocalMultiplayerEnded(GameRules.Team first, GameRules.Team second, GameRules.Team third){
			backdropOverlay.SetActive(true);
			localEndScreen.SetActive(true);
			GameRules.Team[] order = { first, second, third };
			for(int i = 0; i < 3; i++){
				localRankLabels[i].text = order[i] == GameRules.Team.None ? string.Empty : ranks[i] + " " + _profile.playerNames[(int)order[i]].text;
			}
			CurrentScreen = Screen.End;
		}

		public void OnDisconnected(string message){
			backdropOverlay.SetActive(true);
			disconnectedScreen.SetActive(true);
			disconnectedLabel.text = message;
			CurrentScreen = Screen.Disconnected;
		}

		// Notices over whatever screen is current, which they do not change.
		public void NoInternetFound(){
			noInternetScreen.SetActive(true);
		}

		public void NotifyAppUpdate(){
			updateScreen.SetActive(true);
		}

		/****************CHAT****************/
		public void SendChat(){
			_gameManager._photon.photonView.RPC("SendChatMessage", PhotonTargets.Others, chatInput.text, (int)_gameManager.PlayerTeam);
		}

		public void SendEmoticon(int index){
			_gameManager._photon.photonView.RPC("SendEmoticonMessage", PhotonTargets.Others, index, (int)_gameManager.PlayerTeam);
		}

		public void DisplayChatOppn(string text, int teamIndex){
			chatLabels[teamIndex].text = text;
		}

		public void DisplayEmoticonOppn(int index, int teamIndex){
			emoticonSprites[teamIndex].sprite2D = emoticons[index];
		}
	}
}
