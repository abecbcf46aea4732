/*
 * Loads sales CSV files into per-game daily sales lists and a sorted list of all dates, then hands
 * recomputation to a background thread. LoadCB is the entry point. It starts the worker threads,
 * waits for settings, and moves incoming files into the data directory. It then builds the game
 * list from each game's earliest file, loads the visual parts, reads every file and triggers the
 * first rebuild. Game indices come from the order of Data.Games, so BuildGameList must run before
 * ReadSalesData.
 */
using System.Collections.Generic;
using System.Linq;
using S = System.IO;
using System;
using Threading;
using System.Threading;

namespace SalesVizu
{
	public class LoadSales
	{
		/// <summary>
		/// PieChart.PreDraw skips redrawing while this is true; it is set before signalling the
		/// compute thread and cleared there after Totals.Rebuild.
		/// </summary>
		public static bool Rebuilding = false;

		//ValueOf: 0:Week  1:Month  2:Quarter  3:Year
		public static int[][] WeekMonthQuarterYear_ValuesOfDates;

		/// <summary>
		/// Matches names with two underscores and exactly four characters before .csv;
		/// ParseFileName relies on that split into name, month and year.
		/// </summary>
		public static readonly string pattern = "*_*_????.csv";

		/// <summary>
		/// InsertDate keeps this in ascending date order with no duplicates; its indices are the
		/// rows of WeekMonthQuarterYear_ValuesOfDates.
		/// </summary>
		public static List<DateWithGames> AllDates = new List<DateWithGames>();
		public struct DateWithGames
		{
			public readonly int Year, Month, Day;
			/// <summary>
			/// Months 10 to 12 count toward the next year, so November 2015 has FiscalYear 2016
			/// while September 2015 has 2015.
			/// </summary>
			public int FiscalYear{get{return Year + (Month > 9 ? 1 : 0);}}
			public DateWithGames(int Y, int M, int D)
			{
				Year = Y;
				Month = M;
				Day = D;
				GamesWithAnyActivity = new List<int>();
			}
			/// <summary>
			/// Compares only the date and ignores the game lists, so InsertDate can find an
			/// existing entry for the same day.
			/// </summary>
			public override bool Equals(object obj)
			{
				DateWithGames other = (DateWithGames)obj;
				return other.Year == Year && other.Month == Month && other.Day == Day;
			}
			public bool IsEarlierThan(DateWithGames other)
			{
				return Year < other.Year
					|| (Year == other.Year && Month < other.Month)
					|| (Year == other.Year && Month == other.Month && Day < other.Day);
			}
			/// <summary>
			/// This is a shared list reference, so adding through a copy of the struct, as
			/// InsertDate does with AllDates[i], changes the stored entry.
			/// </summary>
			public List<int> GamesWithAnyActivity;
			public bool ContainsAnySelectedGame{get{foreach(int i in GamesWithAnyActivity) if(Games.Selected[i])return true; return false;}}

			public override string ToString()
			{
				// Day 22 of month 3 in 2016 gives "22nd March 2016"; Month is one-based, hence the
				// minus one for MonthString.
				return Day.ToString("0") + DaySuffix(Day) + MonthString(Month-1) + " " + Year.ToString("0");
			}
			private static string DaySuffix(int day)
			{
				// 11, 12 and 13 take "th" even though their last digit is 1, 2 or 3.
				if ((day % 10) == 1 && day != 11)
					return "st ";
				if ((day % 10) == 2 && day != 12)
					return "nd ";
				if ((day % 10) == 3 && day != 13)
					return "rd ";
				return "th ";
			}
			/// <summary>
			/// month is zero-based here; anything outside 0 to 11 gives an empty string.
			/// </summary>
			public static string MonthString(int month)
			{
				switch(month)
				{
					case 0:  return "January";
					case 1:  return "February";
					case 2:  return "March";
					case 3:  return "April";
					case 4:  return "May";
					case 5:  return "June";
					case 6:  return "July";
					case 7:  return "August";
					case 8:  return "September";
					case 9:  return "October";
					case 10: return "November";
					case 11: return "December";
					default: return "";
				}
			}
		}

		public static ManagedThread computeThread;
		public static ManagedThread fetchRatesThread;

		public static void LoadCB()
		{
			fetchRatesThread = new ManagedThread();
			fetchRatesThread.AddTask(new ThreadTask(Currency.FetchRates));

			computeEvent = new AutoResetEvent(false);
			computeThread = new ManagedThread();
			computeThread.AddTask(new ThreadTask(computeCallback));

			// Spins until settings are ready, because the directories used next come from
			// Settings.
			while(!Settings.Success)
			{}

			MoveNewFiles();
			Buttons.Load();
			BuildGameList();
			PieChart.Load();
			Game1.Load();
			ConvRates.Load();
			BigGraph.Load();
			TimeScale.Load();
			// This is set before the sales data is read, so it marks content and layout loading as
			// done, not the data.
			MelradexGame.ContentLoadFinished = true;
			ReadSalesData();
			Rebuild();
		}

		public static void Rebuild()
		{
			Utils.DebugOut("REBUILD start");
			Rebuilding = true;
			// The AutoResetEvent releases the compute thread once; several Set calls before it
			// wakes lead to a single Totals.Rebuild.
			computeEvent.Set();
		}

		private static AutoResetEvent computeEvent;
		private static void computeCallback()
		{
			// Runs for the life of the thread, with one Totals.Rebuild per signal.
			while(true){
				computeEvent.WaitOne();
				Totals.Rebuild();
				Utils.DebugOut("REBUILD end");
				Rebuilding = false;
			}
		}

		private static void MoveNewFiles()
		{
			try{
				// ToList takes the file list before any copy or delete changes the directory; an
				// exception on one file is logged and leaves the remaining files in place.
				foreach(string f in S.Directory.EnumerateFiles(Settings.IncomingDir, pattern).ToList())
				{
					string destpath=S.Path.Combine(Settings.DataDir, S.Path.GetFileName(f));
					// Copy overwrites a file of the same name in the data directory before the
					// source is deleted, so a re-sent file replaces the old one.
					S.File.Copy(f, destpath, true);
					S.File.Delete(f);
				}
			}
			catch(Exception ex)
			{
				Utils.DebugOut(ex);
			}
		}

		private static void BuildGameList()
		{
			// Holds one entry per game name, with the earliest date among that game's files.
			List<GameWithDate> earliestFiles = new List<GameWithDate>();
			List<string> toReadFiles = S.Directory.EnumerateFiles(Settings.DataDir, pattern).ToList();
			foreach(string f in toReadFiles)
				CheckIfEarliest(ParseFileName(f), earliestFiles);

			List<GameWithDate> ordered = new List<GameWithDate>();
			int maxNameLength = 0;
			foreach(GameWithDate g in earliestFiles)
			{
				int index = 0;
				// Counts entries dated strictly earlier than g, so g goes after them and before
				// any with the same date; the list ends up sorted by first date, and that order
				// fixes each game's index and colour.
				for(int i=0;i<ordered.Count;++i)
					if(ordered[i].Year < g.Year
						|| (ordered[i].Year == g.Year && ordered[i].Month < g.Month)
						|| (ordered[i].Year == g.Year && ordered[i].Month == g.Month && ordered[i].Day < g.Day))
							index++;
				ordered.Insert(index, g);
				maxNameLength = Math.Max(maxNameLength, g.GameName.Length);
			}
			Data.Games = ordered.ToArray();
			Data.MaxGameNameLength = maxNameLength;
			Games.Load();
		}

		private static GameWithDate ParseFileName(string fileName)
		{
			string[] parts=S.Path.GetFileName(fileName).Split('_');
			GameWithDate ret=new GameWithDate();
			ret.GameName = parts[0];
			ret.Month = int.Parse(parts[1]);
			// For a name like X_07_2016.csv the parts are X, 07 and 2016.csv, giving month 7 and
			// year 2016.
			ret.Year = int.Parse(parts[2].Substring(0,4));
			using S.StreamReader sr = new S.StreamReader(fileName);
			string str = sr.ReadToEnd();
			string[] lines = str.Split('\n');
			// Takes the second-to-last piece of the split, which is the last line when the file
			// ends with a newline; the day comes from its first column, read as month/day/year.
			string lastLine=lines[lines.Length-2];
			parts = lastLine.Split(',');
			string dates=parts[0];
			parts = dates.Split('/');
			ret.Day = int.Parse(parts[1]);
			sr.Close();
			return ret;
		}

		private static void CheckIfEarliest(GameWithDate game, List<GameWithDate> earliestFiles)
		{
			foreach(GameWithDate earliestGames in earliestFiles)
			{
				if(game.GameName == earliestGames.GameName)
				{
					if(game.Year < earliestGames.Year
						|| (game.Year == earliestGames.Year && game.Month < earliestGames.Month)
						|| (game.Year == earliestGames.Year && game.Month == earliestGames.Month && game.Day < earliestGames.Day))
					{
						// GameWithDate is a class, so these writes change the entry held in
						// earliestFiles.
						earliestGames.Year = game.Year;
						earliestGames.Month = game.Month;
						earliestGames.Day = game.Day;
					}
					return;
				}
			}
			earliestFiles.Add(game);
		}

		private static void ReadSalesData()
		{
			// One list per game, created when a file for that game is first met.
			Data.SalesByGame = new List<DailySales>[Data.Games.Length];

			List<string> srcDataFiles = S.Directory.EnumerateFiles(Settings.DataDir, pattern).ToList();
			foreach(string file in srcDataFiles)
			{
				GameWithDate gameDate = ParseFileName(file);
				int gameIndex = FindGameIndex(gameDate.GameName);

				if(Data.SalesByGame[gameIndex] == null)
					Data.SalesByGame[gameIndex] = new List<DailySales>();

				S.StreamReader reader = new S.StreamReader(file);
				//ignore header line
				reader.ReadLine();
				while(!reader.EndOfStream)
				{
					string line = reader.ReadLine();
					string[] parts = line.Split(',');
					// Quotes become spaces rather than being removed; int.Parse accepts the
					// surrounding whitespace, and the country name is trimmed. The columns used
					// are date, country, unit value and count.
					string date = parts[0].Replace('"', ' ');

					InsertSales(Data.SalesByGame[gameIndex], date,
						int.Parse(parts[2].Replace('"', ' ')),
						int.Parse(parts[3].Replace('"', ' ')),
						parts[1].Replace('"', ' ').Trim()
					);

					InsertDate(date, gameIndex);
				}
				reader.Close();
			}

			// Row d holds the week, month, quarter and fiscal-year index of AllDates[d], counted
			// from 0 at the first date; each index rises by one when that period differs from the
			// previous date's.
			WeekMonthQuarterYear_ValuesOfDates = new int[AllDates.Count][];
			WeekMonthQuarterYear_ValuesOfDates[0] = new int[]{0, 0, 0, 0};
			for(int d=1; d < AllDates.Count; ++d)
			{
				WeekMonthQuarterYear_ValuesOfDates[d] = new int[]{-1, -1, -1, -1};

				int dayOfWeek_prevDate = (int)new System.DateTime(AllDates[d-1].Year, AllDates[d-1].Month, AllDates[d-1].Day).DayOfWeek;
				int dayOfWeek_thisDate = (int)new System.DateTime(AllDates[d].Year, AllDates[d].Month, AllDates[d].Day).DayOfWeek;
				// Shifts DayOfWeek so Monday is 0 and Sunday is 6. The week index rises whenever
				// the weekday does not increase, for example Sunday (6) followed by Monday (0).
				dayOfWeek_prevDate = (dayOfWeek_prevDate+6)%7;
				dayOfWeek_thisDate = (dayOfWeek_thisDate+6)%7;

				//Weeks (for 52-week graphs): Find next *same* day-of-week, and increment
				WeekMonthQuarterYear_ValuesOfDates[d][0] = (dayOfWeek_thisDate > dayOfWeek_prevDate) ? WeekMonthQuarterYear_ValuesOfDates[d-1][0] : WeekMonthQuarterYear_ValuesOfDates[d-1][0]+1;

				//Coincidentally, these calculations happen to work for months, quarters and fiscal years...
				WeekMonthQuarterYear_ValuesOfDates[d][1] = (AllDates[d-1].Month == AllDates[d].Month) ?
					WeekMonthQuarterYear_ValuesOfDates[d-1][1] : WeekMonthQuarterYear_ValuesOfDates[d-1][1]+1;
				// Calendar quarters: months 1 to 3 give 0 and months 4 to 6 give 1, so going from
				// March to April increments the index.
				WeekMonthQuarterYear_ValuesOfDates[d][2] = ((AllDates[d-1].Month-1) / 3 == (AllDates[d].Month-1) / 3) ?
					WeekMonthQuarterYear_ValuesOfDates[d-1][2] : WeekMonthQuarterYear_ValuesOfDates[d-1][2]+1;
				WeekMonthQuarterYear_ValuesOfDates[d][3] = (AllDates[d-1].FiscalYear == AllDates[d].FiscalYear) ?
					WeekMonthQuarterYear_ValuesOfDates[d-1][3] : WeekMonthQuarterYear_ValuesOfDates[d-1][3]+1;
			}
		}

		private static void InsertDate(string dateString, int gameIndex)
		{
			string[] dateStringParts = dateString.Split('/');
			// The date string is month/day/year, so parts 2, 0 and 1 map to year, month and day.
			DateWithGames date = new DateWithGames(int.Parse(dateStringParts[2]), int.Parse(dateStringParts[0]), int.Parse(dateStringParts[1]));
			date.GamesWithAnyActivity.Add(gameIndex);
			// An equal date only gains the game index if it is missing; otherwise the new date
			// goes before the first later one, or at the end.
			for(int i=0; i<AllDates.Count; ++i)
			{
				if(AllDates[i].Equals(date))
				{
					if(!AllDates[i].GamesWithAnyActivity.Contains(gameIndex))
						AllDates[i].GamesWithAnyActivity.Add(gameIndex);
					return;
				}
				if(date.IsEarlierThan(AllDates[i]))
				{
					AllDates.Insert(i, date);
					return;
				}
			}
			AllDates.Add(date);
		}

		private static void InsertSales(List<DailySales> dailySalesForThisGame, string date, int value, int count, string countryName)
		{
			string[] dateParts = date.Split('/');
			DailySales thisDay = new DailySales();
			thisDay.Year = int.Parse(dateParts[2]);
			thisDay.Day = int.Parse(dateParts[1]);
			thisDay.Month = int.Parse(dateParts[0]);
			thisDay.Trials = 0;
			thisDay.Sales = 0;
			thisDay.ValueMSP = 0;
			// A positive unit value marks paid units worth count times value; a zero or negative
			// value counts the units as trials.
			if(value > 0)
			{
				thisDay.Sales = count;
				thisDay.ValueMSP = (count * value);
			}
			else
			{
				thisDay.Trials = count;
			}

			// index points at the same day if it is present, else at where the day belongs in the
			// sorted list.
			int index = FindDailySaleIndex(dailySalesForThisGame, thisDay.Year, thisDay.Month, thisDay.Day);
			DailySales whatIsThere = (index <= dailySalesForThisGame.Count - 1) ? dailySalesForThisGame[index] : null;

			int country = ByCountry.CountryIndex(countryName);
			if(whatIsThere != null && whatIsThere.Year == thisDay.Year && whatIsThere.Month == thisDay.Month && whatIsThere.Day == thisDay.Day)
			{
				//only combine Trials with Sales if both Trials&Sales appear in the same country
				int   trialsIfAny = whatIsThere.TrialsByCountry[country];
				int   trialsToAdd = thisDay.Trials;
				// Example: 3 trials already there and 5 arriving. Then 3 are paired, the existing
				// Sales gains 3, ValueMSP and the country value gain 240, and its trials drop by 3
				// before the 5 new trials are added.
				if(trialsIfAny > 0 && trialsToAdd > 0)
				{
					bool existingIsSmaller = trialsIfAny < trialsToAdd;
					int pairedCount = existingIsSmaller ? trialsIfAny : trialsToAdd;
					int pairedValue = pairedCount * 80;
					(existingIsSmaller?whatIsThere:thisDay).Sales += pairedCount;
					(existingIsSmaller?whatIsThere:thisDay).ValueMSP += pairedValue;
					if(existingIsSmaller)
						whatIsThere.ValueMSPbyCountry[country] += pairedValue;//done after the above
					(existingIsSmaller?whatIsThere:thisDay).Trials -= pairedCount;
					if(existingIsSmaller)
						whatIsThere.TrialsByCountry[country] -= pairedCount;
				}

				// The incoming row, possibly changed by pairing, is merged into the existing day
				// totals and the per-country arrays.
				whatIsThere.Sales += thisDay.Sales;
				whatIsThere.Trials += thisDay.Trials;
				whatIsThere.ValueMSP += thisDay.ValueMSP;
				whatIsThere.TrialsByCountry[country] += thisDay.Trials;
				whatIsThere.ValueMSPbyCountry[country] += thisDay.ValueMSP;
			}
			else
			{
				// A new day gets fresh per-country arrays sized by ByCountry.NbCountries, filled
				// only for this row's country.
				thisDay.ValueMSPbyCountry = new int[ByCountry.NbCountries];
				thisDay.ValueMSPbyCountry[country] = thisDay.ValueMSP;
				thisDay.TrialsByCountry = new int[ByCountry.NbCountries];
				thisDay.TrialsByCountry[country] = thisDay.Trials;

				dailySalesForThisGame.Insert(index, thisDay);
			}
		}

		/// <summary>
		/// Returns the matching day's index or the first later one, and Count when every entry is
		/// earlier.
		/// </summary>
		private static int FindDailySaleIndex(List<DailySales> dailySales, int year, int month, int day)
		{
			for(int i=0; i<dailySales.Count; ++i)
			{
				DailySales thisDaily = dailySales[i];
				if(thisDaily.Year == year && thisDaily.Month == month && thisDaily.Day == day)
					return i;
				if(thisDaily.Year > year
					|| (thisDaily.Year == year && thisDaily.Month > month)
					|| (thisDaily.Year == year && thisDaily.Month == month && thisDaily.Day > day))
					return i;
			}
			return dailySales.Count;
		}

		/// <summary>
		/// Linear search by exact name; an unknown name throws.
		/// </summary>
		private static int FindGameIndex(string gameName)
		{
			for(int i=0;i<Data.Games.Length;++i)
			{
				if(Data.Games[i].GameName == gameName)
					return i;
			}
			throw new Exception();
		}
	}
}
