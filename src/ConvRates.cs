/*
 * Draws a bar chart of per-game conversion rates into an off-screen render target only when the
 * totals have changed, and copies that image to the screen every frame. Load sizes the target to
 * the area right of the country chart, PreDraw redraws it when Totals.DataChangeFrame is newer
 * than the last draw, and Draw blits it under a title. Load must run before either drawing method.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SalesVizu
{
    public class ConvRates
    {
        /// <summary>
        /// Frame of the last redraw; starting at -1 lets the first recorded data change trigger a
        /// draw.
        /// </summary>
        public static Int32 DrawOnFrame = -1;

        static RenderTarget2D render;
        static Rectangle DestRect;

        public static void Load()
        {
            Int32 top = Game1.ChartByCountry.Top;
            DestRect = new Rectangle(Game1.ChartByCountry.Right, top, Game1.RenderMain.Width - Game1.ChartByCountry.Right,
                Game1.RenderMain.Height - top);
            render = LibMelradex.NewRenderTarget(DestRect.Width, DestRect.Height);
        }

        public static void PreDraw()
        {
            // Redraws only after data has settled: not mid-rebuild, with data present, and once
            // per change.
            if (!LoadSales.Rebuilding && Totals.DataChangeFrame >= 0 && DrawOnFrame < Totals.DataChangeFrame)
            {
                DrawOnFrame = MelradexGame.CurrentFrame;
                var r = MelradexGame.Instance;
                var gd = r.GraphicsDevice;
                var sb = r.SpriteBatch;

                // Set the render target
                gd.SetRenderTarget(render);
                gd.Clear(Color.Transparent);
                sb.Begin();

                var barMax = Totals.ConvRateByGame.Max();
                // All-zero rates would divide by zero, so the scale falls back to 1.
                if (barMax <= 0.0f)
                    barMax = 1.0f;
                // All bars together take half the width: 400 pixels and 8 games give 25-pixel
                // bars.
                var barWidthReal = DestRect.Width / 2 / Data.Games.Length;
                var labelHeight = DestRect.Height / 10;
                for (var i=0;i<Data.Games.Length;++i)
                    if (Games.Selected[i])
                    {
                        // Slots are fixed per game, so a deselected game leaves a gap: with width
                        // 400 and 8 games, game 0 starts at 400 * 0.5 / 8.75, about 22.
                        var barX = (Int32)(DestRect.Width * (i + 0.5f) / (Data.Games.Length + 0.75f));
                        MelradexGame.DrawStringOutlined((i+1).ToString("00"), r.Font, new Vector2(barX + barWidthReal / 2, DestRect.Height - labelHeight * 0.5f), Colors.GameColor(i), 1.0f, 1);
                        if (Totals.ConvRateByGame[i] > 0)
                        {
                            Rectangle rectBar = new Rectangle(barX, 0, barWidthReal, 0);
                            // Heights scale against the largest rate, so the tallest bar fills the
                            // area above the label band.
                            rectBar.Height = (Int32)((DestRect.Height - labelHeight) * Totals.ConvRateByGame[i] / barMax);
                            rectBar.Y = DestRect.Height - labelHeight - rectBar.Height;
                            sb.Draw(r.BlankTex, rectBar, Colors.GameColor(i));
                            MelradexGame.OutlineRectangle(rectBar, Color.Black, 1);
                            // A rate of 0.125 is shown as 12.5%.
                            MelradexGame.DrawStringOutlined(" " + (Totals.ConvRateByGame[i] * 100.0f).ToString("0.0") + "%", r.Font, new Vector2(rectBar.Center.X, rectBar.Top + 13), Colors.GameColor(i), 0.9f, 1);
                        }
                    }

                // Exit the render target
                sb.End();
            }
        }

        public static void Draw()
        {
            // Lable the render with the title so that head isn't ommited.
            MelradexGame.DrawStringOutlined("Conversion Rates", MelradexGame.Instance.Font, new Vector2(DestRect.Center.X, DestRect.Top-20), Color.White, 1.0f, 1);
            MelradexGame.Instance.SpriteBatch.Draw(render, DestRect, Color.White);
        }
    }
}
