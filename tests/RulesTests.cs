using gartaren.eleven.ludo;
using Xunit;

namespace Ludo.Tests
{
    // The paths of MovesHandler on the board BoardManager builds, played through the game's moves.
    public class RulesTests
    {
        // Each team, in turn order, wakes a piece on its coloured start tile with a 6 and walks 5 squares
        // of the track listed in the issue (each crossing into the next arm).
        [Fact]
        public void EachTeamWakesOnItsStartTileAndWalksItsPath()
        {
            Game.Boot();
            Game.Do("call GameManager StartLocalMultiplayer", "set GameManager Versus Vs4", "call LocalMultiplayerSettingsHandler OnPlay");
            BoardManager board = Play.Board;
            PieceManager[][] teams = { board.bluePieces, board.redPieces, board.greenPieces, board.yellowPieces };
            string[] start = { "12", "19", "41", "70" };
            string[] fiveOn = { "35", "51", "54", "2" };
            for (int t = 0; t < 4; t++)
            {
                Assert.Equal((GameRules.Team)t, Play.Gm.CurrentTurn);
                Play.Roll(t, 6);
                Assert.Equal(GameRules.PieceStatus.Awake, teams[t][0].PieceStatus);
                Assert.Equal(start[t], Play.TileOf(teams[t][0]));
                Play.Roll(t, 5);
                Assert.Equal(fiveOn[t], Play.TileOf(teams[t][0]));
                Assert.Equal(5, teams[t][0].GetIndex());
            }
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);
        }

        // Four from home a 5 is refused and the turn passes; a 4 lands on 56 and houses the piece (score 1,
        // bonus roll); a 6 wakes the next piece beside a Green one on the safe start tile, and a 3 then lands on
        // a Green piece off the safe tiles, which goes back to its base.
        [Fact]
        public void ExactHomeOvershootSafeTileAndCapture()
        {
            Game.Boot();
            Play.Vs2AsBlue();
            Play.Force(2, 1); // Green, with no piece out, passes
            BoardManager board = Play.Board;
            PieceManager blue = board.bluePieces[0], green = board.greenPieces[0];
            Play.Place(blue, 52, 10);

            Play.Roll(0, 5);
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);
            Assert.Equal(52, blue.GetIndex());
            Assert.Equal("10", Play.TileOf(blue));

            Play.Roll(0, 4);
            Assert.Equal(GameRules.PieceStatus.Housed, blue.PieceStatus);
            Assert.Equal("BlueHome", blue.transform.parent.name);
            Assert.Contains("Score \"1\"", Game.Do("show BluePanel"));
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);

            PieceManager guest = board.greenPieces[1];
            Play.Place(guest, 26, 12);
            Play.Roll(0, 6);
            PieceManager next = board.bluePieces[1];
            Assert.Equal("12", Play.TileOf(next));
            Assert.Equal("12", Play.TileOf(guest)); // a start tile is safe: both stand there
            Assert.Equal(GameRules.PieceStatus.Awake, guest.PieceStatus);
            Play.Place(green, 29, 3);
            Play.Roll(0, 3);
            Assert.Equal("3", Play.TileOf(next));
            Assert.Equal(GameRules.PieceStatus.Sleep, green.PieceStatus);
            Assert.Equal(-1, green.GetIndex());
            Assert.Equal("GreenSlots", Play.TileOf(green));
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);
        }
    }
}
