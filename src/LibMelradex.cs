using System;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SalesVizu
{
    public class LibMelradex
    {
        /// <summary>
        ///  Graphics device manager that only keeps the adapters of the given monitor.
        /// </summary>
        public class MultiMonitorGraphicsDeviceManager : GraphicsDeviceManager
        {
            private int MonitorIndex = 1;

            public MultiMonitorGraphicsDeviceManager(Game game, int monitorIndex) : base (game)
            {
                MonitorIndex = monitorIndex;
                PreparingDeviceSettings += OnPreparingDeviceSettings;
            }

            /// <summary>
            /// Ranks the adapters and takes the first one left; with none left, the host's choice
            /// stays.
            /// </summary>
            protected virtual void OnPreparingDeviceSettings(Object sender, PreparingDeviceSettingsEventArgs args)
            {
                List<GraphicsDeviceInformation> foundDevices = new List<GraphicsDeviceInformation>();
                foreach (GraphicsAdapter adapter in GraphicsAdapter.Adapters)
                    foundDevices.Add(new GraphicsDeviceInformation { Adapter = adapter });
                RankDevices(foundDevices);
                if (foundDevices.Count > 0)
                    args.GraphicsDeviceInformation.Adapter = foundDevices[0].Adapter;
            }

            /// <summary>
            /// Drops every adapter whose name lacks "DISPLAY" plus the monitor index. Removals are
            /// collected first, because removing inside the indexed loop would skip entries.
            /// </summary>
            protected virtual void RankDevices(List<GraphicsDeviceInformation> foundDevices)
            {
                List<GraphicsDeviceInformation> removeDevices = new List<GraphicsDeviceInformation>();
                
                for (int i = 0; i < foundDevices.Count; i++)
                {
                   if (! foundDevices[i].Adapter.Description.Contains("DISPLAY" + MonitorIndex))
                   {
                       removeDevices.Add(foundDevices[i]);
                   }
                }

                foreach(GraphicsDeviceInformation removeDevice in removeDevices)
                {
                    foundDevices.Remove(removeDevice);
                }
            }
        }

        /// <summary>
        /// With no debugger attached, any exception leaving game.Run is written to
        /// crashlog.txt in TMP, which is then opened with its associated program. With a debugger, Run
        /// is unguarded so it stops where the fault starts.
        /// </summary>
        public static void CrashCatcher(Game game)
        {
            // if you are running with a debugger attached you want it to fail so you can track the root cause
            if (System.Diagnostics.Debugger.IsAttached == false)
            {
                try
                {
                    game.Run();
                }
                catch (Exception ex)
                {
                    string tempDir = System.Environment.GetEnvironmentVariable("TMP");
                    string logFile = tempDir + System.IO.Path.DirectorySeparatorChar + "crashlog.txt";
                    
                    // This replaces any earlier crash or settings note in the same file.
                    System.IO.StreamWriter log = new System.IO.StreamWriter(logFile);
                    
                    // write crash details
                    log.WriteLine("crash date : " + DateTime.Now + Environment.NewLine);
                    log.WriteLine("crash log file : " + logFile + Environment.NewLine);
                    log.WriteLine("crash message : " + ex.ToString() + " / " + ex.Message + Environment.NewLine);

                    log.Close();
                    
                    // open crash file
                    Process p = new Process();
                    p.StartInfo.FileName = logFile;
                    p.StartInfo.UseShellExecute = true;
                    p.Start();

                    // ping debugger
                    BreakDebugger();
                }
            }
            else
            {
                // allow application to crash
                game.Run();
            }
        }

        public static void BreakDebugger()
        {
            if (System.Diagnostics.Debugger.IsAttached == true)
            {
                try
                {
                    System.Diagnostics.Debugger.Break();
                }
                catch (Exception e)
                {
                    Utils.DebugOut(e);
                }
            }
        }

        /// <summary>
        /// Matches the back buffer's format, depth, multisample count and usage, without mipmaps,
        /// so it can be drawn straight onto it.
        /// </summary>
        public static RenderTarget2D NewRenderTarget(int width, int height)
        {
            // you consider to use your own pixelformat here
            return new RenderTarget2D(
                                                MelradexGame.Instance.GraphicsDevice, 
                                                width, height,
                                                false,
                                                MelradexGame.Instance.GraphicsDevice.PresentationParameters.BackBufferFormat,
                                                MelradexGame.Instance.GraphicsDevice.PresentationParameters.DepthStencilFormat,
                                                MelradexGame.Instance.GraphicsDevice.PresentationParameters.MultiSampleCount,
                                                MelradexGame.Instance.GraphicsDevice.PresentationParameters.RenderTargetUsage);
        }
    }
}
