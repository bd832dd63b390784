using gartaren.eleven.ludo;
using Xunit;

namespace Ludo.Tests
{
    public class SingleplayerTests
    {
        // A whole Vs2 game against the AI, the player tapping the dice and his pieces; the end screen
        // shows his rank and the coins it earned (600 for a win, 50 for a loss).
        [Fact]
        public void Vs2GameIsPlayedToItsEndScreenWithRankAndCoins()
        {
            Game.Boot();
            Game.Do("call GameManager OnGuestLogin", "set ProfileSelectionHandler nameInput.text Ann", "call ProfileSelectionHandler OnConfirm",
                "set GameManager Versus Vs2", "call GameManager StartSingleplayer", "call GameManager VersusSelected",
                "set GameManager PlayerTeam Blue", "call GameManager LaunchSingleplayerGame");
            ScreenManager screens = Game.Get<ScreenManager>();
            int frame = 0;
            Game.WaitUntil(() =>
            {
                if (++frame % 15 == 0)
                    Game.Do("tap Dice", "tap Playable");
                return screens.CurrentScreen == ScreenManager.Screen.End;
            }, 5000);
            string end = Game.Do("show End");
            bool won = Game.Get<StatsManager>().wins == 1;
            Assert.Contains(won ? "Rank \"1st\"" : "Rank \"2nd\"", end);
            Assert.Contains(won ? "Coins \"600\"" : "Coins \"50\"", end);
        }

        // Vs3 as Yellow (Green's seat empty): the Blue AI brings its last piece home and gets no bonus
        // roll; the turn passes once, so Red's roll of 1 houses Red's piece in Red's home, and Yellow plays.
        [Fact]
        public void AFinishedTeamPassesItsTurnOnce()
        {
            Game.Boot();
            Game.Do("set GameManager Versus Vs3", "call GameManager StartSingleplayer", "call GameManager VersusSelected",
                "set GameManager PlayerTeam Yellow", "call GameManager LaunchSingleplayerGame");
            BoardManager board = Play.Board;
            Play.NearlyWon(board.bluePieces, 0, 10);
            Play.Place(board.redPieces[0], 55, 29);
            Play.Force(0, 4);
            Play.Force(1, 1);
            Play.Roll(3, 5); // no piece out: Yellow passes
            Assert.True(Play.Gm.blueHasFinishedGame);
            Assert.Equal("RedHome", board.redPieces[0].transform.parent.name);
            Assert.Contains("Score \"1\"", Game.Do("show RedPanel"));
            Assert.Equal(GameRules.Team.Yellow, Play.Gm.CurrentTurn);
        }
    }
}
