/*
 * A mutable record pairing a game name with a year, month and day.
 */
namespace SalesVizu
{
	public class GameWithDate
	{
		public string GameName;
		public int Year;
		public int Month;
		public int Day;
	}
}
