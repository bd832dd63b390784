using System.Linq;
using gartaren.eleven.ludo;
using UnityEngine;

namespace Ludo.Tests
{
    /// <summary>Moves of a game on the device of <see cref="Game"/>: starting one, forced rolls, placing pieces.</summary>
    public static class Play
    {
        public static GameManager Gm => Game.Get<GameManager>();
        public static BoardManager Board => Game.Get<BoardManager>();

        /// <summary>A singleplayer Vs2 game as Blue against the Green AI, as the menus start it.</summary>
        public static void Vs2AsBlue()
        {
            Game.Do("set GameManager Versus Vs2", "call GameManager StartSingleplayer", "call GameManager VersusSelected",
                "set GameManager PlayerTeam Blue", "call GameManager LaunchSingleplayerGame");
        }

        /// <summary>The cheat panel forces this roll on a team (0 Blue, 1 Red, 2 Green, 3 Yellow).</summary>
        public static void Force(int team, int roll)
        {
            Game.Do($"set CheatManager Team[{team}].cheatToggle.value true", $"set CheatManager Team[{team}].rollInput.value {roll}");
        }

        /// <summary>Forces a roll on the team, taps the dice and waits until the game waits for a touch again.</summary>
        public static void Roll(int team, int roll)
        {
            Force(team, roll);
            Xunit.Assert.DoesNotContain("nothing to tap", Game.Do("tap Dice"));
            Settle();
        }

        /// <summary>Until a dice button or a playable piece waits for the player.</summary>
        public static void Settle()
        {
            Game.Wait(0.1f);
            Game.WaitUntil(() => !Gm.isTweening && !Board.isRolling &&
                (Board.rollButton.Any(b => b.enabled) || Object.FindObjectsOfType<PieceManager>().Any(p => p.piecePlayableIndicator.activeSelf)));
        }

        /// <summary>Puts an awake piece on its path index, on the tile that index names, as a move leaves it.</summary>
        public static void Place(PieceManager piece, int index, int tile)
        {
            TileManager t = Board.tiles[tile];
            piece.PieceStatus = GameRules.PieceStatus.Awake;
            piece.SetIndex(index);
            piece.transform.SetParent(t.tileContentParent);
            piece.currentTileParent = t;
            if (t.tileProperty == GameRules.TileStatus.Empty)
                t.tileProperty = GameRules.TileStatus.Occupied;
        }

        /// <summary>Three of the team's pieces housed, the fourth at index 52 (4 from home) on tile homeTile.</summary>
        public static PieceManager NearlyWon(PieceManager[] pieces, int team, int homeTile)
        {
            for (int i = 0; i < 3; i++)
            {
                pieces[i].PieceStatus = GameRules.PieceStatus.Housed;
                pieces[i].transform.SetParent(Board.regionHomes[team]);
            }
            if (team == 0) Gm.blueHouses = 3; else if (team == 1) Gm.redHouses = 3; else if (team == 2) Gm.greenHouses = 3; else Gm.yellowHouses = 3;
            Place(pieces[3], 52, homeTile);
            return pieces[3];
        }

        /// <summary>The name of the tile the piece stands on (tiles are named by their number), or of its holder.</summary>
        public static string TileOf(PieceManager piece) => piece.transform.parent.parent.name;
    }
}
