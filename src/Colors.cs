/*
 * A fixed palette of fifteen colours, picked by game index.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SalesVizu
{
	public class Colors
	{
		private static List<Color> colors = new List<Color>(){
			new Color(255,  52,  0),
			new Color(  0,148,255),
			new Color(255,216,  0),
			new Color( 76,255,  0),
			new Color(178, 85,255),
			new Color(193,112, 58),
			new Color(175,175,175),
			new Color(  0,127, 70),
			new Color(255,106,  0),
			new Color(183,255, 89),
			new Color(255, 61,183),
			new Color( 45,255,241),
			new Color( 89,114, 70),
			new Color(  0, 37,255),
			new Color(255, 94, 89)
		};
		public static Color GameColor(int gameIndex)
		{
			// Indices wrap around the list, so index 16 gets the same colour as index 1, and games
			// fifteen apart share a colour.
			return colors[gameIndex % colors.Count];
		}
	}
}
