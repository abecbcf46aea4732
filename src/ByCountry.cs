/*
 * Maps country names to indexes in a fixed table, and turns those indexes and the share ratios in
 * Totals.ValueMSPbyCountry into chart labels and colors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SalesVizu
{
    public class ByCountry
    {
        private static readonly string[] Countries = new string[14] { "United States", "United Kingdom", "Canada", "France", "Germany", "Italy", "Spain", "Sweden", "Japan", "Singapore", "Netherlands", "Mexico", "Ireland",
                /*14*/"Unknown" };
        public static int NbCountries { get { return Countries.Length; } }
        /// <summary>
        /// An empty name maps to Unknown; any other name not in the table throws.
        /// </summary>
        public static int CountryIndex(string name)
            {
            for (int i = 0; i < Countries.Length; i++)
            {
                if (Countries[i] == name) return i;
                if (name == "" && Countries[i] == "Unknown") return i;
            }
            throw new System.Exception();
            }

        public static string LabelOf(int countryIndex)
            {
            string type = "";
            switch (countryIndex)
                {
                case 0: type = "USA"; break;
                case 1: type = "UK"; break;
                default: type = Countries[countryIndex]; break;
                }                
            // A share of 0.254 is printed as 25.4%.
            return (type + " " + (Totals.ValueMSPbyCountry[countryIndex] * 100).ToString("0.0") + "%");
            }

        /// <summary>
        /// Finds which slice holds ratio by adding up the shares in turn: with shares 0.5 and 0.3,
        /// a ratio of 0.6 passes 0.5 but not 0.8, so it gets color 1; a ratio beyond the sum of all
        /// listed shares gets Transparent.
        /// </summary>
        public static Color ColorOf(float ratio)
            {
            float limit = Totals.ValueMSPbyCountry[0];
            for (int i = 0; i < NbCountries; i++)
                {
                if (ratio < limit)
                    return Colors.GameColor(i);
                if (i + 1 >= Totals.ValueMSPbyCountry.Count)
                    return Color.Transparent;
                limit += Totals.ValueMSPbyCountry[i + 1];
                }
            throw new System.Exception();
            }
        }
}
