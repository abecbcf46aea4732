/*
 * Holds the loaded sales data: DailySales records with a date's totals and per-country arrays, and
 * static per-game arrays that the charts read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace SalesVizu
{
    public class DailySales
    {
        public int Year;
        public int Month;
        public int Day;
        public int Sales;
        public int Trials;
        public int ValueMSP;

        public int[] ValueMSPbyCountry;
        public int[] TrialsByCountry;
    }

    public class Data
    {

        /// <summary>
        /// Its length sets how many games BigGraph stacks per date.
        /// </summary>
        public static GameWithDate[] Games;

        public static List<DailySales>[] SalesByGame;
        public static int MaxGameNameLength = 0;
    }
}
