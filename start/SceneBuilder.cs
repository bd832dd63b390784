using UnityEngine;
using gartaren.eleven.ludo;
using static LudoStart.SceneParts;

namespace LudoStart
{
	/// <summary>
	/// Scene 0, the game, as the Unity scene holds it: one root per manager, wired field by field
	/// as the inspector wires them, and the UI Root with every screen, the board and the player
	/// panels. The parts are in SceneBuilder.Screens.cs and SceneBuilder.Board.cs.
	/// </summary>
	public static partial class SceneBuilder
	{
		public static void BuildScene0()
		{
			// Application.LoadLevel(0) (replay, abandon) builds the scene again.
			PlayerLoop.LevelLoader = i => BuildScene0();

			GameManager game = Root<GameManager>("GameManager");
			ScreenManager screens = Root<ScreenManager>("ScreenManager");
			BoardManager board = Root<BoardManager>("BoardManager");
			MovesHandler movesHandler = Root<MovesHandler>("MovesHandler");
			CheatManager cheats = Root<CheatManager>("CheatManager");
			MovesManager moves = Root<MovesManager>("MovesManager");
			AIManager ai = Root<AIManager>("AIManager");
			PhotonManager photon = BuildPhoton(game);
			FacebookManager fb = Root<FacebookManager>("FacebookManager");
			StatsManager stats = BuildStats(screens);
			DatabaseManager database = Root<DatabaseManager>("DatabaseManager");
			SoundManager sound = BuildSound();
			Root<AdHelper>("AdHelper");

			Transform ui = Child(null, "UI Root").transform;
			BuildMenus(ui, game, screens, sound, stats);
			BuildGameScreen(ui, game, screens, board, cheats);
			BuildPopups(ui, game, screens);

			game._screenManager = screens;
			game._board = board;
			game._movesHandler = movesHandler;
			game._cheats = cheats;
			game._moves = moves;
			game._AI = ai;
			game._photon = photon;
			game._fb = fb;
			game._stats = stats;
			game._database = database;

			screens._gameManager = game;
			screens._sound = sound;

			board._gameManager = game;
			board._profile = screens._profile;
			board.tilePrefab = TilePrefab();
			board.piecePrefab = PiecePrefab();

			moves._gameManager = game;
			moves._movesHandler = movesHandler;
			moves._board = board;
			moves._AI = ai;

			ai._gameManager = game;
			ai._moves = moves;
			ai._board = board;
			ai._cheats = cheats;

			fb._gameManager = game;
			// The cross-promoted app (GameManager.CrossAppAd); a placeholder address.
			database.adAppURL = "https://play.google.com/store/apps/details?id=com.example.crosspromo";
		}

		static T Root<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}

		// PhotonManager with its PhotonView (viewID 1), the view its RPCs go through.
		static PhotonManager BuildPhoton(GameManager game)
		{
			GameObject go = new GameObject("PhotonManager");
			PhotonView view = go.AddComponent<PhotonView>();
			view.viewID = 1;
			PhotonManager photon = go.AddComponent<PhotonManager>();
			photon._gameManager = game;
			photon.photonView = view;
			return photon;
		}

		// The inspector's reward numbers.
		static StatsManager BuildStats(ScreenManager screens)
		{
			StatsManager stats = Root<StatsManager>("StatsManager");
			stats._screenManager = screens;
			stats.singleplayerWinExp = 100;
			stats.singleplayerWinGold = 600;
			stats.singleplayerLoseExp = 20;
			stats.singleplayerLoseGold = 50;
			stats.multiplayerWinExp = 200;
			stats.multiplayerLoseExp = 30;
			return stats;
		}

		// SoundManager with its four sources and blank clips; its toggle sprites are on the main menu.
		static SoundManager BuildSound()
		{
			SoundManager sound = Root<SoundManager>("SoundManager");
			Transform t = sound.transform;
			sound.backgroundSource = Add<AudioSource>(t, "Music");
			sound.sfxSource = Add<AudioSource>(t, "Sfx");
			sound.sfxSource2 = Add<AudioSource>(t, "Sfx2");
			sound.sfxSource3 = Add<AudioSource>(t, "Sfx3");
			sound.musicOnSprite = Sprite.Create("MusicOn");
			sound.musicOffSprite = Sprite.Create("MusicOff");
			sound.sfxOnSprite = Sprite.Create("SfxOn");
			sound.sfxOffSprite = Sprite.Create("SfxOff");
			sound.backgroundMusic = AudioClip.Create("BackgroundMusic", 120f);
			// The music source holds its clip in the scene, so the toggle plays it before any game, and loops.
			sound.backgroundSource.clip = sound.backgroundMusic;
			sound.backgroundSource.loop = true;
			sound.buttonClick = AudioClip.Create("ButtonClick", 0.2f);
			sound.diceRoll = AudioClip.Create("DiceRoll", 0.8f);
			sound.pawnMove = AudioClip.Create("PawnMove", 0.2f);
			sound.onHouse = AudioClip.Create("OnHouse", 1f);
			sound.onSmash = AudioClip.Create("OnSmash", 1f);
			sound.onSentHome = AudioClip.Create("OnSentHome", 1f);
			sound.onWin = AudioClip.Create("OnWin", 3f);
			sound.onLose = AudioClip.Create("OnLose", 3f);
			sound.findingMatch = AudioClip.Create("FindingMatch", 20f);
			sound.timerRunningOut = AudioClip.Create("TimerRunningOut", 5f);
			return sound;
		}
	}
}
