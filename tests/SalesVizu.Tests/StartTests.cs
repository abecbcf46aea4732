/*
 * Checks the state the fixture's single program run reaches once it has started: the window size,
 * the incoming report moved into the data folder, the order of games, date periods, trial rows
 * merged into sales, and the pie shares and labels.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace SalesVizu.Tests
{
    [Collection("Program")]
    public class StartTests
    {
        readonly ProgramFixture program;
        public StartTests(ProgramFixture program) { this.program = program; }

        [Fact]
        public void WindowIsAsWideAsTheSettingAndDrawsIntoTheFixedTarget()
        {
            Assert.Equal(1600, MelradexGame.Instance.GraphicsDevice.PresentationParameters.BackBufferWidth);
            Assert.Equal(1900, Game1.RenderMain.Width);
            Assert.Equal(1050, Game1.RenderMain.Height);
        }

        [Fact]
        public void IncomingReportIsMovedIntoDataDir()
        {
            // The March report is written only to IncomingDir, so its presence in DataDir shows
            // the program moved it.
            Assert.True(File.Exists(Path.Combine(program.DataDir, "Alpha_03_2012.csv")));
            Assert.Empty(Directory.GetFiles(program.IncomingDir));
        }

        [Fact]
        public void GamesAreListedByEarliestReportWithBareNames()
        {
            // Zeta comes first because its earliest report is from January, though Alpha sorts
            // first by name.
            Assert.Equal(new[] { "Zeta", "Alpha" }, Data.Games.Select(g => g.GameName));
            Assert.Contains(Buttons.AllStringButtons, b => b.label == "<02> Alpha");
        }

        [Fact]
        public void DatesCarryTheirWeekMonthQuarterAndFiscalYear()
        {
            Assert.Equal(13, LoadSales.AllDates.Count);
            Assert.Equal("30th January 2012", LoadSales.AllDates[0].ToString());
            // 3/12/2012 is a Monday: third week, third month; 10/1/2012 opens Q4 and fiscal 2013.
            Assert.Equal(new[] { 2, 2, 0, 0 }, LoadSales.WeekMonthQuarterYear_ValuesOfDates[11]);
            Assert.Equal(new[] { 3, 3, 1, 1 }, LoadSales.WeekMonthQuarterYear_ValuesOfDates[12]);
        }

        [Fact]
        public void TwoTrialRowsOfOneCountryAndDayMergeIntoASale()
        {
            // Index 1 of Zeta's days is 1/31: one merged German sale at 80 MSP plus one UK sale at
            // 240 make 2 sales worth 320, and the 4 German trials remain.
            DailySales day = Data.SalesByGame[0][1];
            int germany = ByCountry.CountryIndex("Germany");
            Assert.Equal((2012, 1, 31), (day.Year, day.Month, day.Day));
            Assert.Equal((2, 4, 320), (day.Sales, day.Trials, day.ValueMSP));
            Assert.Equal((4, 80), (day.TrialsByCountry[germany], day.ValueMSPbyCountry[germany]));
        }

        [Fact]
        public void PiesAndConversionRatesFollowTheReports()
        {
            Assert.Equal(new[] { 720f / 5120, 4400f / 5120 }, Totals.ValueMSPbyGame.ToArray(), (a, b) => System.Math.Abs(a - b) < 1e-4);
            // Canada's 800 comes only from Alpha's two sales, since Zeta's Canadian row is a
            // trial; Spain has no rows.
            foreach (var (country, msp) in new[] { ("United States", 400), ("Germany", 80), ("United Kingdom", 240), ("France", 400), ("Japan", 3200), ("Canada", 800), ("Spain", 0) })
                Assert.Equal(msp / 5120f, Totals.ValueMSPbyCountry[ByCountry.CountryIndex(country)], 1e-4f);
            Assert.Equal(new[] { 7f / 21, 11f / 29 }, Totals.ConvRateByGame.ToArray(), (a, b) => System.Math.Abs(a - b) < 1e-4);
            // USA's 400 of 5120 MSP is 7.8125 percent, and Alpha's 4400 is 85.9375 percent, shown
            // to one decimal.
            Assert.Equal("USA 7.8%", ByCountry.LabelOf(0));
            Assert.Equal("<02> 85.9%", ByGame.LabelOf(1));
        }
    }
}
