using gartaren.eleven.ludo;
using Xunit;

namespace Ludo.Tests
{
    // Local pass-and-play from the settings screen.
    public class LocalMultiplayerTests
    {
        // Vs2 on the second layout seats Red and Yellow under their names, Red starts, Blue and Green get no
        // pieces nor turns; the local end screen names the winner first.
        [Fact]
        public void Vs2SecondLayoutSeatsRedAndYellowAndEndsWithTheWinnersName()
        {
            Game.Boot();
            Game.Do("call GameManager StartLocalMultiplayer", "set GameManager Versus Vs2", "set LocalMultiplayerSettingsHandler SelectedSet 1",
                "set LocalMultiplayerSettingsHandler redTeamName.text Rita", "set LocalMultiplayerSettingsHandler yellowTeamName.text Yann",
                "call LocalMultiplayerSettingsHandler OnPlay");
            string game = Game.Do("show Game");
            Assert.Contains("Name \"Rita\"", Game.Do("show RedPanel"));
            Assert.Contains("Name \"Yann\"", Game.Do("show YellowPanel"));
            Assert.DoesNotContain("BluePanel", game);
            Assert.DoesNotContain("GreenPanel", game);
            Assert.Equal(GameRules.Team.Red, Play.Gm.CurrentTurn);
            BoardManager board = Play.Board;
            Assert.All(board.bluePieces, p => Assert.Null(p));
            Assert.All(board.greenPieces, p => Assert.Null(p));
            Assert.All(board.redPieces, p => Assert.NotNull(p));

            // Red, nothing out, rolls a 1: the turn skips Green to Yellow, who houses his last piece and wins.
            Play.Roll(1, 1);
            Assert.Equal(GameRules.Team.Yellow, Play.Gm.CurrentTurn);
            Play.NearlyWon(board.yellowPieces, 3, 63);
            Play.Force(3, 4);
            Game.Do("tap Dice");
            Game.WaitUntil(() => Game.Get<ScreenManager>().CurrentScreen == ScreenManager.Screen.End);
            Assert.Contains("Rank1 \"1st Yann\"", Game.Do("show LocalEnd"));
        }
    }
}
