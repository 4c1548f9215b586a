using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace BasicRichPresenceApp.Tests
{
    /// <summary>
    /// Runs the Discord stand-in from stubs/ with its socket in the given folder, and points this
    /// process's client at the same folder.
    /// </summary>
    sealed class StandIn : IDisposable
    {
        readonly Process process;
        /// <summary>
        /// The activities the stand-in printed, one JSON line each.
        /// </summary>
        public readonly List<string> Activities = new List<string>();

        public StandIn(string folder)
        {
            Environment.SetEnvironmentVariable("XDG_RUNTIME_DIR", folder);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DiscordStandIn.exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            process.OutputDataReceived += (o, e) =>
            {
                if (e.Data != null)
                {
                    lock (Activities)
                    {
                        Activities.Add(e.Data);
                    }
                }
            };
            process.BeginOutputReadLine();
            // It says where it listens once it does.
            process.StandardError.ReadLine();
        }

        public void Join()
        {
            process.StandardInput.WriteLine("join");
            process.StandardInput.Flush();
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
