/*
 * Maps a fraction to the colour of the game whose cumulative share contains it, and formats each
 * selected game's share as a legend label.
 */
using Microsoft.Xna.Framework;

namespace SalesVizu
{
	public class ByGame
	{
		public static Color ColorOf(float ratio)
		{
			float value = Totals.ValueMSPbyGame[0];
			for(int g=0;g<Data.Games.Length;++g)
			{
				if (ratio < value)
					return Colors.GameColor(g);
				if (g+1 >= Totals.ValueMSPbyGame.Count)
					return Color.Transparent;
				value += Totals.ValueMSPbyGame[g+1];
			}
			throw new System.Exception();
		}
		public static string LabelOf(int g)
		{
			if (!Games.Selected[g])
				return "";
			// Example: game 2 with share 0.125 gives <03> 12.5%.
			return "<" + (g+1).ToString("00") + "> " + (Totals.ValueMSPbyGame[g]*100).ToString("0.0") + "%";
		}
	}
}
