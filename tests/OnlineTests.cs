using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using gartaren.eleven.ludo;
using Npgsql;
using Xunit;

namespace Ludo.Tests
{
    /// <summary>
    /// Online play through the relay: this process's device (Game) is the first in a room, Blue and the
    /// master; a second copy (Device) is the friend or the opponent.
    /// </summary>
    public class OnlineTests : IDisposable
    {
        readonly Relay relay = new Relay();
        readonly List<Device> devices = new List<Device>();
        static readonly string Db = Environment.GetEnvironmentVariable("LUDO_DB") ?? "Host=localhost;Port=5432;Username=ludo;Password=ludo;Database=ludo";
        readonly string savedDb = Environment.GetEnvironmentVariable("LUDO_DB");
        string schema;

        static ScreenManager Screens => Game.Get<ScreenManager>();
        static StatsManager Stats => Game.Get<StatsManager>();

        static string[] Guest(string name) => new[] { "call GameManager OnGuestLogin",
            "set ProfileSelectionHandler nameInput.text " + name, "call ProfileSelectionHandler OnConfirm" };

        // Random matchmaking in the cheapest room, bots after timeout seconds alone.
        static string[] Online(string versus, int timeout = 120) => new[] { "set ScreenManager matchmakingTimeout " + timeout,
            "set GameManager Versus " + versus, "call GameManager StartOnlineMultiplayer", "call GameManager VersusSelected",
            "set GameManager selectedOnlineRoom 0", "call GameManager RoomSelected" };

        // This process's device, on the relay; paced to the wall clock when another copy plays with it.
        void Boot(bool realtime = true)
        {
            Game.Boot();
            Environment.SetEnvironmentVariable("LUDO_PHOTON", relay.Address);
            Environment.SetEnvironmentVariable("LUDO_REALTIME", realtime ? "1" : null);
        }

        Device NewDevice(params string[] commands)
        {
            var device = new Device(relay.Address);
            devices.Add(device);
            device.Do(commands);
            return device;
        }

        /// <summary>Ann (here, Blue) and Bob (the other copy, Green) matched in Vs2 and in the game.</summary>
        Device Vs2Match()
        {
            Boot();
            Game.Do(Guest("Ann"));
            Game.Do(Online("Vs2"));
            Game.WaitUntil(() => PhotonNetwork.inRoom, 30);
            Device bob = NewDevice(Guest("Bob"));
            bob.Do(Online("Vs2"));
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.Game, 30);
            bob.AskUntil("show GreenPanel", "ChatIcon"); // his own panel: he plays Green
            return bob;
        }

        // A schema of its own: the bots' profiles are drawn from this test's players only.
        void OwnDatabase()
        {
            schema = "ludo_online_" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var connection = new NpgsqlConnection(Db))
            {
                connection.Open();
                new NpgsqlCommand("CREATE SCHEMA " + schema + "; SET search_path TO " + schema + ";" +
                    File.ReadAllText(Path.Combine(Relay.Root, "db", "schema.sql")), connection).ExecuteNonQuery();
            }
            Environment.SetEnvironmentVariable("LUDO_DB", Db + ";Search Path=" + schema);
        }

        public void Dispose()
        {
            foreach (Device device in devices)
                device.Dispose();
            relay.Dispose();
            PhotonNetwork.Disconnect();
            Environment.SetEnvironmentVariable("LUDO_PHOTON", null);
            Environment.SetEnvironmentVariable("LUDO_REALTIME", null);
            Environment.SetEnvironmentVariable("LUDO_DB", savedDb);
            if (schema != null)
                using (var connection = new NpgsqlConnection(Db))
                {
                    connection.Open();
                    new NpgsqlCommand("DROP SCHEMA " + schema + " CASCADE", connection).ExecuteNonQuery();
                }
        }

        // Two copies meet in Vs2, both pay room 0's fee, and Blue's forced 6 and move show on Green's copy.
        [Fact]
        public void TwoCopiesMeetInVs2AndSeeEachOthersRollAndMove()
        {
            Device bob = Vs2Match();
            Assert.Equal(GameRules.Team.Blue, Play.Gm.PlayerTeam);
            Assert.Equal(9900, Stats.gold);
            Assert.Equal(9900, JsonDocument.Parse(File.ReadAllText(bob.PrefsPath)).RootElement.GetProperty("Gold").GetInt32());

            Play.Roll(0, 6); // all asleep: the 6 wakes a piece by itself
            bob.AskUntil("show BluePanel", "RollValue \"6\"");
            Assert.Equal("12", Play.TileOf(Play.Board.bluePieces[0]));
            bob.AskUntil("show 12", "Piece");
        }

        // Alone in the room until the timeout: the copy leaves it and plays a bot with a registered
        // player's profile, as a bot game (its turn clock: TurnClockTests).
        [Fact]
        public void AloneAfterTheTimeoutPlaysABotWithADatabaseProfileOnTimedTurns()
        {
            OwnDatabase();
            Boot(false);
            Game.Do(Guest("Rex")); // registered
            Boot(false);
            Game.Do(Guest("Ann"));
            Game.Do(Online("Vs2", 2));
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.Game, 30);
            Assert.True(Screens.fakeMultiplayer);
            Assert.False(PhotonNetwork.inRoom);
            GameManager gm = Play.Gm;
            int bot = 2 - (int)gm.PlayerTeam; // Vs2 seats: Blue 0, Green 2
            Assert.Equal("Rex", Game.Get<ProfileHandler>().playerNames[bot].text);
            Assert.Equal(gm.PlayerTeam, gm.CurrentTurn);
        }

        // Vs3 alone: the two bots take the two seats in play after the player's (the one before it is
        // empty) and the player keeps his own panel. A Blue seat is drawn again: its bots sat right before.
        [Fact]
        public void AloneInVs3TheBotsTakeTheOtherSeatsInPlay()
        {
            OwnDatabase();
            Boot(false);
            Game.Do(Guest("Rex"));
            Boot(false);
            Game.Do(Guest("Sam"));
            Boot(false);
            Game.Do(Guest("Ann"));
            while (true)
            {
                Game.Do(Online("Vs3", 2));
                Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.Game, 30);
                if (Play.Gm.PlayerTeam != GameRules.Team.Blue)
                    break;
                Game.Do("call GameManager OnReplayGame");
                Game.Wait(0.1f);
            }
            int me = (int)Play.Gm.PlayerTeam;
            UILabel[] names = Game.Get<ProfileHandler>().playerNames;
            Assert.Equal("Ann", names[me].text);
            Assert.Equal(new[] { "Rex", "Sam" }, new[] { names[(me + 1) % 4].text, names[(me + 2) % 4].text }.OrderBy(n => n));
        }

        // A Vs3 room with two players at the timeout: the master seats a bot (Green) and both copies start.
        [Fact]
        public void PartlyFilledVs3RoomGetsABotSeatAndStartsOnBothCopies()
        {
            OwnDatabase();
            Boot(false);
            Game.Do(Guest("Rex"));
            Boot();
            Game.Do(Guest("Ann"));
            Game.Do(Online("Vs3", 3));
            Game.WaitUntil(() => PhotonNetwork.inRoom, 30);
            Device bob = NewDevice(Guest("Bob"));
            bob.Do(Online("Vs3"));
            bob.WaitFor("Joined Room :2"); // Bob is in before the master's clock runs on
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.Game, 30);
            Assert.True(Play.Gm.greenIsFake);
            Assert.Equal("Rex", Game.Get<ProfileHandler>().playerNames[2].text);
            bob.AskUntil("show RedPanel", "ChatIcon");
            bob.AskUntil("show GreenPanel", "Name \"Rex\"");
        }

        // The first player leaves a Vs3 room before it fills; the next one to join takes his free
        // Player1 tag, not the Player2 the one still there holds.
        [Fact]
        public void AJoinerTakesTheTagALeaverFreed()
        {
            Boot();
            Game.Do(Guest("Ann"));
            Device bob = NewDevice(Guest("Bob"));
            bob.Do(Online("Vs3"));
            bob.WaitFor("Joined Room :1");
            Device cid = NewDevice(Guest("Cid"));
            cid.Do(Online("Vs3"));
            cid.WaitFor("Joined Room :2");
            bob.Dispose();
            cid.WaitFor("Player disconnect called");
            Game.Do(Online("Vs3"));
            Game.WaitUntil(() => PhotonNetwork.inRoom, 30);
            Assert.Equal(GameRules.OnlinePlayerTag.Player1, Play.Gm.OnlineTag);
        }

        // A private room's 4-digit code, shared and typed by a friend, starts the match on both, free.
        [Fact]
        public void FriendJoinsAPrivateRoomByItsCodeAndBothStartFree()
        {
            Boot();
            Game.Do(Guest("Ann"));
            Game.Do("call GameManager StartPrivateRoom", "call GameManager OnCreatePrivateRoom", "set GameManager Versus Vs2", "call GameManager VersusSelected");
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.RoomCreated, 30);
            string code = Screens.roomCodeLabel.text;
            Assert.Matches("^[1-9]{4}$", code);
            Assert.Contains("Room Code " + code, Game.Do("call GameManager ShareCode"));

            Device bob = NewDevice(Guest("Bob"));
            bob.Do("call GameManager StartPrivateRoom", "call GameManager OnJoinPrivateRoom",
                "set ScreenManager joinRoomString.text " + code, "call GameManager JoinPrivateRoom");
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.Game, 30);
            bob.AskUntil("show GreenPanel", "ChatIcon");
            Assert.Equal(GameRules.Modes.PrivateOnlineMultiplayer, Play.Gm.Mode);
            Assert.Equal(10000, Stats.gold);
        }

        // A code no room has gives the join-failed screen, whose Back button returns to the main menu.
        [Fact]
        public void WrongPrivateRoomCodeShowsJoinFailed()
        {
            Boot(false);
            Game.Do(Guest("Ann"));
            Game.Do("call GameManager StartPrivateRoom", "call GameManager OnJoinPrivateRoom",
                "set ScreenManager joinRoomString.text 1234", "call GameManager JoinPrivateRoom");
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.JoinFailed, 30);
            Game.Do("tap Back");
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.MainMenu, 30);
        }

        // Chat and emoticons reach the other copy, on the panel of the sender's team, both ways.
        [Fact]
        public void ChatAndEmoticonsShowOnTheSendersPanelOfTheOtherCopy()
        {
            Device bob = Vs2Match();
            Game.Do("set ScreenManager chatInput.text \"hi there\"", "call ScreenManager SendChat", "call ScreenManager SendEmoticon 2");
            bob.AskUntil("show BluePanel", "(?s)Chat \"hi there\".*Emoticon \\[Emoticon2\\]");
            bob.Do("set ScreenManager chatInput.text \"hello Ann\"", "call ScreenManager SendChat", "call ScreenManager SendEmoticon 4");
            Game.WaitUntil(() => Screens.chatLabels[2].text == "hello Ann" && Screens.emoticonSprites[2].sprite2D == Screens.emoticons[4], 30);
        }

        // The opponent's copy goes away: his team gets the quit badge and loses its pieces, and the
        // last one left wins.
        [Fact]
        public void OpponentWhoLeavesIsMarkedQuitAndTheLastOneLeftWins()
        {
            Device bob = Vs2Match();
            bob.Dispose(); // killed
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.End, 30);
            Assert.True(Play.Board.regionWinnerIndicator[2].transform.GetChild(0).gameObject.activeSelf);
            Assert.All(Play.Board.greenPieces, p => Assert.True(p == null));
            Assert.Equal("1st", Screens.rankLabel.text);
            Assert.Equal((1, 10200), (Stats.wins, Stats.gold)); // room 0: 100 paid, 300 won
        }

        // The relay goes away mid-game: the game ends as a loss.
        [Fact]
        public void LostRelayEndsTheGameAsALoss()
        {
            Vs2Match();
            relay.Dispose();
            Game.WaitUntil(() => Screens.CurrentScreen == ScreenManager.Screen.Disconnected, 30);
            Assert.Equal("LOST CONNECTION", Screens.disconnectedLabel.text);
            Assert.Equal(1, Stats.loses);
        }
    }
}
