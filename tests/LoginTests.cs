/*
 * Checks guest, Facebook and profile-edit logins end to end. Each test boots the game and drives
 * it with Game.Do command strings. It then compares StatsManager's fields, the main menu text
 * after Game.Restart, and the player's row read straight from PostgreSQL through Npgsql. Unique
 * names keep each run's rows apart. The LUDO_DB environment variable picks the database, and the
 * last test points it at a closed port to exercise the error path.
 */
using System;
using System.Net;
using System.Net.Sockets;
using gartaren.eleven.ludo;
using Npgsql;
using Xunit;

namespace Ludo.Tests
{
    public class LoginTests
    {
        /// <summary>
        /// Read on every access, so a test that changes LUDO_DB also changes where Row connects;
        /// when unset it falls back to a local ludo database on port 5432.
        /// </summary>
        static string Db => Environment.GetEnvironmentVariable("LUDO_DB") ?? "Host=localhost;Port=5432;Username=ludo;Password=ludo;Database=ludo";

        /// <summary>
        /// Appends the first 8 hex digits of a fresh Guid, so Ann becomes something like
        /// Ann3f9c0a1b and a rerun never meets a row or name left by an earlier run.
        /// </summary>
        static string Unique(string name) => name + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// The name and avatar are set on the profile form before OnConfirm runs, which is the step
        /// that registers the guest.
        /// </summary>
        static string[] GuestLogin(string name, int avatar) => new[] { "call GameManager OnGuestLogin",
            "set ProfileSelectionHandler nameInput.text " + name, "call ProfileSelectionHandler SelectAvatar " + avatar, "call ProfileSelectionHandler OnConfirm" };

        // The player's row: name, login_mode, photo_id, wins, gold, experience; null when there is none.
        static object[] Row(string id)
        {
            using var connection = new NpgsqlConnection(Db);
            connection.Open();
            // The id is bound as a parameter, and the column order here is the order of the tests'
            // expected arrays.
            using var command = new NpgsqlCommand("SELECT name, login_mode, photo_id, wins, gold, experience FROM players WHERE id = @id", connection);
            command.Parameters.AddWithValue("id", id);
            using var reader = command.ExecuteReader();
            // With no matching row this returns null, so the Assert.Equal against an expected
            // array fails rather than throwing here.
            if (!reader.Read())
                return null;
            object[] row = new object[6];
            // GetValues fills the six slots in SELECT order.
            reader.GetValues(row);
            return row;
        }

        // The guest gets the starting stats, is registered, and the next start shows his name, level and gold.
        [Fact]
        public void GuestLoginIsRegisteredAndShownAgainAfterARestart()
        {
            Game.Boot();
            string name = Unique("Ann");
            Game.Do(GuestLogin(name, 3));
            StatsManager stats = Game.Get<StatsManager>();
            // A new guest starts with 10000 gold, 1000 experience and 0 wins, and the tuple checks
            // all three at once.
            Assert.Equal((10000, 1000, 0), (stats.gold, stats.experience, stats.wins));
            // FBID is the row key even for a guest; login_mode reads Guest and photo_id is the
            // chosen avatar 3.
            Assert.Equal(new object[] { name, "Guest", 3, 0, 10000, 1000 }, Row(Game.Get<GameManager>().FBID));

            // The menu is checked after Restart, which proves the login was kept: 1000 experience
            // shows as Level 1 and the gold as 10,000.
            Game.Restart();
            Assert.Equal(ScreenManager.Screen.MainMenu, Game.Get<ScreenManager>().CurrentScreen);
            string menu = Game.Do("show MainMenu");
            foreach (string seen in new[] { name, "Level 1", "10,000", "Picture [Avatar3]" })
                Assert.Contains(seen, menu);
            Assert.Equal(1000, Game.Get<StatsManager>().experience);
        }

        // With an account signed in the player lands on the main menu with its name and is registered;
        // without one he stays on the login screen. (Offline: DeviceTests.)
        [Fact]
        public void FacebookLoginNeedsASignedInAccount()
        {
            Game.Boot();
            Game.Do("call GameManager OnFacebookLogin");
            Assert.Equal(ScreenManager.Screen.Login, Game.Get<ScreenManager>().CurrentScreen);
            // With no LUDO_FB_ACCOUNT set, the login fails with a logged error and the Login
            // screen stays up.
            Assert.Contains("Facebook login error", Game.Log);

            string id = Unique("fb"), name = Unique("Dee");
            // The value has the form id:name, and that id is the players row key checked below,
            // with photo_id 0.
            Environment.SetEnvironmentVariable("LUDO_FB_ACCOUNT", id + ":" + name);
            Game.Do("call GameManager OnFacebookLogin");
            Assert.Equal(ScreenManager.Screen.MainMenu, Game.Get<ScreenManager>().CurrentScreen);
            string menu = Game.Do("show MainMenu");
            Assert.Contains(name, menu);
            Assert.Contains("10,000", menu);
            Assert.Equal(new object[] { name, "Facebook", 0, 0, 10000, 1000 }, Row(id));
            // Cleared so that later tests see no signed-in account.
            Environment.SetEnvironmentVariable("LUDO_FB_ACCOUNT", null);
        }

        // A profile edit starts from the current name and avatar, changes them, and keeps the stats
        // (a gift's gold, the wins) on the screen, in PlayerPrefs and in the database.
        [Fact]
        public void ProfileEditChangesNameAndPictureAndKeepsTheStats()
        {
            Game.Boot();
            Game.Do(GuestLogin(Unique("Eve"), 3));
            // RecieveGift adds 1000 gold to the starting 10000, so the edit must preserve 11000
            // gold and 2 wins.
            Game.Do("set StatsManager wins 2", "call StatsManager RecieveGift");
            string edit = Game.Do("call GameManager OnProfileEdit", "show ProfileSelection");
            Assert.Contains(Game.Get<GameManager>().Name, edit);
            Assert.Contains("Preview [Avatar3]", edit);

            string name = Unique("Fay");
            Game.Do("set ProfileSelectionHandler nameInput.text " + name, "call ProfileSelectionHandler SelectAvatar 7", "call ProfileSelectionHandler OnConfirm");
            Game.Restart();
            string menu = Game.Do("show MainMenu");
            foreach (string seen in new[] { name, "Picture [Avatar7]", "11,000", "Level 1" })
                Assert.Contains(seen, menu);
            Assert.Equal((11000, 2, 1000), (Game.Get<StatsManager>().gold, Game.Get<StatsManager>().wins, Game.Get<StatsManager>().experience));
            Assert.Equal(new object[] { name, "Guest", 7, 2, 11000, 1000 }, Row(Game.Get<GameManager>().FBID));
        }

        // DatabaseManager's error path: an unreachable database is logged and stops no screen.
        [Fact]
        public void UnreachableDatabaseIsLoggedAndTheLoginStillReachesTheMainMenu()
        {
            // Port 0 makes the OS pick a free port. Stopping the listener at once leaves a port
            // that nothing listens on, so the connection is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string saved = Environment.GetEnvironmentVariable("LUDO_DB");
            try
            {
                // Timeout=3 limits the connection attempt to three seconds, so the refused login
                // reaches its error path quickly.
                Environment.SetEnvironmentVariable("LUDO_DB", "Host=127.0.0.1;Port=" + port + ";Username=ludo;Password=ludo;Database=ludo;Timeout=3");
                Game.Boot();
                string name = Unique("Gus");
                Game.Do(GuestLogin(name, 2));
                Assert.Contains("Database error", Game.Log);
                Assert.Equal(ScreenManager.Screen.MainMenu, Game.Get<ScreenManager>().CurrentScreen);
                Assert.Contains(name, Game.Do("show MainMenu"));
            }
            finally
            {
                // Restores the earlier value even when an assertion fails, so later tests reach
                // the real database.
                Environment.SetEnvironmentVariable("LUDO_DB", saved);
            }
        }
    }
}
