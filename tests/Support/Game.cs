using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LudoStart;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: Ludo.Tests.Game.DeletesThePrefsFile]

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
        static string prefs;

        static Game()
        {
            Console.SetOut(output);
        }

        /// <summary>After each test the PlayerPrefs file of its last device goes (a new device deletes the one before).</summary>
        public sealed class DeletesThePrefsFileAttribute : Xunit.Sdk.BeforeAfterTestAttribute
        {
            public override void After(MethodInfo methodUnderTest) => DeletePrefs();
        }

        static void DeletePrefs()
        {
            if (prefs != null)
                File.Delete(prefs);
        }

        /// <summary>What the device printed since it was started.</summary>
        public static string Log => output.ToString();

        /// <summary>A new device: its own PlayerPrefs file, network on, no Facebook account.</summary>
        public static void Boot()
        {
            Unload();
            DeletePrefs();
            prefs = Path.Combine(Path.GetTempPath(), "ludo-test-" + Guid.NewGuid() + ".json");
            Environment.SetEnvironmentVariable("LUDO_PREFS", prefs);
            Environment.SetEnvironmentVariable("LUDO_OFFLINE", null);
            Environment.SetEnvironmentVariable("LUDO_FB_ACCOUNT", null);
            Environment.SetEnvironmentVariable("LUDO_REALTIME", null);
            gartaren.eleven.ludo.GameRules.diceValue = 0;
            Load();
        }

        /// <summary>The same device started again: the scene is rebuilt, PlayerPrefs are read back.</summary>
        public static void Restart()
        {
            Unload();
            Load();
        }

        /// <summary>Everything in the scene stopped and destroyed, as when the app ends.</summary>
        public static void Unload()
        {
            foreach (GameObject root in PlayerLoop.SceneRoots)
            {
                root.SetActive(false);
                UnityEngine.Object.Destroy(root);
            }
            PlayerLoop.Frame();
        }

        static void Load()
        {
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

        public static T Get<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();

        public static void Wait(float seconds) => PlayerLoop.Run(seconds);

        /// <summary>Frames until the condition holds (checked before each frame).</summary>
        public static void WaitUntil(Func<bool> condition, float maxSeconds = 60)
        {
            for (float waited = 0f; !condition(); waited += PlayerLoop.DeltaTime)
            {
                Assert.True(waited < maxSeconds, "timed out after " + maxSeconds + " simulated seconds");
                PlayerLoop.Frame();
            }
        }
    }
}
