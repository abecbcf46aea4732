using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace SalesVizu.Tests
{
    /// <summary>
    /// Settings load once per process, so each of these runs the built program as a child, with
    /// its own APPDATA and TMP and the stand-ins of stubs/ first on PATH.
    /// </summary>
    public class ChildProcessTests
    {
        public static string Stubs
        {
            get
            {
                string dir = AppContext.BaseDirectory;
                while (!Directory.Exists(Path.Combine(dir, "stubs")))
                    dir = Path.GetDirectoryName(dir);
                return Path.Combine(dir, "stubs");
            }
        }

        /// <summary>
        /// Runs the program until it ends by itself; returns what it showed on standard error and
        /// crashlog.txt, or null where none was written.
        /// </summary>
        static (string shown, string log) Run(string settings, Action<Process> whileRunning = null)
        {
            string dir = Directory.CreateTempSubdirectory("SalesVizuRun").FullName;
            if (settings != null)
                File.WriteAllText(Path.Combine(dir, "SalesVizuSettings.txt"), settings);
            var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "SalesVizu")) { RedirectStandardError = true, RedirectStandardOutput = true };
            start.Environment["APPDATA"] = dir;
            start.Environment["TMP"] = dir;
            start.Environment["PATH"] = Stubs + ":" + Environment.GetEnvironmentVariable("PATH");
            using Process p = Process.Start(start);
            p.StandardOutput.ReadToEndAsync();
            var shown = p.StandardError.ReadToEndAsync();
            whileRunning?.Invoke(p);
            Assert.True(p.WaitForExit(60000), "the program did not end by itself");
            string log = Path.Combine(dir, "crashlog.txt");
            log = File.Exists(log) ? File.ReadAllText(log) : null;
            Directory.Delete(dir, true);
            return (shown.Result, log);
        }

        [Theory]
        [InlineData(null, "File not found")]
        [InlineData("Width=2000\n", "Width must be <= 1900")]
        [InlineData("Width=1600\n", "Did not find DataDir=PathToDirectory")]
        public void BadSettingsAreExplainedInNotepadAndTheProgramEnds(string settings, string reason)
        {
            var (shown, log) = Run(settings);
            Assert.Contains(reason, log);
            Assert.Contains("Settings file must look like this", log);
            Assert.Contains(log.Trim(), shown);
        }

        [Fact]
        public void CrashIsLoggedAndTheLogOpened()
        {
            var (shown, log) = Run("Width=0\nDataDir=" + Path.Combine(Stubs, "data") + "\n");
            Assert.Contains("crash message", log);
            Assert.Contains("DivideByZeroException", log);
            Assert.Contains(log.Trim(), shown);
        }

        [Fact]
        public void EscapeClosesTheWindow()
        {
            var (_, log) = Run("Width=800\nDataDir=" + Path.Combine(Stubs, "data") + "\n", p =>
            {
                string window = Xdotool("search --sync --pid " + p.Id).Split('\n')[0];
                // Under Xvfb no window manager gives the window focus. The key is held for a few
                // frames, since a press and release within one frame is never seen down.
                for (int i = 0; i < 10 && !p.HasExited; i++)
                {
                    Xdotool("windowfocus " + window + " keydown Escape sleep 0.3 keyup Escape");
                    p.WaitForExit(2000);
                }
            });
            Assert.Null(log);
        }

        static string Xdotool(string arguments)
        {
            using Process x = Process.Start(new ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true });
            string output = x.StandardOutput.ReadToEnd();
            x.WaitForExit();
            return output;
        }
    }
}
