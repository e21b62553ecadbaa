/*
 * Exercises the option calculator through its public update methods and checks prices, Greeks and
 * implied volatilities against fixed figures. Each test builds a fresh calculator, sets the inputs
 * with an Update call or property setters, and then reads the O-prefixed outputs. Later Update
 * calls in a test change only some inputs and rely on the rest staying from the earlier calls. The
 * last tests cover the combined put-or-call outputs, cancelling a volatility solve from another
 * thread, change notification and cloning.
 */
using System.Collections.Generic;
using System.Threading;
using Xunit;
using Models = RENBEMEX.Zeus.Options.clsOptionCalculator.enumOtions;

namespace RENBEMEX.Zeus.Options.Tests
{
    /// <summary>
    /// The calculator as a caller uses it. Times to maturity are passed in days; the expected
    /// figures are closed-form values or figures from the literature.
    /// </summary>
    public class clsOptionCalculatorTests
    {
        /// <summary>
        /// 0.25 × 365 = 91.25 days, a quarter year.
        /// </summary>
        private const double dblQuarterDays = 0.25 * 365.0;
        /// <summary>
        /// 0.5 × 365 = 182.5 days.
        /// </summary>
        private const double dblHalfYearDays = 0.5 * 365.0;

        [Fact]
        public void BlackScholesPricesAndGreeksFollowBasicsPriceAndDividend()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(Models.BlackScholes, 60, 65, 0.08, dblQuarterDays, 0.30);

            // With no dividend the call and put deltas differ by exactly one: 0.3725 − (−0.6275) =
            // 1.
            Assert.Equal(2.1334, objCalculator.OCallPrice, 4);
            Assert.Equal(5.8463, objCalculator.OPutPrice, 4);
            Assert.Equal(0.3725, objCalculator.OCDelta, 4);
            Assert.Equal(-0.6275, objCalculator.OPDelta, 4);
            Assert.Equal(0.0420, objCalculator.OGamma, 4);
            // The expected Greeks are scaled as the calculator reports them: vega and both rhos
            // per percentage point (÷100) and both thetas per calendar day (÷365).
            Assert.Equal(11.3515 / 100, objCalculator.OVega, 5);
            Assert.Equal(-8.4282 / 365, objCalculator.OCTheta, 5);
            Assert.Equal(-3.3311 / 365, objCalculator.OPTheta, 5);
            Assert.Equal(5.0539 / 100, objCalculator.OCRho, 5);
            Assert.Equal(-10.8743 / 100, objCalculator.OPRho, 5);

            // Only spot and strike change here, so the rate, time, volatility and model from the
            // earlier call still apply.
            objCalculator.UpdatePrice(70, 65);
            Assert.Equal(7.9003, objCalculator.OCallPrice, 4);

            objCalculator.UpdatePrice(60, 65);
            // A 0.03 yield, passed as the first of three arguments, lowers the call from 2.1334
            // and raises the put from 5.8463.
            objCalculator.UpdateDividend(0.03, 0, 0);
            Assert.Equal(1.9706, objCalculator.OCallPrice, 4);
            Assert.Equal(6.1318, objCalculator.OPutPrice, 4);
        }

        [Fact]
        public void Black76PricesTheFuturesPut()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.StockPrice = 19;
            objCalculator.ExercisePrice = 19;
            objCalculator.InterestRate = 0.10;
            objCalculator.TimeToMaturity = 0.75 * 365;
            objCalculator.Volatility = 0.28;
            // Every input is set through a property first, and pricing under Black76 is then asked
            // for explicitly.
            objCalculator.PriceOptions(Models.Black76);

            Assert.Equal(1.7011, objCalculator.OPutPrice, 4);
        }

        [Fact]
        public void GarmanKohlhagenPricesWithTheForeignRate()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            // A spot of 1.56 against a strike of 1.60, a 0.06 domestic rate, half a year and 0.12
            // volatility. The 0.08 foreign rate is supplied afterwards.
            objCalculator.UpdateBasics(1.56, 1.60, 0.06, 0.5 * 365, 0.12);
            objCalculator.UpdateGarmanKohlhagen(0.08);

            Assert.Equal(0.0291, objCalculator.OCallPrice, 4);
        }

        [Fact]
        public void French84UsesTradingTimeForVolatility()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(60, 65, 0.08, dblQuarterDays, 0.30);

            // 63 / 252 = 0.25 matches 91.25 / 365 = 0.25, so the price equals the plain
            // Black-Scholes 2.1334.
            objCalculator.UpdateFrench84(91.25, 365, 63, 252);
            Assert.Equal(2.1334, objCalculator.OCallPrice, 4);

            // 60 / 252 ≈ 0.238 is less time for volatility to act than 0.25, so the call falls to
            // 2.0515.
            objCalculator.UpdateFrench84(91.25, 365, 60, 252);
            Assert.Equal(2.0515, objCalculator.OCallPrice, 4);
        }

        [Fact]
        public void MertonJumpDiffusionSumsOverJumps()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(45, 55, 0.10, dblQuarterDays, 0.25);

            objCalculator.UpdateMertonJumpDiffusion(0.25, 1);
            Assert.Equal(0.2386, objCalculator.OCallPrice, 4);

            // No jumps: Black-Scholes with the diffusion's share of the variance alone.
            objCalculator.UpdateMertonJumpDiffusion(0.25, 0);
            Assert.Equal(0.1170, objCalculator.OCallPrice, 4);
        }

        [Fact]
        public void UpdateVolatilityRecoversTheVolatilityThatPricedTheOption()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(Models.BlackScholes, 60, 65, 0.08, dblQuarterDays, 0.30);

            // The solve is fed back the prices just computed at 0.30, so both sides must land on
            // 0.30 again.
            objCalculator.UpdateVolatility(objCalculator.OCallPrice, objCalculator.OPutPrice);
            Assert.Equal(0.30, objCalculator.OImpliedVolCall, 6);
            Assert.Equal(0.30, objCalculator.OImpliedVolPut, 6);

            // No volatility reaches a zero call or a put worth more than its discounted strike.
            objCalculator.UpdateVolatility(0, 100);
            Assert.Equal(0, objCalculator.OImpliedVolCall);
            Assert.Equal(0, objCalculator.OImpliedVolPut);
        }

        [Fact]
        public void SetPutChoosesThePutSideOfTheCombinedOutputs()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.SetPut = true;
            objCalculator.UpdateBasics(Models.BlackScholes, 60, 65, 0.08, dblQuarterDays, 0.30);
            // The extra 0.5 moves the put's implied volatility away from the call's 0.30, so the
            // final assertion can tell which side fed OImpliedVol.
            objCalculator.UpdateVolatility(objCalculator.OCallPrice, objCalculator.OPutPrice + 0.5);

            Assert.Equal(objCalculator.OPutPrice, objCalculator.OPrice);
            Assert.Equal(objCalculator.OPDelta, objCalculator.ODelta);
            Assert.Equal(objCalculator.OPTheta, objCalculator.OTheta);
            Assert.Equal(objCalculator.OPRho, objCalculator.ORho);
            Assert.Equal(objCalculator.OImpliedVolPut, objCalculator.OImpliedVol);
            Assert.NotEqual(objCalculator.OImpliedVolCall, objCalculator.OImpliedVol);
        }

        [Fact]
        public void BinomialTreeIsEuropeanOrAmerican()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(Models.BlackScholes, 100, 100, 0.08, dblHalfYearDays, 0.25);

            // Put-call parity checks the European pair: 9.0376 − 5.1166 = 3.921 = 100 −
            // 100·e^(−0.04).
            objCalculator.UpdateBinomial(0, 500);
            Assert.Equal(9.0376, objCalculator.OCallPrice, 4);
            Assert.Equal(5.1166, objCalculator.OPutPrice, 4);
            // At 500 steps the European tree is within two decimals of 5.1201, the value the
            // American tests later use as a lower bound.
            Assert.Equal(5.1201, objCalculator.OPutPrice, 2);

            objCalculator.UpdateBinomial(1, 500);
            // Without a dividend the American call keeps the European value. The American put
            // rises to 5.5209.
            Assert.Equal(9.0376, objCalculator.OCallPrice, 4);
            Assert.Equal(5.5209, objCalculator.OPutPrice, 4);

            // A tree the library cannot build reaches the caller instead of leaving the last prices.
            Assert.ThrowsAny<System.Exception>(() => objCalculator.UpdateBinomial(1, -1));
        }

        /// <summary>
        /// Both approximations are priced from the same inputs as the binomial test, under the
        /// model passed as the parameter.
        /// </summary>
        [Theory]
        [InlineData(Models.BaroneAdesiWhaley, 5.5238)]
        [InlineData(Models.BjerksundStensland, 5.4231)]
        public void AmericanApproximationsPriceTheEarlyExercisePremium(Models enModel, double dblPut)
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(Models.BlackScholes, 100, 100, 0.08, dblHalfYearDays, 0.25);
            objCalculator.PriceOptions(enModel);

            // No dividend: early exercise of the call is never worth it.
            Assert.Equal(9.0412, objCalculator.OCallPrice, 4);
            Assert.Equal(dblPut, objCalculator.OPutPrice, 4);
            // Each approximated American put must be worth more than the 5.1201 European put.
            Assert.True(objCalculator.OPutPrice > 5.1201);
        }

        [Fact]
        public void RollGeskeWhaleyPricesTheCallWithACashDividend()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(80, 82, 0.06, 0.3333 * 365, 0.30);

            // Under this model the calculator prices only the call, so the put stays at zero.
            objCalculator.UpdateDividend(Models.RollGeskeWhaley, 0, 4, dblQuarterDays);
            Assert.Equal(4.3859, objCalculator.OCallPrice, 4);
            Assert.Equal(0, objCalculator.OPutPrice);

            objCalculator.UpdateDividend(0, 0, dblQuarterDays);
            // With the dividend removed, 5.3475 is the Black-Scholes call for spot 80, strike 82,
            // rate 0.06, a third of a year and volatility 0.30.
            Assert.Equal(5.3475, objCalculator.OCallPrice, 4);

            // The market price stays as given and the solve finds the volatility that priced it.
            objCalculator.UpdateBasics(80, 82, 0.06, 0.3333 * 365, 0.35);
            // This call price is taken at volatility 0.35. The inputs are then reset to 0.30 so
            // that the solve has to move back to 0.35.
            double dblMarketCall = objCalculator.OCallPrice;
            objCalculator.UpdateBasics(80, 82, 0.06, 0.3333 * 365, 0.30);
            objCalculator.UpdateVolatility(dblMarketCall, 0);
            // CallPrice is the market price given to the solve and is not overwritten by the model
            // price.
            Assert.Equal(dblMarketCall, objCalculator.CallPrice);
            Assert.Equal(0.35, objCalculator.OImpliedVolCall, 6);
        }

        [Fact]
        public void UpdateVolatilitySolvesAnAmericanModel()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            // The model is set by this UpdateBasics overload, so the later solve prices with
            // Barone-Adesi-Whaley.
            objCalculator.UpdateBasics(Models.BaroneAdesiWhaley, 100, 100, 0.08, dblHalfYearDays, 0.25);

            objCalculator.UpdateVolatility(objCalculator.OCallPrice, objCalculator.OPutPrice);
            Assert.Equal(0.25, objCalculator.OImpliedVolCall, 6);
            Assert.Equal(0.25, objCalculator.OImpliedVolPut, 6);
        }

        [Fact]
        public void AbortStopsABinomialSolveAndLeavesThePutVolatilityAtZero()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(Models.BlackScholes, 100, 100, 0.08, dblHalfYearDays, 0.25);
            objCalculator.UpdateBinomial(1, 50);
            // At 50 steps the solve completes, which shows that a zero put volatility below comes
            // from the abort and not from the inputs.
            objCalculator.UpdateVolatility(9.0, 5.5);
            Assert.NotEqual(0, objCalculator.OImpliedVolPut);

            // 5000 steps make the solve slow enough to be cut short.
            objCalculator.BinSteps = 5000;
            Thread objSolver = new Thread(() => objCalculator.UpdateVolatility(9.0, 5.5));
            objSolver.Start();
            // Join waits at most 10 ms. Abort is called again after each wait until the solving
            // thread ends.
            while (!objSolver.Join(10))
                objCalculator.Abort();
            Assert.Equal(0, objCalculator.OImpliedVolCall);
            Assert.Equal(0, objCalculator.OImpliedVolPut);
        }

        [Fact]
        public void PropertyChangedNamesEachOutput()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            List<string> lstNames = new List<string>();
            objCalculator.PropertyChanged += (objSender, objArgs) => lstNames.Add(objArgs.PropertyName);

            objCalculator.UpdateBasics(Models.BlackScholes, 60, 65, 0.08, dblQuarterDays, 0.30);
            objCalculator.UpdateVolatility(2, 5);
            objCalculator.BinSteps = 100;

            // xUnit's Subset takes the larger set first: each listed name must have been raised at
            // least once, and other names may appear too. The HashSet removes repeated events.
            Assert.Subset(new HashSet<string>(lstNames), new HashSet<string>
            {
                "BinSteps",
                "OCallPrice", "OPutPrice", "OCDelta", "OPDelta", "OCTheta", "OPTheta", "OCRho", "OPRho",
                "OGamma", "OVega", "ODelta", "OTheta", "ORho", "OPrice",
                "OImpliedVolCall", "OImpliedVolPut", "OImpliedVol"
            });
        }

        [Fact]
        public void CloneCopiesTheStateAndLeavesTheOriginalAlone()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();
            objCalculator.UpdateBasics(Models.BlackScholes, 60, 65, 0.08, dblQuarterDays, 0.30);
            int intOriginalEvents = 0;
            // The handler is attached only to the original and only after it has been priced, so
            // it counts just the events raised later.
            objCalculator.PropertyChanged += (objSender, objArgs) => intOriginalEvents++;

            clsOptionCalculator objClone = objCalculator.Clone();
            // Before any change the clone reports the original's prices.
            Assert.Equal(objCalculator.OCallPrice, objClone.OCallPrice);
            // The clone keeps the model and the remaining inputs, so repricing at 60/65 reproduces
            // 2.1334.
            objClone.UpdatePrice(60, 65);
            Assert.Equal(2.1334, objClone.OCallPrice, 4);

            objClone.UpdatePrice(70, 65);
            Assert.Equal(7.9003, objClone.OCallPrice, 4);
            Assert.Equal(60, objCalculator.StockPrice);
            Assert.Equal(2.1334, objCalculator.OCallPrice, 4);
            // Zero events show that the clone's updates do not reach handlers subscribed to the
            // original.
            Assert.Equal(0, intOriginalEvents);
        }
    }
}
