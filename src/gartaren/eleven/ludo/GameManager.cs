/*
 * Runs a four-seat ludo match in singleplayer, local pass-and-play and Photon online modes, and
 * also handles login, profile editing and private-room setup. A match starts through
 * LaunchSingleplayerGame, LaunchLocalMultiplayerGame or MatchFound, each of which runs
 * PreBoardInit first to flag absent seats as finished before the board starts. Each turn runs
 * OnRollDice, after which DiceRolled hands the roll to the moves manager or OnPiecePlayed moves a
 * chosen piece, and PostMove, run when a move ends, either gives the same team another roll on a 6
 * or walks the PostXTeamTurn chain Blue, Red, Green, Yellow to the next unfinished team. Online,
 * rolls and turn ends are mirrored to the other devices by Photon RPCs, while Update counts down a
 * 30-second turn clock that passes or kicks an idle local player. The static GameRules.diceValue
 * is the shared value through which rolls, cheats, finishes and timeouts steer PostMove.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace gartaren.eleven.ludo
{
    /// <summary>
    /// Match state lives in plain fields shared by every method, and most methods branch on Mode,
    /// Versus and CurrentTurn through the Is helpers near the end rather than keeping per-mode
    /// objects.
    /// </summary>
    public class GameManager : MonoBehaviour {

        /// <summary>
        /// These collaborator references are dereferenced without null checks, so each one must be
        /// assigned in the scene before the feature that uses it runs.
        /// </summary>
        public ScreenManager _screenManager;
        public BoardManager _board;
        public MovesHandler _movesHandler;
        public CheatManager _cheats;
        public MovesManager _moves;
        public AIManager _AI;
        public PhotonManager _photon;
        public FacebookManager _fb;
        public LocalMultiplayerSettingsHandler _localPvPSettings;
        public StatsManager _stats;
        public DatabaseManager _database;
        /// <summary>
        /// Set by the Start methods and switched to Singleplayer once a bot-filled fake match
        /// begins; IsOnlineMultiplayer counts both public and private online modes as online.
        /// </summary>
        public GameRules.Modes Mode;
        /// <summary>
        /// Team whose turn it is. The PostXTeamTurn methods advance it Blue, Red, Green, Yellow;
        /// launches, resets and PerformTheRecievedMove also write it directly.
        /// </summary>
        public GameRules.Team CurrentTurn;
        /// <summary>
        /// Team controlled on this device. IsPlayerTurn compares it with CurrentTurn; in local
        /// multiplayer DiceRolled rewrites it to CurrentTurn on every roll, so whoever holds the
        /// device acts as the player.
        /// </summary>
        public GameRules.Team PlayerTeam;
        public GameRules.Versus Versus;
        /// <summary>
        /// This device's online seat tag, sent with every roll and turn-end RPC and used by
        /// FoundPlayer to place opponents in profile holders.
        /// </summary>
        public GameRules.OnlinePlayerTag OnlineTag;
        /// <summary>
        /// Pieces of the local team, filled from the board by FetchPlayerPieces or, turn by turn in
        /// local multiplayer, by FetchPiecesThisRound.
        /// </summary>
        public PieceManager[] playerPieces;

        /// <summary>
        /// Per-team counters, cleared to zero by TriggerResetGame.
        /// </summary>
        [HideInInspector]
        public int blueHouses=0,redHouses=0,greenHouses=0,yellowHouses=0;

        /// <summary>
        /// A true flag makes the turn chain skip that team. OnWin sets it for a finisher, and
        /// PreBoardInit and TriggerResetGame set it up front for seats that take no part in two-
        /// and three-player games.
        /// </summary>
        [HideInInspector]
        public bool blueHasFinishedGame=false, redHasFinishedGame=false, greenHasFinishedGame=false, yellowHasFinishedGame=false;

        /// <summary>
        /// Places handed out so far; 0 selects firstWinner, 1 secondWinner and anything higher
        /// thirdWinner.
        /// </summary>
        int winnerCount = 0;

        /// <summary>
        /// Once true, Update stops the turn clock and PostMove returns at once; ResetGame raises it
        /// before the board is torn down.
        /// </summary>
        [HideInInspector]
        public bool GameOver=false;

        public int PhotoIDIndex;
        /// <summary>
        /// Room stake passed to the coin deduction in MatchFound and to the online rewards in
        /// OnGameComplete.
        /// </summary>
        public int selectedOnlineRoom;
        public bool isTransistioning;
        public float roundTimer = 2;

        /// <summary>
        /// Gates the turn clock in Update; set when an online or fake match starts and again by
        /// every PostMove in those modes, cleared by KickFromGame.
        /// </summary>
        [HideInInspector]
        public bool roundStarted=false;

        /// <summary>
        /// Seconds left for the current turn, refilled to 30 by MatchFound, by
        /// LaunchSingleplayerGame in fake mode and by PostMove.
        /// </summary>
        float onlineTimer;
        /// <summary>
        /// Set once this device is kicked, so a later expired clock does not count another timeout.
        /// </summary>
        bool gameLeft;
        /// <summary>
        /// Local timeouts counted by RoundHandler; nothing in this class resets it, and the third
        /// one kicks the player.
        /// </summary>
        int dcCount;
        public int RoundCount = 1;

        /// <summary>
        /// Shared generator, replaced with a fresh instance on each call of OnRollDice and
        /// OnCreatPrivateRoom.
        /// </summary>
        System.Random r;

       

        /// <summary>
        /// Teams of the last two rolls, older first, used with the values below to stop a third
        /// straight 6 by the same team.
        /// </summary>
        GameRules.Team previous2Team , previous1Team;
        /// <summary>
        /// Values of those two rolls; starting at 1 keeps the first rolls of a match from meeting
        /// the triple-six rule.
        /// </summary>
        int previous2Roll = 1, previous1Roll = 1;

        /// <summary>
        /// Finishing places in order; None marks a place not yet taken, and OnGameComplete compares
        /// them with PlayerTeam to rank the local team.
        /// </summary>
        [HideInInspector]
        public GameRules.Team firstWinner = GameRules.Team.None;
        GameRules.Team secondWinner=GameRules.Team.None,thirdWinner = GameRules.Team.None;

        /// <summary>
        /// ResetGameRoutine waits while this is true; PostMove clears it when a team earns another
        /// roll.
        /// </summary>
        [HideInInspector]
        public bool isTweening;

        /// <summary>
        /// Blocks a second piece from being played on one roll; cleared whenever a new turn or
        /// bonus roll starts.
        /// </summary>
        bool hasPlayedThisRound;

        /// <summary>
        /// Sixes rolled in a row by the team to move. PostMove grants another roll while it is
        /// below 2, and OnPiecePlayed does not play a third 6 in singleplayer.
        /// </summary>
        [HideInInspector]
        public int sixCounter;

        /// <summary>
        /// When true, the next PostMove clears sixCounter and grants the bonus roll without
        /// counting it; PostMove lowers the flag again at its end.
        /// </summary>
        [HideInInspector]
        public bool isOther6;

        /// <summary>
        /// Set by OnRollDice and cleared when a turn ends; DiceRolled and OnPiecePlayed ignore
        /// calls while it is false, and OnRollDice refuses a second roll by the local player while
        /// it is true.
        /// </summary>
        bool hasRolledThisRound;

        /// <summary>
        /// Tracks whether the cheat panel is showing so OnCheatToggle knows which way to switch.
        /// </summary>
        bool isCheatWindowOpen;

        public GameObject cheatUI;

        /// <summary>
        /// Teams out of the match, counting both finishes from OnWin and departures from OnQuit;
        /// compared with the seat count to decide when the match is over.
        /// </summary>
        int gameFinished = 0;

        /// <summary>
        /// Set when the match ends because opponents left rather than through play.
        /// </summary>
        public bool causeofDC;

        public bool isGameComplete;

        /// <summary>
        /// Raised by TriggerResetGame while the board is rebuilt in place.
        /// </summary>
        [HideInInspector]
        public bool isResetGame;

        public string LoginMode = string.Empty;
        public string Name=string.Empty;
        public string FBID=string.Empty;
        public int Level=1;
        /// <summary>
        /// Set by OnProfileEdit so that OnFirstTimeLogin keeps the existing level and stats.
        /// </summary>
        [HideInInspector]
        public bool isEditMode;
        public UI2DSprite existingProfile;
        public UILabel existingName;

        /// <summary>
        /// Set by JoinPrivateRoom before connecting, while OnCreateRoom is set by
        /// WaitTillRoomCreation before its own connect.
        /// </summary>
        public bool OnJoinRoom;
        /// <summary>
        /// Private room code, either created by OnCreatPrivateRoom or typed in JoinPrivateRoom,
        /// where the placeholder text gives 0.
        /// </summary>
        public int roomData;
        public bool OnCreateRoom;

        /// <summary>
        /// True on every device when Green is a bot; only the master client rolls and plays for it,
        /// and OnRollDice and DiceRolled split the roll broadcast so it is sent once.
        /// </summary>
        [HideInInspector]
        public bool greenIsFake=false;
        [HideInInspector]
        public bool yellowIsFake=false;
        /// <summary>
        /// Empty seats worked out by FillEmptySlotsWithBots from the room's player count.
        /// </summary>
        [HideInInspector]
        public int numberOfBots;

        // Use this for initialization
        void Start () {
        }

        /// <summary>
        /// Forces a blocking collection of all generations.
        /// </summary>
        void CallGC()
        {
            System.GC.Collect();
        }
	
        // Update is called once per frame
        void Update () {
            // The clock only runs during a started, unfinished round, and only when the match is
            // online or a fake multiplayer match.
            if (roundStarted)
            {
                
                if (!GameOver)
                {
                    if (IsOnlineMultiplayer() || (_screenManager.fakeMultiplayer==true))
                    {
                        RoundHandler();
                    }
                }
            }
        }

        /// <summary>
        /// Runs every frame of an online or fake match: drains the turn clock, draws it on the
        /// current team's ring, and when it runs out on the local player's turn either passes that
        /// turn or, on the third timeout, kicks the player.
        /// </summary>
        void RoundHandler()
        {
           
            // Turn sprites are indexed 0 Blue, 1 Red, 2 Green, 3 Yellow; any team that is not
            // Blue, Red or Green lands on 3.
            int teamIndex = 0;
            if (IsBlueTurn())
            {
                teamIndex = 0;
            }
            else if (IsRedTurn())
            {
                teamIndex = 1;
            }
            else if (IsGreenTurn())
            {
                teamIndex = 2;
            }
            else
            {
                teamIndex = 3;
            }
            onlineTimer-=Time.deltaTime;
            // The fill falls from 1 to 0 over the turn; with 12 seconds left it is 12 / 30 = 0.4.
            _board.playerTurnSprite[teamIndex].fillAmount = onlineTimer / 30;

            if (onlineTimer < 0)
            {
                // Only the device whose team holds the turn acts when the clock runs out, telling
                // the others through the OnPostMove RPC below; gameLeft stops further counting
                // after a kick.
                if (IsPlayerTurn()&&!gameLeft)
                {
                    // Example: the first expiry makes dcCount 1 and passes the turn, the second
                    // makes it 2, and the third makes it 3 and kicks.
                    dcCount++;
                    if (dcCount == 3)
                    {
                        KickFromGame();
                    }
                    else
                    {
                        // Input is locked and indicators cleared before the turn is handed on, so
                        // the idle player cannot act during the hand-off.
                        _moves.isLocalPlayerMove = false;
                        _board.DisableRollButtonChanges();
                        _board.DimDice();
                        _screenManager.TurnOffIndicators();
                        // A 6 left from the last roll is turned into 7, as every pass does, so
                        // neither PostMove here nor the peers' gives this team another turn.
                        if (GameRules.diceValue == 6)
                        {
                            GameRules.diceValue = 7;
                        }
                        // Peers get the seat tag, the team and the possibly changed roll, then
                        // this device runs the same PostMove so every device advances together.
                        _photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, CurrentTurn, GameRules.diceValue);
                        PostMove();
                    }
                }
            }
        }

        /// <summary>
        /// Ends the match for this device: clearing roundStarted and raising GameOver halt Update
        /// and PostMove before the timeout screen is shown, a loss is recorded and Photon is
        /// disconnected.
        /// </summary>
        void KickFromGame()
        {
            gameLeft = true; roundStarted = false;
            GameOver = true;
            _screenManager.OnDisconnected("TIMED OUT");
            _stats.MultiplayerLose();
            _photon.Disconnect();
        }


        /// <summary>
        /// Only records the mode and opens pre-game setup; LaunchSingleplayerGame starts the match
        /// later.
        /// </summary>
        public void StartSingleplayer()
        {
            Mode = GameRules.Modes.Singleplayer;
            _screenManager.PreGame();
        }


        /// <summary>
        /// Starts a match against AI, and is also the launch used once a fake online match begins
        /// with bots. Any Photon connection is dropped first, seats are prepared before the board
        /// starts, and the pieces are fetched after StartGame.
        /// </summary>
        public void LaunchSingleplayerGame()
        {
            _photon.Disconnect();
            PreBoardInit();
            _board.StartGame();
            _screenManager.StartSingleplayerMatch();
            FetchPlayerPieces();

            // The human team always opens a singleplayer match.
            CurrentTurn = PlayerTeam;
            _board.EnableRollButtonChanges();
            SetTurnIndicator();
            // A fake multiplayer match imitates online play, so it gets the same 30-second turn
            // clock.
            if (_screenManager.fakeMultiplayer == true)
            {
                onlineTimer = 30;
                roundStarted = true;
            }
        }

        /// <summary>
        /// Lights the indicator of the team in CurrentTurn and starts its colour tween, hiding the
        /// other three.
        /// </summary>
        void SetTurnIndicator()
        {
            int index = 0;
            if (IsBlueTurn())
            {
                index = 0;
            }
            else if (IsRedTurn())
            {
                index = 1;
            }
            else if (IsGreenTurn())
            {
                index = 2;
            }
            else
            {
                index = 3;
            }

            for (int i = 0; i < 4; i++)
            {
                if (i == index)
                {
                    _board.playerTurnIndicators[i].SetActive(true);
                    _board.playerTurnTweeners[i].StartColorTween();
                }
                else
                {
                    _board.playerTurnIndicators[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Prepares seats before the board starts. Singleplayer sets the finished flags so the turn
        /// chain skips seats without a player, online hides unused profile holders, and local
        /// multiplayer picks the opening team and fills profile holders with the typed names.
        /// </summary>
        public void PreBoardInit()
        {

            if (IsSingleplayer())
            {
                // Two-player singleplayer uses the player's seat and the one facing it, Blue with
                // Green or Red with Yellow; the other pair is flagged finished and their profile
                // holders hidden.
                if (IsVs2())
                {
                    if ((PlayerTeam == GameRules.Team.Blue) || (PlayerTeam == GameRules.Team.Green))
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = true;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = true;

                        _screenManager._profile.playerProfileObjects[1].SetActive(false);
                        _screenManager._profile.playerProfileObjects[3].SetActive(false);
                    }
                    else if ((PlayerTeam == GameRules.Team.Red) || (PlayerTeam == GameRules.Team.Yellow))
                    {
                        blueHasFinishedGame = true;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = true;
                        yellowHasFinishedGame = false;

                        _screenManager._profile.playerProfileObjects[0].SetActive(false);
                        _screenManager._profile.playerProfileObjects[2].SetActive(false);
                    }
                }
                else if (IsVs3())
                {
                    // Three-player singleplayer leaves out the seat just before the player's in
                    // turn order: Blue drops Yellow, Red drops Blue, Green drops Red and Yellow
                    // drops Green.
                    if (PlayerTeam == GameRules.Team.Blue)
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = true;

                        _screenManager._profile.playerProfileObjects[3].SetActive(false);
                    }
                    else if (PlayerTeam == GameRules.Team.Red)
                    {
                        blueHasFinishedGame = true;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = false;

                        _screenManager._profile.playerProfileObjects[0].SetActive(false);
                    }
                    else if (PlayerTeam == GameRules.Team.Green)
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = true;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = false;

                        _screenManager._profile.playerProfileObjects[1].SetActive(false);
                    }
                    else
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = true;
                        yellowHasFinishedGame = false;

                        _screenManager._profile.playerProfileObjects[2].SetActive(false);
                    }
                }
                else
                {
                    // Four-player singleplayer uses every seat.
                    blueHasFinishedGame = false;
                    redHasFinishedGame = false;
                    greenHasFinishedGame = false;
                    yellowHasFinishedGame = false;
                }
            }

            else if (IsOnlineMultiplayer())
            {
                // Online play hides a fixed set of profile holders whatever team this device has:
                // 1 and 3 for two players, 3 for three.
                if(IsVs2())
                {
                    _screenManager._profile.playerProfileObjects[1].SetActive(false);
                    _screenManager._profile.playerProfileObjects[3].SetActive(false);
                }
                else if (IsVs3())
                {
                    _screenManager._profile.playerProfileObjects[3].SetActive(false);
                }
            }

            else if (IsLocalMultiplayer())
            {
                // Each local profile gets a random picture index from 0 to 17, since Next excludes
                // its upper bound.
                System.Random r1 = new System.Random();
                if (IsVs2())
                {
                    // The first two-player set seats Blue and Green with Blue to start; the other
                    // seats Red and Yellow with Red to start.
                    if (_localPvPSettings.SelectedSet == ConstDecl.TwoPlayerButton_alternative1)
                    {
                        CurrentTurn = GameRules.Team.Blue;

                        _screenManager._profile.playerProfileObjects[1].SetActive(false);
                        _screenManager.LoadProfilesIntoHolders(0, "Guest", string.Empty, _localPvPSettings.blueTeamName.text, r1.Next(0, 18), 0);
                        _screenManager._profile.playerProfileObjects[3].SetActive(false);
                        _screenManager.LoadProfilesIntoHolders(2, "Guest", string.Empty, _localPvPSettings.greenTeamName.text, r1.Next(0, 18), 0);
                    }
                    else
                    {
                        CurrentTurn = GameRules.Team.Red;

                        _screenManager._profile.playerProfileObjects[0].SetActive(false);
                        _screenManager.LoadProfilesIntoHolders(1, "Guest", string.Empty, _localPvPSettings.redTeamName.text, r1.Next(0, 18), 0);
                        _screenManager._profile.playerProfileObjects[2].SetActive(false);
                        _screenManager.LoadProfilesIntoHolders(3, "Guest", string.Empty, _localPvPSettings.yellowTeamName.text, r1.Next(0, 18), 0);
                    }
                }
                else if (IsVs3())
                {
                    // Three-player sets use names 0 to 2 for Blue, Red and Green with Blue
                    // starting, or names 3 to 5 for Red, Green and Yellow with Red starting.
                    if (_localPvPSettings.SelectSetx3 == ConstDecl.ThreePlayerButton_alternative1)
                    {
                        CurrentTurn = GameRules.Team.Blue;
                        _screenManager.LoadProfilesIntoHolders(0, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[0].text, r1.Next(0, 18), 0);
                        _screenManager.LoadProfilesIntoHolders(1, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[1].text, r1.Next(0, 18), 0);
                        _screenManager.LoadProfilesIntoHolders(2, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[2].text, r1.Next(0, 18), 0);
                        _screenManager._profile.playerProfileObjects[3].SetActive(false);
                    }
                    else
                    {
                        CurrentTurn = GameRules.Team.Red;
                        _screenManager.LoadProfilesIntoHolders(1, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[3].text, r1.Next(0, 18), 0);
                        _screenManager.LoadProfilesIntoHolders(2, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[4].text, r1.Next(0, 18), 0);
                        _screenManager.LoadProfilesIntoHolders(3, "Guest", string.Empty, _localPvPSettings.select3PlayerNames[5].text, r1.Next(0, 18), 0);
                        _screenManager._profile.playerProfileObjects[0].SetActive(false);
                    }
                }
                else
                {
                    // Four players fill every holder with the four colour names and their seat
                    // tags.
                    _screenManager.LoadOpponentProfile(0, "Guest", string.Empty, _localPvPSettings.blueTeamName.text, r1.Next(0, 18), 0, GameRules.OnlinePlayerTag.Player1);
                    _screenManager.LoadOpponentProfile(1, "Guest", string.Empty, _localPvPSettings.redTeamName.text, r1.Next(0, 18), 0, GameRules.OnlinePlayerTag.Player2);
                    _screenManager.LoadOpponentProfile(2, "Guest", string.Empty, _localPvPSettings.greenTeamName.text, r1.Next(0, 18), 0, GameRules.OnlinePlayerTag.Player3);
                    _screenManager.LoadOpponentProfile(3, "Guest", string.Empty, _localPvPSettings.yellowTeamName.text, r1.Next(0, 18), 0, GameRules.OnlinePlayerTag.Player4);
                }

                // Local matches show no gift buttons.
                for (int i = 0; i < 4; i++)
                {
                    _screenManager._profile.giftButtons[i].SetActive(false);
                }

            }
        }


        /// <summary>
        /// With the network reachable, records the online mode and asks the database for random
        /// players for this ID before setup opens; otherwise the no-internet screen is shown.
        /// </summary>
        public void StartOnlineMultiplayer()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Error. Check internet connection!");
                _screenManager.NoInternetFound();
            }
            else
            {
                Mode = GameRules.Modes.OnlineMultiplayer;
                _database.GetRandomPlayers(FBID);
                _screenManager.PreGame();
            }   
        }

        /// <summary>
        /// Starts a pass-and-play match; PreBoardInit picks the opening team before the indicator
        /// is set.
        /// </summary>
        public void LaunchLocalMultiplayerGame()
        {
            PreBoardInit();
            _board.StartGame();
            _screenManager.StartLocalMultiplayerMatch();
            SetTurnIndicator();  
        }

        public void StartLocalMultiplayer()
        {
            Mode = GameRules.Modes.LocalMultiplayer;
            _screenManager.PreGame();
        }

        /// <summary>
        /// Private rooms need the network too; the room itself is made after the player count is
        /// chosen, through VersusSelected.
        /// </summary>
        public void StartPrivateRoom()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Error. Check internet connection!");
                _screenManager.NoInternetFound();
            }
            else
            {
                Mode = GameRules.Modes.PrivateOnlineMultiplayer;
                _screenManager.PreGame();
            }          
        }

        /// <summary>
        /// Shows the online match screen, then connects to Photon.
        /// </summary>
        public void FindMatch()
        {
            
            _screenManager.StartOnlineMultiplayerMatch();
            _photon.Connect();
        }

        /// <summary>
        /// Starts a public or private online match. Coins for the selected room are taken only in
        /// public matches, and the clock is refilled and roundStarted set so Update begins timing
        /// turns.
        /// </summary>
        public void MatchFound()
        {
            PreBoardInit();
            if (Mode == GameRules.Modes.OnlineMultiplayer)
            {
                _stats.DeductCoins(selectedOnlineRoom);
            }
            _board.StartGame();
            if (Mode == GameRules.Modes.OnlineMultiplayer)
            {
                _screenManager.OnlineMultiplayerMatch();
            }
            else
            {
                _screenManager.PrivateMultiplayerMatch();
            }
            // Only a Blue player's dice stays lit at the start.
            if (PlayerTeam != GameRules.Team.Blue)
            {
                _board.DimDice();
            }

            onlineTimer = 30;
            roundStarted = true;
        }

        /// <summary>
        /// Loads the local team's pieces from the board.
        /// </summary>
        public void FetchPlayerPieces()
        {
            playerPieces = _board.FetchPieces();
        }

        /// <summary>
        /// Loads the pieces for the team rolling this turn, used in local multiplayer.
        /// </summary>
        public void FetchPiecesThisRound()
        {
            playerPieces = _board.FetchRoundPieces();
        }

        

        /// <summary>
        /// When the team to move has cheats on, its cheat roll replaces the value already in
        /// GameRules.diceValue; cheat entries are indexed 0 Blue to 3 Yellow.
        /// </summary>
        void CheatRollChecker()
        {
            if (IsBlueTurn())
            {
                if (_cheats.Team[0].IsCheatOn())
                {
                    GameRules.diceValue = _cheats.Team[0].CheatRoll();
                }
            }
            else if (IsRedTurn())
            {
                if (_cheats.Team[1].IsCheatOn())
                {
                    GameRules.diceValue = _cheats.Team[1].CheatRoll();
                }
            }
            else if (IsGreenTurn())
            {
                if (_cheats.Team[2].IsCheatOn())
                {
                    GameRules.diceValue = _cheats.Team[2].CheatRoll();
                }
            }
            else
            {
                if (_cheats.Team[3].IsCheatOn())
                {
                    GameRules.diceValue = _cheats.Team[3].CheatRoll();
                }
            }
        }

        /// <summary>
        /// True when the team to move has an awake piece past index 50 that the moves manager
        /// reports as not houseable; the loop returns at the first such piece. OnRollDice uses this
        /// to turn high draws into small rolls.
        /// </summary>
        bool IsNearHome()
        {
            if(IsBlueTurn())
            {
                int blueCount = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (_board.bluePieces[i].IsAwake() && _board.bluePieces[i].GetIndex() > 50 && this._moves.IsNotHouseablePiece(_board.bluePieces[i]))
                    {
                        blueCount++;
                    }

                    if(blueCount>0)
                    {
                        return true;
                    }
                }
            }
            else if(IsRedTurn())
            {
                int redCount = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (_board.redPieces[i].IsAwake() && _board.redPieces[i].GetIndex() > 50 && this._moves.IsNotHouseablePiece(_board.redPieces[i]))
                    {
                        redCount++;
                    }
                    if (redCount > 0)
                    {
                        return true;
                    }
                }
            }
            else if (IsGreenTurn())
            {
                int greenCount = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (_board.greenPieces[i].IsAwake() && _board.greenPieces[i].GetIndex() > 50 && this._moves.IsNotHouseablePiece(_board.greenPieces[i]))
                    {
                        greenCount++;
                    }
                    if (greenCount > 0)
                    {
                        return true;
                    }
                }
            }
            else if (IsYellowTurn())
            {
                int yellowCount = 0;
                for (int i = 0; i < 4; i++)
                {
                    if (_board.yellowPieces[i].IsAwake() && _board.yellowPieces[i].GetIndex() > 50 && this._moves.IsNotHouseablePiece(_board.yellowPieces[i]))
                    {
                        yellowCount++;
                    }
                    if (yellowCount > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Produces a roll in GameRules.diceValue, applies cheats and the triple-six rule, records
        /// roll history, broadcasts bot rolls online and starts the dice animation for the team to
        /// move. The guard against a second roll applies only on the local player's turn.
        /// </summary>
        public void OnRollDice()
        {
            if(IsPlayerTurn())
            {
                if (hasRolledThisRound == true)
                {
                    return;
                }
            }
            GameRules.diceValue = 5;
            hasRolledThisRound = true;
            _board.DisableRollButtonChanges();

            //Random Roll
            r = new System.Random();
            // Next excludes its upper bound, so the draw is 1 to 10; draws of 1 to 6 are kept as
            // rolled.
            GameRules.diceValue = r.Next(1, 11);

            // Near home, even draws 8 and 10 become 1 and odd draws 7 and 9 become 2, giving 1 and
            // 2 three chances in ten each. Otherwise a draw of 7 to 10 becomes 6, so 6 comes up
            // five times in ten.
            if (GameRules.diceValue > 6)
            {
                if (IsNearHome())
                {
                    if (GameRules.diceValue % 2 == 0)
                    {
                        GameRules.diceValue = 1;
                    }
                    else
                    {
                        GameRules.diceValue = 2;
                    }
                }
                else
                {
                    GameRules.diceValue = 6;
                    if (GameRules.diceValue % 2 == 0)
                    {
                        GameRules.diceValue = 6;
                    }
                    else
                    {
                        GameRules.diceValue = r.Next(1, 5);
                    }
                }
            }

            // Cheats run after the random roll, so a cheat value replaces it, but the triple-six
            // check below still applies to it.
            CheatRollChecker();

            // If the same team rolled the last two times, both 6, a third 6 is redrawn as 1 to 4.
            // Example: Red rolls 6, then 6, then draws 6; both history teams and CurrentTurn are
            // Red, so the value becomes r.Next(1, 5).
            if ((previous2Team == previous1Team) && (previous1Team == CurrentTurn))
            {
                if (previous2Roll == 6)
                {
                    if (previous1Roll == 6 && GameRules.diceValue == 6)
                    {
                        GameRules.diceValue = r.Next(1, 5);
                    }
                }
            }

            // The history shifts only after the check, so it records the final value, including
            // any cheat or redraw.
            previous2Team = previous1Team;
            previous1Team = CurrentTurn;

            previous2Roll = previous1Roll;
            previous1Roll = GameRules.diceValue;
            

            // Marks the coming move as made on this device.
            if (IsOnlineMultiplayer())
            {
                _moves.isLocalPlayerMove = true;
            }

            if(IsLocalMultiplayer())
            {
                _board.TurnIndicatorChange(-1);
            }
            int index = -1;
            if(IsBlueTurn())
            {
                index = 0;
            }
            else if(IsRedTurn())
            {
                index = 1;
            }
            else if(IsGreenTurn())
            {
                // The master client plays bot seats, so it sends a bot's roll straight away;
                // DiceRolled skips these seats so the roll is not sent twice.
                if(greenIsFake==true && PhotonNetwork.isMasterClient && IsOnlineMultiplayer())
                {
                    _photon.photonView.RPC("OnRollDice", PhotonTargets.Others, GameRules.diceValue,OnlineTag,CurrentTurn);
                }
                index = 2;
            }
            else if(IsYellowTurn())
            {
                if (yellowIsFake == true && PhotonNetwork.isMasterClient && IsOnlineMultiplayer())
                {
                    _photon.photonView.RPC("OnRollDice", PhotonTargets.Others, GameRules.diceValue,OnlineTag,CurrentTurn);
                }
                index = 3;
            }
            // Label and animation use the same colour index as the turn sprites.
            _board.rollValueLabel[index].text = string.Empty + GameRules.diceValue;
            _board.AnimateDice(index, true, GameRules.diceValue);
        }

        /// <summary>
        /// Runs once a roll is ready: online it sends the roll to the other devices unless the team
        /// is a bot, whose roll OnRollDice already sent; in local multiplayer it hands the device
        /// to the rolling team; then it asks the moves manager to automate the move.
        /// </summary>
        public void DiceRolled()
        {
            // Without a roll this round there is nothing to play.
            if(hasRolledThisRound==false)
            {
                return;
            }
            if (IsOnlineMultiplayer())
            {
                if(IsGreenTurn()==false || greenIsFake==false)
                {
                    if (IsYellowTurn()==false || yellowIsFake == false)
                    {
                        _photon.photonView.RPC("OnRollDice", PhotonTargets.Others, GameRules.diceValue, OnlineTag, CurrentTurn);
                    }
                }
                
            }
            
            if(IsLocalMultiplayer())
            {
                // Local multiplayer has one device for all teams, so the roller becomes the player
                // and its pieces are loaded for this turn.
                PlayerTeam = CurrentTurn;
                FetchPiecesThisRound();
            }

            _moves.AutomatePlayersMove();
        }

        /// <summary>
        /// Counts awake pieces among the four in playerPieces.
        /// </summary>
        int NumberOfAwakePieces()
        {
            int awakeCount = 0;
            for (int i = 0; i < 4; i++)
            {
                if (playerPieces[i].IsAwake())
                {
                    awakeCount++;
                }
            }
            return awakeCount;
        }

        /// <summary>
        /// Plays the piece chosen for the team in CurrentTurn. It needs a roll this round and no
        /// earlier play this round; a third 6 in singleplayer goes to the AI's no-move handling
        /// instead.
        /// </summary>
        public void OnPiecePlayed(int pieceID)
        {
            
            if(hasRolledThisRound==false)
            {
                return;
            }
            if(hasPlayedThisRound==true)
            {
                return;
            }

            // With sixCounter at 2, this 6 is the third in a row.
            if(sixCounter==2 && GameRules.diceValue==6 && IsSingleplayer())
            {
                _AI.CallNoPossibleMoves();
                return;
            }

            _board.DimDice();

            // Set before the move starts, so a repeated tap during the move is ignored.
            hasPlayedThisRound = true;

            // pieceID picks one of the team's pieces; index is that piece's current position on
            // its path.
            int index = 0;
            GameObject piece = null;
            Transform pieceTransform=null;
            PieceManager pieceManager = null;
            if (IsBlueTurn())
            {
                pieceManager = _board.bluePieces[pieceID];
                index = pieceManager.GetIndex();
                piece = _board.bluePieceObjects[pieceID];
            }
            else if (IsRedTurn())
            {
                pieceManager = _board.redPieces[pieceID];
                index = pieceManager.GetIndex();
                piece = _board.redPieceObjects[pieceID];
            }
            else if (IsGreenTurn())
            {
                pieceManager = _board.greenPieces[pieceID];
                index = pieceManager.GetIndex();
                piece = _board.greenPieceObjects[pieceID];
            }
            else
            {
                pieceManager = _board.yellowPieces[pieceID];
                index = pieceManager.GetIndex();
                piece = _board.yellowPieceObjects[pieceID];
            }
            pieceTransform = piece.transform;

            _screenManager.TurnOffIndicators();
            // Indicators go off before the move is calculated.
            _moves.CalculateMoves(index, piece, pieceTransform, pieceManager);
        }

        string PrintTeam()
        {
            return CurrentTurn.ToString();
        }

        /// <summary>
        /// Starts the local player's turn: clears the move and roll flags, re-enables the roll
        /// button and moves the turn indicator.
        /// </summary>
        void OnPlayerMove()
        {
            _moves.isLocalPlayerMove = false;
            hasRolledThisRound = false;
            hasPlayedThisRound = false;
            _board.EnableRollButtonChanges();
            SetTurnIndicator();
        }

        /// <summary>
        /// Ends a move. A 6 keeps the turn with the same team until two bonus rolls have been used;
        /// any other value, or a third 6, passes it on through the matching PostXTeamTurn. Online
        /// and fake matches refill the 30-second clock here. Nothing happens once GameOver is set.
        /// </summary>
        public void PostMove()
        {
            if (GameOver == true)
            {
                return;
            }

            hasRolledThisRound = false;

            if (IsOnlineMultiplayer()||(_screenManager.fakeMultiplayer==true))
            {
                onlineTimer = 30;
                roundStarted = true;
            }
            
            // A six flagged by isOther6 restarts the count and is not added to it below.
            if (isOther6)
            {
                sixCounter = 0;
            }

            // Example: sixCounter 0 and a 6 keeps the turn with the counter at 1; another 6 keeps
            // it at 2; a third 6 finds the counter not below 2, so it resets and play passes to
            // Red.
            if(IsBlueTurn()==true)
            {
                if(IsA6()==true)
                {
                    if (sixCounter < 2)
                    {
                        if (isOther6 == false)
                        {
                            sixCounter++;
                        }
                        isTweening = false;
                        hasRolledThisRound = false;

                        // On a bonus roll the local player gets the button back; offline,
                        // OnBlueTeamTurn restarts Blue, with an AI roll in singleplayer or the
                        // button in local play; online, a Blue that is not on this device is not
                        // restarted here.
                        if (IsPlayerTurn())
                        {
                            OnPlayerMove();
                        }
                        else if (!IsOnlineMultiplayer())
                        {
                            OnBlueTeamTurn();
                        }
                    }
                    else
                    {
                        sixCounter = 0;

                        PostBlueTeamTurn();
                    }
                }
                else
                {
                    sixCounter = 0;

                    PostBlueTeamTurn();
                }
            }
            
            else if (IsRedTurn() == true)
            {
                if (IsA6() == true)
                {
                    if (sixCounter < 2)
                    {
                        if (isOther6 == false)
                        {
                            sixCounter++;
                        }
                        isTweening = false;
                        hasRolledThisRound = false;

                        if (IsPlayerTurn())
                        {
                            OnPlayerMove();
                        }
                        else if (!IsOnlineMultiplayer())
                        {
                            OnRedTeamTurn();
                        }
                    }
                    else
                    {
                        sixCounter = 0;
                        PostRedTeamTurn();
                    }
                }
                else
                {
                    sixCounter = 0;
                    PostRedTeamTurn();
                }
            }
            else if (IsGreenTurn() == true)
            {
                if (IsA6() == true)
                {
                    if (sixCounter < 2)
                    {
                        if (isOther6 == false)
                        {
                            sixCounter++;
                        }
                        isTweening = false;
                        hasRolledThisRound = false;

                        if (IsPlayerTurn())
                        {
                            OnPlayerMove();
                        }
                        else if (!IsOnlineMultiplayer() || ((IsOnlineMultiplayer() && greenIsFake==true)&&PhotonNetwork.isMasterClient))
                        {
                            // Green may also be a bot, which only the master client plays as an
                            // AI.
                            OnGreenTeamTurn();
                        }
                    }
                    else
                    {
                        sixCounter = 0;

                        PostGreenTeamTurn();
                    }
                }
                else
                {
                    sixCounter = 0;

                    PostGreenTeamTurn();
                }
            }
            else if (IsYellowTurn() == true)
            {
                if (IsA6() == true)
                {
                    if (sixCounter < 2)
                    {
                        if (isOther6 == false)
                        {
                            sixCounter++;
                        }
                        isTweening = false;
                        hasRolledThisRound = false;

                        if (IsPlayerTurn())
                        {
                            OnPlayerMove();
                        }
                        else if (!IsOnlineMultiplayer() || ((IsOnlineMultiplayer() && yellowIsFake == true) && PhotonNetwork.isMasterClient))
                        {
                            OnYellowTeamTurn();
                        }
                    }
                    else
                    {
                        sixCounter = 0;

                        PostYellowTeamTurn();
                    }
                }
                else
                {
                    sixCounter = 0;

                    PostYellowTeamTurn();
                }
            }
            // isOther6 lasts for one PostMove only.
            isOther6 = false;
        }

        void EnablePlayerRoll()
        {
            _board.EnableRollButtonChanges();
        }

        /// <summary>
        /// Starts Blue's turn: local multiplayer enables the button, singleplayer has the AI roll
        /// and move or enables the button for the player, and online only the local player's turn
        /// is started. Blue's indicator is lit last.
        /// </summary>
        void OnBlueTeamTurn()
        {
            
            hasRolledThisRound = false;
            hasPlayedThisRound = false;
            if (IsLocalMultiplayer())
            {
                EnablePlayerRoll();
            }
            else if(IsSingleplayer())
            {
                if (!IsPlayerTurn())
                {
                    // The roll comes before OnAIMove so the AI chooses with the new dice value.
                    OnRollDice();
                    _AI.OnAIMove(GameRules.Team.Blue);
                }
					            
                else
                {
                    EnablePlayerRoll();
                }
            }
            else if(IsOnlineMultiplayer())
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
            }
            for (int i = 0; i < 4; i++)
            {
                if (i == 0)
                {
                    _board.playerTurnIndicators[i].SetActive(true);
                    _board.playerTurnTweeners[i].StartColorTween();
                }
                else
                {
                    _board.playerTurnIndicators[i].SetActive(false);
                }
            }
        }  

        /// <summary>
        /// Hands the turn from Blue to Red. A finished Red is skipped by calling PostRedTeamTurn,
        /// so the calls go on round the table until they reach a team whose finished flag is false.
        /// </summary>
        void PostBlueTeamTurn()
        {
            CurrentTurn = GameRules.Team.Red;
            sixCounter = 0;

            SetTurnIndicator();

            // regionColors use the same 0 Blue to 3 Yellow order as the turn sprites.
            _board.turnIndicatorSprite.color = _board.regionColors[1];

            if (redHasFinishedGame == false)
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
                else if (!IsOnlineMultiplayer())
                {
                    // Offline, Red is started here; online, nothing starts for a Red that is not
                    // this device's team.
                    OnRedTeamTurn();
                }
            }
            else
            {
                PostRedTeamTurn();
            }
        }

        /// <summary>
        /// Starts Red's turn the same way OnBlueTeamTurn starts Blue's, but leaves
        /// hasRolledThisRound as it is.
        /// </summary>
        void OnRedTeamTurn()
        {
            
            hasPlayedThisRound = false;
            if (IsLocalMultiplayer())
            {
                EnablePlayerRoll();
            }
            else if (IsSingleplayer())
            {
                if (!IsPlayerTurn())
                {
                    OnRollDice();                 
                    _AI.OnAIMove(GameRules.Team.Red);
                }
                else
                {
                    EnablePlayerRoll();
                }
            }
            else if (IsOnlineMultiplayer())
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
            }
            for (int i = 0; i < 4; i++)
            {
                if (i == 1)
                {
                    _board.playerTurnIndicators[i].SetActive(true);
                    _board.playerTurnTweeners[i].StartColorTween();
                }
                else
                {
                    _board.playerTurnIndicators[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Passes the turn from Red to Green; online, the master client also starts Green when
        /// Green is a bot.
        /// </summary>
        void PostRedTeamTurn()
        {
            CurrentTurn = GameRules.Team.Green;
            sixCounter = 0;

            SetTurnIndicator();

            _board.turnIndicatorSprite.color = _board.regionColors[2];

            if (greenHasFinishedGame == false)
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
                else if (!IsOnlineMultiplayer() || ((IsOnlineMultiplayer() && greenIsFake == true)&& PhotonNetwork.isMasterClient))
                {
                    OnGreenTeamTurn();
                }
            }
            else
            {
                PostGreenTeamTurn();
            }
        }

        /// <summary>
        /// Starts Green's turn; online, the master client plays Green as an AI when it is a bot.
        /// </summary>
        void OnGreenTeamTurn()
        {
           
            hasPlayedThisRound = false;
            if (IsLocalMultiplayer())
            {
                EnablePlayerRoll();
            }
            else if(IsSingleplayer()||(IsOnlineMultiplayer()&&greenIsFake==true &&PhotonNetwork.isMasterClient))
            {
                if (!IsPlayerTurn())
                {
                    OnRollDice();
                    _AI.OnAIMove(GameRules.Team.Green);
                }
                else
                {
                    EnablePlayerRoll();
                }
            }
            else if (IsOnlineMultiplayer())
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
            }
            for (int i = 0; i < 4; i++)
            {
                if (i == 2)
                {
                    _board.playerTurnIndicators[i].SetActive(true);
                    _board.playerTurnTweeners[i].StartColorTween();
                }
                else
                {
                    _board.playerTurnIndicators[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Passes the turn from Green to Yellow, starting a bot Yellow on the master client.
        /// </summary>
        void PostGreenTeamTurn()
        {
            CurrentTurn = GameRules.Team.Yellow;
            sixCounter = 0;

            SetTurnIndicator();

            _board.turnIndicatorSprite.color = _board.regionColors[3];

            if (yellowHasFinishedGame == false)
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
                else if (!IsOnlineMultiplayer() || (IsOnlineMultiplayer()&&PhotonNetwork.isMasterClient&&yellowIsFake == true))
                {
                    OnYellowTeamTurn();
                }
            }
            else
            {
                PostYellowTeamTurn();
            }
        }

        /// <summary>
        /// Starts Yellow's turn, with the master client playing it as an AI online when Yellow is a
        /// bot.
        /// </summary>
        void OnYellowTeamTurn()
        {
            
            hasPlayedThisRound = false;
            if (IsLocalMultiplayer())
            {
                EnablePlayerRoll();
            }
            else if(IsSingleplayer()||(IsOnlineMultiplayer()&&yellowIsFake==true && PhotonNetwork.isMasterClient))
            {
                if (!IsPlayerTurn())
                {
                    OnRollDice();
                    _AI.OnAIMove(GameRules.Team.Yellow);
                }
                else
                {
                    EnablePlayerRoll();
                }
            }
            else if (IsOnlineMultiplayer())
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
            }
            for (int i = 0; i < 4; i++)
            {
                if (i == 3)
                {
                    _board.playerTurnIndicators[i].SetActive(true);
                    _board.playerTurnTweeners[i].StartColorTween();
                }
                else
                {
                    _board.playerTurnIndicators[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Closes the cycle by passing from Yellow back to Blue, skipping a finished Blue through
        /// PostBlueTeamTurn.
        /// </summary>
        void PostYellowTeamTurn()
        {
            CurrentTurn = GameRules.Team.Blue;
            sixCounter = 0;

            SetTurnIndicator();

            _board.turnIndicatorSprite.color = _board.regionColors[0];

            
            if(blueHasFinishedGame==false)
            {
                if (IsPlayerTurn())
                {
                    OnPlayerMove();
                }
                else if (!IsOnlineMultiplayer())
                {
                    OnBlueTeamTurn();
                }
            }
            else
            {
                PostBlueTeamTurn();
            }
        }

        /// <summary>
        /// True when the team in CurrentTurn is controlled on this device.
        /// </summary>
        public bool IsPlayerTurn()
        {
            if(CurrentTurn==PlayerTeam)
            {
                return true;
            }
            return false;
        }

        public bool IsBlueTurn()
        {
            if(CurrentTurn==GameRules.Team.Blue)
            {
                return true;
            }

            return false;
        }

        public bool IsRedTurn()
        {
            if(CurrentTurn==GameRules.Team.Red)
            {
                return true;
            }
            return false;
        }

        public bool IsGreenTurn()
        {
            if (CurrentTurn == GameRules.Team.Green)
            {
                return true;
            }
            return false;
        }

        public bool IsYellowTurn()
        {
            if (CurrentTurn == GameRules.Team.Yellow)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Toggles the cheat panel. Closing it while the AI cheat mark is set, on a turn other than
        /// Blue's and after a roll, clears the mark and ends that turn through PostMove.
        /// </summary>
        public void OnCheatToggle()
        {
            if(isCheatWindowOpen==true)
            {
                isCheatWindowOpen = false;
                cheatUI.SetActive(false);
                if(_AI.hasCheatEnabled==true && !IsBlueTurn() && hasRolledThisRound==true)
                {
                    _AI.hasCheatEnabled = false;
                    PostMove();
                }
            }
            else
            {
                isCheatWindowOpen = true;
                cheatUI.SetActive(true);
                
            }
        }

        /// <summary>
        /// Removes a departed team: shows its region marker, destroys its pieces and rescales what
        /// is left on their tiles, counts it out, and ends the current turn where needed so play
        /// continues.
        /// </summary>
        public void OnQuit(GameRules.Team playerQuitTeam)
        {
            PieceManager[] pieces = null;
            if (playerQuitTeam == GameRules.Team.Blue)
            {
                // Child 0 of a region marker shows a departure, child 1 a finish (see OnWin).
                _board.regionWinnerIndicator[0].SetActive(true);
                _board.regionWinnerIndicator[0].transform.GetChild(0).gameObject.SetActive(true);
                pieces = _board.bluePieces;
            }
            else if (playerQuitTeam == GameRules.Team.Red)
            {
                _board.regionWinnerIndicator[1].SetActive(true);
                _board.regionWinnerIndicator[1].transform.GetChild(0).gameObject.SetActive(true);
                pieces = _board.redPieces;
            }
            else if (playerQuitTeam == GameRules.Team.Green)
            {
                _board.regionWinnerIndicator[2].SetActive(true);
                _board.regionWinnerIndicator[2].transform.GetChild(0).gameObject.SetActive(true);
                pieces = _board.greenPieces;
            }
            else
            {
                _board.regionWinnerIndicator[3].SetActive(true);
                _board.regionWinnerIndicator[3].transform.GetChild(0).gameObject.SetActive(true);
                pieces = _board.yellowPieces;
            }

            for (int i = 0; i < 4; i++)
            {
                TileManager tile = pieces[i].currentTileParent;
                Destroy(pieces[i].gameObject);

                // A piece that was not on a tile leaves nothing to rescale.
                if (tile != null)
                {
                    int childCount = tile.tileContentParent.childCount;
                    Vector3 scaleToApply = Vector3.zero;
                    // Remaining occupants are sized by crowding: one piece at full size, two at
                    // 0.75, three or more at 0.5.
                    if (childCount == 1)
                    {
                        scaleToApply = new Vector3(1, 1, 1);
                    }
                    else if (childCount == 2)
                    {
                        scaleToApply = new Vector3(0.75f, 0.75f, 1);
                    }
                    else
                    {
                        scaleToApply = new Vector3(.5f, .5f, 1);
                    }
                    for (int j = 0; j < childCount; j++)
                    {
                        tile.tileContentParent.GetChild(j).localScale = scaleToApply;
                    }
                    tile.tileContentGrid.enabled = true;
                }
            }

            // Departures count in gameFinished; once only the local team remains, three departures
            // in four-player or two in three-player, it is declared the winner. Example
            // four-player: the third departure makes gameFinished 3, and OnWin(PlayerTeam) sees 3
            // <= 3, records the place and completes the match.
            if(IsVs4())
            {
                gameFinished += 1;
                if (gameFinished == 3)
                {
                    causeofDC = true;
                    OnWin(PlayerTeam);
                }
            }
            else if(IsVs3())
            {
                gameFinished += 1;
                if (gameFinished == 2)
                {
                    causeofDC = true;
                    OnWin(PlayerTeam);
                }
            }
            else
            {
                // In two-player play the remaining seat is the other of Blue and Green, so it wins
                // at once.
                causeofDC = true;
                if (playerQuitTeam == GameRules.Team.Blue)
                {
                    OnWin(GameRules.Team.Green);
                }
                else
                {
                    OnWin(GameRules.Team.Blue);
                }
            }

            // If the departed team held the turn, the master client ends that turn for everyone;
            // peers are sent a roll of 5, which is not a 6, so none of them grants a bonus roll.
            if (CurrentTurn == playerQuitTeam)
            {
                if (PhotonNetwork.isMasterClient)
                {
                    Debug.Log("Master client call recieved :" + playerQuitTeam.ToString());
                    if (GameRules.diceValue == 6)
                    {
                        GameRules.diceValue = 7;
                    }
                    _photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, playerQuitTeam, 5);
                    PostMove();
                }
            }
            else
            {
                // When Blue leaves with bots in the match, the master client ends the current turn
                // and, if that hands the turn to Blue, ends Blue's turn as well so play does not
                // rest on the departed seat.
                if (playerQuitTeam == GameRules.Team.Blue)
                {
                    if (greenIsFake == true || yellowIsFake == true)
                    {
                        if (GameRules.diceValue == 6)
                        {
                            GameRules.diceValue = 7;
                        }
                        if (PhotonNetwork.isMasterClient)
                        {
                            _photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, CurrentTurn, 5);
                            PostMove();
                            if (IsBlueTurn())
                            {
                                _photon.photonView.RPC("OnPostMove", PhotonTargets.Others, OnlineTag, GameRules.Team.Blue, 5);
                                PostMove();
                            }
                        }
                    }
                }
            }
          

        }

        /// <summary>
        /// Records a team's finish and decides whether the match ends. Finishes are only recorded
        /// while gameFinished is at most gameNotOverStatus.
        /// </summary>
        public void OnWin(GameRules.Team winningTeam)
        {
            // gameNotOverStatus is the count of teams out that ends a match: 1 in two-player, 2 in
            // three-player, 3 in four-player.
            int  gameNotOverStatus= -1;
            if(IsVs2())
            {
                gameNotOverStatus = 1;
            }
            else if (IsVs3())
            {
                gameNotOverStatus = 2;
            }
            else
            {
                gameNotOverStatus = 3;
            }

            if(gameFinished <= gameNotOverStatus)
            {

                // Example four-player: the first finish fills firstWinner and makes winnerCount
                // and gameFinished 1; the match only completes once gameFinished reaches 3, unless
                // an earlier rule below ends it for the local player.
                if(winnerCount==0)
                {
                    firstWinner = winningTeam;
                }
                else if(winnerCount==1)
                {
                    secondWinner = winningTeam;
                }
                else
                {
                    thirdWinner = winningTeam;
                }
                // winnerCount picks the next place, while gameFinished also counts departures,
                // which is why completion compares gameFinished rather than winnerCount.
                winnerCount++;
                gameFinished++;

                // The finisher gets no bonus roll: a 6 is changed to 7, so the PostMove that ends
                // the move (on every device, online) passes its turn on once.
                if (GameRules.diceValue == 6)
                {
                    GameRules.diceValue = 7;
                }
                switch (winningTeam)
                {
                    case GameRules.Team.Blue:
                        blueHasFinishedGame = true;
                        _board.regionWinnerIndicator[0].SetActive(true);
                        _board.regionWinnerIndicator[0].transform.GetChild(1).gameObject.SetActive(true);
                        break;
                    case GameRules.Team.Red:
                        redHasFinishedGame = true;
                        _board.regionWinnerIndicator[1].SetActive(true);
                        _board.regionWinnerIndicator[1].transform.GetChild(1).gameObject.SetActive(true);
                        break;
                    case GameRules.Team.Green:
                        greenHasFinishedGame = true;
                        _board.regionWinnerIndicator[2].SetActive(true);
                        _board.regionWinnerIndicator[2].transform.GetChild(1).gameObject.SetActive(true);
                        break;
                    case GameRules.Team.Yellow:
                        yellowHasFinishedGame = true;
                        _board.regionWinnerIndicator[3].SetActive(true);
                        _board.regionWinnerIndicator[3].transform.GetChild(1).gameObject.SetActive(true);
                        break;
                    default:
                        break;
                }

                // Online, the local player's own finish ends its match at once; otherwise the
                // match ends when enough teams are out, or in singleplayer as soon as the player
                // holds a place. The End-screen check keeps a finished match from completing a
                // second time.
                if (IsOnlineMultiplayer() && winningTeam == PlayerTeam && _screenManager.CurrentScreen != ScreenManager.Screen.End)
                {
                    OnGameComplete();
                }
                else if (gameFinished >= gameNotOverStatus || (IsSingleplayer() && (firstWinner == PlayerTeam || secondWinner == PlayerTeam || thirdWinner == PlayerTeam) && _screenManager.CurrentScreen != ScreenManager.Screen.End))
                {
                    OnGameComplete();
                }
            }
        }

        /// <summary>
        /// Ends the match and shows the result. Position is 0-based, 0 for first place; each place
        /// earns coins through the stats manager, with separate award methods for singleplayer and
        /// for online or fake matches, while local play only lists the winners.
        /// </summary>
        public void OnGameComplete()
        {
            GameOver = true;
            int position = -1;
            int earnedCoins = 0;
            isGameComplete = true;
            // A fake match runs in Singleplayer mode, so the fakeMultiplayer check sends it to the
            // online rewards below.
            if (IsSingleplayer()&&_screenManager.fakeMultiplayer==false)
            {
                if(IsVs4())
                {
                    if (firstWinner == PlayerTeam)
                    {
                        position = 0;
                        earnedCoins = _stats.SingleplayerWin(1);
                    }
                    else if (secondWinner == PlayerTeam)
                    {
                        position = 1;
                        earnedCoins = _stats.SingleplayerWin(2);
                    }
                    else if (thirdWinner == PlayerTeam)
                    {
                        position = 2;
                        earnedCoins = _stats.SingleplayerWin(3);
                    }    
                    else
                    {
                        position = 3;
                        earnedCoins = _stats.SingleplayerLose();
                    }
                }

                else if (IsVs3())
                {
                    if (firstWinner == PlayerTeam)
                    {
                        position = 0;
                        earnedCoins = _stats.SingleplayerWin(1);
                    }
                    else if (secondWinner == PlayerTeam)
                    {
                        position = 1;
                        earnedCoins = _stats.SingleplayerWin(2);
                    }
                    else
                    {
                        position = 2;
                        earnedCoins = _stats.SingleplayerLose();
                    }
                }

                else
                {
                    if (firstWinner == PlayerTeam)
                    {
                        position = 0;
                        earnedCoins = _stats.SingleplayerWin(1);
                    }
                    else
                    {
                        position = 1;
                        earnedCoins = _stats.SingleplayerLose();
                    }
                }
                _screenManager.GameComplete(position, earnedCoins);
            }
            else if (IsOnlineMultiplayer() || (_screenManager.fakeMultiplayer == true))
            {

                if (IsVs4())
                {
                    if (firstWinner == PlayerTeam)
                    {
                        position = 0;
                        earnedCoins = _stats.MultiplayerWin(1, selectedOnlineRoom);
                    }
                    else if (secondWinner == PlayerTeam)
                    {
                        position = 1;
                        earnedCoins = _stats.MultiplayerWin(2, selectedOnlineRoom);
                    }
                    else if (thirdWinner == PlayerTeam)
                    {
                        position = 2;
                        earnedCoins = _stats.MultiplayerWin(3, selectedOnlineRoom);
                    }
                    else
                    {
                        position = 3;
                        earnedCoins = _stats.MultiplayerLose();
                    }
                }

                else if (IsVs3())
                {
                    if (firstWinner == PlayerTeam)
                    {
                        position = 0;
                        earnedCoins = _stats.MultiplayerWin(1, selectedOnlineRoom);
                    }
                    else if (secondWinner == PlayerTeam)
                    {
                        position = 1;
                        earnedCoins = _stats.MultiplayerWin(2, selectedOnlineRoom);
                    }
                    else
                    {
                        position = 2;
                        earnedCoins = _stats.MultiplayerLose();
                    }
                }

                else
                {
                    if (firstWinner == PlayerTeam)
                    {
                        position = 0;
                        earnedCoins = _stats.MultiplayerWin(1, selectedOnlineRoom);
                    }
                    else
                    {
                        position = 1;
                        earnedCoins = _stats.MultiplayerLose();
                    }
                }
                _screenManager.GameComplete(position, earnedCoins);
            }
            else if (IsLocalMultiplayer())
            {

                _screenManager.LocalMultiplayerEnded(firstWinner, secondWinner, thirdWinner);
            }
        }

        /// <summary>
        /// Drops Photon and reloads scene 0, rebuilding all state in this component.
        /// </summary>
        public void OnReplayGame()
        {
            PhotonNetwork.Disconnect();
            Application.LoadLevel(0);
        }

        /// <summary>
        /// Records a loss before leaving the match.
        /// </summary>
        public void OnAbandonGame()
        {
            _stats.MultiplayerLose();
            OnReplayGame();
        }

        /// <summary>
        /// Waits for any move tween and dice roll to finish, checking every 0.1 seconds, then
        /// pauses 3 seconds before rebuilding the board.
        /// </summary>
        IEnumerator ResetGameRoutine()
        {
            while(isTweening||_board.isRolling)
            {
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(3);
            TriggerResetGame();
        }

        /// <summary>
        /// Rebuilds the match in place: stops running moves, resets the board, the winners and the
        /// six state, restores the finished flags for absent seats by mode, relaunches, then clears
        /// dice and scores. GameOver is lowered last, so no turn logic runs on a half-reset board.
        /// </summary>
        void TriggerResetGame()
        {
            isResetGame = true;
            _screenManager.CurrentScreen = ScreenManager.Screen.Game;

            _moves.StopPerformMoves();

            _board.ResetGame();
            winnerCount = 0;
            gameFinished = 0;
            firstWinner = secondWinner = thirdWinner = GameRules.Team.None;
            blueHouses = 0; redHouses = 0; greenHouses = 0; yellowHouses = 0;
            sixCounter = 0;
            isOther6 = false;

            // These flags repeat the seat rules of PreBoardInit, so absent seats stay skipped
            // after a reset.
            if (IsSingleplayer())
            {
                if(IsVs2())
                {
                    if ((PlayerTeam == GameRules.Team.Blue) || (PlayerTeam == GameRules.Team.Green))
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = true;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = true;
                    }
                    else
                    {
                        blueHasFinishedGame = true;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = true;
                        yellowHasFinishedGame = false;
                    }
                }
                else if(IsVs3())
                {
                    if (PlayerTeam == GameRules.Team.Blue)
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = true;
                    }
                    else if (PlayerTeam == GameRules.Team.Red)
                    {
                        blueHasFinishedGame = true;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = false;
                    }
                    else if (PlayerTeam == GameRules.Team.Green)
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = true;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = false;
                    }
                    else
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = true;
                        yellowHasFinishedGame = false;
                    }
                }
                else
                {
                    blueHasFinishedGame = false;
                    redHasFinishedGame = false;
                    greenHasFinishedGame = false;
                    yellowHasFinishedGame = false;
                }
            }
            else if (IsLocalMultiplayer())
            {
				// Local seats follow the selected two- or three-player set, matching the teams
				// PreBoardInit loads for that set.
				if (Versus == GameRules.Versus.Vs2) {
                    if (_localPvPSettings.SelectedSet == ConstDecl.TwoPlayerButton_alternative1)
                    {
                        blueHasFinishedGame = false;
                        redHasFinishedGame = true;
                        greenHasFinishedGame = false;
                        yellowHasFinishedGame = true;
                    }
                    else
                    {
                        blueHasFinishedGame = true;
                        redHasFinishedGame = false;
                        greenHasFinishedGame = true;
                        yellowHasFinishedGame = false;
                    }
                }
                else if (Versus == GameRules.Versus.Vs3)
				{
                    if (_localPvPSettings.SelectSetx3 == ConstDecl.ThreePlayerButton_alternative1)
					{
						blueHasFinishedGame = false;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = true;
					}
					else
					{
						blueHasFinishedGame = true;
						redHasFinishedGame = false;
						greenHasFinishedGame = false;
						yellowHasFinishedGame = false;
					}
				} else {
					blueHasFinishedGame = false;
					redHasFinishedGame = false;
					greenHasFinishedGame = false;
					yellowHasFinishedGame = false;
				}	
            }

            hasRolledThisRound = false;
            hasPlayedThisRound = false;
            // Any mode other than singleplayer relaunches through the local multiplayer path.
            if (IsSingleplayer())
            {
                LaunchSingleplayerGame();
            }
            else
            {
                LaunchLocalMultiplayerGame();
            }
      
            // Set after the relaunch, so it replaces any team chosen during PreBoardInit.
            CurrentTurn = PlayerTeam;
            SetTurnIndicator();
            for (int i = 0; i < 4; i++)
            {
                _board.rollSprite[i].sprite2D = _board.diceFaces[0];
                _board.teamScores[i].text = "0";
            }
            _board.EnableRollButtonChanges();
            _screenManager.resettingBoardScreen.SetActive(false);
            _screenManager.backdropOverlay.SetActive(false);
            _screenManager.backdropOverlay2.SetActive(false);
            GameOver = false;
        }

        /// <summary>
        /// GameOver is raised first so PostMove stops advancing turns while the reset waits.
        /// </summary>
        public void ResetGame()
        {
            GameOver = true;
            StartCoroutine(ResetGameRoutine());
        }

        public bool IsSingleplayer()
        {
            if(Mode==GameRules.Modes.Singleplayer)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Public and private rooms both count as online.
        /// </summary>
        public bool IsOnlineMultiplayer()
        {
            if(Mode==GameRules.Modes.OnlineMultiplayer||Mode==GameRules.Modes.PrivateOnlineMultiplayer)
            {
                return true;
            }
            return false;
        }

        public bool IsLocalMultiplayer()
        {
            if(Mode==GameRules.Modes.LocalMultiplayer)
            {
                return true;
            }
            return false;
        }

        public bool IsVs4()
        {
            if(Versus==GameRules.Versus.Vs4)
            {
                return true;
            }
            return false;
        }

        public bool IsVs3()
        {
            if (Versus == GameRules.Versus.Vs3)
            {
                return true;
            }
            return false;
        }

        public bool IsVs2()
        {
            if(Versus==GameRules.Versus.Vs2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replays a move received from another device: finds the piece by team and index, ignores
        /// an unknown team or an index out of range, and sets CurrentTurn to the mover so the
        /// following PostMove continues from that team.
        /// </summary>
        public void PerformTheRecievedMove(int pieceIndex, GameRules.Team pieceTeam, int roll)
        {
            
            PieceManager piecePlayed=null;
            PieceManager[] teamPieces = null;
            switch(pieceTeam)
            {
                case GameRules.Team.Blue:
                    teamPieces = _board.bluePieces;
                    break;
                case GameRules.Team.Red:
                    teamPieces = _board.redPieces;
                    break;
                case GameRules.Team.Green:
                    teamPieces = _board.greenPieces;
                    break;
                case GameRules.Team.Yellow:
                    teamPieces = _board.yellowPieces;
                    break;
            }

            if (teamPieces == null || pieceIndex < 0 || pieceIndex >= teamPieces.Length)
            {
                return;
            }

            piecePlayed = teamPieces[pieceIndex];
            if (piecePlayed == null)
            {
                return;
            }
            CurrentTurn = pieceTeam;
           
            _moves.CallToPerform(piecePlayed.gameObject, piecePlayed.transform, roll, piecePlayed);
        }

        /// <summary>
        /// Shows a roll from another device on the current team's dice.
        /// </summary>
        public void DisplayRoll(int roll)
        {
            int index = -1;
            if (IsBlueTurn())
            {
                index = 0;
            }
            else if (IsRedTurn())
            {
                index = 1;
            }
            else if(IsGreenTurn())
            {
                index = 2;
            }
            else if(IsYellowTurn())
            {
                index = 3;
            }
            _board.AnimateDice(index, false, roll);
            _board.rollValueLabel[index].text = string.Empty + roll;
        }

        /// <summary>
        /// Reads the shared dice value, so a 6 changed to 7 by OnWin, OnQuit or a timeout no longer
        /// counts.
        /// </summary>
        public bool IsA6()
        {
            if(GameRules.diceValue==6)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Facebook login needs a reachable network; otherwise the no-internet screen is shown.
        /// </summary>
        public void OnFacebookLogin()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("Error. Check internet connection!");
                _screenManager.NoInternetFound();
            }
            else
            {
                _fb.OnFBLogin();
            }
            
        }

        public void OnGuestLogin()
        {
            _screenManager.OnGuestLogin();
        }

        /// <summary>
        /// Opens the guest profile screen prefilled with the current picture, name and photo index;
        /// isEditMode keeps level and stats when the edit is saved.
        /// </summary>
        public void OnProfileEdit()
        {
            isEditMode = true;
            _screenManager.ToggleTitleAnimation(false);
            _screenManager.OnGuestLogin();
            existingProfile.sprite2D = _screenManager.profilePicture.sprite2D;
            existingName.text = Name;
            _screenManager.pSH.selectedIndex = PhotoIDIndex;
        }

        /// <summary>
        /// Registers the profile and its current stats with the database.
        /// </summary>
        public void OnSuccessfulLogin()
        {
            _database.RegisterPlayer(FBID, Name, LoginMode, PhotoIDIndex, _stats.wins, _stats.loses, _stats.gold, _stats.experience);
        }

        /// <summary>
        /// Runs after a Facebook login succeeds, storing the profile with photo index 0.
        /// </summary>
        public void FacebookSuccessfulCallback(string FBID, string FBName)
        {
            _screenManager.PostFacebookLogin(FBID, FBName);
            OnFirstTimeLogin("Facebook", FBID, FBName,0);
        }

        /// <summary>
        /// Saves the login to PlayerPrefs and refreshes the header labels. A fresh login resets
        /// level to 1 and the stats, while an edit keeps both. Gold uses the n0 format, so 12500
        /// shows with group separators, as 12,500 in an English culture.
        /// </summary>
        public void OnFirstTimeLogin(string Mode, string ID, string name, int PhotoID)
        {
            PlayerPrefs.SetString("Login", Mode);
            PlayerPrefs.SetString("PlayerID", ID);
            PlayerPrefs.SetString("PlayerName", name);
            PlayerPrefs.SetInt("PhotoID", PhotoID);

            if (!isEditMode)
            {
                PlayerPrefs.SetInt("Level", 1);
                _stats.SetInitialStats();
                Level = 1;
            }

            LoginMode = Mode;
            FBID = ID;
            Name = name;
            PhotoIDIndex = PhotoID;

            _screenManager.nameLabel.text = Name;
            _screenManager.levelLabel.text = "Level " + Level;
            _screenManager.goldLabel.text = string.Empty + string.Format("{0:n0}", _stats.gold);
        }

        /// <summary>
        /// Guest login uses the Guid's text as the player ID and registers the player right away.
        /// </summary>
        public void GuestSuccessfulCallback(string Name, int index, System.Guid id)
        {
            _screenManager.PostGuestLogin(index);
            OnFirstTimeLogin("Guest", string.Empty + id, Name, index);
            OnSuccessfulLogin();
        }

        /// <summary>
        /// Routes on after the player count is chosen: team colour for singleplayer, room choice
        /// for public online and a new private room for private online; local multiplayer has no
        /// step here.
        /// </summary>
        public void VersusSelected()
        {
            if (IsSingleplayer())
            {
                _screenManager.OnSelectTeamColor();
            }
            else if (Mode == GameRules.Modes.OnlineMultiplayer)
            {
                _screenManager.SelectRoom();
            }
            else if (Mode == GameRules.Modes.PrivateOnlineMultiplayer)
            {
                OnCreatPrivateRoom();
            }
        }

        public void RoomSelected()
        {
            FindMatch();
        }

        /// <summary>
        /// Maps an opponent's seat tag to a profile holder: skipping this device's tag, the other
        /// tags in ascending order take holders 1, 2 and 3. Example four-player with OnlineTag
        /// Player3: Player1 goes to 1, Player2 to 2, Player4 to 3. Two-player always uses holder 1.
        /// </summary>
        public void FoundPlayer(string mode, string fbid, string name, int photoID, int level, GameRules.OnlinePlayerTag player)
        {
            int index = 0;
            if (IsVs2())
            {
                index = 1;
            }
            else if (IsVs3())
            {
                if (OnlineTag == GameRules.OnlinePlayerTag.Player1)
                {
                    if (player == GameRules.OnlinePlayerTag.Player2)
                    {
                        index = 1;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player3)
                    {
                        index = 2;
                    }
                }
                else if (OnlineTag == GameRules.OnlinePlayerTag.Player2)
                {
                    if (player == GameRules.OnlinePlayerTag.Player1)
                    {
                        index = 1;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player3)
                    {
                        index = 2;
                    }
                }
                else if (OnlineTag == GameRules.OnlinePlayerTag.Player3)
                {
                    if (player == GameRules.OnlinePlayerTag.Player1)
                    {
                        index = 1;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player2)
                    {
                        index = 2;
                    }
                }
            }
            else
            {
                if (OnlineTag == GameRules.OnlinePlayerTag.Player1)
                {
                    if (player == GameRules.OnlinePlayerTag.Player2)
                    {
                        index = 1;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player3)
                    {
                        index = 2;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player4)
                    {
                        index = 3;
                    }
                }
                else if (OnlineTag == GameRules.OnlinePlayerTag.Player2)
                {
                    if (player == GameRules.OnlinePlayerTag.Player1)
                    {
                        index = 1;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player3)
                    {
                        index = 2;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player4)
                    {
                        index = 3;
                    }
                }
                else if (OnlineTag == GameRules.OnlinePlayerTag.Player3)
                {
                    if (player == GameRules.OnlinePlayerTag.Player1)
                    {
                        index = 1;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player2)
                    {
                        index = 2;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player4)
                    {
                        index = 3;
                    }

                }
                else
                {
                    if (player == GameRules.OnlinePlayerTag.Player1)
                    {
                        index = 1;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player2)
                    {
                        index = 2;
                    }
                    else if (player == GameRules.OnlinePlayerTag.Player3)
                    {
                        index = 3;
                    }
                }
            }

            _screenManager.LoadOpponentProfile(index, mode, fbid, name, photoID, level, player);
        }

        /// <summary>
        /// After hiding the overlay, native ad and exit screen, calls the Android activity's
        /// moveTaskToBack through JNI, which sends the app to the background instead of closing it.
        /// </summary>
        public void ExitGame()
        {
            _screenManager.backdropOverlay.SetActive(false);
            AdHelper.instance.HideNativeAd();
            _screenManager.exitScreen.SetActive(false);
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
                jo.Call<bool>("moveTaskToBack", true);
            }
        }

        /// <summary>
        /// Handles a lost connection: shows the message, records a loss and disconnects.
        /// </summary>
        public void PlayerDisconnectedFromGame(string cause)
        {
            _screenManager.OnDisconnected("LOST CONNECTION");
            _stats.MultiplayerLose();
            _photon.Disconnect();
        }

        public void OnCreatePrivateRoom()
        {
            _screenManager.CreatePrivateRoom();
        }

        public void OnJoinPrivateRoom()
        {
            _screenManager.JoinPrivateRoom();
        }

        /// <summary>
        /// Joins a private room by the typed code; the placeholder text gives code 0. OnJoinRoom is
        /// set before connecting.
        /// </summary>
        public void JoinPrivateRoom()
        {
            OnJoinRoom = true;
            _screenManager.OnJoiningPrivateRoom(false);
            string roomID = _screenManager.joinRoomString.text;
            if(roomID=="ROOM CODE")
            {
                roomData = 0;
            }
            else
            {
                roomData = int.Parse(roomID);
            }
            _photon.Connect();
        }

        /// <summary>
        /// Builds a four-digit code from digits 1 to 9, so no digit is 0 and the code lies between
        /// 1111 and 9999. Example: draws 3, 7, 1, 9 give 3 + 70 + 100 + 9000 = 9173.
        /// </summary>
        void OnCreatPrivateRoom()
        {
            int totalRoomID = 0;
            int multiplier = 1;
            r = new System.Random();
            for (int i = 0; i < 4; i++)
            {
                totalRoomID += r.Next(1, 10) * multiplier;
                multiplier *= 10;
            }
            roomData = totalRoomID;
            StartCoroutine(WaitTillRoomCreation(string.Empty + totalRoomID));
        }

        /// <summary>
        /// Shows the creating-room screen, connects with OnCreateRoom set, and checks every 0.1
        /// seconds until Photon reports being in a room before showing the code.
        /// </summary>
        IEnumerator WaitTillRoomCreation(string roomDigits)
        {


            _screenManager.CurrentScreen = ScreenManager.Screen.CreatingRoom;
            _screenManager.versus_Screen.SetActive(false);
            _screenManager.waitingForFriendScreen.SetActive(true);
            _screenManager.waitingLabel.text = "CREATING ROOM";
            OnCreateRoom = true;
            _photon.Connect();

            while (!PhotonNetwork.inRoom)
            {
                yield return new WaitForSeconds(0.1f);
            }
            _screenManager.waitingForFriendScreen.SetActive(false);
            yield return new WaitForSeconds(0);
            _screenManager.PrivateRoomCreated(roomDigits);
        }

        public void JoinPrivateRoomFailed()
        {
            _screenManager.OnRoomJoinFailed();
        }

        /// <summary>
        /// Shares an invitation carrying the current roomData code through the native share sheet.
        /// </summary>
        public void ShareCode()
        {
            string text = "I want to play Ludo Live with you!" +
                "\n\nPlease install" +
                "\n\nAndroid App: https://play.google.com/store/apps/details?id=com.example.boardgame&hl=en " +
                "\n\n After installing the game, tap on \"Play With Friends\" and select \"Join Room\" and enter this Room Code " + roomData +
                ".\n\n Thanks!";
            AndroidNativeFunctions.ShareText(text,"Invitation to play Ludo Live", "Share Text");
        }

        /// <summary>
        /// When a public room still holds only this player, it leaves Photon and starts a bot match
        /// made to look online; otherwise it marks the match as not fake and fills the remaining
        /// seats with bots.
        /// </summary>
        public void TriggerFakeMultiplayer()
        {
            if (PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == 1)
            {
                _photon.Disconnect();
                System.Random r = new System.Random();
                // Team by player count. Four players: 0 Blue, 1 Red, 2 Green, 3 Yellow. Three:
                // Blue, Red, Green, Green, so Green has half the chance. Two: 0 and 2 give Blue, 1
                // and 3 give Green.
                int rand = r.Next(0, 4);

                if (rand == 0)
                {
                    PlayerTeam = GameRules.Team.Blue;
                }
                else if (rand == 1)
                {
                    if (IsVs4() || IsVs3())
                    {
                        PlayerTeam = GameRules.Team.Red;
                    }
                    else
                    {
                        PlayerTeam = GameRules.Team.Green;
                    }
                }
                else if (rand == 2)
                {
                    if (IsVs4() || IsVs3())
                    {
                        PlayerTeam = GameRules.Team.Green;
                    }
                    else
                    {
                        PlayerTeam = GameRules.Team.Blue;
                    }
                }
                else
                {
                    if (IsVs4())
                    {
                        PlayerTeam = GameRules.Team.Yellow;
                    }
                    else if (IsVs3())
                    {
                        PlayerTeam = GameRules.Team.Green;
                    }
                    else
                    {
                        PlayerTeam = GameRules.Team.Green;
                    }                                    
                }
                StartCoroutine(LoadFakeProfiles(rand));
            }
            else
            {

                // Other players are in the room, so this is a real online match.
                _screenManager.fakeMultiplayer = false;
                FillEmptySlotsWithBots();
            }
        }

        /// <summary>
        /// Runs only on the master client. Bots take the missing seats: one bot is Green in
        /// three-player or Yellow in four-player, two bots are Green and Yellow. Peers receive the
        /// bot profiles and flags by RPC before the match starts.
        /// </summary>
        void FillEmptySlotsWithBots()
        {
            if(PhotonNetwork.isMasterClient)
            {
                int count = PhotonNetwork.room.playerCount;
                if(IsVs3())
                {
                    // Example: three seats and two players present give one bot.
                    numberOfBots = 3 - count;
                }
                else if(IsVs4())
                {
                    numberOfBots = 4 - count;
                }

                if (numberOfBots == 1 && IsVs3())
                {
                    greenIsFake = true;
                    _screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], GameRules.OnlinePlayerTag.Player3);
                    _photon.photonView.RPC("LoadFakeMultiplayer", PhotonTargets.Others, 2, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], GameRules.OnlinePlayerTag.Player3);
                    _photon.photonView.RPC("GreenIsFake", PhotonTargets.Others);
                }
                else if (IsVs4() && numberOfBots == 1)
                {
                    yellowIsFake = true;
                    _screenManager.LoadOpponentProfile(3, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], GameRules.OnlinePlayerTag.Player4);
                    _photon.photonView.RPC("LoadFakeMultiplayer", PhotonTargets.Others, 3, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], GameRules.OnlinePlayerTag.Player4);
                    _photon.photonView.RPC("YellowIsFake", PhotonTargets.Others);

                }
                else if (IsVs4() && numberOfBots == 2)
                {
                    greenIsFake = true;
                    yellowIsFake = true;
                    _screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], GameRules.OnlinePlayerTag.Player3);
                    _screenManager.LoadOpponentProfile(3, _database.fakePlayerModes[1], _database.fakePlayerID[1], _database.fakePlayerNames[1], _database.fakePlayerPhotoID[1], _database.fakePlayerLevels[1], GameRules.OnlinePlayerTag.Player4);
                    _photon.photonView.RPC("LoadFakeMultiplayer", PhotonTargets.Others, 2, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], GameRules.OnlinePlayerTag.Player3);
                    _photon.photonView.RPC("LoadFakeMultiplayer", PhotonTargets.Others, 3, _database.fakePlayerModes[1], _database.fakePlayerID[1], _database.fakePlayerNames[1], _database.fakePlayerPhotoID[1], _database.fakePlayerLevels[1], GameRules.OnlinePlayerTag.Player4);
                    _photon.photonView.RPC("GreenIsFake", PhotonTargets.Others);
                    _photon.photonView.RPC("YellowIsFake", PhotonTargets.Others);
                }
                StartCoroutine(StartMatchAfterDelay());
                
            }
        }

        /// <summary>
        /// Tells every device that all players are found, waits 3 seconds, then starts the match on
        /// all of them.
        /// </summary>
        IEnumerator StartMatchAfterDelay()
        {
            _photon.photonView.RPC("AllPlayersFound", PhotonTargets.All);
            yield return new WaitForSeconds(3);
            _photon.photonView.RPC("StartMatch", PhotonTargets.All);
        }

        /// <summary>
        /// Fills holders with the local profile and fake opponents from the database lists, waits 3
        /// seconds, then switches to Singleplayer and launches the bot match.
        /// </summary>
        IEnumerator LoadFakeProfiles(int random)
        {
            if (IsVs2())
            {
                int index = 1;
                GameRules.OnlinePlayerTag player;
                // Two players: a Blue player is Player1 facing Player2, any other team is Player2
                // facing Player1.
                if (PlayerTeam == GameRules.Team.Blue)
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player1;
                    player = GameRules.OnlinePlayerTag.Player2;
                }
                else
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player2;
                    player = GameRules.OnlinePlayerTag.Player1;
                }

                // The single fake opponent takes holder 1.
                _screenManager.LoadLocalProfile();
                _screenManager.LoadOpponentProfile(index, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], player);
                yield return new WaitForSeconds(3);
                Mode = GameRules.Modes.Singleplayer;
                _screenManager.findingMatchingScreen.SetActive(false);
                LaunchSingleplayerGame();
            }
            else if (IsVs3())
            {
                GameRules.OnlinePlayerTag fakePlayer1Tag = GameRules.OnlinePlayerTag.Player1, fakePlayer2Tag = GameRules.OnlinePlayerTag.Player1;
                if (PlayerTeam == GameRules.Team.Blue)
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player1;
                }
                else if (PlayerTeam == GameRules.Team.Red)
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player2;
                }
                else if (PlayerTeam == GameRules.Team.Green)
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player3;
                }
                else
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player4;
                }
                // In three-player games the bots take the two seats after the player's; the seat
                // just before it stays empty (see PreBoardInit).
                fakePlayer1Tag = (GameRules.OnlinePlayerTag)(((int)OnlineTag + 1) % 4);
                fakePlayer2Tag = (GameRules.OnlinePlayerTag)(((int)OnlineTag + 2) % 4);

                _screenManager.LoadLocalProfile();
                _screenManager.LoadOpponentProfile(1, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], fakePlayer1Tag);
                _screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[1], _database.fakePlayerID[1], _database.fakePlayerNames[1], _database.fakePlayerPhotoID[1], _database.fakePlayerLevels[1], fakePlayer2Tag);

                yield return new WaitForSeconds(3);
                Mode = GameRules.Modes.Singleplayer;
                _screenManager.findingMatchingScreen.SetActive(false);
                LaunchSingleplayerGame();
            }
            else
            {
                GameRules.OnlinePlayerTag fakePlayer1Tag = GameRules.OnlinePlayerTag.Player1, fakePlayer2Tag = GameRules.OnlinePlayerTag.Player1, fakePlayer3Tag = GameRules.OnlinePlayerTag.Player1;
                if (PlayerTeam == GameRules.Team.Blue)
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player1;
                }
                else if (PlayerTeam == GameRules.Team.Red)
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player2;
                }
                else if (PlayerTeam == GameRules.Team.Green)
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player3;
                }
                else
                {
                    OnlineTag = GameRules.OnlinePlayerTag.Player4;
                }
                // Four players: the three tags other than this device's go, in ascending order, to
                // fake entries 0, 1 and 2.
                if (OnlineTag == GameRules.OnlinePlayerTag.Player1)
                {
                    fakePlayer1Tag = GameRules.OnlinePlayerTag.Player2;
                    fakePlayer2Tag = GameRules.OnlinePlayerTag.Player3;
                    fakePlayer3Tag = GameRules.OnlinePlayerTag.Player4;
                }
                else if (OnlineTag == GameRules.OnlinePlayerTag.Player2)
                {
                    fakePlayer1Tag = GameRules.OnlinePlayerTag.Player1;
                    fakePlayer2Tag = GameRules.OnlinePlayerTag.Player3;
                    fakePlayer3Tag = GameRules.OnlinePlayerTag.Player4;
                }
                else if (OnlineTag == GameRules.OnlinePlayerTag.Player3)
                {
                    fakePlayer1Tag = GameRules.OnlinePlayerTag.Player1;
                    fakePlayer2Tag = GameRules.OnlinePlayerTag.Player2;
                    fakePlayer3Tag = GameRules.OnlinePlayerTag.Player4;
                }
                else
                {
                    fakePlayer1Tag = GameRules.OnlinePlayerTag.Player1;
                    fakePlayer2Tag = GameRules.OnlinePlayerTag.Player2;
                    fakePlayer3Tag = GameRules.OnlinePlayerTag.Player3;
                }
                _screenManager.LoadLocalProfile();
                _screenManager.LoadOpponentProfile(1, _database.fakePlayerModes[0], _database.fakePlayerID[0], _database.fakePlayerNames[0], _database.fakePlayerPhotoID[0], _database.fakePlayerLevels[0], fakePlayer1Tag);
                _screenManager.LoadOpponentProfile(2, _database.fakePlayerModes[1], _database.fakePlayerID[1], _database.fakePlayerNames[1], _database.fakePlayerPhotoID[1], _database.fakePlayerLevels[1], fakePlayer2Tag);
                _screenManager.LoadOpponentProfile(3, _database.fakePlayerModes[2], _database.fakePlayerID[2], _database.fakePlayerNames[2], _database.fakePlayerPhotoID[2], _database.fakePlayerLevels[2], fakePlayer3Tag);

                yield return new WaitForSeconds(3);
                Mode = GameRules.Modes.Singleplayer;
                _screenManager.findingMatchingScreen.SetActive(false);
                LaunchSingleplayerGame();
            }
            yield return new WaitForSeconds(0.1f);
        }

        /// <summary>
        /// The stored Version is overwritten with the running version first, so the comparison is
        /// between the running version and versionCode; any difference shows the update notice.
        /// </summary>
        public void UpdateApp(string versionCode)
        {
            PlayerPrefs.SetString("Version", Application.version);
            Debug.Log("Application: " + Application.version);
            if (PlayerPrefs.GetString("Version") != versionCode)
            {
                _screenManager.NotifyAppUpdate();
            }
        }

        /// <summary>
        /// Opens the address supplied by the database.
        /// </summary>
        public void CrossAppAd()
        {
            Application.OpenURL(_database.adAppURL);
        }
    }
}
