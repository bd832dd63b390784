/*
 * Builds and runs the board for a four-team race game, with each team holding four pieces, and
 * drives the dice-roll display. StartGame must run first: Init allocates the tile and piece
 * arrays, the spawn methods fill them, and StartGame then lays out the profile panels for the
 * current mode. Tiles are spawned eighteen per region into one flat array of seventy-two, and the
 * team the local player holds decides their depths and the board rotation. The turn methods,
 * EnableRollButtonChanges and DisableRollButtonChanges, reuse those arrays to switch roll buttons
 * and piece colliders on and off. AnimateDice runs a coroutine that shows the rolled face and then
 * hands control back to _gameManager.
 */
using System.Collections;
using UnityEngine;
using GAF.Core;

namespace gartaren.eleven.ludo
{
public class BoardManager : MonoBehaviour
{
    public GameManager _gameManager;
    public ProfileHandler _profile;

    // Game Resources
    public GameObject tilePrefab;
    public GameObject piecePrefab;
    public GameObject logPrefab;

    // Board Object References
    [HideInInspector]
    public TileManager[] tiles;
    /// <summary>
    /// tileObjects and tileTransforms run parallel to tiles. Entry n of each belongs to the same
    /// spawned tile, whose global index n is also its label and object name.
    /// </summary>
    [HideInInspector]
    public GameObject[] tileObjects;
    [HideInInspector]
    public Transform[] tileTransforms;
    public Transform centerTile;
    public GameObject[] regions;
    public UIGrid[] regionGrids;
    /// <summary>
    /// Used for the piece colours, while regionColors below tint the region bases, the coloured
    /// safe and home tiles and the direction arrows.
    /// </summary>
    public Color[] teamColors;
    public Color[] regionColors;
    public UI2DSprite[] regionBases;
    public Transform[] regionHomes;
    public UIGrid[] regionHomeGrids;
    public GameObject[] regionWinnerIndicator;
    public UILabel[] teamScores;
    public Transform freeRoam;
    Color colorWhite = Color.white;
    Color colorGrey = Color.grey;
    /// <summary>
    /// The non-Vs2 turn indicator position. Its y matches the -273.24 used for the Vs2 layout, so
    /// only x differs between the two layouts.
    /// </summary>
    Vector3 turnIndicatorPosition = new Vector3(0.0f, -273.24f, 0.0f);
    public GameObject[] playerTurnIndicators;
    public ColorTweener[] playerTurnTweeners;
    public UI2DSprite[] playerTurnSprite;
    Vector3 animateTo = new Vector3(-20.0f, 0.0f, 0.0f);
    Vector3 forward = new Vector3(-10.0f, 0.0f, 0.0f);
    Vector3 backward = new Vector3(10.0f, 0.0f, 0.0f);

    // Pieces
    public Transform[] pieceParentGrids;
    /// <summary>
    /// Each team's piece arrays hold four slots, filled in order of the child of pieceParentGrids
    /// that each piece sits in. A team that has finished the game keeps four null slots, because
    /// its spawn method returns before filling them.
    /// </summary>
    [HideInInspector]
    public PieceManager[] bluePieces;
    [HideInInspector]
    public GameObject[] bluePieceObjects;
    [HideInInspector]
    public PieceManager[] redPieces;
    [HideInInspector]
    public GameObject[] redPieceObjects;
    [HideInInspector]
    public PieceManager[] greenPieces;
    [HideInInspector]
    public GameObject[] greenPieceObjects;
    [HideInInspector]
    public PieceManager[] yellowPieces;
    [HideInInspector]
    public GameObject[] yellowPieceObjects;

    // Game UI
    public UILabel[] rollValueLabel;
    public UI2DSprite turnIndicatorSprite;
    public GameObject logParent;
    public UIGrid logParentGrid;
    public UIButton[] rollButton;
    public UI2DSprite[] rollSprite;
    public UI2DSprite teamIndicatorSprite;
    public Transform board;
    public Transform centerSprite;
    /// <summary>
    /// Indexed by face value minus one, so it needs six entries.
    /// </summary>
    public Sprite[] diceFaces;
    public GameObject turnIndicator;
    /// <summary>
    /// One indicator per team slot. TurnIndicatorChange shows only one of them at a time.
    /// </summary>
    public GameObject[] localTurnIndicators;

    /// <summary>
    /// Set by ResetGame and never cleared here. Later StartGame calls use it to skip repositioning
    /// profile objects that already hold the moved positions from the first game.
    /// </summary>
    bool isResetGame;
    public GAFMovieClip homeAnimation;

    /// <summary>
    /// True from the start of WaitWhileAnim until 0.1 s after the rolled face is shown.
    /// </summary>
    public bool isRolling;
    /// <summary>
    /// True only during WaitWhileAnim's optional two-second delay, and cleared before the dice
    /// animation starts.
    /// </summary>
    public bool waitForRollToComplete;

    /* Initialize Proccess */
    public void StartGame()
    {
        // Allocation must come before both spawn steps, which write into the arrays by index.
        // Calling this again on a later game discards the previous game's references.
        Init();
        SpawnBoardElements();
        SpawnPieces();

        // Local multiplayer shares one screen. Profiles 1 and 2 are turned 180 degrees and moved
        // to y 280.9, keeping their own x, so they face the players on the far side.
        if (_gameManager.IsLocalMultiplayer())
        {
            // Dice positioning
            EnableRollButtonChanges();

            // Profile handling
            _gameManager._screenManager._profile.playerProfileObjects[1].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
            _gameManager._screenManager._profile.playerProfileObjects[2].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));

            _gameManager._screenManager._profile.playerProfileObjects[1].transform.localPosition = new Vector3(_gameManager._screenManager._profile.playerProfileObjects[1].transform.localPosition.x, 280.9f, 0.0f);
            _gameManager._screenManager._profile.playerProfileObjects[2].transform.localPosition = new Vector3(_gameManager._screenManager._profile.playerProfileObjects[2].transform.localPosition.x, 280.9f, 0.0f);

            // This swap is skipped after a reset. The profile objects survive ResetGame, and
            // repeating the swap would move the same objects a second time.
            if (!isResetGame)
            {
                // The picture position is saved before being overwritten, so the roll button can
                // take it. The result is a three-way exchange with no position lost.
                Vector3 picturePosition = _gameManager._screenManager._profile.playerDPs[1].transform.parent.parent.localPosition;
                _gameManager._screenManager._profile.playerDPs[1].transform.parent.parent.localPosition = _gameManager._screenManager._profile.diceObjects[1].transform.parent.localPosition;
                _gameManager._screenManager._profile.rollButtons[1].transform.parent.localPosition = picturePosition;

                // Same exchange for slot 2, reusing the temporary variable after slot 1 is done.
                picturePosition = _gameManager._screenManager._profile.playerDPs[2].transform.parent.parent.localPosition;
                _gameManager._screenManager._profile.playerDPs[2].transform.parent.parent.localPosition = _gameManager._screenManager._profile.diceObjects[2].transform.parent.localPosition;
                _gameManager._screenManager._profile.rollButtons[2].transform.parent.localPosition = picturePosition;
            }
        }
        else
        {
            // Single-player and online games rotate the board so the local team sits where Blue
            // does by default. Blue needs no change.
            LocalizeBoard();
        }

        // selected state
        if (_gameManager.IsOnlineMultiplayer() || _gameManager._screenManager.fakeMultiplayer)
        {
            Debug.Log("Online or fake mulliplayer");

            // Stays -1 if PlayerTeam matches none of the four teams, and then the loop below turns
            // every chat icon off.
            int myIndex = -1;

            if (_gameManager.PlayerTeam == GameRules.Team.Blue)
                myIndex = 0;

            if (_gameManager.PlayerTeam == GameRules.Team.Red)
                myIndex = 1;

            if (_gameManager.PlayerTeam == GameRules.Team.Green)
                myIndex = 2;

            if (_gameManager.PlayerTeam == GameRules.Team.Yellow)
                myIndex = 3;

            // Only the chat icon at the local team's slot is shown, for example slot 2 when the
            // player is Green.
            for (int i = 0; i < 4; i++)
            {

                if (i == myIndex)
                    _gameManager._screenManager.chatIcons[i].SetActive(true);
                else
                    _gameManager._screenManager.chatIcons[i].SetActive(false);
            }
        }
        else
        {
            // Offline modes hide all four chat icons.
            for (int i = 0; i < 4; i++)
                _gameManager._screenManager.chatIcons[i].SetActive(false);
        }
    }


    /// <summary>
    /// Rotates the board and rearranges the profile panels so the local team's region and profile
    /// take Blue's default place. The positions are read into a buffer first because the
    /// reassignments below overwrite the same objects in a cycle. For example, with Red, profile 1
    /// takes slot 0's position, 2 takes 1's, 3 takes 2's and 0 takes 3's, so the player's own
    /// profile always lands where profile 0 was.
    /// </summary>
    void LocalizeBoard()
    {
        // store profile positions
        Vector2[] tempProfilePositions = new Vector2[4];
        for (int i = 0; i < 4; i++)
            tempProfilePositions[i] = _gameManager._screenManager._profile.playerProfileObjects[i].transform.position;

        // Custommize Board
        if (_gameManager.PlayerTeam == GameRules.Team.Red)
        {
            // Red turns the board by 90 degrees. The region bases get 270, which together with the
            // board's turn gives a full 360.
            board.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));

            for (int i = 0; i < 4; i++)
            {
                regionBases[i].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 270.0f));
            }

            if (!isResetGame)
            {
                // Each profile moves one slot back, so profile n takes the position that profile
                // n-1 held, wrapping at zero.
                _gameManager._screenManager._profile.playerProfileObjects[1].transform.position = tempProfilePositions[0];
                _gameManager._screenManager._profile.playerProfileObjects[2].transform.position = tempProfilePositions[1];
                _gameManager._screenManager._profile.playerProfileObjects[3].transform.position = tempProfilePositions[2];
                _gameManager._screenManager._profile.playerProfileObjects[0].transform.position = tempProfilePositions[3];
            }

            // overall stuff
            _gameManager._screenManager._profile.rollButtons[1].transform.parent.localPosition = new Vector2(43.2f, -11.2f);
            // In each team branch, the player's team and the next team get their roll button at x
            // +43.2 and picture at -52.2 with a child scale of +1. The other two get the opposite
            // x values and a scale of -1, which mirrors that child horizontally.
            _gameManager._screenManager._profile.playerDPs[1].transform.parent.parent.localPosition = new Vector2(-52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[1].transform.parent.parent.GetChild(0).localScale = new Vector3(1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[2].transform.parent.localPosition = new Vector2(43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[2].transform.parent.parent.localPosition = new Vector2(-52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[2].transform.parent.parent.GetChild(0).localScale = new Vector3(1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[3].transform.parent.localPosition = new Vector2(-43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[3].transform.parent.parent.localPosition = new Vector2(52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[3].transform.parent.parent.GetChild(0).localScale = new Vector3(-1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[0].transform.parent.localPosition = new Vector2(-43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[0].transform.parent.parent.localPosition = new Vector2(52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[0].transform.parent.parent.GetChild(0).localScale = new Vector3(-1.0f, 1.0f, 1.0f);

            // safe tiles
            tiles[11].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -19.0f));
            // Tiles 11, 32, 42 and 57 are the start tiles that SetSafeTiles marks with extra art,
            // and each branch gives their indicators its own fixed rotation.
            tiles[32].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -19.0f));
            tiles[42].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -19.0f));
            tiles[57].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, -19.0f));
        }
        else if (_gameManager.PlayerTeam == GameRules.Team.Green)
        {
            // Green turns the board by 180 degrees, and the bases get another 180.
            board.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));

            for (int i = 0; i < 4; i++)
            {
                regionBases[i].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 180.0f));
            }

            if (!isResetGame)
            {
                _gameManager._screenManager._profile.playerProfileObjects[2].transform.position = tempProfilePositions[0];
                _gameManager._screenManager._profile.playerProfileObjects[3].transform.position = tempProfilePositions[1];
                _gameManager._screenManager._profile.playerProfileObjects[0].transform.position = tempProfilePositions[2];
                _gameManager._screenManager._profile.playerProfileObjects[1].transform.position = tempProfilePositions[3];
            }

            // overall stuff
            _gameManager._screenManager._profile.rollButtons[2].transform.parent.localPosition = new Vector2(43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[2].transform.parent.parent.localPosition = new Vector2(-52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[2].transform.parent.parent.GetChild(0).localScale = new Vector3(1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[3].transform.parent.localPosition = new Vector2(43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[3].transform.parent.parent.localPosition = new Vector2(-52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[3].transform.parent.parent.GetChild(0).localScale = new Vector3(1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[0].transform.parent.localPosition = new Vector2(-43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[0].transform.parent.parent.localPosition = new Vector2(52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[0].transform.parent.parent.GetChild(0).localScale = new Vector3(-1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[1].transform.parent.localPosition = new Vector2(-43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[1].transform.parent.parent.localPosition = new Vector2(52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[1].transform.parent.parent.GetChild(0).localScale = new Vector3(-1.0f, 1.0f, 1.0f);

            // safe tiles
            tiles[11].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 35.0f));
            tiles[32].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 35.0f));
            tiles[42].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 35.0f));
            tiles[57].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 35.0f));
        }
        else if (_gameManager.PlayerTeam == GameRules.Team.Yellow)
        {
            // Yellow turns the board by 270 degrees, and the bases get 90.
            board.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 270.0f));

            for (int i = 0; i < 4; i++)
            {
                regionBases[i].transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 90.0f));
            }

            if (!isResetGame)
            {
                _gameManager._screenManager._profile.playerProfileObjects[3].transform.position = tempProfilePositions[0];
                _gameManager._screenManager._profile.playerProfileObjects[0].transform.position = tempProfilePositions[1];
                _gameManager._screenManager._profile.playerProfileObjects[1].transform.position = tempProfilePositions[2];
                _gameManager._screenManager._profile.playerProfileObjects[2].transform.position = tempProfilePositions[3];
            }

            // overall stuff
            _gameManager._screenManager._profile.rollButtons[3].transform.parent.localPosition = new Vector2(43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[3].transform.parent.parent.localPosition = new Vector2(-52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[3].transform.parent.parent.GetChild(0).localScale = new Vector3(1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[0].transform.parent.localPosition = new Vector2(43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[0].transform.parent.parent.localPosition = new Vector2(-52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[0].transform.parent.parent.GetChild(0).localScale = new Vector3(1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[1].transform.parent.localPosition = new Vector2(-43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[1].transform.parent.parent.localPosition = new Vector2(52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[1].transform.parent.parent.GetChild(0).localScale = new Vector3(-1.0f, 1.0f, 1.0f);

            _gameManager._screenManager._profile.rollButtons[2].transform.parent.localPosition = new Vector2(-43.2f, -11.2f);
            _gameManager._screenManager._profile.playerDPs[2].transform.parent.parent.localPosition = new Vector2(52.2f, -8.4f);
            _gameManager._screenManager._profile.rollButtons[2].transform.parent.parent.GetChild(0).localScale = new Vector3(-1.0f, 1.0f, 1.0f);

            // safe tiles
            tiles[11].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 18.0f));
            tiles[32].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 18.0f));
            tiles[42].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 18.0f));
            tiles[57].safeTileIndicator.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, 18.0f));
        }

        // reposition turn indicator
        if (_gameManager.IsVs2())
        {
            // The Vs2 layout runs for every team, Blue included. It moves the turn indicator to x
            // 116 and centres all four profiles on x 0, keeping each profile's y.
            turnIndicator.transform.localPosition = new Vector3(116.0f, -273.24f, 0.0f);
            _gameManager._screenManager._profile.playerProfileObjects[1].transform.localPosition = new Vector3(0.0f, _gameManager._screenManager._profile.playerProfileObjects[1].transform.localPosition.y, 0.0f);
            _gameManager._screenManager._profile.playerProfileObjects[2].transform.localPosition = new Vector3(0.0f, _gameManager._screenManager._profile.playerProfileObjects[2].transform.localPosition.y, 0.0f);
            _gameManager._screenManager._profile.playerProfileObjects[3].transform.localPosition = new Vector3(0.0f, _gameManager._screenManager._profile.playerProfileObjects[3].transform.localPosition.y, 0.0f);
            _gameManager._screenManager._profile.playerProfileObjects[0].transform.localPosition = new Vector3(0.0f, _gameManager._screenManager._profile.playerProfileObjects[0].transform.localPosition.y, 0.0f);
        }
    }

    void Init()
    {
        // Seventy-two tiles, which is four regions of eighteen, matching HandleRegions' index
        // formula regionIndex * 18 + i.
        tiles = new TileManager[72];
        tileObjects = new GameObject[72];
        tileTransforms = new Transform[72];
        bluePieces = new PieceManager[4];
        redPieces = new PieceManager[4];
        greenPieces = new PieceManager[4];
        yellowPieces = new PieceManager[4];
        bluePieceObjects = new GameObject[4];
        redPieceObjects = new GameObject[4];
        greenPieceObjects = new GameObject[4];
        yellowPieceObjects = new GameObject[4];
    }

    /* Set up visual board */
    void SpawnBoardElements() {
        // The bases only take colours, and the regions spawn the tiles that every later tile
        // lookup depends on.
        SpawnBases();
        SpawnRegions();
    }

    void SpawnRegions()
    {
        for (int i = 0; i < 4; i++)
        {
            HandleRegions(i);
        }

        // Runs only after all four regions exist, because it writes to tiles in every region (for
        // example 14, 31, 39 and 58). Calling it inside the per-region loop would hit tiles not
        // yet spawned.
        SetExtraArtTiles();
    }

    /* Take care of blue tiles, depth ordering and safe tiles */
    void HandleRegions(int regionIndex)
    {
        // Spawns this region's eighteen tiles, gives them depths that depend on which team the
        // local player holds, then marks the region's safe and home tiles. The three depth values
        // per tile are consecutive, and tiles later in draw order get larger values.
        GameObject region = regions[regionIndex];
        UIGrid regionGrid = regionGrids[regionIndex];
        Color regionColor = regionColors[regionIndex];

        for (int i = 0; i < 18; i++)
        {
            // Region 2, i 5 gives tile 41, so region r owns indices 18r to 18r+17.
            int tileIndex = regionIndex * 18 + i;

            // NGUITools.AddChild instantiates the prefab as a child of the region object.
            tileObjects[tileIndex] = NGUITools.AddChild(region, tilePrefab);
            tiles[tileIndex] = tileObjects[tileIndex].GetComponent<TileManager>();
            tileTransforms[tileIndex] = tileObjects[tileIndex].transform;
            tiles[tileIndex].tileLabel.text = "" + tileIndex;
            tileObjects[tileIndex].name = "" + tileIndex;
        }

        // Depth and arragement; same indexes of blue tiles
        if (_gameManager.PlayerTeam == GameRules.Team.Blue)
        {
            // Blue gives each tile a band of six per position in the region. For example, i 3
            // gives depths 24, 25 and 26.
            for (int i = 0; i < 18; i++)
            {
                int tileIndex = regionIndex * 18 + i;
                int mult = 6 * (i);
                tiles[tileIndex].depthOne = 6 + mult;
                tiles[tileIndex].depthTwo = 7 + mult;
                tiles[tileIndex].depthThree = 8 + mult;
            }
        }
        else if (_gameManager.PlayerTeam == GameRules.Team.Red)
        {
            for (int i = 0; i < 18; i++)
            {
                // Red ranks tiles by their column, tileIndex % 6, in reverse. Tile 24 has column 0
                // and gets depth 66, while tile 29 has column 5 and gets 16. Each tile is assigned
                // once, so the loop's order does not change the result.
                int tileIndex = regionIndex * 18 + (17 - i);
                // The vertical arrangement set below lays out the tile's contents in a column,
                // which suits the rotated board.
                int mult = 10 * (6 - (tileIndex % 6));
                tiles[tileIndex].depthOne = 6 + mult;
                tiles[tileIndex].depthTwo = 7 + mult;
                tiles[tileIndex].depthThree = 8 + mult;
                tiles[tileIndex].tileContentGrid.arrangement = UIGrid.Arrangement.Vertical;
            }
        }
        else if (_gameManager.PlayerTeam == GameRules.Team.Green)
        {
            for (int i = 17; i >= 0; i--)
            {
                // Green mirrors Blue: the first tile of the region gets 6 * 17, which is depth
                // 108, and the last gets depth 6.
                int tileIndex = regionIndex * 18 + (17 - i);
                int mult = 6 * (i);
                tiles[tileIndex].depthOne = 6 + mult;
                tiles[tileIndex].depthTwo = 7 + mult;
                tiles[tileIndex].depthThree = 8 + mult;
            }
        }
        else // Yellow
        {
            for (int i = 0; i < 18; i++)
            {
                int tileIndex = regionIndex * 18 + i;
                // Yellow ranks by column in forward order. Tile 60 has column 0 and gets depth 6,
                // while tile 65 has column 5 and gets 56.
                int mult = 10 * (tileIndex % 6);
                tiles[tileIndex].depthOne = 6 + mult;
                tiles[tileIndex].depthTwo = 7 + mult;
                tiles[tileIndex].depthThree = 8 + mult;
                tiles[tileIndex].tileContentGrid.arrangement = UIGrid.Arrangement.Vertical;
            }
        }

        // In the local player's own region, six tiles get depths from 350 to 367. These are above
        // every value the loops above produce, whose maximum is 110, so those tiles draw over the
        // rest.
        if (regionIndex == 0 && _gameManager.PlayerTeam == GameRules.Team.Blue) {
            tiles[1].depthOne = 350;
            tiles[1].depthTwo = 351;
            tiles[1].depthThree = 352;
            tiles[4].depthOne = 353;
            tiles[4].depthTwo = 354;
            tiles[4].depthThree = 355;
            tiles[7].depthOne = 356;
            tiles[7].depthTwo = 357;
            tiles[7].depthThree = 358;
            tiles[10].depthOne = 359;
            tiles[10].depthTwo = 360;
            tiles[10].depthThree = 361;
            tiles[13].depthOne = 362;
            tiles[13].depthTwo = 363;
            tiles[13].depthThree = 364;
            tiles[16].depthOne = 365;
            tiles[16].depthTwo = 366;
            tiles[16].depthThree = 367;
        }
        else if (regionIndex == 1 && _gameManager.PlayerTeam == GameRules.Team.Red) {
            // Red's six tiles run from 29 down to 24, each taking the next band of three depths.
            tiles[29].depthOne = 350;
            tiles[29].depthTwo = 351;
            tiles[29].depthThree = 352;
            tiles[28].depthOne = 353;
            tiles[28].depthTwo = 354;
            tiles[28].depthThree = 355;
            tiles[27].depthOne = 356;
            tiles[27].depthTwo = 357;
            tiles[27].depthThree = 358;
            tiles[26].depthOne = 359;
            tiles[26].depthTwo = 360;
            tiles[26].depthThree = 361;
            tiles[25].depthOne = 362;
            tiles[25].depthTwo = 363;
            tiles[25].depthThree = 364;
            tiles[24].depthOne = 365;
            tiles[24].depthTwo = 366;
            tiles[24].depthThree = 367;
        }
        else if (regionIndex == 2 && _gameManager.PlayerTeam == GameRules.Team.Green) {
            // Green's six tiles step down by three, from 52 to 37.
            tiles[52].depthOne = 350;
            tiles[52].depthTwo = 351;
            tiles[52].depthThree = 352;
            tiles[49].depthOne = 353;
            tiles[49].depthTwo = 354;
            tiles[49].depthThree = 355;
            tiles[46].depthOne = 356;
            tiles[46].depthTwo = 357;
            tiles[46].depthThree = 358;
            tiles[43].depthOne = 359;
            tiles[43].depthTwo = 360;
            tiles[43].depthThree = 361;
            tiles[40].depthOne = 362;
            tiles[40].depthTwo = 363;
            tiles[40].depthThree = 364;
            tiles[37].depthOne = 365;
            tiles[37].depthTwo = 366;
            tiles[37].depthThree = 367;
        }
        else if (regionIndex == 3 && _gameManager.PlayerTeam == GameRules.Team.Yellow) {
            // Yellow's six tiles run upward from 60 to 65.
            tiles[60].depthOne = 350;
            tiles[60].depthTwo = 351;
            tiles[60].depthThree = 352;
            tiles[61].depthOne = 353;
            tiles[61].depthTwo = 354;
            tiles[61].depthThree = 355;
            tiles[62].depthOne = 356;
            tiles[62].depthTwo = 357;
            tiles[62].depthThree = 358;
            tiles[63].depthOne = 359;
            tiles[63].depthTwo = 360;
            tiles[63].depthThree = 361;
            tiles[64].depthOne = 362;
            tiles[64].depthTwo = 363;
            tiles[64].depthThree = 364;
            tiles[65].depthOne = 365;
            tiles[65].depthTwo = 366;
            tiles[65].depthThree = 367;
        }

        /* Safe tiles and home tile */
        SetSafeTiles(regionIndex);
        // Both calls touch only tiles in this region's own range, so they are safe to run before
        // the later regions exist.
        SetHomeTiles(regionIndex);

        // Enabled only once all eighteen tiles are spawned and configured.
        regionGrid.enabled = true;
    }

    /// <summary>
    /// Marks two safe tiles per region. One is tinted with the region colour, and the other is a
    /// start tile that gets extra art of kind 0 with no rotation. Every index used falls inside its
    /// region's range, for example 19 and 32 in region 1, which covers 18 to 35.
    /// </summary>
    void SetSafeTiles(int regionIndex) {
        switch (regionIndex) {
            case 0:
                // Safe Blue Tile 1
                tiles[12].SetSafeTile();
                tiles[12].SetTileColor(regionColors[0]);
                // Safe Start
                tiles[11].SetSafeTile();
                tiles[11].SetExtraArtTile(0, 0.0f);
                break;
            case 1:
                // Safe Red Tile 1
                tiles[19].SetSafeTile();
                tiles[19].SetTileColor(regionColors[1]);
                // Safe Start
                tiles[32].SetSafeTile();
                tiles[32].SetExtraArtTile(0, 0.0f);
                break;
            case 2:
                // Safe Start
                tiles[42].SetSafeTile();
                tiles[42].SetExtraArtTile(0, 0.0f);
                // Safe Green Tile 1
                tiles[41].SetSafeTile();
                tiles[41].SetTileColor(regionColors[2]);
                break;
            case 3:
                // Safe Start
                tiles[57].SetSafeTile();
                tiles[57].SetExtraArtTile(0, 0.0f);
                // Safe Yellow Tile 1
                tiles[70].SetSafeTile();
                tiles[70].SetTileColor(regionColors[3]);
                break;
        }
    }

    /// <summary>
    /// Marks and tints five home tiles per region. Regions 0 and 2 step by three through one column
    /// (1, 4, 7, 10, 13 and 40 to 52), while regions 1 and 3 take five adjacent indices (25 to 29
    /// and 60 to 64).
    /// </summary>
    void SetHomeTiles(int regionIndex) {
        switch(regionIndex) {
            case 0:
                for (int i = 1; i < 14; i += 3)  {
                    tiles[i].SetSafeTile();
                    tiles[i].SetTileColor(regionColors[0]);
                }
                break;
            case 1:
                for (int i = 25; i < 30; i++)  {
                    tiles[i].SetSafeTile();
                    tiles[i].SetTileColor(regionColors[1]);
                }
                break;
            case 2:
                for (int i = 40; i < 53; i += 3)  {
                    tiles[i].SetSafeTile();
                    tiles[i].SetTileColor(regionColors[2]);
                }
                break;
            case 3:
                for (int i = 60; i < 65; i++)  {
                    tiles[i].SetSafeTile();
                    tiles[i].SetTileColor(regionColors[3]);
                }
                break;
        }
    }

    /// <summary>
    /// Gives each region three arrow tiles, of art kinds 1, 2 and 3, rotated by 90, 0, 270 and 180
    /// degrees for regions 0 to 3. Kinds 1 and 3 are tinted with the region colour.
    /// </summary>
    void SetExtraArtTiles() {
        // Region Head
        tiles[14].SetExtraArtTile(1, 90.0f);
        tiles[14].directionSprite.color = regionColors[0];
        tiles[31].SetExtraArtTile(1, 0.0f);
        tiles[31].directionSprite.color = regionColors[1];
        tiles[39].SetExtraArtTile(1, 270.0f);
        tiles[39].directionSprite.color = regionColors[2];
        tiles[58].SetExtraArtTile(1, 180.0f);
        tiles[58].directionSprite.color = regionColors[3];

        // Half arrow
        tiles[6].SetExtraArtTile(2, 90.0f);
        tiles[21].SetExtraArtTile(2, 0.0f);
        tiles[47].SetExtraArtTile(2, 270.0f);
        tiles[68].SetExtraArtTile(2, 180.0f);

        // Full arrow
        tiles[12].SetExtraArtTile(3, 90.0f);
        // Tile 12 already took SetSafeTile and a tint from SetSafeTiles, and now gets the
        // full-arrow art as well.
        tiles[12].arrowSprite.color = regionColors[0];
        tiles[19].SetExtraArtTile(3, 0.0f);
        tiles[19].arrowSprite.color = regionColors[1];
        tiles[41].SetExtraArtTile(3, 270.0f);
        tiles[41].arrowSprite.color = regionColors[2];
        tiles[70].SetExtraArtTile(3, 180.0f);
        tiles[70].arrowSprite.color = regionColors[3];
    }

    /// <summary>
    /// Only tints the four existing region base sprites. Nothing is instantiated here.
    /// </summary>
    void SpawnBases()
    {
        for (int i = 0; i < 4; i++)
        {
            regionBases[i].color = regionColors[i];
        }
    }

    /// <summary>
    /// Runs after the tiles exist. A team that has already finished is skipped inside its own
    /// method.
    /// </summary>
    void SpawnPieces()
    {
        SpawnBluePieces();
        SpawnRedPieces();
        SpawnGreenPieces();
        SpawnYellowPieces();
    }

    /// <summary>
    /// The four team spawn methods share this pattern. A handler is chosen for the team, then one
    /// piece is created under each of the first four children of the team's parent grid.
    /// </summary>
    void SpawnBluePieces()
    {
        // If we already finished the game we aren't spawning any pieces.
        if (_gameManager.blueHasFinishedGame)
            return;

        // Stays AI unless a mode below changes it. In single player, only the team the local
        // player picked becomes Player.
        GameRules.TeamHandler bhandler = GameRules.TeamHandler.AI;

        if (_gameManager.IsSingleplayer())
        {
            if (_gameManager.PlayerTeam == GameRules.Team.Blue)
                bhandler = GameRules.TeamHandler.Player;
        }
        else if (_gameManager.IsOnlineMultiplayer())
        {
            // Online, the handler comes from the photon slot this client holds, tested in order
            // from Player1 to Player4, and the same check runs for every team.
            if (_gameManager._photon.IsPlayer1())
                bhandler = GameRules.TeamHandler.Player1;
            else if (_gameManager._photon.IsPlayer2())
                bhandler = GameRules.TeamHandler.Player2;
            else if (_gameManager._photon.IsPlayer3())
                bhandler = GameRules.TeamHandler.Player3;
            else if (_gameManager._photon.IsPlayer4())
                bhandler = GameRules.TeamHandler.Player4;
        }
        else if (_gameManager.IsLocalMultiplayer())
        {
            // On one shared screen, every team is handled by a person.
            bhandler = GameRules.TeamHandler.Player;
        }

        for (int i = 0; i < 4; i++)
        {
            // Requires the team's parent grid to have at least four children.
            bluePieceObjects[i] = NGUITools.AddChild(pieceParentGrids[0].GetChild(i).gameObject, piecePrefab);
            bluePieces[i] = bluePieceObjects[i].GetComponent<PieceManager>();
            bluePieces[i].SetPieceProperties(GameRules.Team.Blue, teamColors[0], i, _gameManager, bhandler);
        }
    }

    void SpawnRedPieces()
    {
        // If we already finished the game we aren't spawning any pieces.
        if (_gameManager.redHasFinishedGame)
            return;

        GameRules.TeamHandler rhandler = GameRules.TeamHandler.AI;

        if (_gameManager.IsSingleplayer())
        {
            if (_gameManager.PlayerTeam == GameRules.Team.Red)
                rhandler = GameRules.TeamHandler.Player;
        }
        else if (_gameManager.IsOnlineMultiplayer())
        {
            if (_gameManager._photon.IsPlayer1())
                rhandler = GameRules.TeamHandler.Player1;
            else if (_gameManager._photon.IsPlayer2())
                rhandler = GameRules.TeamHandler.Player2;
            else if (_gameManager._photon.IsPlayer3())
                rhandler = GameRules.TeamHandler.Player3;
            else if (_gameManager._photon.IsPlayer4())
                rhandler = GameRules.TeamHandler.Player4;
        }
        else if (_gameManager.IsLocalMultiplayer())
        {
            rhandler = GameRules.TeamHandler.Player;
        }

        for (int i = 0; i < 4; i++)
        {
            redPieceObjects[i] = NGUITools.AddChild(pieceParentGrids[1].GetChild(i).gameObject, piecePrefab);
            redPieces[i] = redPieceObjects[i].GetComponent<PieceManager>();
            redPieces[i].SetPieceProperties(GameRules.Team.Red, teamColors[1], i, _gameManager, rhandler);
            // Red, Green and Yellow pieces start with their colliders off, while Blue's keep the
            // prefab's state. EnableRollButtonChanges later switches on the colliders of the team
            // whose turn it is.
            redPieces[i].pieceCollider.enabled = false;
        }
    }

    void SpawnGreenPieces()
    {
        // If we already finished the game we aren't spawning any pieces.
        if (_gameManager.greenHasFinishedGame)
            return;

        GameRules.TeamHandler ghandler = GameRules.TeamHandler.AI;

        if (_gameManager.IsSingleplayer())
        {
            if (_gameManager.PlayerTeam == GameRules.Team.Green)
                ghandler = GameRules.TeamHandler.Player;
        }
        else if (_gameManager.IsOnlineMultiplayer())
        {
            if (_gameManager._photon.IsPlayer1())
                ghandler = GameRules.TeamHandler.Player1;
            else if (_gameManager._photon.IsPlayer2())
                ghandler = GameRules.TeamHandler.Player2;
            else if (_gameManager._photon.IsPlayer3())
                ghandler = GameRules.TeamHandler.Player3;
            else if (_gameManager._photon.IsPlayer4())
                ghandler = GameRules.TeamHandler.Player4;
        }
        else if (_gameManager.IsLocalMultiplayer())
        {
            ghandler = GameRules.TeamHandler.Player;
        }

        for (int i = 0; i < 4; i++)
        {
            greenPieceObjects[i] = NGUITools.AddChild(pieceParentGrids[2].GetChild(i).gameObject, piecePrefab);
            greenPieces[i] = greenPieceObjects[i].GetComponent<PieceManager>();
            greenPieces[i].SetPieceProperties(GameRules.Team.Green, teamColors[2], i, _gameManager, ghandler);
            greenPieces[i].pieceCollider.enabled = false;
        }
    }

    void SpawnYellowPieces()
    {
        // If we already finished the game we aren't spawning any pieces.
        if (_gameManager.yellowHasFinishedGame)
            return;

        GameRules.TeamHandler yhandler = GameRules.TeamHandler.AI;

        if (_gameManager.IsSingleplayer())
        {
            if (_gameManager.PlayerTeam == GameRules.Team.Yellow)
                yhandler = GameRules.TeamHandler.Player;
        }
        else if (_gameManager.IsOnlineMultiplayer())
        {
            if (_gameManager._photon.IsPlayer1())
                yhandler = GameRules.TeamHandler.Player1;
            else if (_gameManager._photon.IsPlayer2())
                yhandler = GameRules.TeamHandler.Player2;
            else if (_gameManager._photon.IsPlayer3())
                yhandler = GameRules.TeamHandler.Player3;
            else if (_gameManager._photon.IsPlayer4())
                yhandler = GameRules.TeamHandler.Player4;
        }
        else if (_gameManager.IsLocalMultiplayer())
        {
            yhandler = GameRules.TeamHandler.Player;
        }

        for (int i = 0; i < 4; i++)
        {
            yellowPieceObjects[i] = NGUITools.AddChild(pieceParentGrids[3].GetChild(i).gameObject, piecePrefab);
            yellowPieces[i] = yellowPieceObjects[i].GetComponent<PieceManager>();
            yellowPieces[i].SetPieceProperties(GameRules.Team.Yellow, teamColors[3], i, _gameManager, yhandler);
            yellowPieces[i].pieceCollider.enabled = false;
        }
    }

    /// <summary>
    /// Returns every roll button, and offline every piece collider, to the inactive state. The null
    /// checks are needed because a finished team's piece slots are never filled.
    /// </summary>
    public void DisableRollButtonChanges()
    {
        for (int i = 0; i < 4; i++)
        {
            rollButton[i].enabled = false;
            rollButton[i].tweenTarget = null;

            // Online games leave colliders alone here, and EnableRollButtonChanges does the same.
            if (!_gameManager.IsOnlineMultiplayer())
            {
                if (bluePieces[i] != null)
                    bluePieces[i].pieceCollider.enabled = false;

                if (redPieces[i] != null)
                    redPieces[i].pieceCollider.enabled = false;

                if (greenPieces[i] != null)
                    greenPieces[i].pieceCollider.enabled = false;

                if (yellowPieces[i] != null)
                    yellowPieces[i].pieceCollider.enabled = false;
            }
        }

        // Hidden until EnableRollButtonChanges shows it again for the local player's turn.
        turnIndicator.SetActive(false);
    }

    /// <summary>
    /// Half opacity on all four dice. EnableRollButtonChanges restores full opacity only for the
    /// active team.
    /// </summary>
    public void DimDice() {
        for (int i = 0; i < 4; i++) {
            rollSprite[i].alpha = 0.5f;
        }
    }

    /* SET UI UPDATE */
    public void EnableRollButtonChanges()
    {
        // Picks the slot of the team whose turn it is, which is also the index into rollButton and
        // rollSprite. For example, in local multiplayer on Green's turn it is 2.
        int index = -1;
        
        // Everything is reset first, so only the active team's controls end up enabled.
        DisableRollButtonChanges();
        DimDice();

        PieceManager[] teamPieces = null;

        // A team is chosen only on the local player's turn, or on every turn in local multiplayer
        // where all teams are local.
        if (_gameManager.IsBlueTurn() && (_gameManager.IsPlayerTurn() || _gameManager.IsLocalMultiplayer()))
        {
            teamPieces = bluePieces;
            index = 0;
        }
        else if (_gameManager.IsRedTurn() && (_gameManager.IsPlayerTurn() || _gameManager.IsLocalMultiplayer()))
        {
            teamPieces = redPieces;
            index = 1;
        }
        else if (_gameManager.IsGreenTurn() && (_gameManager.IsPlayerTurn() || _gameManager.IsLocalMultiplayer()))
        {
            teamPieces = greenPieces;
            index = 2;
        }
        else if (_gameManager.IsYellowTurn() && (_gameManager.IsPlayerTurn() || _gameManager.IsLocalMultiplayer()))
        {
            teamPieces = yellowPieces;
            index = 3;
        }

        // The active button is enabled with no tween target, and its dice sprite is fully opaque
        // and untinted.
        rollButton[index].enabled = true;
        rollButton[index].tweenTarget = null;
        rollSprite[index].color = Color.white;
        rollSprite[index].alpha = 1.0f;

        // The shared turn indicator is shown only for a single local player's own turn. Its
        // position depends on whether the layout is Vs2.
        if (!_gameManager.IsLocalMultiplayer() && _gameManager.IsPlayerTurn())
        {
            turnIndicator.SetActive(true);
            if (_gameManager.IsVs2())
            {
                turnIndicator.transform.localPosition = new Vector3(116.0f, -273.24f, 0.0f);
            }
            else
            {
                turnIndicator.transform.localPosition = turnIndicatorPosition;
            }
        }

        // THIS IS FOR COLLIDERS
        if (!_gameManager.IsOnlineMultiplayer())
        {
            // Offline, the active team's pieces become clickable. Null slots from a finished team
            // are skipped.
            if (teamPieces != null)
                for (int i = 0; i < 4; i++)
                    if (teamPieces[i] != null)
                        teamPieces[i].pieceCollider.enabled = true;
        }

        // With one shared screen, the per-team indicator moves to the active team. Any team other
        // than Blue, Red or Green falls through to slot 3.
        if (_gameManager.IsLocalMultiplayer())
        {
            if (_gameManager.IsBlueTurn())
                TurnIndicatorChange(0);
            else if (_gameManager.IsRedTurn())
                TurnIndicatorChange(1);
            else if (_gameManager.IsGreenTurn())
                TurnIndicatorChange(2);
            else
                TurnIndicatorChange(3);
        }
    }

    /* RESET ALL GAME OBJECTS */
    public void ResetGame()
    {
        // Marks the next StartGame as a replay, so it skips the profile swaps already applied.
        isResetGame = true;

        for (int i = 0; i < 4; i++)
        {
            // The child count is read once before the loop. Unity's Destroy defers removal to the
            // end of the frame, so GetChild(k) still sees the original children while the loop
            // runs.
            for (int j = regions[i].transform.childCount, k = 0; k < j; k++)
                Destroy(regions[i].transform.GetChild(k).gameObject);

            // The length checks allow for piece arrays that Init has not yet sized. The null
            // checks skip finished teams.
            if (bluePieces.Length == 4 && bluePieces[i] != null)
                Destroy(bluePieces[i].gameObject);

            if (redPieces.Length == 4 && redPieces[i] != null)
                Destroy(redPieces[i].gameObject);

            if (greenPieces.Length == 4 && greenPieces[i] != null)
                Destroy(greenPieces[i].gameObject);

            if (yellowPieces.Length == 4 && yellowPieces[i] != null)
                Destroy(yellowPieces[i].gameObject);
        }
        // Controls are switched off after the pieces are queued for destruction. Those pieces stay
        // reachable until the frame ends.
        DisableRollButtonChanges();
        for (int i = 0; i < 4; i++)
            regionWinnerIndicator[i].gameObject.SetActive(false);
    }

    /* ANIMATIONS TRIGGERED */
    public void PlayReachedHomeAnimation() {
        // Replays the home animation clip from frame 1 each time it is called.
        homeAnimation.gotoAndPlay(1);
    }

    /* Turn indicators */
    public void TurnIndicatorChange(int index)
    {
        // Shows only the indicator at index and resets its x to 0, keeping its y. All other
        // indicators are hidden.
        for (int i = 0; i < 4; i++)
        {
            if (i == index)
            {
                localTurnIndicators[i].SetActive(true);
                Transform t = localTurnIndicators[i].transform;
                t.localPosition = new Vector3(0.0f, t.localPosition.y, 0.0f);
            }
            else
            {
                localTurnIndicators[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the local player's team pieces, falling back to Blue for any other value. Slots may
    /// be null if that team has finished.
    /// </summary>
    public PieceManager[] FetchPieces()
    {
        switch (_gameManager.PlayerTeam)
        {
            case GameRules.Team.Blue:
                return bluePieces;
            case GameRules.Team.Red:
                return redPieces;
            case GameRules.Team.Green:
                return greenPieces;
            case GameRules.Team.Yellow:
                return yellowPieces;
            default:
                return bluePieces;
        }
    }

    /// <summary>
    /// Like FetchPieces but keyed on whose turn it is, not on the local player's team.
    /// </summary>
    public PieceManager[] FetchRoundPieces()
    {
        switch (_gameManager.CurrentTurn)
        {
            case GameRules.Team.Blue:
                return bluePieces;
            case GameRules.Team.Red:
                return redPieces;
            case GameRules.Team.Green:
                return greenPieces;
            case GameRules.Team.Yellow:
                return yellowPieces;
            default:
                return bluePieces;
        }
    }

    /* TEAM SELECTION */
    public void SetPlayerTeam(GameRules.Team team)
    {
        // Only the team indicator's tint changes. A value outside the four teams leaves it as it
        // was.
        switch (team)
        {
            case GameRules.Team.Blue:
                teamIndicatorSprite.color = regionColors[0];
                break;
            case GameRules.Team.Red:
                teamIndicatorSprite.color = regionColors[1];
                break;
            case GameRules.Team.Green:
                teamIndicatorSprite.color = regionColors[2];
                break;
            case GameRules.Team.Yellow:
                teamIndicatorSprite.color = regionColors[3];
                break;
        }
    }

    /* DICEROLLING */
    public void AnimateDice(int index, bool isLocal, int rollNumber)
    {
        // Returns at once, and the roll result reaches _gameManager later from the coroutine.
        StartCoroutine(WaitWhileAnim(index, isLocal, rollNumber));
    }

    /// <summary>
    /// Shows the dice animation in slot index, then sets the rolled face. If isLocal is true, it
    /// passes control to _gameManager, or to _AI when the roll is blocked. A roll of 7 shows the
    /// same face as 6, and other values map to face rollNumber - 1, so a 4 shows diceFaces[3].
    /// </summary>
    IEnumerator WaitWhileAnim(int index, bool isLocal, int rollNumber)
    {
        // Both flags are raised before any waiting, so other code sees the roll as in progress
        // from the first frame.
        isRolling = true;
        waitForRollToComplete = true;

        // Add 2 seconds when an AI or fake opponent rolls the dice
        if (_gameManager._screenManager.fakeMultiplayer && !_gameManager.IsPlayerTurn() ||
            _gameManager.IsOnlineMultiplayer() && PhotonNetwork.isMasterClient && _gameManager.IsGreenTurn() && _gameManager.greenIsFake ||
            _gameManager.IsOnlineMultiplayer() && PhotonNetwork.isMasterClient && _gameManager.IsYellowTurn() && _gameManager.yellowIsFake)
        {
            // Because && binds tighter than ||, this runs for a fake opponent's turn, or on the
            // master client for a Green or Yellow seat flagged as fake.
            yield return new WaitForSeconds(2.0f);
        }

        // Only the optional delay counts as waiting, so the flag drops before the animation plays.
        waitForRollToComplete = false;

        _gameManager._screenManager._sound.DiceRoll();

        _profile.diceObjects[index].SetActive(true);
        _profile.diceAnims[index].Play();
        isRolling = true;
        // Polls every 0.1 s until the dice animation stops and _gameManager is no longer tweening,
        // so a running tween also holds back the result.
        while (_profile.diceAnims[index].isPlaying || _gameManager.isTweening)
        {
            yield return new WaitForSeconds(0.1f);
        }

        _profile.diceObjects[index].SetActive(false);
        // The animated dice object is hidden and the static sprite in the same slot shows the
        // result.
        if (rollNumber == 7)
            rollSprite[index].sprite2D = diceFaces[5];
        else
            rollSprite[index].sprite2D = diceFaces[rollNumber - 1];

        // A short pause after the face is shown, before isRolling drops.
        yield return new WaitForSeconds(0.1f);
        isRolling = false;
        // A roll from another client only updates the display. Only a local roll advances the
        // game.
        if (isLocal)
        {
            // When sixCounter is already 2 and the stored dice value is 6, DiceRolled is not
            // called. Online or on the player's turn, the dice are dimmed and the AI's
            // no-possible-moves path runs instead.
            if (_gameManager.sixCounter == 2 && GameRules.diceValue == 6)
            {
                if (_gameManager.IsOnlineMultiplayer() || _gameManager.IsPlayerTurn())
                {
                    DimDice();
                    _gameManager._AI.CallNoPossibleMoves();
                }
            }
            else
            {
                // Every other local roll continues through _gameManager.DiceRolled.
                _gameManager.DiceRolled();
            }
        }
    }
}
}
