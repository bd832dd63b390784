using System.Linq;
using gartaren.eleven.ludo;
using UnityEngine;
using Xunit;

namespace Ludo.Tests
{
    // Rematch in place, replay, abandon.
    public class GameFlowTests
    {
        // Blue, three pieces home and the last 4 from home, rolls a 4 and finishes: the end screen shows his
        // rank, and no AI turn starts behind it.
        static void WinAsBlue(string rank = "1st")
        {
            Play.NearlyWon(Play.Board.bluePieces, 0, 10);
            Play.Force(0, 4);
            Game.Do("tap Dice");
            Game.WaitUntil(() => Game.Get<ScreenManager>().CurrentScreen == ScreenManager.Screen.End);
            Assert.Contains("Rank \"" + rank + "\"", Game.Do("show End"));
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);
        }

        // Rematch from the end screen, as a player would start the rematch.
        static void Rematch()
        {
            Game.Do("tap Rematch");
            Game.WaitUntil(() => !Play.Gm.GameOver, 10);
            Play.Settle();
        }

        // A rematch is a whole new game: every piece back asleep in its base slot, the end screen closed, the
        // houses counting from 0 and Blue to play; the third game still ends when the player houses his last
        // piece. In Vs3 the last game's finishers are forgotten: Red finishing first again neither ends the
        // game nor ranks the player.
        [Fact]
        public void ARematchForgetsTheLastGamesResults()
        {
            Game.Boot();
            Play.Vs2AsBlue();
            BoardManager board = Play.Board;
            Play.Place(board.greenPieces[0], 5, 54);
            for (int game = 0; game < 2; game++)
            {
                WinAsBlue();
                Rematch();
                Assert.Equal(8, Object.FindObjectsOfType<PieceManager>().Length);
                foreach (PieceManager p in board.bluePieces.Concat(board.greenPieces))
                {
                    Assert.Equal(GameRules.PieceStatus.Sleep, p.PieceStatus);
                    Assert.Equal(-1, p.GetIndex());
                    Assert.EndsWith("Slots", Play.TileOf(p));
                }
                Assert.False(Game.Get<ScreenManager>().endScreen.activeSelf);
                Assert.Contains("Score \"0\"", Game.Do("show BluePanel"));
                Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);
            }
            Play.Roll(0, 6);
            Assert.Equal("12", Play.TileOf(board.bluePieces[0]));
            WinAsBlue();

            Game.Boot();
            Game.Do("set GameManager Versus Vs3", "call GameManager StartSingleplayer", "call GameManager VersusSelected",
                "set GameManager PlayerTeam Blue", "call GameManager LaunchSingleplayerGame");
            for (int game = 0; game < 2; game++)
            {
                Play.NearlyWon(Play.Board.redPieces, 1, 26);
                Play.Force(1, 4);
                Play.Force(2, 1);
                Play.Roll(0, 5); // no piece out: Blue passes, Red finishes, Green can't move
                Assert.True(Play.Gm.redHasFinishedGame);
                Assert.Equal(ScreenManager.Screen.Game, Game.Get<ScreenManager>().CurrentScreen);
                if (game == 0)
                {
                    WinAsBlue("2nd");
                    Rematch();
                }
            }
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
