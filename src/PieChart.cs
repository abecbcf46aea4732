/*
 * Draws a pie chart with a title and legend into its own render target, then blits it to a fixed
 * place at the bottom of the main render. Load must run first to fetch the circle and radius
 * textures. Slice colours come from a callback that maps a fraction of a turn to a colour, such as
 * ByGame.ColorOf. data gives the slice sizes for the separators, and labelCB gives each legend
 * line. PreDraw redraws only after the data changes, while Draw runs inside the caller's sprite
 * batch each frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace SalesVizu
{
	public class PieChart
	{
		private static Texture2D Circle, Radius;
		public static void Load()
		{
			Circle = MelradexGame.Instance.Content.Load<Texture2D>("Circle");
			Radius = MelradexGame.Instance.Content.Load<Texture2D>("CircleRadius");
		}

		public delegate Color ColorsCallback(float f);
		public delegate string LabelCallback(int i);
		private readonly string label;
		private readonly List<float> data;
		private readonly ColorsCallback colorCB;
		private readonly LabelCallback labelCB;
		private RenderTarget2D render;
		public int DrawOnFrame = -1;
		private readonly Rectangle DestRect;
		private readonly Vector2 origin;

		public int Right {get{return DestRect.Right;}}
		public int Top {get{return DestRect.Top;}}

		public PieChart(string label, List<float> data, ColorsCallback colorCB, LabelCallback labelCB, int startX)
		{
			// Example: a main width of 1610 gives diameter 280 and width 472, or 424 for a country
			// chart.
			int diameter = (Game1.RenderMain.Width - 350) * 2 / 9;
			int width = diameter * 27 / 16;
			if(label.ToLower().Contains("country"))
				width = (width * 9) / 10 ;

			render = LibMelradex.NewRenderTarget(width, diameter);

			DestRect = new Rectangle(startX, Game1.RenderMain.Height - diameter, width, diameter);
			origin = new Vector2(diameter / 2, diameter / 2);
			this.label = label;
			this.data = data;
			this.colorCB = colorCB;
			this.labelCB = labelCB;
		}

		public void PreDraw()
		{
			// Skips while Totals is rebuilding, before any data exists (DataChangeFrame below 0),
			// and when this chart already drew on or after the last change frame.
			if(LoadSales.Rebuilding || Totals.DataChangeFrame < 0 || DrawOnFrame >= Totals.DataChangeFrame)
				return;

			bool labelIsToTheLeft = label.ToLower().Contains("country");
			float xRelative = (5f - (labelIsToTheLeft ? 0.1f : 0.2f) )/ 6f;

			DrawOnFrame = MelradexGame.CurrentFrame;

			// PreDraw does not switch the device back to another target afterwards.
			MelradexGame.Instance.GraphicsDevice.SetRenderTarget(render);
			MelradexGame.Instance.GraphicsDevice.Clear(Color.Transparent);
			MelradexGame.Instance.SpriteBatch.Begin();
			MelradexGame.DrawStringOutlined(label, MelradexGame.Instance.Font, new Vector2(DestRect.Width * xRelative, DestRect.Height * 0.1f), Color.White, 1, 1);

			// Draws about 1.7 radius lines per pixel of circumference (pi times the diameter), so
			// the wedges look filled; each line's colour is colorCB at that fraction of a turn.
			for(float f = 0; f<1; f += 1f / (MathHelper.Pi * DestRect.Height * 1.7f))
			{
				MelradexGame.Instance.SpriteBatch.Draw(Radius, origin, null, colorCB(f), MathHelper.Pi * 2 * -f, origin, 1, SpriteEffects.None, 0);
			}

			float cumul = 0;
			// Black separators go at each slice boundary; the one at zero also closes the last
			// slice.
			for(int i = 1; i<=data.Count; ++i)
			{
				MelradexGame.Instance.SpriteBatch.Draw(Radius, origin, null, Color.Black, MathHelper.Pi * 2 * -cumul, origin, 1, SpriteEffects.None, 0);
				cumul += data[i-1];
			}

			for(int i=0; i<data.Count; ++i)
			{
				// The game legend is laid out in columns of ten: i=12 sits in column 1, at x
				// 9.75/12 of the width and y 0.32 of the height.
				if(label.ToLower().Contains("game"))
				{
					MelradexGame.DrawStringOutlinedNotCentered(labelCB(i), 
						new Vector2(DestRect.Width * (8.25f + (i / 10) * 2.5f - 1) / 12, DestRect.Height * (0.2f + 0.08f * (i % 10 - 0.5f))),
						Colors.GameColor(i), 1, 1);
				}
				else if(label.ToLower().Contains("country"))
				{
					// The label is split at spaces and parts 0 and 1 go into two columns, so each
					// label needs at least one space.
					string[] parts = labelCB(i).Split(' ');

					MelradexGame.DrawStringOutlinedNotCentered(parts[0], 
						new Vector2(DestRect.Width * 8f / 12f, DestRect.Height * (0.2f + 0.8f / data.Count * (i - 0.5f))),
						Colors.GameColor(i), 1, 1);

					MelradexGame.DrawStringOutlinedNotCentered(parts[1],
						new Vector2(DestRect.Width * 10.3f / 12f, DestRect.Height * (0.2f + 0.8f / data.Count * (i - 0.5f))),
						Colors.GameColor(i), 1, 1);

				}
			}

			// The circle texture is drawn last, over the wedges and separators.
			MelradexGame.Instance.SpriteBatch.Draw(Circle, Vector2.Zero, Color.White);
			MelradexGame.Instance.SpriteBatch.End();
		}

		public void Draw()
		{
			// Must be called between the caller's SpriteBatch.Begin and End.
			MelradexGame.Instance.SpriteBatch.Draw(render, DestRect, Color.White);
		}
	}
}
