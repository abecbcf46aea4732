/*
 * Runs the main window of the sales viewer. The constructor checks the settings and, if they
 * failed to parse, writes a help note, opens it and exits. Initialize creates RenderMain, the
 * fixed 1900x1050 surface that everything draws into. LoadContent starts a worker thread for
 * LoadSales.LoadCB, and Update stops that thread once loading ends. Update also turns mouse edges
 * into Buttons events. Draw shows only a grey screen until loading is done; after that it fills
 * RenderMain and stretches it over the window.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using Threading;

namespace SalesVizu
{
    public class Game1 : MelradexGame
    {
        const float aspect = 1.8079095f;

        /// <summary>
        /// Shared drawing surface; Games.Load reads its Width to place the game list, so Initialize
        /// must create it first.
        /// </summary>
        public static RenderTarget2D RenderMain;
        /// <summary>
        /// Set in LoadContent and cleared in Update; null means there is no loader thread left to
        /// stop.
        /// </summary>
        ManagedThread threadLoadContent = null;

        public Game1(): base(Settings.WidthPixels, aspect)
        {
            // A bad settings file is reported by writing an explanatory note to crashlog.txt in TMP,
            // opening it in notepad and exiting. This is the same file CrashCatcher writes, and
            // each write replaces the previous content.
            if (Settings.Success == false)
            {
                string tempDir = System.Environment.GetEnvironmentVariable("TMP");
                // If TMP is unset, the null concatenates as an empty string, so the path is just
                // the separator followed by the file name.
                string errorFile = tempDir + System.IO.Path.DirectorySeparatorChar + "crashlog.txt";

                System.IO.StreamWriter err = new System.IO.StreamWriter(errorFile);
                err.WriteLine("Error parsing settings file");
                // Writes "Error" in place of the settings path when the user directory is null.
                err.WriteLine(Settings.userDir == null ? "Error" : Settings.userDir + Settings.fileName);
                err.WriteLine("");
                err.WriteLine(Settings.ParseError);
                err.WriteLine (
                      Utils.newLine
                    + "Settings file must look like this ->" + Utils.newLine + Utils.newLine

                    + "Width=1900" + Utils.newLine
                    + "DataDir=Z:\\Devel\\Data\\Xna_Sales" + Utils.newLine
                    + "IncomingDir=Z:\\Incoming" + Utils.newLine
                    + "Wget=c:\\bin\\wget" + Utils.newLine + Utils.newLine

                    + "Width : mandatory, specify the window width in pixels, must be less than 1900" + Utils.newLine
                    + "DataDir : mandatory, the directory where your sales files are" + Utils.newLine + Utils.newLine
                    
                    + "IncomingDir and Wget are optional" + Utils.newLine + Utils.newLine
                    
                    + "This program will move sales files" + Utils.newLine
                    + "from IncomingDir to DataDir and use wget to fetch exchange rates"
                    );
                err.Close();

                LaunchSystemCommand("notepad", errorFile, false, true);

                // The constructor keeps running after Exit, so the content root and mouse setup
                // below still execute.
                Exit();
            }

            Content.RootDirectory = "Content";
            IsMouseVisible = true;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Fixed 1900x1050 space used for all drawing and button coordinates; Draw scales it to
            // the real viewport.
            RenderMain = LibMelradex.NewRenderTarget(1900, 1050);
        }
        
        protected override void LoadContent()
        {
            threadLoadContent = new ManagedThread();
            // The sales load runs on the worker thread while base.LoadContent continues on this
            // one.
            threadLoadContent.AddTask(new ThreadTask(LoadSales.LoadCB));

            base.LoadContent();
        }

        public static PieChart ChartByGame;
        public static PieChart ChartByCountry;
        /// <summary>
        /// Builds both pie charts from the per-game and per-country value lists in Totals, placing
        /// the country chart 20 pixels to the right of the game chart's right edge.
        /// </summary>
        static public void Load()
        {
            // Depends on wether we need the label panes on the right, a better alternative woudl be to adapt the size of the pie dynamically
            const int leftOffset = 250 ;

            ChartByGame    = new PieChart("By Game",    Totals.ValueMSPbyGame,    ByGame.ColorOf,   ByGame.LabelOf,    leftOffset);
            ChartByCountry = new PieChart("By Country", Totals.ValueMSPbyCountry, ByCountry.ColorOf, ByCountry.LabelOf, ChartByGame.Right + 20);
        }

        /// <summary>
        /// Final call for cleanup code before Exiting
        /// </summary>
        protected override void OnExiting(object sender, EventArgs args)
        {
            // Both LoadSales worker threads are stopped before the base class finishes exiting.
            LoadSales.computeThread   .KillImmediately();
            LoadSales.fetchRatesThread.KillImmediately();
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Updated only while the window is active, so click edges compare against the last active
        /// frame.
        /// </summary>
        private MouseState mousePrev;   // Saves state of Left & Right button on previous frame 
        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            // The loader thread is killed once and then nulled, so later frames skip this step.
            if (threadLoadContent != null && MelradexGame.ContentLoadFinished)
            {
                threadLoadContent.Kill();
                threadLoadContent = null;
            }

            MouseState mouseCurr = Mouse.GetState();
            if (IsActive)
            {
                // Convert mouse position to 1900 x 1050 space
                Point m = new Point(mouseCurr.X * 1900 / Instance.ScreenSizePoint.X, mouseCurr.Y * 1900 / Instance.ScreenSizePoint.X);

                // A release edge (pressed last frame, released now) fires Release once; otherwise
                // Press fires on every frame the button is held.
                if (mouseCurr.LeftButton == ButtonState.Released && mousePrev.LeftButton == ButtonState.Pressed)
                {
                    Buttons.HandleInput(m.X, m.Y, Buttons.PressOrRelease.Release);
                }
                else
                if (mouseCurr.LeftButton == ButtonState.Pressed)
                {
                    Buttons.HandleInput(m.X, m.Y, Buttons.PressOrRelease.Press);
                }
                // Right clicks fire only on the release edge.
                if (mouseCurr.RightButton == ButtonState.Released && mousePrev.RightButton == ButtonState.Pressed)
                {
                    Buttons.HandleRightClick(m.X, m.Y);
                }
                mousePrev = mouseCurr;
            }

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Until content has loaded, the screen is cleared to light grey and nothing else is
            // drawn.
            if (MelradexGame.ContentLoadFinished == false)
            {
                Instance.GraphicsDevice.Clear(new Color(Vector3.One * .9f));
                return;
            }

            bool anyGameSelected = Games.AnyGameSelected;
            // PreDraw steps run only when some game is selected, and they run before RenderMain is
            // bound as the target.
            if (anyGameSelected)    // Pie chart
            {
                ChartByGame   .PreDraw();
                ChartByCountry.PreDraw(); 

                ConvRates.PreDraw();

                BigGraph.PreDraw();
            }

            Instance.GraphicsDevice.SetRenderTarget(RenderMain);
            Instance.GraphicsDevice.Clear(new Color(Vector3.One * .9f));

            Instance.SpriteBatch.Begin();

            Totals.Draw(anyGameSelected);
            // Charts are drawn only when a game is selected, no rebuild is in progress and
            // BigGraph.DrawOnFrame is non-negative; totals, buttons and currency are always drawn.
            if (anyGameSelected && LoadSales.Rebuilding == false && BigGraph.DrawOnFrame >= 0)
            {
                ChartByGame   .Draw();
                ChartByCountry.Draw();

                ConvRates.Draw();
                BigGraph.Draw();
                TimeScale.Draw();
            }

            Buttons.DrawAll();

            Currency.Draw();

            Instance.SpriteBatch.End();

            Instance.GraphicsDevice.SetRenderTarget(null);

            Instance.SpriteBatch.Begin();
            // Stretches the 1900x1050 surface over the whole viewport.
            Instance.SpriteBatch.Draw(RenderMain, Instance.GraphicsDevice.Viewport.Bounds, Color.White);
            Instance.SpriteBatch.End();
        }
    }
}
