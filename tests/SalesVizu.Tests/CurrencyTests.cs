using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static SalesVizu.Tests.ProgramFixture;

namespace SalesVizu.Tests
{
    [Collection("Program")]
    public class CurrencyTests
    {
        [Fact]
        public void FetchedRatesShowTheCurrencyButtonsAndTheEuroButtonConvertsValues()
        {
            Assert.True(SpinWait.SpinUntil(() => Button(Buttons.Code.CurrencyPounds).rect.X > 0 && Button(Buttons.Code.CurrencyEuros).rect.X > 0, 30000));
            Assert.Equal(0.7333f, Currency.DollarsToEUR);
            Assert.Equal(0.6505f, Currency.DollarsToGBP);
            // A fetch that prints more than a pipe holds, with its output hidden, still ends.
            Assert.True(Task.Run(() => MelradexGame.LaunchSystemCommand("seq", "100000", true, true)).Wait(10000));

            Click(Button(Buttons.Code.CurrencyEuros));
            Assert.Equal("€", Currency.Symbol);
            Assert.Equal(0.008470013f * 0.7333f, Currency.MSP2Currency);
            OnGameThread(() => Buttons.Callback(Buttons.Code.CurrencyDollars));
            WaitForRebuild();

            // Without a rate its button hides again, and dollars with it when no rate is left.
            float eur = Currency.DollarsToEUR, gbp = Currency.DollarsToGBP;
            Currency.DollarsToEUR = Currency.DollarsToGBP = 0;
            Assert.True(SpinWait.SpinUntil(() => Button(Buttons.Code.CurrencyDollars).rect.X < 0 && Button(Buttons.Code.CurrencyEuros).rect.X < 0, 10000));
            Currency.DollarsToEUR = eur;
            Currency.DollarsToGBP = gbp;
            Assert.True(SpinWait.SpinUntil(() => Button(Buttons.Code.CurrencyDollars).rect.X > 0, 10000));
        }
    }
}
