using System;
using gartaren.eleven.ludo;
using UnityEngine;
using Xunit;

namespace Ludo.Tests
{
    // Sound, stats, exit, native ad, update and cross-app link, no-internet refusal; the turn
    // indicator's colours.
    public class DeviceTests
    {
        static void LogIn()
        {
            Game.Do("call GameManager OnGuestLogin", "set ProfileSelectionHandler nameInput.text Ann", "call ProfileSelectionHandler OnConfirm");
        }

        // Music and effects switched off on the main menu stay off after a restart, and the game's
        // music and dice sound then stay silent.
        [Fact]
        public void SoundTogglesAreKeptAndSilenceTheSources()
        {
            Game.Boot();
            LogIn();
            Game.Wait(200); // past the clip's 120 s: the music loops
            Assert.Contains("(playing BackgroundMusic)", Game.Do("show SoundManager"));
            Game.Do("tap Music", "tap Sfx");
            Game.Restart();
            string menu = Game.Do("show MainMenu");
            Assert.Contains("Music [MusicOff]", menu);
            Assert.Contains("Sfx [SfxOff]", menu);
            Assert.Contains("Music (playing BackgroundMusic)", Game.Do("tap Music", "show SoundManager"));
            Game.Do("tap Music"); // off again
            Play.Vs2AsBlue();
            Game.Do("tap Dice");
            Assert.DoesNotContain("(playing", Game.Do("show SoundManager"));
        }

        // A roll plays the dice sound; a lost game ends on the 2nd rank with the lose sound.
        [Fact]
        public void RollAndLostGamePlayTheirEffects()
        {
            Game.Boot();
            Play.Vs2AsBlue();
            Play.NearlyWon(Play.Board.greenPieces, 2, 43);
            Play.Force(0, 1);
            Play.Force(2, 4);
            Game.Do("tap Dice");
            Assert.Contains("Sfx (playing DiceRoll)", Game.Do("show SoundManager"));
            Game.WaitUntil(() => Game.Get<ScreenManager>().CurrentScreen == ScreenManager.Screen.End);
            Assert.Contains("Rank \"2nd\"", Game.Do("show End"));
            Game.Wait(1.5f); // past the house sound, within the 3 s lose clip
            Assert.Contains("Sfx (playing OnLose)", Game.Do("show SoundManager"));
        }

        // The daily gift adds 1,000 gold that is still there after a restart; the video reward adds more.
        [Fact]
        public void DailyGiftSurvivesARestartAndVideoRewardAddsGold()
        {
            Game.Boot();
            LogIn();
            Game.Do("tap DailyGift");
            Game.Restart();
            Assert.Contains("Gold \"11,000\"", Game.Do("show MainMenu"));
            Game.Do("tap FreeCoins");
            Assert.Contains("Gold \"12,000\"", Game.Do("show MainMenu"));
        }

        // The native ad buttons show and hide the ad; exiting hides it and moves the task back.
        [Fact]
        public void NativeAdButtonsAndExit()
        {
            Game.Boot();
            LogIn();
            Assert.Contains("Ad: native ad shown", Game.Do("tap ShowAd"));
            Assert.Contains("Status \"SHOW\"", Game.Do("show NativeAd"));
            Assert.Contains("Ad: native ad hidden", Game.Do("tap HideAd"));
            Assert.Contains("Status \"HIDE\"", Game.Do("show NativeAd"));
            Game.Do("tap ShowAd", "tap Exit");
            string exit = Game.Do("tap ExitYes");
            Assert.Contains("Ad: native ad hidden", exit);
            Assert.Contains("currentActivity.moveTaskToBack(true)", exit);
        }

        // A different version code shows the update notice, the same one does not; "more games" opens
        // the cross-promoted app's page.
        [Fact]
        public void UpdateNoticeAndCrossAppLink()
        {
            Game.Boot();
            LogIn();
            GameObject update = Game.Get<ScreenManager>().updateScreen;
            Game.Do("call GameManager UpdateApp 1.1");
            Assert.False(update.activeSelf);
            Game.Do("call GameManager UpdateApp 1.2");
            Assert.True(update.activeSelf);
            Assert.Contains("Application.OpenURL: " + Game.Get<DatabaseManager>().adAppURL, Game.Do("tap MoreGames"));
        }

        // Without network, Facebook, online and private room each show the no-internet notice and
        // leave the player where he was.
        [Fact]
        public void OfflineRefusesFacebookOnlineAndPrivateRoom()
        {
            Game.Boot();
            Environment.SetEnvironmentVariable("LUDO_OFFLINE", "1");
            ScreenManager screens = Game.Get<ScreenManager>();
            Game.Do("tap Facebook");
            Assert.True(screens.noInternetScreen.activeSelf);
            Assert.Equal(ScreenManager.Screen.Login, screens.CurrentScreen);
            LogIn();
            foreach (string button in new[] { "Online", "PlayWithFriends" })
            {
                Assert.False(screens.noInternetScreen.activeSelf);
                Game.Do("tap " + button);
                Assert.True(screens.noInternetScreen.activeSelf);
                Assert.Equal(ScreenManager.Screen.MainMenu, screens.CurrentScreen);
                screens.noInternetScreen.SetActive(false);
            }
        }

        // The current team's turn ring cycles its colour a step a frame, and a bonus turn, which
        // starts the cycle again, does not stack a second cycle on it.
        [Fact]
        public void TurnRingCyclesItsColourWithoutStacking()
        {
            Game.Boot();
            Play.Vs2AsBlue();
            UI2DSprite ring = Play.Board.playerTurnSprite[0];
            Assert.True(ring.gameObject.activeInHierarchy);
            Assert.False(Play.Board.playerTurnSprite[2].gameObject.activeInHierarchy);
            Play.Roll(0, 6);
            Color before = ring.color;
            int steps = 0;
            for (int frame = 0; frame < 300; frame++)
            {
                Game.Wait(PlayerLoop.DeltaTime);
                Color c = ring.color;
                float change = Math.Abs(c.r - before.r) + Math.Abs(c.g - before.g) + Math.Abs(c.b - before.b);
                if (change > 0f && change < 0.0101f)
                    steps++;
                before = c;
            }
            Assert.InRange(steps, 280, 300);
        }
    }
}
