using UnityEngine;
using GAF.Core;
using gartaren.eleven.ludo;
using static LudoStart.SceneParts;

namespace LudoStart
{
	/// <summary>
	/// The game screen of scene 0: the board, the four player panels, the turn and team colours,
	/// the chat line and the cheat panel. Team order everywhere: 0 Blue, 1 Red, 2 Green, 3 Yellow.
	/// </summary>
	public static partial class SceneBuilder
	{
		static readonly string[] Teams = { "Blue", "Red", "Green", "Yellow" };

		static void BuildGameScreen(Transform ui, GameManager game, ScreenManager screens, BoardManager board, CheatManager cheats)
		{
			screens.gameScreen = Hidden(ui, "Game");
			Transform g = screens.gameScreen.transform;
			screens._profile = screens.gameScreen.AddComponent<ProfileHandler>();

			board.teamColors = new Color[] { new Color(0.15f, 0.4f, 0.95f), new Color(0.9f, 0.15f, 0.15f), new Color(0.1f, 0.65f, 0.25f), new Color(1f, 0.8f, 0.05f) };
			board.regionColors = new Color[] { new Color(0.35f, 0.6f, 1f), new Color(1f, 0.4f, 0.4f), new Color(0.35f, 0.85f, 0.45f), new Color(1f, 0.9f, 0.35f) };
			board.diceFaces = new Sprite[6];
			for (int i = 0; i < 6; i++)
			{
				board.diceFaces[i] = Sprite.Create("" + (i + 1));
			}

			BuildBoard(g, board);
			BuildPanels(g, game, screens, board);

			// The local player's "your turn" sign below the board; BoardManager moves and shows it.
			board.turnIndicator = Label(g, "TurnIndicator", "YOUR TURN", 0f, -273.24f).gameObject;
			board.turnIndicator.SetActive(false);
			board.turnIndicatorSprite = Sprite2D(g, "TurnColour", Sprite.Create("TurnColour"), -200f, 480f);
			board.turnIndicatorSprite.color = board.regionColors[0];
			board.teamIndicatorSprite = Sprite2D(g, "TeamColour", Sprite.Create("TeamColour"), 200f, 480f);
			board.teamIndicatorSprite.color = board.regionColors[0];

			// The chat line of the local player (ScreenManager.SendChat)
			Transform chat = Child(g, "ChatPanel", 0f, -520f).transform;
			screens.chatInput = Label(chat, "ChatInput", string.Empty);
			Button(chat, "Send", screens, "SendChat", 150f, 0f);

			// Cheat panel (GameManager.OnCheatToggle): per team a toggle, the forced roll and the
			// piece the AI must play.
			Button(g, "Cheats", game, "OnCheatToggle", 250f, 520f);
			game.cheatUI = Hidden(g, "CheatPanel");
			cheats.Team = new CheatTeam[4];
			for (int i = 0; i < 4; i++)
			{
				CheatTeam team = Add<CheatTeam>(game.cheatUI.transform, Teams[i] + "Cheat", 0f, 150f - i * 100f);
				team.cheatToggle = Add<UIToggle>(team.transform, "Toggle", -100f, 0f);
				team.rollInput = Add<UIInput>(team.transform, "Roll", 0f, 0f);
				team.rollInput.value = "6";
				team.pieceInput = Add<UIInput>(team.transform, "Piece", 100f, 0f);
				team.pieceInput.value = "0";
				cheats.Team[i] = team;
			}
		}

		/// <summary>
		/// A 15 x 15 cross of 40-unit squares around the centre: Blue's region below and Green's
		/// above, 3 wide and 6 deep; Red's left and Yellow's right, 6 wide and 3 deep. Each grid's
		/// origin is its top-left square, so the 72 tiles BoardManager adds fill the cross. The
		/// bases sit in the corners next to each team's start square.
		/// </summary>
		static void BuildBoard(Transform g, BoardManager board)
		{
			Transform b = Child(g, "Board").transform;
			board.board = b;

			float[] baseX = { -180f, -180f, 180f, 180f };
			float[] baseY = { -180f, 180f, 180f, -180f };
			float[] slotX = { -40f, 40f, -40f, 40f };
			float[] slotY = { 40f, 40f, -40f, -40f };
			board.regionBases = new UI2DSprite[4];
			board.pieceParentGrids = new Transform[4];
			board.regionWinnerIndicator = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				board.regionBases[i] = Sprite2D(b, Teams[i] + "Base", Sprite.Create("Base"), baseX[i], baseY[i]);
				Transform bt = board.regionBases[i].transform;
				board.pieceParentGrids[i] = Child(bt, Teams[i] + "Slots").transform;
				for (int j = 0; j < 4; j++)
				{
					Child(board.pieceParentGrids[i], "Slot" + j, slotX[j], slotY[j]);
				}
				// Child 0 is the quit badge, child 1 the winner badge.
				board.regionWinnerIndicator[i] = Hidden(bt, "Badges");
				Sprite2D(board.regionWinnerIndicator[i].transform, "Quit", Sprite.Create("QuitBadge")).gameObject.SetActive(false);
				Sprite2D(board.regionWinnerIndicator[i].transform, "Winner", Sprite.Create("WinnerBadge")).gameObject.SetActive(false);
			}

			float[] regionX = { -40f, -280f, -40f, 80f };
			float[] regionY = { -80f, 40f, 280f, 40f };
			int[] perLine = { 3, 6, 3, 6 };
			board.regions = new GameObject[4];
			board.regionGrids = new UIGrid[4];
			for (int i = 0; i < 4; i++)
			{
				board.regionGrids[i] = Grid(b, Teams[i] + "Region", perLine[i], 40f, regionX[i], regionY[i]);
				board.regions[i] = board.regionGrids[i].gameObject;
			}

			// The centre square with the four homes, where housed pieces stand.
			board.centerTile = Child(b, "Center").transform;
			float[] homeX = { 0f, -30f, 0f, 30f };
			float[] homeY = { -30f, 0f, 30f, 0f };
			board.regionHomes = new Transform[4];
			board.regionHomeGrids = new UIGrid[4];
			for (int i = 0; i < 4; i++)
			{
				board.regionHomeGrids[i] = Grid(board.centerTile, Teams[i] + "Home", 2, 15f, homeX[i], homeY[i]);
				board.regionHomes[i] = board.regionHomeGrids[i].transform;
			}
			board.homeAnimation = Add<GAFMovieClip>(board.centerTile, "HomeAnimation");

			// Moving pieces are parented here, out of every grid's reach.
			board.freeRoam = Child(b, "FreeRoam").transform;
		}

		/// <summary>
		/// One panel a team around the board: Blue bottom left, Red top left, Green top right,
		/// Yellow bottom right. Its first child is the background, mirrored on the right side;
		/// Picture (playerDPs[i].parent.parent) and DiceHolder (the dice's parent) trade sides
		/// when BoardManager turns the board or seats local players.
		/// </summary>
		static void BuildPanels(Transform g, GameManager game, ScreenManager screens, BoardManager board)
		{
			ProfileHandler profile = screens._profile;
			profile.playerProfileObjects = new GameObject[4];
			profile.playerDPs = new UI2DSprite[4];
			profile.diceObjects = new GameObject[4];
			profile.rollButtons = new UIButton[4];
			profile.giftButtons = new GameObject[4];
			profile.diceAnims = new Animation[4];
			profile.playerNames = new UILabel[4];
			profile.playerLevels = new UILabel[4];
			board.playerTurnIndicators = new GameObject[4];
			board.playerTurnTweeners = new ColorTweener[4];
			board.playerTurnSprite = new UI2DSprite[4];
			board.rollButton = new UIButton[4];
			board.rollSprite = new UI2DSprite[4];
			board.rollValueLabel = new UILabel[4];
			board.localTurnIndicators = new GameObject[4];
			board.teamScores = new UILabel[4];
			screens.chatIcons = new GameObject[4];
			screens.chatLabels = new UILabel[4];
			screens.emoticonSprites = new UI2DSprite[4];

			float[] panelX = { -150f, -150f, 150f, 150f };
			float[] panelY = { -380f, 380f, 380f, -380f };
			for (int i = 0; i < 4; i++)
			{
				bool left = i < 2;
				GameObject panel = Child(g, Teams[i] + "Panel", panelX[i], panelY[i]);
				profile.playerProfileObjects[i] = panel;
				Transform p = panel.transform;

				UI2DSprite background = Sprite2D(p, "Background", Sprite.Create("PanelBackground"));
				background.transform.localScale = new Vector3(left ? 1f : -1f, 1f, 1f);

				Transform picture = Child(p, "Picture", left ? -52.2f : 52.2f, -8.4f).transform;
				Transform frame = Child(picture, "Frame").transform;
				profile.playerDPs[i] = Sprite2D(frame, "Avatar", screens.avatars[0]);
				// The turn clock ring around the picture (ColorTweener, fillAmount)
				UI2DSprite timer = Sprite2D(frame, "TurnTimer", Sprite.Create("TurnTimer"));
				board.playerTurnIndicators[i] = timer.gameObject;
				board.playerTurnTweeners[i] = timer.gameObject.AddComponent<ColorTweener>();
				board.playerTurnTweeners[i].sprite = timer;
				board.playerTurnSprite[i] = timer;
				timer.gameObject.SetActive(false);
				profile.playerNames[i] = Label(picture, "Name", Teams[i].ToUpper(), 0f, -50f);
				profile.playerLevels[i] = Label(picture, "Level", string.Empty, 0f, -70f);
				profile.giftButtons[i] = Sprite2D(picture, "Gift", Sprite.Create("Gift"), 30f, 30f).gameObject;

				Transform holder = Child(p, "DiceHolder", left ? 43.2f : -43.2f, -11.2f).transform;
				board.rollSprite[i] = Sprite2D(holder, "Dice", board.diceFaces[0]);
				board.rollButton[i] = MakeButton(board.rollSprite[i].gameObject, game, "OnRollDice");
				profile.rollButtons[i] = board.rollButton[i];
				profile.diceObjects[i] = Sprite2D(holder, "Rolling", Sprite.Create("DiceRolling")).gameObject;
				profile.diceAnims[i] = profile.diceObjects[i].AddComponent<Animation>();
				profile.diceObjects[i].SetActive(false);
				board.rollValueLabel[i] = Label(holder, "RollValue", string.Empty, 0f, -40f);
				board.localTurnIndicators[i] = Sprite2D(holder, "LocalTurn", Sprite.Create("TurnArrow"), 0f, 45f).gameObject;
				board.localTurnIndicators[i].SetActive(false);

				board.teamScores[i] = Label(p, "Score", "0", 0f, 30f);
				screens.chatIcons[i] = Sprite2D(p, "ChatIcon", Sprite.Create("ChatIcon"), 0f, 45f).gameObject;
				screens.chatIcons[i].SetActive(false);
				screens.chatLabels[i] = Label(p, "Chat", string.Empty, 0f, 65f);
				screens.emoticonSprites[i] = Sprite2D(p, "Emoticon", null, 0f, 90f);
			}
		}
	}
}
