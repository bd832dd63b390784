using System.Linq;
using gartaren.eleven.ludo;
using UnityEngine;
using Xunit;

namespace Ludo.Tests
{
    // J14: rematch in place, replay, abandon.
    public class GameFlowTests
    {
        // Blue, three pieces home and the last 4 from home, rolls a 4 and wins: the end screen shows.
        static void WinAsBlue()
        {
            Play.NearlyWon(Play.Board.bluePieces, 0, 10);
            Play.Force(0, 4);
            Game.Do("tap Dice");
            Game.WaitUntil(() => Game.Get<ScreenManager>().CurrentScreen == ScreenManager.Screen.End);
            Assert.Contains("Rank \"1st\"", Game.Do("show End"));
        }

        // Rematch from the end screen: the board is laid again with every piece asleep in its base slot, the
        // end screen goes, and Blue plays on.
        [Fact]
        public void RematchPutsEveryPieceBackAsleepAndTheGameGoesOn()
        {
            Game.Boot();
            Play.Vs2AsBlue();
            Play.Place(Play.Board.greenPieces[0], 5, 54);
            WinAsBlue();
            Game.Do("tap Rematch");
            Game.WaitUntil(() => !Play.Gm.GameOver, 10);
            BoardManager board = Play.Board;
            Assert.Equal(8, Object.FindObjectsOfType<PieceManager>().Length);
            foreach (PieceManager p in board.bluePieces.Concat(board.greenPieces))
            {
                Assert.Equal(GameRules.PieceStatus.Sleep, p.PieceStatus);
                Assert.Equal(-1, p.GetIndex());
                Assert.EndsWith("Slots", Play.TileOf(p));
            }
            Assert.False(Game.Get<ScreenManager>().endScreen.activeInHierarchy);
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);
            Play.Roll(0, 6);
            Assert.Equal("12", Play.TileOf(board.bluePieces[0]));
        }

        // A rematch is a whole new game: the houses count from 0 again, and the third game still ends when
        // the player houses his last piece.
        [Fact]
        public void ARematchForgetsTheLastGamesResults()
        {
            Game.Boot();
            Play.Vs2AsBlue();
            for (int game = 0; game < 2; game++)
            {
                WinAsBlue();
                Game.Do("tap Rematch");
                Game.WaitUntil(() => !Play.Gm.GameOver, 10);
                Play.Settle();
                Assert.Contains("Score \"0\"", Game.Do("show BluePanel"));
            }
            WinAsBlue();
        }

        // Replay from the end screen builds scene 0 again: the main menu with the won gold. Abandoning the
        // next game counts a loss and reloads again.
        [Fact]
        public void ReplayReloadsTheSceneAndAbandonCountsALoss()
        {
            Game.Boot();
            Game.Do("call GameManager OnGuestLogin", "set ProfileSelectionHandler nameInput.text Ann", "call ProfileSelectionHandler OnConfirm");
            Play.Vs2AsBlue();
            GameManager first = Play.Gm;
            WinAsBlue();
            Game.Do("tap Replay");
            Game.Wait(0.1f);
            Assert.True(first == null);
            Assert.Contains("Gold \"10,600\"", Game.Do("show MainMenu"));

            Play.Vs2AsBlue();
            GameManager second = Play.Gm;
            Game.Do("call GameManager OnAbandonGame");
            Game.Wait(0.1f);
            Assert.True(second == null);
            Assert.Contains("Name \"Ann\"", Game.Do("show MainMenu"));
            Assert.Equal(1, PlayerPrefs.GetInt("Loses"));
            Assert.Equal(1, Game.Get<StatsManager>().loses);
        }
    }
}
