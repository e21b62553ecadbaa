/*
 * Prices one at-the-money call and put under three models with a single calculator object,
 * printing each model's values and greeks, then backs implied volatilities out of two market
 * prices. The model updates pass only their own extra parameters, so they lean on the inputs
 * UpdateBasics already gave the object, which is why UpdateBasics runs first.
 */
using System;
using RENBEMEX.Zeus.Options;

namespace RENBEMEX.Zeus.Options.Example
{
    /// <summary>
    /// Prices a call and put under three models, then solves implied volatilities from market prices
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            clsOptionCalculator objCalculator = new clsOptionCalculator();

            // S 100, X 100, r 8%, 182.5 days to maturity, volatility 25%
            objCalculator.UpdateBasics(clsOptionCalculator.enumOtions.BlackScholes, 100, 100, 0.08, 182.5, 0.25);
            Print("Black-Scholes", objCalculator);

            objCalculator.UpdateGarmanKohlhagen(0.05);
            Print("Garman-Kohlhagen, foreign rate 5%", objCalculator);

            objCalculator.UpdateMertonJumpDiffusion(0.25, 1);
            Print("Merton jump diffusion, gamma 0.25, lambda 1", objCalculator);

            objCalculator.UpdateVolatility(clsOptionCalculator.enumOtions.BlackScholes, 9.50, 5.00);
            Console.WriteLine("Black-Scholes implied volatility of a 9.50 call: {0:F4}, of a 5.00 put: {1:F4}",
                objCalculator.OImpliedVolCall, objCalculator.OImpliedVolPut);
        }

        /// <summary>
        /// Computes nothing itself: it only reads the outputs left by the last update, and prints
        /// gamma and vega once because they have no separate call and put values.
        /// </summary>
        private static void Print(string pstrModel, clsOptionCalculator pobjCalculator)
        {
            Console.WriteLine(pstrModel);
            Console.WriteLine("  call {0:F4}  delta {1:F4}  theta/day {2:F4}  rho {3:F4}",
                pobjCalculator.OCallPrice, pobjCalculator.OCDelta, pobjCalculator.OCTheta, pobjCalculator.OCRho);
            Console.WriteLine("  put  {0:F4}  delta {1:F4}  theta/day {2:F4}  rho {3:F4}",
                pobjCalculator.OPutPrice, pobjCalculator.OPDelta, pobjCalculator.OPTheta, pobjCalculator.OPRho);
            Console.WriteLine("  gamma {0:F4}  vega {1:F4}", pobjCalculator.OGamma, pobjCalculator.OVega);
        }
    }
}
