/*
 * Builds the menus and popups of scene 0 as GameObjects under the UI root and fills the fields of
 * ScreenManager, GameManager, StatsManager, SoundManager and two handler components with what it
 * makes. Every screen is made with Hidden, and every button is a named method on a target
 * component, wired through an EventDelegate. BuildMenus must run before BuildGameScreen, because
 * the player panels take screens.avatars[0] as their first picture. It also needs BuildSound to
 * have run, for the music and sfx sprites. BuildPopups runs last, and two of its popups are
 * children of the hidden backdrops.
 */
using UnityEngine;
using gartaren.eleven.ludo;
using static LudoStart.SceneParts;

namespace LudoStart
{
	/// <summary>
	/// The menus and popups of scene 0. Every screen is saved hidden: ScreenManager.Start shows
	/// the login or the main menu. Buttons are wired to the parameterless methods they call;
	/// choices that pass a value (player count, colour, room, avatar) are made through the
	/// console's set and call.
	/// </summary>
	public static partial class SceneBuilder
	{
		static void BuildMenus(Transform ui, GameManager game, ScreenManager screens, SoundManager sound, StatsManager stats)
		{
			// Sprites names each sprite by prefix and index, giving Avatar0 to Avatar17 and
			// Emoticon0 to Emoticon5; the avatar loop below reads all 18 entries.
			screens.avatars = Sprites("Avatar", 18);
			screens.emoticons = Sprites("Emoticon", 6);

			// Login
			screens.loginScreen = Hidden(ui, "Login");
			Transform t = screens.loginScreen.transform;
			Child(t, "Title", 0f, 200f); // the title art's place
			Button(t, "Guest", game, "OnGuestLogin", 0f, -60f);
			Button(t, "Facebook", game, "OnFacebookLogin", 0f, -120f);

			// Profile selection (guest login and profile edit)
			screens.profileSelectionScreen = Hidden(ui, "ProfileSelection");
			t = screens.profileSelectionScreen.transform;
			ProfileSelectionHandler pSH = screens.profileSelectionScreen.AddComponent<ProfileSelectionHandler>();
			pSH._gameManager = game;
			// The preview starts on avatar 0, the same sprite the main menu picture and the player
			// panels start on.
			game.existingProfile = Sprite2D(t, "Preview", screens.avatars[0], 0f, 220f);
			// The name field's label: OnProfileEdit puts the current name in it.
			pSH.nameInput = Label(t, "NameInput", "Guest", 0f, 140f);
			// GameManager and the profile handler share this one label, so text written through
			// either field shows in the same place.
			game.existingName = pSH.nameInput;
			Transform avatars = Child(t, "Avatars", -150f, 60f).transform;
			for (int i = 0; i < 18; i++)
			{
				// Six avatars to a row, 60 units apart, using integer division for the row: i = 7
				// gives x = 60 and y = -60 from the Avatars holder at (-150, 60).
				Sprite2D(avatars, "Avatar" + i, screens.avatars[i], (i % 6) * 60f, -(i / 6) * 60f);
			}
			Button(t, "Confirm", pSH, "OnConfirm", 0f, -200f);
			screens.pSH = pSH;

			// Main menu
			screens.mainMenuScreen = Hidden(ui, "MainMenu");
			t = screens.mainMenuScreen.transform;
			screens.titleAnimation = Child(t, "TitleAnimation", 0f, 250f); // the title art's place
			screens.profilePicture = Sprite2D(t, "Picture", screens.avatars[0], -200f, 380f);
			screens.nameLabel = Label(t, "Name", string.Empty, -120f, 390f);
			screens.levelLabel = Label(t, "Level", string.Empty, -120f, 360f);
			screens.goldLabel = Label(t, "Gold", "0", 150f, 390f);
			Button(t, "Singleplayer", game, "StartSingleplayer", 0f, 100f);
			Button(t, "Online", game, "StartOnlineMultiplayer", 0f, 30f);
			Button(t, "LocalPlay", game, "StartLocalMultiplayer", 0f, -40f);
			Button(t, "PlayWithFriends", game, "StartPrivateRoom", 0f, -110f);
			Button(t, "EditProfile", game, "OnProfileEdit", -200f, 320f);
			Button(t, "DailyGift", stats, "RecieveGift", -150f, -250f);
			Button(t, "FreeCoins", stats, "VideoReward", -50f, -250f);
			Button(t, "MoreGames", game, "CrossAppAd", 50f, -250f);
			// The icon is made with the On sprite for music and sfx alike, and MakeButton below
			// turns that icon itself into the toggle button.
			sound.backgroundMusicSprite = Sprite2D(t, "Music", sound.musicOnSprite, 150f, -250f);
			MakeButton(sound.backgroundMusicSprite.gameObject, sound, "ToggleBackgroundMusic");
			sound.otherAudioSprite = Sprite2D(t, "Sfx", sound.sfxOnSprite, 220f, -250f);
			MakeButton(sound.otherAudioSprite.gameObject, sound, "ToggleSfxSounds");
			Button(t, "Exit", screens, "ShowExitScreen", 200f, 320f);

			// Player count (GameManager.Versus, then VersusSelected)
			screens.versus_Screen = Hidden(ui, "Versus");

			// Colour (GameManager.PlayerTeam, then LaunchSingleplayerGame)
			screens.teamColorScreen = Hidden(ui, "TeamColor");

			// Room tier (GameManager.selectedOnlineRoom, then RoomSelected)
			screens.roomSelectScreen = Hidden(ui, "RoomSelect");

			// Private room: create or join
			screens.privateRoomScreen = Hidden(ui, "PrivateRoom");
			t = screens.privateRoomScreen.transform;
			Button(t, "Create", game, "OnCreatePrivateRoom", 0f, 40f);
			Button(t, "Join", game, "OnJoinPrivateRoom", 0f, -40f);

			screens.joinRoomScreen = Hidden(ui, "JoinRoom");
			t = screens.joinRoomScreen.transform;
			// The code label opens with the ROOM CODE prompt; JoinPrivateRoom takes its
			// parameterless call from the Enter button.
			screens.joinRoomString = Label(t, "RoomCode", "ROOM CODE", 0f, 40f);
			Button(t, "Enter", game, "JoinPrivateRoom", 0f, -40f);

			screens.waitingForFriendScreen = Hidden(ui, "WaitingForFriend");
			screens.waitingLabel = Label(screens.waitingForFriendScreen.transform, "Waiting", string.Empty);

			screens.roomCreatedScreen = Hidden(ui, "RoomCreated");
			t = screens.roomCreatedScreen.transform;
			screens.roomCodeLabel = Label(t, "RoomCode", string.Empty, 0f, 40f);
			Button(t, "Share", game, "ShareCode", 0f, -40f);

			screens.joinFailedScreen = Hidden(ui, "JoinFailed");
			Label(screens.joinFailedScreen.transform, "Message", "ROOM NOT FOUND");
			Button(screens.joinFailedScreen.transform, "Back", game, "OnReplayGame", 0f, -80f);

			// Finding a match: one name holder a seat, 0 the local player
			screens.findingMatchingScreen = Hidden(ui, "FindingMatch");
			t = screens.findingMatchingScreen.transform;
			screens.matchNames = new UILabel[4];
			for (int i = 0; i < 4; i++)
			{
				// The holders stack 100 units apart, at y = 150, 50, -50 and -150 for seats 0 to
				// 3.
				screens.matchNames[i] = Label(t, "Holder" + i, "SEARCHING...", 0f, 150f - i * 100f);
			}
			// The leave button is a hidden child of the matchmaking screen, so it can be shown
			// separately while the holders stay up.
			screens.leaveMMScreen = Hidden(t, "LeaveMM", 0f, -300f);
			Button(screens.leaveMMScreen.transform, "Leave", game, "OnReplayGame");

			// Local play settings, seat layouts and names (LocalMultiplayerSettingsHandler)
			screens.localSettingsScreen = Hidden(ui, "LocalSettings");
			t = screens.localSettingsScreen.transform;
			LocalMultiplayerSettingsHandler local = screens.localSettingsScreen.AddComponent<LocalMultiplayerSettingsHandler>();
			local._gameManager = game;
			local.blueTeamName = Label(t, "BlueName", "Player 1", -100f, 150f);
			local.redTeamName = Label(t, "RedName", "Player 2", -100f, 100f);
			local.greenTeamName = Label(t, "GreenName", "Player 3", -100f, 50f);
			local.yellowTeamName = Label(t, "YellowName", "Player 4", -100f, 0f);
			local.select3PlayerNames = new UILabel[6];
			for (int i = 0; i < 6; i++)
			{
				// Six labels read Player 1, 2, 3, 1, 2, 3 (i % 3 + 1), so i = 4 gives Player 2.
				// They run from y = 150 down to y = -100 in steps of 50.
				local.select3PlayerNames[i] = Label(t, "ThreePlayerName" + i, "Player " + (i % 3 + 1), 100f, 150f - i * 50f);
			}
			Button(t, "Play", local, "OnPlay", 0f, -250f);
			// Wired back into GameManager only after its labels and Play button exist.
			game._localPvPSettings = local;
		}

		/// <summary>
		/// What shows over the game: the end, local end, disconnected and exit screens under
		/// backdropOverlay, the resetting notice under backdropOverlay2, the no-internet and
		/// update notices, and the native ad test buttons (NativeHelper).
		/// </summary>
		static void BuildPopups(Transform ui, GameManager game, ScreenManager screens)
		{
			// Unity shows a child only while its parent is also active, so the end, local end,
			// disconnected and exit screens appear only while this backdrop is active.
			screens.backdropOverlay = Hidden(ui, "Backdrop");
			Transform backdrop = screens.backdropOverlay.transform;

			screens.endScreen = Hidden(backdrop, "End");
			Transform t = screens.endScreen.transform;
			screens.rankLabel = Label(t, "Rank", string.Empty, 0f, 100f);
			screens.coinsLabel = Label(t, "Coins", string.Empty, 0f, 30f);
			// The Rematch and Replay buttons here are the same as on the local end screen below;
			// only the rank labels differ.
			Button(t, "Rematch", game, "ResetGame", -100f, -100f);
			Button(t, "Replay", game, "OnReplayGame", 100f, -100f);

			screens.localEndScreen = Hidden(backdrop, "LocalEnd");
			t = screens.localEndScreen.transform;
			// Three rank lines, at y = 150, 90 and 30.
			screens.localRankLabels = new UILabel[3];
			for (int i = 0; i < 3; i++)
			{
				screens.localRankLabels[i] = Label(t, "Rank" + (i + 1), string.Empty, 0f, 150f - i * 60f);
			}
			Button(t, "Rematch", game, "ResetGame", -100f, -100f);
			Button(t, "Replay", game, "OnReplayGame", 100f, -100f);

			screens.disconnectedScreen = Hidden(backdrop, "Disconnected");
			t = screens.disconnectedScreen.transform;
			screens.disconnectedLabel = Label(t, "Message", string.Empty, 0f, 50f);
			Button(t, "Ok", game, "OnReplayGame", 0f, -50f);

			screens.exitScreen = Hidden(backdrop, "Exit");
			Button(screens.exitScreen.transform, "ExitYes", game, "ExitGame");

			// A second backdrop, so the resetting notice can be shown without the first backdrop
			// and its screens.
			screens.backdropOverlay2 = Hidden(ui, "Backdrop2");
			screens.resettingBoardScreen = Hidden(screens.backdropOverlay2.transform, "Resetting");
			Label(screens.resettingBoardScreen.transform, "Message", "RESETTING BOARD");

			screens.noInternetScreen = Hidden(ui, "NoInternet");
			Label(screens.noInternetScreen.transform, "Message", "NO INTERNET CONNECTION");

			screens.updateScreen = Hidden(ui, "Update");
			Label(screens.updateScreen.transform, "Message", "A NEW VERSION IS AVAILABLE");

			// Unlike the screens, this holder is made with Add rather than Hidden, so it is active
			// from the start at y = -450 under the UI root.
			NativeHelper native = Add<NativeHelper>(ui, "NativeAd", 0f, -450f);
			// NativeHelper's status field gets this label; the two buttons under it call the
			// helper's own show and hide methods.
			native.status = Label(native.transform, "Status", string.Empty);
			Button(native.transform, "ShowAd", native, "Shownativead", -80f, -40f);
			Button(native.transform, "HideAd", native, "Hidenativead", 80f, -40f);
		}
	}
}
