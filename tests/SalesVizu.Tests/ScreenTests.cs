/*
 * Drives the running program through the same input path that clicks take and checks the
 * selections, date lists and totals each rebuild produces from the fixture's reports. Alpha's 11
 * dates (2/1, 2/2, eight March days, 10/1) and Zeta's 4 (1/30, 1/31, 2/1, 10/1) share 2/1 and
 * 10/1, giving 13 in all.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;
using static SalesVizu.Tests.ProgramFixture;

namespace SalesVizu.Tests
{
    /// <summary>
    /// Each view is reached the way a click reaches it; every test leaves all games, all dates,
    /// the value graph and dollars selected, as the program starts.
    /// </summary>
    [Collection("Program")]
    public class ScreenTests
    {
        /// <summary>
        /// Month/day strings of the dates the current game and time selection leave on the graph's
        /// scale, so the date tests can compare whole lists.
        /// </summary>
        static string[] Dates { get { return Totals.AllDatesForTimeScale.Select(d => d.Month + "/" + d.Day).ToArray(); } }

        [Fact]
        public void LeftClickTogglesAGameRightClickKeepsItAloneAllAndNone()
        {
            Button<string> zeta = Button(Buttons.GameCode(0));
            // A left click on a selected game deselects it, so only Alpha remains: it then holds
            // the whole value share and its 11 dates.
            Click(zeta);
            Assert.Equal(new[] { false, true }, Games.Selected);
            Assert.Equal(0f, Totals.ValueMSPbyGame[0]);
            Assert.Equal(1f, Totals.ValueMSPbyGame[1], 1e-4f);
            Assert.Equal(0f, Totals.ConvRateByGame[0]);
            Assert.Equal(11, Totals.AllDatesForTimeScale.Count);
            Assert.Equal(Color.Transparent, zeta.LabelColor);

            RightClick(zeta);
            Assert.Equal(new[] { true, false }, Games.Selected);
            Assert.Equal(new[] { 1f, 0f }, Totals.ValueMSPbyGame);

            Click(Button(Buttons.Code.GamesAll));
            Assert.Equal(new[] { true, true }, Games.Selected);
            Assert.Equal(13, Totals.AllDatesForTimeScale.Count);

            // Choosing no games starts no rebuild: the frame of the last data change stays the
            // same, and GamesAll afterwards restores the starting selection.
            int rebuilt = Totals.DataChangeFrame;
            Click(Button(Buttons.Code.GamesNone));
            Assert.False(Games.AnyGameSelected);
            Assert.False(LoadSales.Rebuilding);
            Assert.Equal(rebuilt, Totals.DataChangeFrame);
            Click(Button(Buttons.Code.GamesAll));
        }

        /// <summary>
        /// The graph was drawn after the last rebuild, and frames went on after it.
        /// </summary>
        static void GraphIsDrawn()
        {
            // CurrentFrame must move at least two past the draw frame, so the check also waits
            // until frames run on after the drawing.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => BigGraph.DrawOnFrame >= Totals.DataChangeFrame && MelradexGame.CurrentFrame > BigGraph.DrawOnFrame + 1, 10000));
        }

        [Fact]
        public void GraphButtonsSetTheTypeAndTheScaleMaximum()
        {
            // The busiest day is 2/1: 3 + 1 sales, 6 + 5 trials; the most valuable 10/1, 800 MSP.
            Click(Button(Buttons.Code.GraphSales));
            Assert.Equal(BigGraph.Type.Sales, BigGraph.type);
            // On 2/1 Zeta sells 3 and Alpha 1, giving the scale maximum of 4 for sales.
            Assert.Equal(4, Totals.MaxCount[(int)BigGraph.type]);
            // In March no day has more than one sale: the scale is drawn to 1.
            Click(Button(Buttons.Code.TimeMonth));
            // The minus button at index 1 steps back one month, from 10/1 to March.
            Click(TimeScale.ChangeTimePeriodMinusButtons[1]);
            Assert.Equal(1, Totals.MaxCount[(int)BigGraph.type]);
            GraphIsDrawn();
            Click(Button(Buttons.Code.TimeAll));

            Click(Button(Buttons.Code.GraphSalesTrials));
            Assert.Equal(BigGraph.Type.SalesAndUnsoldTrials, BigGraph.type);
            Assert.Equal(11, Totals.MaxCount[(int)BigGraph.type]);
            Click(Button(Buttons.Code.GraphValue));
            Assert.Equal(BigGraph.Type.ValueMSP, BigGraph.type);
            Assert.Equal(800, Totals.MaxCount[(int)BigGraph.type]);
            GraphIsDrawn();
        }

        [Fact]
        public void TimeRangesAndPeriodArrowsSelectTheirDates()
        {
            // Index 0 of each arrow pair jumps to the first period and index 1 steps one period;
            // each arrow is moved off screen (negative X) when it has nowhere to go.
            var first = TimeScale.ChangeTimePeriodMinusButtons[0];
            var previous = TimeScale.ChangeTimePeriodMinusButtons[1];
            var last = TimeScale.ChangeTimePeriodPlusButtons[1];

            Click(Button(Buttons.Code.TimeMonth));
            Assert.Equal(new[] { "10/1" }, Dates);
            Assert.True(previous.rect.X > 0 && first.rect.X > 0);
            Assert.True(last.rect.X < 0);

            Click(previous);
            Assert.Equal(new[] { "3/5", "3/6", "3/7", "3/8", "3/9", "3/10", "3/11", "3/12" }, Dates);
            Assert.True(last.rect.X > 0);

            Click(first);
            // The first month has only the two January dates; the February dates belong to a
            // separate month.
            Assert.Equal(new[] { "1/30", "1/31" }, Dates);
            Assert.True(first.rect.X < 0 && last.rect.X > 0);

            Click(last);
            Assert.Equal(new[] { "10/1" }, Dates);

            Click(Button(Buttons.Code.TimeLast7Days));
            // Last 7 days counts dates that have data, not calendar days, so 10/1 follows six
            // March dates.
            Assert.Equal(new[] { "3/7", "3/8", "3/9", "3/10", "3/11", "3/12", "10/1" }, Dates);
            Assert.True(first.rect.X < 0 && last.rect.X < 0);

            // Zeta's one trial on 10/1, the last date, is all it has in the last 7 days.
            RightClick(Button(Buttons.GameCode(0)));
            Assert.Equal(new[] { "10/1" }, Dates);
            Click(Button(Buttons.Code.GamesAll));

            Click(Button(Buttons.Code.TimeAll));
            Assert.Equal(13, Totals.AllDatesForTimeScale.Count);
        }

        /// <summary>
        /// Reads a private static field of Totals by name through reflection and takes the float
        /// fields Total and AvgDay of its value.
        /// </summary>
        static (float total, float avgDay) Line(string name)
        {
            object line = typeof(Totals).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return ((float)line.GetType().GetField("Total").GetValue(line), (float)line.GetType().GetField("AvgDay").GetValue(line));
        }

        [Fact]
        public void TotalsPanelSumsTheReportsOverTheirDays()
        {
            // 5120 MSP, 18 sales and 50 trials over 13 days with data.
            Assert.Equal(5120 * 0.008470013f, Line("Value").total, 3);
            Assert.Equal(5120 * 0.008470013f / 13, Line("Value").avgDay, 3);
            Assert.Equal((18f, 18f / 13), Line("SalesUnits"));
            Assert.Equal((50f, 50f / 13), Line("TrialsUnits"));
            // 18 sales over 50 trials gives a conversion of 36 percent.
            Assert.Equal(18f / 50 * 100, Line("ConvRate").total, 3);
        }
    }
}
