/*
 * Sums sales, trials and value over the selected games and the dates the time scale accepts. The
 * results feed the total rows drawn near the bottom left, the per-game and per-country value
 * shares for the pie charts, the per-game conversion rates, and a date-sorted table with
 * per-series maxima for the big graph. Rebuild resets all of this, asks TimeScale for the time
 * frame, accumulates, normalizes, averages, and then stamps DataChangeFrame. Draw always shows the
 * header row, and shows the figures only when a game is selected.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SalesVizu
{
    /// <summary>
    /// Contains a collection of lines that show totals
    /// </summary>
    public class Totals
    {
        /// <summary>
        /// One display row with a total column and a per-day average column; its y position is 875
        /// + index*25.
        /// </summary>
        private class TotalLine
        {
            /// <summary>
            /// Chooses the number format, unit suffix and colour; Labels draws the
            /// "Total"/"Average" headers instead of numbers.
            /// </summary>
            public enum Type
            {
                Labels,
                Value,
                Sales,
                Trials,
                Percentage
            }

            public float  Total = 0;
            public float  AvgDay = 0;
            readonly Rectangle RectTotal, RectAvgDay;
            readonly string Label;
            readonly Type type;

            public int Top { get { return RectTotal.Top; } }

            public TotalLine(Type type, string Label, int index)
            {
                this.type = type;
                this.Label = Label;
                // Total at x=20 and average at x=150, each 100x25; for example, index -1 gives
                // y=850.
                RectTotal = new Rectangle(20,  875 + index * 25, 100, 25);
                RectAvgDay = new Rectangle(150, 875 + index * 25, 100, 25);
            }

            public void Reset()
            {
                Total   = 0;
                AvgDay  = 0;
            }

            public void ComputeAverage()
            {
                // Divides by the number of entries in AllDatesForTimeScale at call time; for
                // example, 300 over 10 dates gives 30.
                AvgDay = Total / AllDatesForTimeScale.Count;
            }

            public void Draw()
            {
                // For Labels the ternary never evaluates Format, so its throw is not reached; the
                // Value row is drawn in gold.
                MelradexGame.DrawStringOutlinedNotCentered((type == Type.Labels ? "Total" : Total.ToString(Format(0)) + Symbol(0)), 
                        new Vector2(RectTotal.X, RectTotal.Y), type == Type.Value ? Color.Gold : Color.White, 1, 1);
                // The percentage row has no average column.
                if (type != Type.Percentage)
                    MelradexGame.DrawStringOutlinedNotCentered((type == Type.Labels ? "Average" : AvgDay.ToString(Format(1)) + Symbol(1)), 
                        new Vector2(RectAvgDay.X, RectAvgDay.Y), Color.White, 1, 1);
            }

            /// <summary>
            /// Counts and value print as whole numbers; the percentage prints with two decimals.
            /// </summary>
            private string Format(int column)
            {
                switch (type)
                {
                    case Type.Sales:
                    case Type.Trials:
                        return "0";

                    case Type.Value:
                        return "0";

                    case Type.Percentage:
                        return "0.00";
                }

                throw new Exception() ;
            }
            private string Symbol(int column)
            {
                string s = "";
                switch (type)
                {
                    case Type.Value:
                        // Column 1 is the average, so it gets the per-day suffix.
                        s = (column == 1 ? (" " + Currency.Symbol + "/Day") : (" " + Currency.Symbol));
                        break;
                    case Type.Percentage:
                        s = " % Conversion Rate";
                        break;
                    case Type.Sales:
                        s = (column == 1 ? " S/Day" : " Sales");
                        break;
                    case Type.Trials:
                        s = (column == 1 ? " T/Day" : " Trials");
                        break;
                }

                return s;
            }
        }

        /// <summary>
        /// Index 0 is value in MSP, 1 is sales and 2 is trials-or-sales, matching the first index
        /// of SalesTrialsValuesByGame; each holds the largest per-date Max seen in Rebuild.
        /// </summary>
        public static int[] MaxCount = new int[3] ; // Used for the big graph, totals over all current games and dates

        public static int Top { get { return Value.Top; } }

        /// <summary>
        /// Row indices -2, -1, 0, 1 and 3 put the rows at y 825, 850, 875, 900 and 950.
        /// </summary>
        static TotalLine
              Labels      = new TotalLine(TotalLine.Type.Labels,       "",           -2)
            , Value       = new TotalLine(TotalLine.Type.Value,        "Value",      -1)
            , SalesUnits  = new TotalLine(TotalLine.Type.Sales,        "Sales",      0)
            , TrialsUnits = new TotalLine(TotalLine.Type.Trials,       "Trials",     1)
            , ConvRate    = new TotalLine(TotalLine.Type.Percentage,   "Conv Rate",  3)
            ;

        // Used by 'By Game' and 'By Country' pie charts
        // Contain the total for each respective category
        // Those totals are computed and normalized at the very end, in Rebuild()
        public static List<float> 
                                  ValueMSPbyGame     = new List<float>(),
                                  ValueMSPbyCountry  = new List<float>(),
                                  ConvRateByGame     = new List<float>()
                                  ;

        public static void Rebuild()
        {
            Value      .Reset();
            SalesUnits .Reset();
            TrialsUnits.Reset();
            ConvRate   .Reset();

            // Cleared before FindSuitableTimeFrame, which fills it according to its own comment.
            AllDatesForTimeScale.Clear();

            ValueMSPbyGame    .Clear();   // ValueMSPbyGame[thisGame]
            ValueMSPbyCountry .Clear();   // ValueMSPbyCountry[thisCountrIndex]
            ConvRateByGame    .Clear();

            TimeScale.FindSuitableTimeFrame();  // This will also set Totals.AllDatesForTimeScale

            // At this point we know how many 'dates' there are, need this next bit for the big graph callbacks
            for (int i = 0 ; i < MaxCount.Length ; i++)
                MaxCount[i] = 0 ;

            // One zero slot per country, so the per-record loop can add by index.
            for (int i = 0 ; i < ByCountry.NbCountries ; i++)
                ValueMSPbyCountry.Add(0) ;

            {
                for (int thisGame = 0 ; thisGame < Data.SalesByGame.Length ; thisGame++)
                {
                    // A slot is added for every game, selected or not, so list index equals game
                    // index; unselected games stay 0.
                    ValueMSPbyGame.Add(0) ;

                    Point convRateNumDenom = Point.Zero;   // Per-game conv rate : num (sales) / denom (trials)

                    if (Games.Selected[thisGame])
                    {
                        List<DailySales> dailySalesThisGame = Data.SalesByGame[thisGame];

                        foreach (DailySales x in dailySalesThisGame)
                        {
                            if (TimeScale.IsSelected(x.Year, x.Month, x.Day))
                            {
                                // Only Value.Total is converted to currency; the per-game and
                                // per-country lists stay in MSP, which is why normalization
                                // divides by Total / MSP2Currency.
                                Totals.Value      .Total += (x.ValueMSP) * Currency.MSP2Currency;
                                Totals.SalesUnits .Total += x.Sales;
                                Totals.TrialsUnits.Total += x.Trials;

                                // A fresh zeroed date is built for each record; if the date
                                // already exists, the existing entry's index is returned and the
                                // new one is dropped.
                                int index = InsertIfNotPresent(new TimeFrame.Date() { SalesTrialsValuesByGame = new int[3, Data.Games.Length], Year = x.Year, Month = x.Month, Day = x.Day });

                                int trialsForMax = Math.Max(x.Trials, x.Sales); // This is wrong, but we want the graph to look nice so we assume trials = max(trials, sales)
                                AllDatesForTimeScale[index].SalesTrialsValuesByGame[1, thisGame] += x.Sales;
                                AllDatesForTimeScale[index].SalesTrialsValuesByGame[2, thisGame] += trialsForMax;
                                AllDatesForTimeScale[index].SalesTrialsValuesByGame[0, thisGame] += x.ValueMSP;

                                // The maxima are refreshed after each record, so they reflect the
                                // fully summed dates by the end.
                                MaxCount[1] = Math.Max(MaxCount[1], AllDatesForTimeScale[index].Max(1)) ;
                                MaxCount[2] = Math.Max(MaxCount[2], AllDatesForTimeScale[index].Max(2)) ;
                                MaxCount[0] = Math.Max(MaxCount[0], AllDatesForTimeScale[index].Max(0)) ;

                                ValueMSPbyGame[ValueMSPbyGame.Count - 1] += x.ValueMSP;

                                convRateNumDenom.X += x.Sales;
                                convRateNumDenom.Y += x.Trials;

                                for (int i = 0 ; i < ByCountry.NbCountries ; i++)
                                    ValueMSPbyCountry[i] += x.ValueMSPbyCountry[i] ;
                            }
                        }
                    }

                    // Sales over trials, with trials clamped to at least 1; for example, 5 sales
                    // and 20 trials give 0.25, and unselected games get 0.
                    ConvRateByGame.Add((float) convRateNumDenom.X / Math.Max(1, convRateNumDenom.Y));
                }
            }

            // Compute total and average per day
            // Also normalize Games % of ValueMSP
            {
                // Converts MSP sums to fractions of total MSP; for example, 200 out of 800 gives
                // 0.25. A zero or negative total sets every share to 0.
                for (int i =0 ; i < ValueMSPbyGame.Count ; i++)
                    if(Totals.Value.Total > 0)
                        ValueMSPbyGame[i] /= (Totals.Value.Total / Currency.MSP2Currency) ;
                       else
                    ValueMSPbyGame[i] = 0 ;

                for (int i =0 ; i < ValueMSPbyCountry.Count ; i++)
                    if(Totals.Value.Total > 0)
                        ValueMSPbyCountry[i] /= (Totals.Value.Total / Currency.MSP2Currency) ;
                       else
                    ValueMSPbyCountry[i] = 0 ;
            }

            Value.ComputeAverage() ;
            TrialsUnits.ComputeAverage();
            SalesUnits.ComputeAverage();

            // Stored as a percent; for example, 30 sales over 120 trials gives 25.
            ConvRate.Total = ((SalesUnits.Total / TrialsUnits.Total) * 100);
            // Marks the frame of this rebuild so other code can see that the data changed.
            DataChangeFrame = MelradexGame.CurrentFrame;
        }

        /// <summary>
        /// Per-date rows in ascending date order, each holding a [3, games] table.
        /// </summary>
        public static List<TimeFrame.Date> AllDatesForTimeScale = new List<TimeFrame.Date>();   // Filled by Rebuild(); 
        public static int DataChangeFrame = -1;       // Set to the current frame whenever the user 
                                                      // changes dates or selection that needs to change the graphs
        // Loop through stats, return index of a date
        // On exit AllDatesForTimeScale contain ALL sales dates for currently selected games, sorted by date
        private static int InsertIfNotPresent(TimeFrame.Date thisDate)
        {
            // Insertion keeps the list sorted: the new date goes before the first entry later than
            // it, or is appended; for example, inserting 5 into [3, 7] gives index 1.
            if (AllDatesForTimeScale.Count == 0)
            {
                AllDatesForTimeScale.Add(thisDate);
                return 0;
            }

            for (int i = 0 ; i < AllDatesForTimeScale.Count ; i++)
            {
                if (thisDate.Equals(AllDatesForTimeScale[i]))
                {
                    return i;
                }

                if (thisDate.IsEarlierThan(AllDatesForTimeScale[i]))
                {
                    AllDatesForTimeScale.Insert(i, thisDate);
                    return i;
                }
            }

            AllDatesForTimeScale.Add(thisDate);
            return AllDatesForTimeScale.Count - 1;
        }

        /// <summary>
        /// The header row is always drawn; the figure rows appear only when a game is selected.
        /// </summary>
        public static void Draw(bool anyGameSelected)
        {
            Labels.Draw();
            if (anyGameSelected)
            {
                Value.Draw();
                SalesUnits.Draw();
                TrialsUnits.Draw();
                ConvRate.Draw();
            }
        }
    }
}
