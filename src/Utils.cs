using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SalesVizu
{
    public class Utils
    {
        public static Point Vec2ToPoint(Vector2 v)
        {
            // Casting truncates toward zero: 3.7 becomes 3 and -3.7 becomes -3.
            return new Point((int) v.X, (int) v.Y); 
        }

        public static Vector2 PointToVec2(Point v)
        {
            return new Vector2(v.X, v.Y);
        }

        /// <summary>
        /// Helper function for setrendertargettocolor
        /// </summary>
        /// <param name="dev">device context passed from callback</param>
        /// <param name="r">seprate target to write to</param>
        /// <param name="c">seperate color to write to target</param>
        public static void SetAndClearRender(GraphicsDevice dev, RenderTarget2D r, Color c)
        {
            dev.SetRenderTarget(r);
            dev.Clear(c);
        }

        /// <summary>
        /// A bare line feed, unlike Environment.NewLine, which is "\r\n" on Windows.
        /// </summary>
        public static readonly string newLine = "\n";

        public static void DebugOut(string s)
        {
            // Each line is prefixed with the current frame number.
            Console.WriteLine("[" + MelradexGame.CurrentFrame + "] " + s);
        }

        public static void DebugOut(Exception e)
        {
            DebugOut(e.ToString());
        }
    }
}
