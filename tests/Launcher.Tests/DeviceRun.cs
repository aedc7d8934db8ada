using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Launcher.Tests
{
    /// <summary>
    /// Runs the stand-in device as the README starts it (its own process, so every run starts
    /// from a fresh app), feeds it commands and returns what it printed.
    /// </summary>
    public static class DeviceRun
    {
        static readonly string DeviceDll = Path.Combine(AppContext.BaseDirectory, "Device.dll");

        public static string Run(string commands, string dataDir = null, string profile = null)
        {
            var info = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.ArgumentList.Add("exec");
            info.ArgumentList.Add(DeviceDll);
            if (dataDir != null) { info.ArgumentList.Add("--data"); info.ArgumentList.Add(dataDir); }
            if (profile != null) { info.ArgumentList.Add("--profile"); info.ArgumentList.Add(profile); }
            using var process = Process.Start(info);
            var error = process.StandardError.ReadToEndAsync();
            process.StandardInput.Write(commands.Replace("\r", "") + "\nquit\n");
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            if (!process.WaitForExit(120000)) { process.Kill(); throw new TimeoutException(output); }
            // A command the device could not do (an unknown target, an app exception) fails the test.
            Xunit.Assert.DoesNotContain("error:", output);
            return output + error.Result;
        }

        /// <summary>A new empty data folder, for runs that share what the app saved.</summary>
        public static string NewDataDir() => Directory.CreateTempSubdirectory("launcher-test-").FullName;

        /// <summary>The default profile with changes applied to its JSON text.</summary>
        public static string Profile(Func<string, string> change)
        {
            string path = Path.Combine(NewDataDir(), "profile.json");
            File.WriteAllText(path, change(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "profile.json"))));
            return path;
        }

        /// <summary>The dump lines of shown views whose line holds the given text.</summary>
        public static string[] Lines(string output, string text)
            => output.Split('\n').Where(l => l.Contains(text)).Select(l => l.Trim()).ToArray();
    }
}
