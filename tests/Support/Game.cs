using System;
using System.IO;
using LudoStart;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ludo.Tests
{
    /// <summary>
    /// One device in this process: scene 0 built as the start builds it, driven through the start's
    /// console. The engine, PlayerPrefs and PhotonNetwork are static, as in Unity, so tests run one at
    /// a time.
    /// </summary>
    public static class Game
    {
        static readonly StringWriter output = new StringWriter();

        static Game()
        {
            Console.SetOut(output);
        }

        /// <summary>What the device printed since it was started.</summary>
        public static string Log => output.ToString();

        /// <summary>A new device: its own PlayerPrefs file, network on, no Facebook account.</summary>
        public static void Boot()
        {
            Environment.SetEnvironmentVariable("LUDO_PREFS", Path.Combine(Path.GetTempPath(), "ludo-test-" + Guid.NewGuid() + ".json"));
            Environment.SetEnvironmentVariable("LUDO_OFFLINE", null);
            Environment.SetEnvironmentVariable("LUDO_FB_ACCOUNT", null);
            Environment.SetEnvironmentVariable("LUDO_REALTIME", null);
            gartaren.eleven.ludo.GameRules.diceValue = 0;
            Restart();
        }

        /// <summary>The same device started again: the scene is rebuilt, PlayerPrefs are read back.</summary>
        public static void Restart()
        {
            PlayerLoop.Clear();
            output.GetStringBuilder().Clear();
            SceneBuilder.BuildScene0();
            PlayerLoop.Frame();
        }

        /// <summary>Console commands, one a line; returns what they printed.</summary>
        public static string Do(params string[] lines)
        {
            int start = output.GetStringBuilder().Length;
            foreach (string line in lines)
                GameConsole.Execute(line);
            return output.ToString().Substring(start);
        }

        public static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        public static void Wait(float seconds) => PlayerLoop.Run(seconds);

        public static void WaitUntil(Func<bool> condition, float maxSeconds = 60)
        {
            Assert.True(PlayerLoop.RunUntil(condition, maxSeconds), "timed out after " + maxSeconds + " simulated seconds");
        }
    }
}
