/*
 * Holds a calendar date with a table of per-type, per-game sales values, and orders and compares
 * dates by day only.
 */
namespace SalesVizu
{
    public class TimeFrame
    {
        public struct Date
        {
            public int Year, Month, Day;
            public int[,] SalesTrialsValuesByGame; // dim0 is [0, NB_TYPES[, dim1 is game index in [0, Data.Games.Length[.
            /// <summary>
            /// Sums one type's row over every game in Data.Games.
            /// </summary>
            public int Max(int type)
                {
                int m = 0;
                for (int g = 0; g < Data.Games.Length; g++)
                    m += SalesTrialsValuesByGame[type, g];
                return m;
                }
            public bool IsEarlierThan(Date d)
                {
                return (Year < d.Year || (Year == d.Year && Month < d.Month) || (Year == d.Year && Month == d.Month && Day < d.Day));
                }
            public override bool Equals(object obj)
                {
                // Equality ignores the sales table; passing anything that is not a Date makes the
                // cast throw.
                Date other = (Date)obj;
                return (Year == other.Year && Month == other.Month && Day == other.Day);
                }
            public override int GetHashCode()
                {
                // Example: 2020-03-15 gives (2020 * 12 + 3) * 31 + 15 = 751548.
                return (Year * 12 + Month) * 31 + Day;
                }
            }
    }
}
