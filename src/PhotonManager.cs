/*
 * Runs the online side of a Ludo match on Photon, with all game state read from and written to
 * `GameManager`. `Connect` opens the connection. `OnJoinedLobby` then either creates or joins a
 * named private room, or calls `JoinGame`, which joins a random room filtered by a `"playercount"`
 * property; `OnPhotonRandomJoinFailed` creates such a room when none matches. `OnJoinedRoom` gives
 * the local player a `PlayerN` tag and broadcasts profiles, and once the room is full it triggers
 * `AllPlayersFound` and, three seconds later, `StartMatch`, which maps tags to teams. Moves,
 * post-moves and rolls sent by other players are replayed locally once rolling and tweening stop.
 */
using UnityEngine;
using System.Collections;
using gartaren.eleven.ludo;

public class PhotonManager : Photon.MonoBehaviour
{
	public GameManager _gameManager;
	private string GameVersion = "1.1";
	private int numberOfPlayers;
	public PhotonView photonView;
	/// <summary>
	/// Counts `OnMoveCompleteCallback` calls until the required number for the current mode
	/// arrives, then goes back to zero.
	/// </summary>
	private int counter;
	TypedLobby v2 = new TypedLobby("v2" , LobbyType.SqlLobby);
	TypedLobby v4 = new TypedLobby("v4" , LobbyType.SqlLobby); 

	void Start()
	{
		// Every RPC below is sent through this view, so a `PhotonView` must sit on the same
		// GameObject.
		photonView = GetComponent<PhotonView>();
	}
	public void Connect()
	{
		// Photon keeps clients with different game version strings apart, so changing
		// `GameVersion` splits matchmaking between builds.
		PhotonNetwork.ConnectUsingSettings(GameVersion);
	}

	public void JoinGame()
	{
		RoomOptions roomOptions = new RoomOptions ();
		if (_gameManager.IsVs4()) {
			numberOfPlayers = 4;
			roomOptions.maxPlayers = 4;
			byte maxPlayers = 4;
			ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable ();
			// The filter value is the string `"4"`, matching what `OnPhotonRandomJoinFailed`
			// stores, so only rooms created for the same mode are joined; if none is found Photon
			// calls `OnPhotonRandomJoinFailed`.
			roomProperties.Add ("playercount", "4");
			string _roomName = "Room " + PhotonNetwork.GetRoomList ().Length;
			PhotonNetwork.JoinRandomRoom (roomProperties, maxPlayers);

		}
		else if (_gameManager.IsVs3()) {
			numberOfPlayers = 3;
			roomOptions.maxPlayers = 3;
			byte maxPlayers = 3;
			ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable ();
			roomProperties.Add ("playercount", "3");
			string _roomName = "Room " + PhotonNetwork.GetRoomList ().Length;
			PhotonNetwork.JoinRandomRoom (roomProperties, maxPlayers);
		}
		else {
			numberOfPlayers = 2;
			roomOptions.maxPlayers = 2;
			byte maxPlayers = 2;
			ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable ();
			roomProperties.Add ("playercount", "2");
			string _roomName = "Room " + PhotonNetwork.GetRoomList ().Length;
			PhotonNetwork.JoinRandomRoom (roomProperties, maxPlayers);
		}

	}

	void OnJoinedLobby()
	{
		UnityEngine.Debug.Log ("On Joined lobby success");
		// `roomData` is turned into a string and used as the room name; if neither `OnCreateRoom`
		// nor `OnJoinRoom` is set, nothing happens.
		if (_gameManager.Mode == GameRules.Modes.PrivateOnlineMultiplayer) {
			if (_gameManager.OnCreateRoom) {
				CreatePrivateRoom (string.Empty + _gameManager.roomData);
			} else if (_gameManager.OnJoinRoom) {
				JoinPrivateRoom (string.Empty + _gameManager.roomData);
			}
		} else if (_gameManager.Mode == GameRules.Modes.OnlineMultiplayer) {
			JoinGame ();
		}
	}

	void OnJoinedRoom()
	{
		// The lowest tag that no one in the room holds: a player who left before the room filled
		// frees his.
		int number = 1;
		// Example: if the others are named `Player1` and `Player3`, the loop stops at 2. At most
		// three others can be present in a room of four, so `number` stays within 1 to 4 and one
		// case below matches.
		while (System.Array.Exists(PhotonNetwork.otherPlayers, p => p.NickName == "Player" + number))
			number++;
		switch (number)
		{
		case 1:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player1;
			PhotonNetwork.player.NickName = "Player1";
			break;
		case 2:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player2;
			PhotonNetwork.player.NickName = "Player2";
			break;
		case 3:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player3;
			PhotonNetwork.player.NickName = "Player3";
			break;
		case 4:
			_gameManager.OnlineTag = GameRules.OnlinePlayerTag.Player4;
			PhotonNetwork.player.NickName = "Player4";
			break;
		}

		// Versus is taken from the room's capacity, so a player joining a private room adopts the
		// creator's mode.
		if(PhotonNetwork.room.MaxPlayers == 2)
		{
			_gameManager.Versus = GameRules.Versus.Vs2;
		}
		else
		{
			if(PhotonNetwork.room.MaxPlayers == 3)
			{
				_gameManager.Versus = GameRules.Versus.Vs3;
			}
			else
			{
				_gameManager.Versus = GameRules.Versus.Vs4;
			}
		}
		UnityEngine.Debug.Log("Joined Room :" + PhotonNetwork.room.PlayerCount);
		_gameManager._screenManager.LoadLocalProfile();
		// Every client that receives `SendData` rebroadcasts its own profile, so players already
		// in the room send theirs again and the newcomer receives them all.
		photonView.RPC("SendData", PhotonTargets.All);
		// Only the client whose join fills the room runs this, so `AllPlayersFound` and the
		// delayed `StartMatch` are sent once.
		if(PhotonNetwork.room.PlayerCount == PhotonNetwork.room.MaxPlayers)
		{
			photonView.RPC("AllPlayersFound", PhotonTargets.All);
			StartCoroutine(StartMatchDelay());
		}
	}
	
	void OnPhotonPlayerConnected(PhotonPlayer player)
	{
		
	}
	
	[PunRPC]
	void AllPlayersFound()
	{
		_gameManager._screenManager.AllPlayersFound();
	}
	
	IEnumerator StartMatchDelay()
	{
		// The three seconds leave the all-players-found screen up before the match starts.
		yield return new WaitForSeconds(3f);
		photonView.RPC("StartMatch" , PhotonTargets.All);
	}
	
	[PunRPC]
	public void SendData()
	{
		photonView.RPC("ShareData" , PhotonTargets.All , _gameManager.LoginMode , _gameManager.FBID , _gameManager.Name , _gameManager.PhotoIDIndex, _gameManager.Level , _gameManager.OnlineTag);
	}
	
	[PunRPC]
	public void ShareData(string mode , string fbid , string name , int photoID , int level , GameRules.OnlinePlayerTag player)
	{
		
		// `ShareData` also reaches the sender, so its own profile is filtered out by tag.
		if(!IsLocalPlayer (player))
		{
			_gameManager.FoundPlayer(mode , fbid , name , photoID , level , player);
		}
	}
	
	public void Disconnect()
	{
		UnityEngine.Debug.Log("Disconnect called");
		PhotonNetwork.Disconnect();
	}

	public void OnPhotonRandomJoinFailed()
	{
		RoomOptions roomOptions = new RoomOptions ();
		if (_gameManager.IsVs4()) {
			numberOfPlayers = 4;
			roomOptions.maxPlayers = 4;
			// The property is listed in `customRoomPropertiesForLobby` so that other clients'
			// `JoinRandomRoom` filters can see it; the null name lets the server pick one.
			roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable ();
			roomOptions.customRoomProperties.Add ("playercount", "4");
			roomOptions.customRoomPropertiesForLobby = new string[]{ "playercount" };
			PhotonNetwork.CreateRoom (null , roomOptions, null);
		}
		else if (_gameManager.IsVs3()) {
			numberOfPlayers = 3;
			roomOptions.maxPlayers = 3;
			roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable ();
			roomOptions.customRoomProperties.Add ("playercount", "3");
			roomOptions.customRoomPropertiesForLobby = new string[]{ "playercount" };
			PhotonNetwork.CreateRoom (null , roomOptions, null);
		}
		else {
			numberOfPlayers = 2;
			roomOptions.maxPlayers = 2;
			string _roomName = "Room " + PhotonNetwork.GetRoomList ().Length + "v2";
			roomOptions.customRoomProperties = new ExitGames.Client.Photon.Hashtable ();
			roomOptions.customRoomProperties.Add ("playercount", "2");
			roomOptions.customRoomPropertiesForLobby = new string[]{ "playercount" };
			PhotonNetwork.CreateRoom (null , roomOptions, null);
		}
	}

	[PunRPC]
	public void StartMatch()
	{
		_gameManager._screenManager.findingMatch = false;
		_gameManager._screenManager.leaveMMScreen.SetActive(false);
		// Hiding the room stops later random joins from landing in a match already under way.
		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.room.visible = false;
		}

		// Player1 is always Blue and the only one whose roll button is enabled. In Vs4, players 2
		// to 4 take Red, Green and Yellow; in Vs3, players 2 and 3 take Red and Green; in Vs2,
		// player 2 takes Green.
		if(IsPlayer1())
		{
			_gameManager.PlayerTeam = GameRules.Team.Blue;
			_gameManager._board.EnableRollButtonChanges();
			_gameManager._board.SetPlayerTeam(GameRules.Team.Blue);
		}

		if (_gameManager.IsVs4()) {
			_gameManager.blueHasFinishedGame = false;
			_gameManager.redHasFinishedGame = false;
			_gameManager.greenHasFinishedGame = false;
			_gameManager.yellowHasFinishedGame = false;
			if(IsPlayer2())
			{
				_gameManager.PlayerTeam = GameRules.Team.Red;
				_gameManager._board.DisableRollButtonChanges();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Red);
			}
			if(IsPlayer3())
			{
				_gameManager.PlayerTeam = GameRules.Team.Green;
				_gameManager._board.DisableRollButtonChanges();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Green);
			}
			if(IsPlayer4())
			{
				_gameManager.PlayerTeam = GameRules.Team.Yellow;
				_gameManager._board.DisableRollButtonChanges();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Yellow);
			}
		}
		else if (_gameManager.IsVs3()) {
			_gameManager.blueHasFinishedGame = false;
			_gameManager.redHasFinishedGame = false;
			_gameManager.greenHasFinishedGame = false;
			// In three-player games Yellow has no player, so it is marked finished from the start.
			_gameManager.yellowHasFinishedGame = true;
			if(IsPlayer2())
			{
				_gameManager.PlayerTeam = GameRules.Team.Red;
				_gameManager._board.DisableRollButtonChanges();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Red);
			}
			if(IsPlayer3())
			{
				_gameManager.PlayerTeam = GameRules.Team.Green;
				_gameManager._board.DisableRollButtonChanges();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Green);
			}
		}
		else {
			_gameManager.blueHasFinishedGame = false;
			// In two-player games Red and Yellow have no players, so both are marked finished.
			_gameManager.redHasFinishedGame = true;
			_gameManager.greenHasFinishedGame = false;
			_gameManager.yellowHasFinishedGame = true;
			if(IsPlayer2())
			{
				_gameManager.PlayerTeam = GameRules.Team.Green;
				_gameManager._board.DisableRollButtonChanges();
				_gameManager._board.SetPlayerTeam(GameRules.Team.Green);
			}
		}
		// Called only after `PlayerTeam` and the board team are set for this client.
		_gameManager.MatchFound();
		_gameManager.FetchPlayerPieces();
	}


	/// <summary>
	/// Return true if the local player is the master client
	/// </summary>
	
	public bool IsMasterClient()
	{
		//Checking using the master client property
		if(PhotonNetwork.isMasterClient)
		{
			return true;
		}
		return false;
	}

	[PunRPC]
	public void OnMove(int pieceIndex , GameRules.Team pieceTeam , int roll , GameRules.OnlinePlayerTag player)
	{
		if(!IsLocalPlayer (player))
		{
			StartCoroutine(PerformTheCallAfterRoll(pieceIndex , pieceTeam , roll));
		}
	}
	IEnumerator PerformTheCallAfterRoll(int pieceIndex , GameRules.Team pieceTeam , int roll)
	{
		// Polls every 0.1 s until the local roll and tween animations end, so a received move
		// never overlaps one still being shown.
		while(_gameManager._board.isRolling || _gameManager.isTweening)
		{
			yield return new WaitForSeconds(0.1f);
		}
		// Turn and dice value are set first, so the received move is applied with the sender's
		// turn and roll already in place.
		_gameManager.CurrentTurn = pieceTeam;
		GameRules.diceValue = roll;
		_gameManager.PerformTheRecievedMove(pieceIndex , pieceTeam , roll);
	}

	[PunRPC]
	public void OnPostMove(GameRules.OnlinePlayerTag player , GameRules.Team receivedTurn , int diceValue)
	{
		if(!IsLocalPlayer (player))
		{
			StartCoroutine(WaitTillTweenIsComplete(receivedTurn , diceValue));
		}
	}

	IEnumerator WaitTillTweenIsComplete(GameRules.Team team , int diceValue)
	{
		while (_gameManager.isTweening || _gameManager._board.isRolling) {
			yield return new WaitForSeconds (0.1f);
		}
		// -1 means the sender carried no dice value, so the current one is kept.
		if (diceValue != -1) {
			GameRules.diceValue = diceValue;
		}
		_gameManager.CurrentTurn = team;
		_gameManager.PostMove();
	}

	[PunRPC]
	public void OnRollDice(int roll , GameRules.OnlinePlayerTag player , GameRules.Team CurrentTurn)
	{
		if(!IsLocalPlayer (player))
		{
			StartCoroutine(WaitTillRoundEnds(roll , CurrentTurn));
		}
	}

	IEnumerator WaitTillRoundEnds(int roll , GameRules.Team team)
	{
		while(_gameManager.isTweening || _gameManager._board.isRolling)
		{
			yield return new WaitForSeconds(0.1f);
		}
		_gameManager.CurrentTurn = team;
		// The received roll is shown first and then stored as the current dice value.
		_gameManager.DisplayRoll(roll);
		GameRules.diceValue = roll;
	}

	public bool IsPlayer1()
	{
		if(_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player1)
		{
			return true;
		}
		return false;
	}

	public bool IsPlayer2()
	{
		if(_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player2)
		{
			return true;
		}
		return false;
	}

	public bool IsPlayer3()
	{
		if(_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player3)
		{
			return true;
		}
		return false;
	}

	public bool IsPlayer4()
	{
		if(_gameManager.OnlineTag == GameRules.OnlinePlayerTag.Player4)
		{
			return true;
		}
		return false;
	}

	public bool IsLocalPlayer(GameRules.OnlinePlayerTag player)
	{
		if(player == _gameManager.OnlineTag)
		{
			return true;
		}
		return false;
	}

	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{

		UnityEngine.Debug.Log ("Player disconnect called");
		// Quits are only handled during play or pause. The nickname is mapped to a team the same
		// way `StartMatch` does: Player2 is Green in Vs2 and Red otherwise. A player with all four
		// pieces housed is not treated as quitting.
		if(PhotonNetwork.inRoom)
		{
			if(_gameManager._screenManager.CurrentScreen == ScreenManager.Screen.Game || _gameManager._screenManager.CurrentScreen == ScreenManager.Screen.Pause)
			{
				switch(player.NickName)
				{
				case "Player1" :
					if(_gameManager.blueHouses != 4)
					{
						UnityEngine.Debug.Log("Master client quit and recieved");
						_gameManager.OnQuit(GameRules.Team.Blue);
						_gameManager.blueHasFinishedGame = true;
					}
					break;
				case "Player2" :
					if(_gameManager.IsVs2())
					{
						if(_gameManager.greenHouses != 4)
						{
							_gameManager.OnQuit(GameRules.Team.Green);
							_gameManager.greenHasFinishedGame = true;
						}
					}
					else
					{
						if(_gameManager.redHouses != 4)
						{
							_gameManager.OnQuit(GameRules.Team.Red);
							_gameManager.redHasFinishedGame = true;
						}
					}
					break;
				case "Player3" :
					if(_gameManager.greenHouses != 4)
					{
						_gameManager.OnQuit(GameRules.Team.Green);
						_gameManager.greenHasFinishedGame = true;
					}
					break;
				case "Player4" :
					if(_gameManager.yellowHouses != 4)
					{
						_gameManager.OnQuit(GameRules.Team.Yellow);
						_gameManager.yellowHasFinishedGame = true;
					}
					break;
				}
			}

		}
	}

	void OnConnectionFail(DisconnectCause cause)
	{
		// Lost connections outside the game screen are ignored here.
		if(_gameManager._screenManager.CurrentScreen == ScreenManager.Screen.Game)
		{
			_gameManager.PlayerDisconnectedFromGame(cause.ToString());
		}
	}

	void OnFailedToConnectToPhoton(DisconnectCause cause)
	{
		UnityEngine.Debug.Log ("Failed to connect to photon : " + cause.ToString ());
	}
	public void CreatePrivateRoom(string roomName)
	{
		RoomOptions roomOptions = new RoomOptions ();
		if (_gameManager.IsVs4()) {
			roomOptions.maxPlayers = 4;
		}
		else if (_gameManager.IsVs3()) {
			roomOptions.maxPlayers = 3;
		}
		else {
			roomOptions.maxPlayers = 2;
		}
		// The room gets a chosen name and no `"playercount"` property, so it can only be reached
		// by name through `JoinPrivateRoom`.
		PhotonNetwork.CreateRoom (roomName , roomOptions , null);
	}
	public void JoinPrivateRoom(string roomName)
	{
		UnityEngine.Debug.Log ("Room Name : " + roomName);
		PhotonNetwork.JoinRoom (roomName);
	}

	void OnPhotonJoinRoomFailed()
	{
		UnityEngine.Debug.Log ("On Photon Join Room Failed");
		// A failed private join drops the connection before `GameManager` is told.
		Disconnect ();
		_gameManager.JoinPrivateRoomFailed ();
	}

	[PunRPC]
	public void LoadFakeMultiplayer(int index , string mode , string ID , string name , int photoID , int level , GameRules.OnlinePlayerTag tag)
	{
		_gameManager._screenManager.LoadOpponentProfile(index , mode , ID , name , photoID , level , tag);
	}

	[PunRPC]
	public void GreenIsFake()
	{
		_gameManager.greenIsFake = true;
	}
	[PunRPC]
	public void YellowIsFake()
	{
		_gameManager.yellowIsFake = true;
	}
	[PunRPC]
	public void OnMoveCompleteCallback()
	{
		if (_gameManager.IsVs4()) {
			// Example: with one bot in a four-player game, two callbacks are needed before the
			// wait is cleared. In two-player games neither branch runs, so `WaitForCallback` is
			// left as it is.
			int requiredCount = 3 - _gameManager.numberOfBots;
			counter++;
			if (counter == requiredCount) {
				counter = 0;
				_gameManager._moves.WaitForCallback = false;
			}
		} else if (_gameManager.IsVs3()) {
			int requiredCount = 1;
			counter++;
			if (counter == requiredCount) {
				counter = 0;
				_gameManager._moves.WaitForCallback = false;
			}
		} 
	}
	[PunRPC]
	public void SendChatMessage(string chat , int teamIndex)
	{
		_gameManager._screenManager.DisplayChatOppn(chat , teamIndex);
	}
	[PunRPC]
	public void SendEmoticonMessage(int index , int teamIndex)
	{
		_gameManager._screenManager.DisplayEmoticonOppn(index , teamIndex);
	}
}
