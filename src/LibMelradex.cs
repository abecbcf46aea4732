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
            }

            protected override void OnPreparingDeviceSettings(Object sender, PreparingDeviceSettingsEventArgs args)
            {
                base.OnPreparingDeviceSettings(sender, args);
            }

            /// <summary>
            /// Drops every adapter whose device name lacks "DISPLAY" plus the monitor index before
            /// the base ranking. Removals are collected first, because removing inside the indexed
            /// loop would skip entries.
            /// </summary>
            protected override void RankDevices(List<GraphicsDeviceInformation> foundDevices)
            {
                List<GraphicsDeviceInformation> removeDevices = new List<GraphicsDeviceInformation>();
                
                for (int i = 0; i < foundDevices.Count; i++)
                {
                   if (! foundDevices[i].Adapter.DeviceName.Contains("DISPLAY" + MonitorIndex))
                   {
                       removeDevices.Add(foundDevices[i]);
                   }
                }

                foreach(GraphicsDeviceInformation removeDevice in removeDevices)
                {
                    foundDevices.Remove(removeDevice);
                }
                
                base.RankDevices(foundDevices);
            }
        }

        /// <summary>
        /// With no debugger attached, any exception leaving game.Run is written to
        /// TMP\crashlog.txt, which is then opened with its associated program. With a debugger, Run
        /// is unguarded so it stops where the fault starts.
        /// </summary>
        public static void CrashCatcher(Microsoft.Xna.Framework.Game game)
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
                    string logFile = tempDir + "\\crashlog.txt";
                    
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
