using gartaren.eleven.ludo;
using UnityEngine;
using Xunit;

namespace Ludo.Tests
{
    // The 30 s turn clock of a bot game (the matchmaking timeout's singleplayer look-alike).
    public class TurnClockTests
    {
        // The player never rolls: the clock ring empties, each timed-out turn goes to the bot, and the third
        // time out kicks him with "TIMED OUT" and a loss counted.
        [Fact]
        public void ThreeTimedOutTurnsKickThePlayerWithALoss()
        {
            Game.Boot();
            Game.Do("set ScreenManager fakeMultiplayer true");
            Play.Vs2AsBlue();
            GameManager gm = Play.Gm;
            UI2DSprite ring = Play.Board.playerTurnSprite[0];
            Game.Wait(15);
            Assert.InRange(ring.fillAmount, 0.45f, 0.55f);
            for (int timeout = 1; timeout <= 2; timeout++)
            {
                Game.WaitUntil(() => gm.CurrentTurn != GameRules.Team.Blue, 31);
                Assert.Equal(-1, Play.Board.bluePieces[0].GetIndex());
                Game.WaitUntil(() => gm.CurrentTurn == GameRules.Team.Blue && Play.Board.rollButton[0].enabled);
                Assert.DoesNotContain("TIMED OUT", Game.Do("show"));
            }
            Game.WaitUntil(() => Game.Get<ScreenManager>().CurrentScreen == ScreenManager.Screen.Disconnected, 31);
            Assert.Contains("Message \"TIMED OUT\"", Game.Do("show Disconnected"));
            Assert.Equal(1, PlayerPrefs.GetInt("Loses"));
        }

        // The bonus turn after a 6 is timed too: when its clock runs out the turn goes to the bot.
        [Fact]
        public void ATimedOutBonusTurnIsForfeited()
        {
            Game.Boot();
            Game.Do("set ScreenManager fakeMultiplayer true");
            Play.Vs2AsBlue();
            Play.Roll(0, 6);
            Assert.Equal(GameRules.Team.Blue, Play.Gm.CurrentTurn);
            Game.WaitUntil(() => Play.Gm.CurrentTurn != GameRules.Team.Blue, 31);
        }
    }
}
