/*
 * Tracks which window of the loaded sales dates is shown: either a fixed span (all dates, or the
 * first or last 90, 30 or 7 entries) or one week, month, quarter or fiscal year, stepped through
 * with navigation buttons. Load builds the buttons, and ChangeTo and ChangePeriod react to button
 * codes by updating the shared static state (type, PeriodIndex, CurrentPeriod).
 * FindSuitableTimeFrame then turns that state into the inclusive index range
 * dateIndexMin..dateIndexMax within LoadSales.AllDates, skipping dates without any selected game.
 * IsSelected, Draw and PeriodName read that range, so FindSuitableTimeFrame has to run after each
 * change and before they are used.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SalesVizu
    {
    public class TimeScale
        {
        public enum Type
            {
            All = 0,
            First90D = 1,
            Last90D = 2,
            First30D = 3,
            Last30D = 4,
            First7D = 5,
            Last7D = 6,
            Year = 7,
            Quarter = 8,
            Month = 9,
            Week = 10,
            Custom = 11
            }
        /// <summary>
        /// Current mode; ChangeTo compares against it, so pressing the active mode's button again
        /// changes nothing.
        /// </summary>
        public static Type type = Type.All;

        public static void Load()
            {
            // Buttons are laid out in columns 120 wide: All alone, a 20-pixel gap, three columns
            // pairing a First button above its Last button, another 20-pixel gap, then Year over
            // Quarter and Month over Week.
            int buttonWidth = 120;
            Rectangle buttonRect = new Rectangle(15, BigGraph.Bottom + 5, buttonWidth, 40);
            new Button<String>("All", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeAll) { rect = buttonRect };
            buttonRect.Y += Buttons.Height;
            buttonRect.Y -= Buttons.Height;
            buttonRect.X += buttonRect.Width + 20;
            new Button<String>("First 90 Days", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeFirst90Days) { rect = buttonRect };
            buttonRect.Y += Buttons.Height;
            new Button<String>("Last 90 Days", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeLast90Days) { rect = buttonRect };
            buttonRect.Y -= Buttons.Height;
            buttonRect.X += buttonRect.Width;
            new Button<String>("First 30 Days", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeFirst30Days) { rect = buttonRect };
            buttonRect.Y += Buttons.Height;
            new Button<String>("Last 30 Days", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeLast30Days) { rect = buttonRect };
            buttonRect.Y -= Buttons.Height;
            buttonRect.X += buttonRect.Width;
            new Button<String>("First 7 Days", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeFirst7Days) { rect = buttonRect };
            buttonRect.Y += Buttons.Height;
            new Button<String>("Last 7 Days", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeLast7Days) { rect = buttonRect };

            buttonRect.X += (buttonWidth + 20);
            buttonRect.Y -= Buttons.Height;
            new Button<String>("Year", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeYear) { rect = buttonRect };
            buttonRect.Y += Buttons.Height;
            new Button<String>("Quarter", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeQuarter) { rect = buttonRect };
            buttonRect.Y -= Buttons.Height;
            buttonRect.X += buttonRect.Width;
            new Button<String>("Month", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeMonth) { rect = buttonRect };
            buttonRect.Y += Buttons.Height;
            new Button<String>("Week", buttonRect.Center, Buttons.PressOrRelease.Release, Buttons.Code.TimeWeek) { rect = buttonRect };

            // The four navigation buttons share the x used by Draw's text and sit on the vertical
            // center of the second button row.
            int centerChangePeriod = BigGraph.Left + BigGraph.Width * 3 / 4;
            // First and Previous go in the minus list and Next and Last in the plus list;
            // FindSuitableTimeFrame shows each list only when selected data exists before or after
            // the current range.
            ChangeTimePeriodMinusButtons.Add(new Button<Texture2D>(MelradexGame.Instance.Content.Load<Texture2D>("buttonFirst"), new Point(centerChangePeriod - 150, buttonRect.Center.Y),
                Buttons.PressOrRelease.Release, Buttons.Code.TimePeriodFirst));
            ChangeTimePeriodMinusButtons.Add(new Button<Texture2D>(MelradexGame.Instance.Content.Load<Texture2D>("buttonPrevious"), new Point(centerChangePeriod - 110, buttonRect.Center.Y),
                Buttons.PressOrRelease.Release, Buttons.Code.TimePeriodPrevious));
            buttonRect.X += buttonWidth + 20;
            ChangeTimePeriodPlusButtons.Add(new Button<Texture2D>(MelradexGame.Instance.Content.Load<Texture2D>("buttonNext"), new Point(centerChangePeriod + 110, buttonRect.Center.Y),
                Buttons.PressOrRelease.Release, Buttons.Code.TimePeriodNext));
            ChangeTimePeriodPlusButtons.Add(new Button<Texture2D>(MelradexGame.Instance.Content.Load<Texture2D>("buttonLast"), new Point(centerChangePeriod + 150, buttonRect.Center.Y),
                Buttons.PressOrRelease.Release, Buttons.Code.TimePeriodLast));

            // Hidden at start, since the default All mode has no period to step through.
            HideChangePeriodButtons();
            }

        /// <summary>
        /// Throws for any code that is not a time-mode button, the period-navigation codes
        /// included.
        /// </summary>
        public static Type ButtonCodeToType(Buttons.Code code)
            {
            switch (code)
                {
                case Buttons.Code.TimeAll: return Type.All;
                case Buttons.Code.TimeFirst90Days: return Type.First90D;
                case Buttons.Code.TimeLast90Days: return Type.Last90D;
                case Buttons.Code.TimeFirst30Days: return Type.First30D;
                case Buttons.Code.TimeFirst7Days: return Type.First7D;
                case Buttons.Code.TimeLast30Days: return Type.Last30D;
                case Buttons.Code.TimeLast7Days: return Type.Last7D;
                case Buttons.Code.TimeMonth: return Type.Month;
                case Buttons.Code.TimeQuarter: return Type.Quarter;
                case Buttons.Code.TimeWeek: return Type.Week;
                case Buttons.Code.TimeYear: return Type.Year;
                case Buttons.Code.TimeCustom: return Type.Custom;
                default: throw new ArgumentOutOfRangeException("code");
                }
            }

        /// <summary>
        /// Returns false, leaving the current period untouched, when the code names the mode
        /// already active.
        /// </summary>
        public static bool ChangeTo(Buttons.Code code)
            {
            Type newType = ButtonCodeToType(code);
            if (type == newType)
                return false;
            type = newType;
            // Fixed-span and Custom modes keep PeriodIndex null; the period modes set it to their
            // column in WeekMonthQuarterYear_ValuesOfDates, which is 0 for week, 1 for month, 2
            // for quarter and 3 for year.
            PeriodIndex = null;
            switch (type)
                {
                case Type.Week: PeriodIndex = 0; break;
                case Type.Month: PeriodIndex = 1; break;
                case Type.Quarter: PeriodIndex = 2; break;
                case Type.Year: PeriodIndex = 3; break;
                }
            // A new period mode starts at the period of the last loaded date; if that period has
            // no selected game, FindSuitableTimeFrame steps forward from there, which wraps to the
            // first period.
            if (PeriodIndex.HasValue)
                CurrentPeriod[PeriodIndex.Value] = LoadSales.WeekMonthQuarterYear_ValuesOfDates[LoadSales.AllDates.Count - 1][PeriodIndex.Value];
            return true;
            }

        /// <summary>
        /// Needs PeriodIndex set, so it only works in a period mode. First and Last return false
        /// when no date before dateIndexMin, or after dateIndexMax, holds a selected game;
        /// otherwise they jump to the first or last period overall.
        /// </summary>
        public static bool ChangePeriod(Buttons.Code code)
            {
            switch (code)
                {
                case Buttons.Code.TimePeriodLast:
                    for (int i = dateIndexMax + 1; i < LoadSales.AllDates.Count; i++)
                        {
                        if (LoadSales.AllDates[i].ContainsAnySelectedGame)
                            {
                            CurrentPeriod[PeriodIndex.Value] = LoadSales.WeekMonthQuarterYear_ValuesOfDates[LoadSales.AllDates.Count - 1][PeriodIndex.Value];
                            // If the last period itself has no selected game, the search then
                            // walks backward to the latest period that has one.
                            SearchTimeScaleSens = false;
                            return true;
                            }
                        }
                    return false;
                case Buttons.Code.TimePeriodFirst:
                    for (int i = dateIndexMin - 1; i >= 0;i--)
                        {
                        if (LoadSales.AllDates[i].ContainsAnySelectedGame)
                            {
                            CurrentPeriod[PeriodIndex.Value] = LoadSales.WeekMonthQuarterYear_ValuesOfDates[0][PeriodIndex.Value];
                            // Searching forward likewise lands on the earliest period that holds
                            // selected data.
                            SearchTimeScaleSens = true;
                            return true;
                            }
                        }
                    return false;
                case Buttons.Code.TimePeriodNext: return PeriodPlusOne(1);
                case Buttons.Code.TimePeriodPrevious: return PeriodPlusOne(-1);
                default: throw new ArgumentOutOfRangeException("code");
                }
            }

        /// <summary>
        /// Steps the current period by sens, wrapping over the periods from 0 to the last date's
        /// value. Example: a last value of 4 gives max 5; from 0 with sens -1, (0 - 1 + 5) % 5 = 4,
        /// and from 4 with +1, 10 % 5 = 0. It also records the direction, so empty periods keep
        /// being skipped the same way.
        /// </summary>
        static bool PeriodPlusOne(int sens)
            {
            int max = LoadSales.WeekMonthQuarterYear_ValuesOfDates[LoadSales.AllDates.Count - 1][PeriodIndex.Value]+1;
            CurrentPeriod[PeriodIndex.Value] = (CurrentPeriod[PeriodIndex.Value] + sens + max) % max;
            SearchTimeScaleSens = (sens > 0);
            return true;
            }

        /// <summary>
        /// Throws when the date is not in LoadSales.AllDates. Period modes compare the date's
        /// period column with the current period and do not look at the range; the other modes test
        /// dateIndexMin &lt;= index &lt;= dateIndexMax.
        /// </summary>
        public static bool IsSelected(int year, int month, int day)
            {
            int indexCurrent = FindDateIndex(year, month, day);
            switch (type)
                {
                case Type.Week: return (LoadSales.WeekMonthQuarterYear_ValuesOfDates[indexCurrent][0] == CurrentPeriod[0]);
                case Type.Month: return (LoadSales.WeekMonthQuarterYear_ValuesOfDates[indexCurrent][1] == CurrentPeriod[1]);
                case Type.Quarter: return (LoadSales.WeekMonthQuarterYear_ValuesOfDates[indexCurrent][2] == CurrentPeriod[2]);
                case Type.Year: return (LoadSales.WeekMonthQuarterYear_ValuesOfDates[indexCurrent][3] == CurrentPeriod[3]);
                default: return (indexCurrent >= dateIndexMin) && !(indexCurrent > dateIndexMax);
                }
            }

        /// <summary>
        /// Inclusive index range into LoadSales.AllDates for the shown window; both are -1 until
        /// FindSuitableTimeFrame first runs.
        /// </summary>
        static int dateIndexMin = -1;
        static int dateIndexMax = -1;

        /// <summary>
        /// Fixed spans count entries of AllDates, not calendar days: for First30D, if the earliest
        /// index holding a selected game is 12, the span ends at the latest such index no later
        /// than 12 + 29 = 41. The Last modes mirror this from the end, with the low end clamped at
        /// 0.
        /// </summary>
        public static void FindSuitableTimeFrame()
            {
            switch (type)
                {
                default: break;
                case Type.All:
                    dateIndexMin = EarliestDateAfter(0);
                    dateIndexMax = LatestDateBefore(LoadSales.AllDates.Count - 1);
                    HideChangePeriodButtons();
                    return;
                case Type.First90D:
                    dateIndexMin = EarliestDateAfter(0);
                    dateIndexMax = LatestDateBefore(dateIndexMin + 89);
                    HideChangePeriodButtons();
                    return;
                case Type.Last90D:
                    dateIndexMax = LatestDateBefore(LoadSales.AllDates.Count - 1);
                    dateIndexMin = EarliestDateAfter(dateIndexMax - 89);
                    HideChangePeriodButtons();
                    return;
                case Type.First7D:
                    dateIndexMin = EarliestDateAfter(0);
                    dateIndexMax = LatestDateBefore(dateIndexMin + 6);
                    HideChangePeriodButtons();
                    return;
                case Type.First30D:
                    dateIndexMin = EarliestDateAfter(0);
                    dateIndexMax = LatestDateBefore(dateIndexMin + 29);
                    HideChangePeriodButtons();
                    return;
                case Type.Last30D:
                    dateIndexMax = LatestDateBefore(LoadSales.AllDates.Count - 1);
                    dateIndexMin = EarliestDateAfter(dateIndexMax - 29);
                    HideChangePeriodButtons();
                    return;
                case Type.Last7D:
                    dateIndexMax = LatestDateBefore(LoadSales.AllDates.Count - 1);
                    dateIndexMin = EarliestDateAfter(dateIndexMax - 6);
                    HideChangePeriodButtons();
                    return;
                }

            // Only the minimum is reset, because it doubles as the found flag; the maximum is
            // rewritten every time the minimum gets set.
            dateIndexMin = -1;
            do
                {
                // Scans every date, so the minimum ends at the first and the maximum at the last
                // date of the current period that holds a selected game.
                for (int d = 0; d < LoadSales.AllDates.Count; d++)
                    if (LoadSales.WeekMonthQuarterYear_ValuesOfDates[d][PeriodIndex.Value] == CurrentPeriod[PeriodIndex.Value])
                        if (LoadSales.AllDates[d].ContainsAnySelectedGame)
                            {
                            if (dateIndexMin < 0)
                                dateIndexMin = d;
                            dateIndexMax = d;
                            }
                // Empty period: step one period in the search direction and scan again. The loop
                // ends only once some period holds a selected game.
                if (dateIndexMin < 0)
                    {
                    if (!SearchTimeScaleSens.HasValue)
                        SearchTimeScaleSens = true;          // If unset, then the first search was unsuccessful, and therefore we'll search in the increasing direction.
                    ChangePeriod(SearchTimeScaleSens.Value ? Buttons.Code.TimePeriodNext : Buttons.Code.TimePeriodPrevious);
                    }
                }
            while (dateIndexMin < 0);
            // Cleared so that after a later ChangeTo, which sets no direction, an empty period is
            // searched forward.
            SearchTimeScaleSens = null;
            // Minus buttons show only when selected data exists before dateIndexMin, and plus
            // buttons only when it exists after dateIndexMax.
            foreach (var b in ChangeTimePeriodMinusButtons)
                Buttons.ShowHideButton(b, AnyDataBeforeAfterPeriod(false));
            foreach (var b in ChangeTimePeriodPlusButtons)
                Buttons.ShowHideButton(b, AnyDataBeforeAfterPeriod(true));
            }

        static void HideChangePeriodButtons()
            {
            foreach (var b in ChangeTimePeriodPlusButtons)
                Buttons.ShowHideButton(b, false);
            foreach (var b in ChangeTimePeriodMinusButtons)
                Buttons.ShowHideButton(b, false);
            }

        /// <summary>
        /// true scans from dateIndexMax + 1 up to the last date, false from dateIndexMin - 1 down
        /// to 0; when the range already touches that end, the loop runs zero times and the result
        /// is false.
        /// </summary>
        public static bool AnyDataBeforeAfterPeriod(bool sens)
            {
            int start = sens ? (dateIndexMax + 1) : (dateIndexMin - 1);
            int end = sens ? (LoadSales.AllDates.Count - 1) : 0;
            for (int d = start; sens ? (d <= end) : (d >= end); d += (sens ? 1 : -1))
                if (LoadSales.AllDates[d].ContainsAnySelectedGame)
                    return true;
            return false;
            }

        /// <summary>
        /// Direction for skipping empty periods: true forward, false backward, null not yet chosen.
        /// </summary>
        private static bool? SearchTimeScaleSens = null;

        /// <summary>
        /// Returns the first index at or after start whose date holds a selected game; a negative
        /// start is clamped to 0.
        /// </summary>
        static int EarliestDateAfter(int start)
            {
            // Throws when no date from start on holds a selected game.
            for (int d = Math.Max(0, start); d < LoadSales.AllDates.Count; d++)
                if (LoadSales.AllDates[d].ContainsAnySelectedGame)
                    return d;
            throw new Exception();
            }

        /// <summary>
        /// Returns the last index at or before end whose date holds a selected game, with end
        /// clamped to the final date; throws when there is none.
        /// </summary>
        static int LatestDateBefore(int end)
            {
            for (int d = Math.Min(LoadSales.AllDates.Count - 1, end); d >= 0; d--)
                if (LoadSales.AllDates[d].ContainsAnySelectedGame)
                    return d;
            throw new Exception();
            }

        static bool[] PrevNextPossible = new bool[2];

        /// <summary>
        /// Linear search using a freshly built DateWithGames, relying on its Equals to match the
        /// day; throws when no loaded date matches.
        /// </summary>
        static int FindDateIndex(int year, int month, int day)
            {
            LoadSales.DateWithGames certain = new LoadSales.DateWithGames(year, month, day);
            for (int d = 0; d < LoadSales.AllDates.Count; d++)
                if (LoadSales.AllDates[d].Equals(certain))
                    return d;
            throw new Exception();
            }

        /// <summary>
        /// Needs FindSuitableTimeFrame to have run, since it indexes AllDates with dateIndexMin and
        /// dateIndexMax. Draws the day count and the range on one line and the period name one
        /// button height below, both three quarters across BigGraph.
        /// </summary>
        public static void Draw()
            {
            MelradexGame.DrawStringOutlined(
                Totals.AllDatesForTimeScale.Count.ToString("0") + " days between " + LoadSales.AllDates[dateIndexMin] + " and " + LoadSales.AllDates[dateIndexMax],
                MelradexGame.Instance.Font, new Vector2( BigGraph.Left + BigGraph.Width * 3 / 4, BigGraph.Bottom + 20 + Buttons.Height / 6), Color.White, 1, 1);
            MelradexGame.DrawStringOutlined(PeriodName,
                MelradexGame.Instance.Font, new Vector2( BigGraph.Left + BigGraph.Width * 3 / 4, BigGraph.Bottom + 20 + Buttons.Height * 7 / 6), Color.White, 1, 1);
            }

        static string PeriodName
            {
            get
                {
                // Names the period after the first date of the window; week values are shown
                // counting from 1.
                LoadSales.DateWithGames date = LoadSales.AllDates[dateIndexMin];
                switch (type)
                    {
                    case Type.Week: return "Week #" + (1 + LoadSales.WeekMonthQuarterYear_ValuesOfDates[dateIndexMin][0]);
                    case Type.Month: return (LoadSales.DateWithGames.MonthString(date.Month - 1) + " " + date.Year);
                    // Month 8 gives (8 - 1) / 3 + 1 = 3, so Q3; months count from 1 here, while
                    // MonthString takes a month counted from 0.
                    case Type.Quarter: return ("Q" + ((date.Month - 1) / 3 + 1) + " " + date.Year);
                    case Type.Year: return ("Fiscal Year " + date.FiscalYear);
                    default: return "";
                    }
                }
            }

        /// <summary>
        /// One slot per period column, indexed by PeriodIndex; -1 until ChangeTo enters that mode.
        /// </summary>
        static int[] CurrentPeriod = new int[] { -1,-1,-1,-1 };
        static int? PeriodIndex = null;
        public static List<Button<Texture2D>> ChangeTimePeriodPlusButtons = new List<Button<Texture2D>>();
        public static List<Button<Texture2D>> ChangeTimePeriodMinusButtons = new List<Button<Texture2D>>();

        }
    }
