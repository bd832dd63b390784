using gartaren.eleven.ludo;
using Xunit;

namespace Ludo.Tests
{
    // The cheat panel's forced rolls and the AI's piece choice.
    public class CheatTests
    {
        // The panel opens from its button; a forced 6 wakes a piece, a second lets the player tap a sleeping
        // piece awake, and a third 6 in a row is still replaced by 1 to 4 on the dice; a 5 stands.
        [Theory]
        [InlineData(6, 1, 4)]
        [InlineData(5, 5, 5)]
        public void ForcedSixesWakePiecesAndTheThirdIsReplaced(int third, int low, int high)
        {
            Game.Boot();
            Play.Vs2AsBlue();
            Game.Do("tap Cheats");
            Assert.True(Play.Gm.cheatUI.activeSelf);

            Play.Roll(0, 6);
            BoardManager board = Play.Board;
            Assert.Equal("12", Play.TileOf(board.bluePieces[0]));
            Play.Roll(0, 6);
            Assert.DoesNotContain("nothing to tap", Game.Do("tap Playable"));
            Play.Settle();
            Assert.Equal("12", Play.TileOf(board.bluePieces[1]));
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);

            Play.Force(0, third);
            Game.Do("tap Dice");
            Assert.InRange(GameRules.diceValue, low, high);
            Assert.Contains("RollValue \"" + GameRules.diceValue + "\"", Game.Do("show BluePanel"));
        }

        // With the Green AI's pieces all out on its start tile and a forced 6, the AI plays the piece the
        // panel names.
        [Fact]
        public void AIPlaysThePieceTheCheatPanelNames()
        {
            Game.Boot();
            Play.Vs2AsBlue();
            PieceManager[] green = Play.Board.greenPieces;
            foreach (PieceManager p in green)
                Play.Place(p, 0, 41);
            Play.Force(2, 6);
            Game.Do("set CheatManager Team[2].pieceInput.value 2");
            Play.Force(0, 1);
            Game.Do("tap Dice");
            Game.WaitUntil(() => System.Array.Exists(green, p => p.GetIndex() != 0) && !Play.Gm.isTweening);
            Assert.Equal(new[] { 0, 0, 6, 0 }, System.Array.ConvertAll(green, p => p.GetIndex()));
            Assert.Equal("55", Play.TileOf(green[2]));
        }
    }
}
