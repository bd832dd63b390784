/*
 * Runs the game as a separate dotnet process and talks to it over standard input and output, with
 * a background thread that keeps its frames going. Two reader threads append stdout and stderr to
 * one shared buffer and record where each "> " echo line starts. Every send, read and wait holds
 * the lock on that buffer, and Until sleeps on it with Monitor.Wait so the readers can pulse it
 * when text arrives. Ask relies on the device echoing each command in order, so the command sent
 * as number n owns echo n, and its answer runs up to echo n+1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Ludo.Tests
{
    /// <summary>
    /// Another device: the game (Ludo.dll beside the tests) as its own process, with its own PlayerPrefs
    /// file, on the relay, time paced to the wall clock. Its engine is kept running (short `wait`s are
    /// queued whenever it has nothing else to do), as a device's frames go on by themselves.
    /// </summary>
    public sealed class Device : IDisposable
    {
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        readonly List<int> echoes = new List<int>(); // where each command's "> " echo starts in output
        /// <summary>
        /// Counts only the lines written without an IOException; kept under the output lock and
        /// compared with echoes.Count to tell whether every command has been answered.
        /// </summary>
        int sent;
        volatile bool disposed;

        public string PrefsPath { get; } = Path.Combine(Path.GetTempPath(), "ludo-device-" + Guid.NewGuid() + ".json");
        public string Output { get { lock (output) return output.ToString(); } }

        public Device(string photonAddress)
        {
            foreach (string file in new[] { "Ludo.dll", "Ludo.runtimeconfig.json", "Ludo.deps.json" })
                if (!File.Exists(Path.Combine(AppContext.BaseDirectory, file)))
                    throw new FileNotFoundException("the game is not beside the tests", file);
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                UseShellExecute = false, WorkingDirectory = Path.GetTempPath()
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Ludo.dll"));
            // The prefs file, relay address and real-time pacing are given only to the child's
            // environment; the offline and account variables are removed so this process's
            // settings do not leak into it.
            start.Environment["LUDO_PREFS"] = PrefsPath;
            start.Environment["LUDO_PHOTON"] = photonAddress;
            start.Environment["LUDO_REALTIME"] = "1";
            start.Environment.Remove("LUDO_OFFLINE");
            start.Environment.Remove("LUDO_FB_ACCOUNT");
            process = Process.Start(start);
            process.StandardInput.AutoFlush = true;
            Read(process.StandardOutput);
            Read(process.StandardError);
            new Thread(() =>
            {
                try
                {
                    while (!disposed && !process.HasExited)
                    {
                        // Sends a wait only when every sent command has been echoed, so keepalive
                        // waits never pile up behind real commands, and a pending Ask gets the
                        // next echo that ends its answer.
                        lock (output)
                            if (sent == echoes.Count)
                                Send("wait 0.1");
                        Thread.Sleep(20);
                    }
                }
                catch (InvalidOperationException) { } // disposed meanwhile
            }) { IsBackground = true }.Start();
        }

        void Read(StreamReader reader)
        {
            new Thread(() =>
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    lock (output)
                    {
                        // Only lines beginning with "> " count as echoes; an answer line that
                        // happens to start that way would shift every later Ask.
                        if (line.StartsWith("> "))
                            echoes.Add(output.Length);
                        output.AppendLine(line);
                        // Wakes any Until blocked in Monitor.Wait so it checks its condition again
                        // at once instead of after its 100 ms timeout.
                        Monitor.PulseAll(output);
                    }
            }) { IsBackground = true }.Start();
        }

        // Under the output lock.
        void Send(string line)
        {
            try
            {
                process.StandardInput.WriteLine(line);
                sent++;
            }
            catch (IOException) { } // the device is gone; waits report it
        }

        /// <summary>Console commands, queued.</summary>
        public void Do(params string[] lines)
        {
            lock (output)
                foreach (string line in lines)
                    Send(line);
        }

        /// <summary>One command, and what it printed.</summary>
        public string Ask(string line, double seconds = 30)
        {
            int index, end;
            lock (output)
            {
                // The echo at position sent belongs to this command, because echoes are recorded
                // in send order.
                index = sent;
                Send(line);
                // Waits for the next echo rather than this one, because the answer is only
                // complete once something after it has been echoed; the keepalive supplies that
                // echo while Monitor.Wait releases the lock.
                Until(() => echoes.Count > index + 1, seconds, "the answer to " + line);
                end = echoes[index + 1];
                // For echoes at 0 and 40 and an index of 0, this returns the first 40 characters:
                // the echo itself and whatever printed before the next one.
                return output.ToString(echoes[index], end - echoes[index]);
            }
        }

        /// <summary>Until the command's answer matches the pattern; returns the answer.</summary>
        public string AskUntil(string line, string pattern, double seconds = 30)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                // Each try gets the full timeout on its own, so the overall deadline is checked
                // only between tries and can be exceeded by up to one Ask.
                string answer = Ask(line, seconds);
                if (Regex.IsMatch(answer, pattern))
                    return answer;
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("'" + line + "' never showed " + pattern + "; last:\n" + answer);
                Thread.Sleep(100);
            }
        }

        /// <summary>Until the device has printed something that matches the pattern.</summary>
        public void WaitFor(string pattern, double seconds = 30)
        {
            lock (output)
                Until(() => Regex.IsMatch(output.ToString(), pattern), seconds, pattern);
        }

        // Under the output lock.
        void Until(Func<bool> condition, double seconds, string what)
        {
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                // The output dump strips the keepalive echo lines so the failure shows only the
                // real conversation.
                if (process.HasExited || DateTime.UtcNow > end)
                    throw new TimeoutException("device " + (process.HasExited ? "exited" : "timed out") + " waiting for " + what + "; output:\n" + output.ToString().Replace("> wait 0.1\n", ""));
                Monitor.Wait(output, 100);
            }
        }

        public void Dispose()
        {
            // Set first so the keepalive thread stops writing; Kill(true) ends the whole process
            // tree, and its errors are ignored when the process is already gone.
            disposed = true;
            try { process.Kill(true); process.WaitForExit(5000); } catch (Exception) { }
            process.Dispose();
            try { File.Delete(PrefsPath); } catch (Exception) { }
        }
    }
}
