/*
 * Draws a stacked per-game bar chart of daily totals, one column per date, with a labelled
 * vertical scale. Load sizes the outer area and an inset plot area, and must run before PreDraw.
 * PreDraw renders the bars into an offscreen texture, then composites it, stretched over the plot
 * area, with the scale into a second target, and skips all of this unless the data changed after
 * its last run. Draw copies that cached image to the screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SalesVizu
{
    public class BigGraph
    {
        /// <summary>
        /// Each member's numeric value is the first index into SalesTrialsValuesByGame and
        /// Totals.MaxCount, so member order must match those arrays.
        /// </summary>
        public enum Type { ValueMSP, Sales, SalesAndUnsoldTrials }

        const int leftColumn = 100;
        public static Type type = Type.ValueMSP;

        private static RenderTarget2D renderBox;
        private static RenderTarget2D renderGraph;

        private static Rectangle DestRect;
        private static Rectangle InsideRect;

        /// <summary>
        /// Frame of the last redraw, -1 for never. PreDraw compares it with Totals.DataChangeFrame,
        /// so changing type alone does not redraw, while setting this back to -1 forces one once
        /// data is loaded.
        /// </summary>
        public static int DrawOnFrame = -1;

        public static int Bottom { get { return DestRect.Bottom; } }
        public static int Left { get { return DestRect.Left; } }
        public static int Width { get { return DestRect.Width; } }

        public static void Load()
        {
            DestRect = new Rectangle(0, 0,Games.Left, Game1.ChartByCountry.Top - (75 + 40));
            renderBox = LibMelradex.NewRenderTarget(DestRect.Width, DestRect.Height);

            InsideRect = DestRect;
            InsideRect.X += leftColumn;
            InsideRect.Y += 5;
            // Takes off the label column plus a 5-pixel right margin, matching the
            // 5-pixel top inset.
            InsideRect.Width -= leftColumn + 5;
            // Removes 5 pixels at top and bottom, since Y was already moved down by 5.
            InsideRect.Height -= 10;
        }

        public static void PreDraw()
        {
            if (LoadSales.Rebuilding) return;
            if (Totals.DataChangeFrame < 0) return;   //assured data is loaded
            if (DrawOnFrame >= Totals.DataChangeFrame) return;

            DrawOnFrame = MelradexGame.CurrentFrame;

            if (renderGraph != null)
                renderGraph.Dispose();
            // One pixel column per date at full plot height, so each bar below is one pixel wide
            // before the texture is stretched.
            renderGraph = LibMelradex.NewRenderTarget(Totals.AllDatesForTimeScale.Count, InsideRect.Height);
            MelradexGame.Instance.GraphicsDevice.SetRenderTarget(renderGraph);
            MelradexGame.Instance.GraphicsDevice.Clear(Color.Transparent);
            MelradexGame.Instance.SpriteBatch.Begin();
            for (int i = 0; i < Totals.AllDatesForTimeScale.Count; i++)
            {
                int height = 0;
                for (int j = 0; j < Data.Games.Length; j++)
                {
                    Color color = Colors.GameColor(j);
                    // Trials are drawn half-transparent, and the opaque sales bar drawn over them
                    // hides the overlap.
                    if(type == Type.SalesAndUnsoldTrials)
                        color.A = 128;
                    int val = Totals.AllDatesForTimeScale[i].SalesTrialsValuesByGame[(int)type, j];

                    // Stacks this game's bar on earlier games: with a 200-pixel height, max 1000,
                    // 300 already stacked and val 100, the bar spans y 120 to 140, resting on the
                    // previous top at 140.
                    MelradexGame.Instance.SpriteBatch.Draw(MelradexGame.Instance.BlankTex, new Rectangle(i, (int)(renderGraph.Height * (1f - (height+val) / (float)Totals.MaxCount[(int)type])), 1, (int)(renderGraph.Height * (float)val / Totals.MaxCount[(int)type])), color);
                    int heightBump = val;
                    if(type == Type.SalesAndUnsoldTrials)
                    {
                        //sales
                        int valSales = Totals.AllDatesForTimeScale[i].SalesTrialsValuesByGame[(int)Type.Sales, j];
                        color.A = 255;  //to hide the overlap
                        MelradexGame.Instance.SpriteBatch.Draw(MelradexGame.Instance.BlankTex, new Rectangle(i, (int)(renderGraph.Height * (1f - (height + valSales) / (float)Totals.MaxCount[(int)type])), 1, (int)(renderGraph.Height * (float)valSales / Totals.MaxCount[(int)type])), color);

                        // The next game stacks above whichever of the two bars is taller.
                        heightBump = Math.Max(val, valSales);
                        val = valSales;
                    }
                    height += heightBump;
                }
            }
            MelradexGame.Instance.SpriteBatch.End();

            MelradexGame.Instance.GraphicsDevice.SetRenderTarget(renderBox);
            MelradexGame.Instance.GraphicsDevice.Clear(Color.Transparent);
            // PointClamp sampling keeps the date columns of the stretched graph texture hard-edged
            // instead of blurred.
            MelradexGame.Instance.SpriteBatch.Begin(
                SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
            MelradexGame.Instance.SpriteBatch.Draw(MelradexGame.Instance.BlankTex, InsideRect, Color.White);
            MelradexGame.Instance.SpriteBatch.Draw(renderGraph, InsideRect, Color.White);

            DrawScaleY();

            MelradexGame.Instance.SpriteBatch.End();

            
        }

        private static void DrawScaleY()
        {
            string ytitle = "";
            switch (type)
            {
                case Type.Sales:
                    ytitle = "Sales\n" + "Units";
                    break;
                case Type.SalesAndUnsoldTrials:
                    ytitle = "Sales &\n" + "Trials";
                    break;
                case Type.ValueMSP:
                    ytitle = "Value " + Currency.Symbol;
                    break;
            }
            MelradexGame.DrawStringOutlined(ytitle, MelradexGame.Instance.Font, new Vector2(150, 33), Color.White, 1f, MelradexGame.StringOutlinePrecision.ultraHigh);

            // In ValueMSP mode the labels are in currency while bars use the unconverted maximum;
            // the y/maxY ratio used for placement is unchanged.
            int maxY = Totals.MaxCount[(int)type];
            if (type == Type.ValueMSP)
                maxY = (int)(maxY * Currency.MSP2Currency);
            
            List<int> ys = new List<int>();
            ys.Add(maxY);
            int ydiv = 1;
            while (ydiv * 10 < maxY) ydiv *= 10;
            // Rounds maxY down to that step: 3500 gives 3000, ratio 1.17, so the else branch
            // labels 3000, 2000 and 1000.
            int top = ((maxY) / ydiv) * ydiv;
            // For example 1500 gives top 1000, ratio 1.5, so steps 250 to 1250 are added.
            if ((float)maxY / (float)top > 1.33f)
            {
                //Too empty at the top, use a smaller div (0.8 becomes 1.0)
                ys.Add(top / 4);
                ys.Add(top * 2/4);
                ys.Add(top * 3/4);
                ys.Add(top * 4/4);
                ys.Add(top * 5/4);
            }
            else
            {
                // A top within 10% below maxY is left out, as its line would crowd the maxY line.
                if(!((float)maxY / (float)top < 1.1f))
                {
                    ys.Add(top);
                }
                // When top is a single division, as with maxY 1050, steps drop to a tenth so lines
                // 100 to 900 are drawn; a maxY of 1 has no tenth to drop to.
                if (top / ydiv == 1 && ydiv > 1)
                    ydiv /= 10;
                for (int i = (top / ydiv)-1; i > 0; i --)
                {
                    ys.Add(i * ydiv);
                }
            }

            foreach (int y in ys)
            {
                // A y equal to maxY lands on InsideRect.Top and 0 on its bottom; each label sits 5
                // pixels below its grid line in the left column.
                int yy = InsideRect.Bottom - (int)(InsideRect.Height * ((float)y / maxY));
                MelradexGame.DrawStringOutlined(y.ToString("0"), MelradexGame.Instance.Font, new Vector2(50, yy+5), Color.White, 1f, MelradexGame.StringOutlinePrecision.ultraHigh);
                MelradexGame.Instance.SpriteBatch.Draw(MelradexGame.Instance.BlankTex, new Rectangle(InsideRect.Left, yy, InsideRect.Width, 1), new Color(50, 50, 50, 128));
            }
        }

        public static void Draw()
        {
            // Shows only what the last PreDraw rendered; it needs a SpriteBatch the caller has
            // already begun, after Load and PreDraw.
            MelradexGame.Instance.SpriteBatch.Draw(renderBox, DestRect, Color.White);
        }
    }
}
