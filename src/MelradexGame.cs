/*
 * Hosts the XNA game window and the shared drawing resources, plus static helpers for outlined
 * text, rectangle outlines and launching processes. The constructor stores the single instance in
 * Instance. Initialize then creates the sprite batch, font and blank texture that the helpers use.
 * The drawing helpers therefore work only after Initialize and between SpriteBatch.Begin and End.
 * CurrentFrame counts Update calls; PieChart records it to tell when it last redrew.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;

namespace SalesVizu
{
	public class MelradexGame : Game
	{ //graphics

		public static MelradexGame Instance;
		public SpriteBatch SpriteBatch;
		public SpriteFont Font;
		public Texture2D BlankTex;
		public Point ScreenSizePoint;

		public static int CurrentFrame = 0;
		public static bool ContentLoadFinished=false;

		public MelradexGame(int width, float aspect)
		{
			GraphicsDeviceManager gdm = new LibMelradex.MultiMonitorGraphicsDeviceManager(this, 1);

			gdm.PreferredBackBufferWidth = width;
			// Truncates width/aspect and adds one: width 1000 at aspect 2 gives a height of 501.
			gdm.PreferredBackBufferHeight = (int)(width/aspect) + 1;

			gdm.PreferMultiSampling = false;
			gdm.IsFullScreen = false;

			Instance = this;
		}

		protected override void Initialize()
		{ //this is called automatically

			ScreenSizePoint = new Point(GraphicsDevice.Viewport.Width, GraphicsDevice.Viewport.Height);
			Font = Content.Load<SpriteFont>("Fonts/font720");
			SpriteBatch = new SpriteBatch(GraphicsDevice);
			// A 1x1 white texture, tinted by the Draw colour, lets OutlineRectangle fill any
			// rectangle.
			BlankTex = new Texture2D(GraphicsDevice, 1, 1); BlankTex.SetData<Color>(new Color[]{Color.White});

			base.Initialize();
		}

		protected override void Update(GameTime gameTime)
		{
			// Incremented once per Update; PieChart compares it with Totals.DataChangeFrame.
			CurrentFrame ++;
			base.Update(gameTime);
		}

		public static void LaunchSystemCommand(string fileName, string arguments, bool waitForEnd, bool hideOutput)
		{
			using Process p = new Process();
			p.StartInfo.FileName = fileName;
			if (arguments != null)
				p.StartInfo.Arguments = arguments;
			if (hideOutput)
			{
				p.StartInfo.CreateNoWindow = true;
				// UseShellExecute must be false for output redirection to work and for
				// CreateNoWindow to take effect.
				p.StartInfo.UseShellExecute = false;
				p.StartInfo.RedirectStandardOutput = true;
			}
			p.Start();
			// The hidden output is read and dropped, so a child that prints much never blocks on
			// a full pipe.
			if (hideOutput)
				p.BeginOutputReadLine();

			// Without waitForEnd the method returns right after starting the process.
			if (waitForEnd)
				p.WaitForExit();
		}

		public static void DrawStringOutlined(string text, SpriteFont font, Vector2 pos, Color faceColor, float scale, int outlineWidth)
		{
			// The position and the half-size origin are truncated to whole pixels; the origin
			// centres the text on pos.
			pos = new Vector2((int)pos.X, (int)pos.Y);
			Vector2 size = font.MeasureString(text) / 2;
			size = new Vector2((int)size.X, (int)size.Y);

			// Skips only the offset (0,0), so width 1 draws 8 black copies and width 2 draws 24,
			// before the face colour goes on top.
			for (int ox = -outlineWidth; ox <= outlineWidth; ox++)
				for (int oy = -outlineWidth; oy <= outlineWidth; oy++)
					if (ox != oy || ox != 0)
						Instance.SpriteBatch.DrawString(font, text, pos + new Vector2(ox, oy), Color.Black, 0, size, scale, SpriteEffects.None, 0);

			Instance.SpriteBatch.DrawString(font, text, pos, faceColor, 0, size, scale, SpriteEffects.None, 0);
		}

		/// <summary>
		/// The outline width in pixels that each precision draws.
		/// </summary>
		public enum StringOutlinePrecision { ultraHigh = 1 }

		public static void DrawStringOutlined(string text, SpriteFont font, Vector2 pos, Color faceColor, float scale, StringOutlinePrecision precision)
		{
			DrawStringOutlined(text, font, pos, faceColor, scale, (int)precision);
		}

		public static void DrawStringOutlinedNotCentered(string text, Vector2 pos, Color faceColor, float scale, int outlineWidth)
		{
			// Same outline as above, but with Instance.Font and the origin at the top-left corner,
			// so pos is where the text starts.
			pos = new Vector2((int)pos.X, (int)pos.Y);

			for (int ox = -outlineWidth; ox <= outlineWidth; ox++)
				for (int oy = -outlineWidth; oy <= outlineWidth; oy++)
					if (ox != oy || ox != 0)
						Instance.SpriteBatch.DrawString(Instance.Font, text, pos + new Vector2(ox, oy), Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);

			Instance.SpriteBatch.DrawString(Instance.Font, text, pos, faceColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
		}

		public static void OutlineRectangle(Rectangle rect, Color color, int width)
		{
			// The top and bottom bars span the full width; the side bars start below the top bar
			// and stop above the bottom one, so each corner is drawn once.
			Instance.SpriteBatch.Draw(Instance.BlankTex, new Rectangle(rect.Left,    rect.Top,          rect.Width,         width), color);
			Instance.SpriteBatch.Draw(Instance.BlankTex, new Rectangle(rect.Left,    rect.Bottom-width, rect.Width,         width), color);
			Instance.SpriteBatch.Draw(Instance.BlankTex, new Rectangle(rect.Left,    rect.Top+width,    width,              rect.Height-2*width), color);
			Instance.SpriteBatch.Draw(Instance.BlankTex, new Rectangle(rect.Right-width, rect.Top+width,    width,              rect.Height-2*width), color);
		}

	}
}
