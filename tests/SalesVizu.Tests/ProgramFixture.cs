using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;

namespace SalesVizu.Tests
{
    /// <summary>
    /// The program keeps its state in statics, so it runs once for the whole test run, as
    /// Program.Main runs it, on reports of its own in a temporary folder, with Debian's wget
    /// reaching the finance page stand-in of stubs/ through http_proxy.
    /// </summary>
    public class ProgramFixture : IDisposable
    {
        public readonly string Root, DataDir, IncomingDir;
        readonly Process financePage;

        public ProgramFixture()
        {
            Root = Directory.CreateTempSubdirectory("SalesVizu").FullName;
            DataDir = Directory.CreateDirectory(Path.Combine(Root, "data")).FullName;
            IncomingDir = Directory.CreateDirectory(Path.Combine(Root, "incoming")).FullName;

            // On 1/31 Germany has two trial rows: the smaller count becomes sales at 80 MSP.
            Report(DataDir, "Zeta_01_2012", "1/30/2012,United States,0,10", "1/30/2012,United States,80,2",
                "1/31/2012,Germany,0,4", "1/31/2012,Germany,0,1", "1/31/2012,United Kingdom,240,1");
            Report(DataDir, "Zeta_02_2012", "2/1/2012,United States,0,6", "2/1/2012,United States,80,3");
            Report(DataDir, "Zeta_10_2012", "10/1/2012,Canada,0,1");
            Report(DataDir, "Alpha_02_2012", "2/1/2012,France,0,5", "2/1/2012,France,400,1", "2/2/2012,United States,0,8");
            Report(DataDir, "Alpha_10_2012", "10/1/2012,Canada,400,2");
            string[] march = new string[16];
            for (int d = 5; d <= 12; d++)
            {
                march[2 * (d - 5)] = "3/" + d + "/2012,Japan,0,2";
                march[2 * (d - 5) + 1] = "3/" + d + "/2012,Japan,400,1";
            }
            Report(IncomingDir, "Alpha_03_2012", march);

            File.WriteAllText(Path.Combine(Root, "SalesVizuSettings.txt"),
                "Width=1600\nDataDir=" + DataDir + "\nIncomingDir=" + IncomingDir + "\nWget=wget\n");
            Environment.SetEnvironmentVariable("APPDATA", Root);
            Environment.SetEnvironmentVariable("TMP", Root);
            Environment.SetEnvironmentVariable("PATH", ChildProcessTests.Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            financePage = Process.Start(new ProcessStartInfo("python3", Path.Combine(ChildProcessTests.Stubs, "finance.py") + " " + port) { RedirectStandardError = true });
            financePage.BeginErrorReadLine();
            Assert.True(SpinWait.SpinUntil(() => { try { new TcpClient("127.0.0.1", port).Dispose(); return true; } catch (SocketException) { return false; } }, 10000));
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);

            new Thread(() => typeof(Game1).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] })) { IsBackground = true }.Start();
            WaitForRebuild();
        }

        /// <summary>
        /// Writes a report in the downloaded form: a header, then quoted rows.
        /// </summary>
        static void Report(string dir, string name, params string[] rows)
        {
            string text = "\"Date\",\"Country\",\"Price\",\"Quantity\"\n";
            foreach (string row in rows)
                text += "\"" + row.Replace(",", "\",\"") + "\"\n";
            File.WriteAllText(Path.Combine(dir, name + ".csv"), text);
        }

        public void Dispose()
        {
            financePage.Kill();
            Directory.Delete(Root, true);
        }

        public static void WaitForRebuild()
        {
            Assert.True(SpinWait.SpinUntil(() => Totals.DataChangeFrame >= 0 && !LoadSales.Rebuilding, 60000));
        }

        public static Button<string> Button(Buttons.Code code) { return Buttons.AllStringButtons.Find(b => b.code == code); }

        /// <summary>
        /// Runs the action on the game's thread between two frames, where Game1.Update passes the
        /// mouse on, so a rebuild it starts never begins in the middle of a Draw.
        /// </summary>
        public static void OnGameThread(Action action)
        {
            typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Microsoft.Xna.Framework.Threading")
                .GetMethod("BlockOnUIThread", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, new[] { typeof(Action) })
                .Invoke(null, new object[] { action });
        }

        /// <summary>
        /// Releases the mouse at the button's centre, as Game1.Update passes a click on, and waits
        /// for the rebuild it starts.
        /// </summary>
        public static void Click<T>(Button<T> button)
        {
            OnGameThread(() => Buttons.HandleInput(button.rect.Center.X, button.rect.Center.Y, Buttons.PressOrRelease.Release));
            WaitForRebuild();
        }

        public static void RightClick(Button<string> button)
        {
            OnGameThread(() => Buttons.HandleRightClick(button.rect.Center.X, button.rect.Center.Y));
            WaitForRebuild();
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture> { }
}
