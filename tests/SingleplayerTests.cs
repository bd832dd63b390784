using gartaren.eleven.ludo;
using Xunit;

namespace Ludo.Tests
{
    public class SingleplayerTests
    {
        // J5: a whole Vs2 game against the AI, the player tapping the dice and his pieces; the end screen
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
    }
}
