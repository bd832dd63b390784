/*
 * Starts the built PhotonServer relay as a child dotnet process, asking for port 0 so that it
 * chooses a free one. A reader thread appends its stdout to a log under a lock and pulses waiters.
 * The constructor blocks until the first complete line arrives, the process exits or 30 seconds
 * pass. That line must start with the listening prefix, and the port is read after its last colon.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Ludo.Tests
{
    /// <summary>The built Photon relay (stubs/PhotonServer) on a free loopback port; Dispose kills it.</summary>
    public sealed class Relay : IDisposable
    {
        readonly Process process;
        readonly StringBuilder log = new StringBuilder();

        public int Port { get; }
        public string Address => "localhost:" + Port;

        public Relay()
        {
            string bin = Path.Combine(Root, "stubs", "PhotonServer", "bin");
            // Takes the build configuration from the test output folder: for bin/Debug/net10.0/,
            // trimming the slash and taking the parent gives bin/Debug, whose name is "Debug".
            string config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/', '\\')));
            string dll = Path.Combine(bin, config, "net10.0", "PhotonServer.dll");
            if (!File.Exists(dll))
                dll = Path.Combine(bin, config == "Debug" ? "Release" : "Debug", "net10.0", "PhotonServer.dll");
            if (!File.Exists(dll))
                throw new FileNotFoundException("the relay is not built", dll);
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(dll);
            start.ArgumentList.Add("localhost:0");
            process = Process.Start(start);
            string first = null;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = process.StandardOutput.ReadLine()) != null)
                    lock (log)
                    {
                        log.AppendLine(line);
                        Monitor.PulseAll(log);
                    }
            }) { IsBackground = true };
            reader.Start();
            lock (log)
            {
                DateTime end = DateTime.UtcNow.AddSeconds(30);
                // A complete first line is one containing a newline; partial output keeps the loop
                // waiting.
                while ((first = log.ToString()).IndexOf('\n') < 0 && !process.HasExited && DateTime.UtcNow < end)
                    Monitor.Wait(log, 200);
            }
            const string Prefix = "PhotonServer listening on ";
            if (!first.StartsWith(Prefix))
            {
                Dispose();
                throw new InvalidOperationException("the relay did not start: " + first);
            }
            string line0 = first.Substring(0, first.IndexOf('\n')).TrimEnd();
            // "PhotonServer listening on localhost:54321" gives Port 54321.
            Port = int.Parse(line0.Substring(line0.LastIndexOf(':') + 1));
        }

        public void Dispose()
        {
            try { process.Kill(true); process.WaitForExit(5000); } catch (Exception) { }
            process.Dispose();
        }

        /// <summary>The repository root: the first folder above the test binaries holding Ludo.csproj.</summary>
        public static string Root
        {
            get
            {
                // Walks up from the test binaries one parent at a time until a folder holds
                // Ludo.csproj.
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "Ludo.csproj")))
                        return dir.FullName;
                throw new DirectoryNotFoundException("no Ludo.csproj above " + AppContext.BaseDirectory);
            }
        }
    }
}
