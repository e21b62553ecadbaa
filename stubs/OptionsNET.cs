// OptionsNET: a small working replacement of the COM pricing library that clsOptionCalculator calls,
// which cannot be had here. It holds only the members the calculator calls, and each computes its
// result from its arguments. Times are in years (French 84 alone takes day counts), rates, yields and
// volatilities are decimals per year, and modelType 0 is a stock paying the yield Dividend, so the
// cost of carry is r - Dividend. Theta is per year as time passes, vega per 1.00 of volatility and
// rho per 1.00 of the interest rate.
using System;

namespace RENBEMEX.Zeus.Options
{
    /// <summary>
    /// Option values, greeks and implied volatilities, in place of the COM pricing library
    /// </summary>
    public class OptionsNET
    {
        /// <summary>
        /// One model's value of one option as a function of stock price, time, rate and volatility
        /// </summary>
        private delegate double ValueFunction(double pdblS, double pdblT, double pdblR, double pdblV);

        private volatile bool blnAbort = false;   // set by Abort, cleared when the next search starts

        /// <summary>
        /// Stops the running implied volatility search, which then returns 0
        /// </summary>
        public void Abort()
        {
            blnAbort = true;
        }

        // ---------------------------------------------------------------- Black-Scholes
        public double BSCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend)
        {
            return BSValue(true, pdblExercisePrice, pdblDividend)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BSPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend)
        {
            return BSValue(false, pdblExercisePrice, pdblDividend)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BSDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            pdblCallDelta = Delta(BSValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutDelta = Delta(BSValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BSTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            pdblCallTheta = Theta(BSValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutTheta = Theta(BSValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BSGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(BSValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BSVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, ref double pdblCallVega)
        {
            pdblCallVega = Vega(BSValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BSRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, ref double pdblCallRho, ref double pdblPutRho)
        {
            pdblCallRho = Rho(BSValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(BSValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BSImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BSValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double BSImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, double pdblPutPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BSValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// Black-Scholes on a stock paying the yield q: cost of carry r - q
        /// </summary>
        private static ValueFunction BSValue(bool pblnCall, double pdblX, double pdblQ)
        {
            return (pdblS, pdblT, pdblR, pdblV) => GBS(pblnCall, pdblS, pdblX, pdblT, pdblR, pdblR - pdblQ, pdblV);
        }

        // ---------------------------------------------------------------- Black 76
        public double BLCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility)
        {
            return BLValue(true, pdblExercisePrice)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BLPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility)
        {
            return BLValue(false, pdblExercisePrice)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BLDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            pdblCallDelta = Delta(BLValue(true, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutDelta = Delta(BLValue(false, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BLTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            pdblCallTheta = Theta(BLValue(true, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutTheta = Theta(BLValue(false, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BLGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(BLValue(true, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BLVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, ref double pdblCallVega)
        {
            pdblCallVega = Vega(BLValue(true, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BLRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, ref double pdblCallRho, ref double pdblPutRho)
        {
            pdblCallRho = Rho(BLValue(true, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(BLValue(false, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BLImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BLValue(true, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double BLImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblPutPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BLValue(false, pdblExercisePrice), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// Black 76 on a futures price: cost of carry 0
        /// </summary>
        private static ValueFunction BLValue(bool pblnCall, double pdblX)
        {
            return (pdblS, pdblT, pdblR, pdblV) => GBS(pblnCall, pdblS, pdblX, pdblT, pdblR, 0.0, pdblV);
        }

        // ---------------------------------------------------------------- Garman-Kohlhagen
        public double GKCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblForeignRate)
        {
            return GKValue(true, pdblExercisePrice, pdblForeignRate)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double GKPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblForeignRate)
        {
            return GKValue(false, pdblExercisePrice, pdblForeignRate)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void GKDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblForeignRate, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            pdblCallDelta = Delta(GKValue(true, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutDelta = Delta(GKValue(false, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void GKTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblForeignRate, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            pdblCallTheta = Theta(GKValue(true, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutTheta = Theta(GKValue(false, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void GKGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblForeignRate, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(GKValue(true, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void GKVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblForeignRate, ref double pdblCallVega)
        {
            pdblCallVega = Vega(GKValue(true, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void GKRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblForeignRate, ref double pdblCallRho, ref double pdblPutRho)
        {
            pdblCallRho = Rho(GKValue(true, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(GKValue(false, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double GKImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblForeignRate, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(GKValue(true, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double GKImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblForeignRate, double pdblPutPrice, int pintMaxIter)
        {
            return ImpliedVolatility(GKValue(false, pdblExercisePrice, pdblForeignRate), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// Garman-Kohlhagen on a currency: cost of carry r - rf
        /// </summary>
        private static ValueFunction GKValue(bool pblnCall, double pdblX, double pdblRf)
        {
            return (pdblS, pdblT, pdblR, pdblV) => GBS(pblnCall, pdblS, pdblX, pdblT, pdblR, pdblR - pdblRf, pdblV);
        }

        // ---------------------------------------------------------------- French 84
        public double FR84CallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblVolatility, double pdblDividend)
        {
            return FR84Value(true, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear)(pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
        }

        public double FR84PutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblVolatility, double pdblDividend)
        {
            return FR84Value(false, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear)(pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
        }

        public void FR84Delta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblVolatility, double pdblDividend, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            pdblCallDelta = Delta(FR84Value(true, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
            pdblPutDelta = Delta(FR84Value(false, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
        }

        public void FR84Theta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblVolatility, double pdblDividend, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            pdblCallTheta = Theta(FR84Value(true, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
            pdblPutTheta = Theta(FR84Value(false, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
        }

        public void FR84Gamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblVolatility, double pdblDividend, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(FR84Value(true, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
        }

        public void FR84Vega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblVolatility, double pdblDividend, ref double pdblCallVega)
        {
            pdblCallVega = Vega(FR84Value(true, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
        }

        public void FR84Rho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblVolatility, double pdblDividend, ref double pdblCallRho, ref double pdblPutRho)
        {
            pdblCallRho = Rho(FR84Value(true, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(FR84Value(false, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblVolatility);
        }

        public double FR84ImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblDividend, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(FR84Value(true, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double FR84ImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear, double pdblDividend, double pdblPutPrice, int pintMaxIter)
        {
            return ImpliedVolatility(FR84Value(false, pdblExercisePrice, pdblDividend, pdblCalDaysMaturity, pdblCalDaysYear, pdblTradingDaysMaturity, pdblTradingDaysYear), pdblStockPrice, pdblCalDaysMaturity / pdblCalDaysYear, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// French 84: calendar time T for the rates and trading time t for the volatility, which is
        /// Black-Scholes with the volatility sigma * sqrt(t / T). Trading time keeps its share of
        /// calendar time as time passes.
        /// </summary>
        private static ValueFunction FR84Value(bool pblnCall, double pdblX, double pdblQ, double pdblCalDaysMaturity, double pdblCalDaysYear, double pdblTradingDaysMaturity, double pdblTradingDaysYear)
        {
            double dblTradingShare = (pdblTradingDaysMaturity / pdblTradingDaysYear) / (pdblCalDaysMaturity / pdblCalDaysYear);
            return (pdblS, pdblT, pdblR, pdblV) => GBS(pblnCall, pdblS, pdblX, pdblT, pdblR, pdblR - pdblQ, pdblV * Math.Sqrt(dblTradingShare));
        }

        // ---------------------------------------------------------------- Merton jump diffusion
        public double MJDCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblGammaJ, double pdblLambda)
        {
            return MJDValue(true, pdblExercisePrice, pdblGammaJ, pdblLambda)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double MJDPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblGammaJ, double pdblLambda)
        {
            return MJDValue(false, pdblExercisePrice, pdblGammaJ, pdblLambda)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void MJDDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblGammaJ, double pdblLambda, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            pdblCallDelta = Delta(MJDValue(true, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutDelta = Delta(MJDValue(false, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void MJDTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblGammaJ, double pdblLambda, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            pdblCallTheta = Theta(MJDValue(true, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutTheta = Theta(MJDValue(false, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void MJDGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblGammaJ, double pdblLambda, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(MJDValue(true, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void MJDVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblGammaJ, double pdblLambda, ref double pdblCallVega)
        {
            pdblCallVega = Vega(MJDValue(true, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void MJDRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblGammaJ, double pdblLambda, ref double pdblCallRho, ref double pdblPutRho)
        {
            pdblCallRho = Rho(MJDValue(true, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(MJDValue(false, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double MJDImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblCallPrice, double pdblGammaJ, double pdblLambda, int pintMaxIter)
        {
            return ImpliedVolatility(MJDValue(true, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double MJDImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblPutPrice, double pdblGammaJ, double pdblLambda, int pintMaxIter)
        {
            return ImpliedVolatility(MJDValue(false, pdblExercisePrice, pdblGammaJ, pdblLambda), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// Merton (1976) jump diffusion: the Poisson-weighted sum of Black-Scholes values (cost of
        /// carry r) with volatility sqrt(z^2 + delta^2 i / T) after i jumps, until the weights vanish
        /// </summary>
        private static ValueFunction MJDValue(bool pblnCall, double pdblX, double pdblGammaJ, double pdblLambda)
        {
            return (pdblS, pdblT, pdblR, pdblV) =>
            {
                double dblDelta2 = pdblGammaJ * pdblV * pdblV / pdblLambda;
                double dblZ2 = pdblV * pdblV * (1.0 - pdblGammaJ);
                double dblWeight = Math.Exp(-pdblLambda * pdblT);
                double dblValue = 0.0;
                for (int intJumps = 0; ; intJumps++)
                {
                    double dblJumpVariance = intJumps == 0 ? 0.0 : dblDelta2 * intJumps / pdblT;
                    dblValue += dblWeight * GBS(pblnCall, pdblS, pdblX, pdblT, pdblR, pdblR, Math.Sqrt(dblZ2 + dblJumpVariance));
                    dblWeight *= pdblLambda * pdblT / (intJumps + 1);
                    if (intJumps >= pdblLambda * pdblT && dblWeight < 1e-16)
                        return dblValue;
                }
            };
        }

        // ---------------------------------------------------------------- Binomial (Cox-Ross-Rubinstein)
        public void BinPriceGreeks(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, int pintSteps, int pintFlagEurAm, ref double pdblCallPrice, ref double pdblPutPrice, ref double pdblCallDelta, ref double pdblPutDelta, ref double pdblCallTheta, ref double pdblPutTheta, ref double pdblCallGamma, bool pblnGammaSwitch, ref double pdblCallVega, bool pblnVegaSwitch, ref double pdblCallRho, ref double pdblPutRho)
        {
            double dblCallGamma, dblPutGamma;
            pdblCallPrice = BinTree(true, pdblStockPrice, pdblExercisePrice, pdblTimeToMaturity, pdblInterestRate, pdblInterestRate - pdblDividend, pdblVolatility, pintSteps, pintFlagEurAm, false, out pdblCallDelta, out dblCallGamma, out pdblCallTheta);
            pdblPutPrice = BinTree(false, pdblStockPrice, pdblExercisePrice, pdblTimeToMaturity, pdblInterestRate, pdblInterestRate - pdblDividend, pdblVolatility, pintSteps, pintFlagEurAm, false, out pdblPutDelta, out dblPutGamma, out pdblPutTheta);
            if (pblnGammaSwitch)
                pdblCallGamma = dblCallGamma;
            ValueFunction fnCallValue = BinValue(true, pdblExercisePrice, pdblDividend, pintSteps, pintFlagEurAm, false);
            if (pblnVegaSwitch)
                pdblCallVega = Vega(fnCallValue, pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblCallRho = Rho(fnCallValue, pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(BinValue(false, pdblExercisePrice, pdblDividend, pintSteps, pintFlagEurAm, false), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BinPriceGreeksDiv(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, ref double[] pdblDividendAmountArr, ref double[] pdblDividendTimeArr, int pintModelType, double pdblForeignRate, int pintSteps, int pintFlagEurAm, ref double pdblCallPrice, ref double pdblPutPrice, ref double pdblCallDelta, ref double pdblPutDelta, ref double pdblCallTheta, ref double pdblPutTheta, ref double pdblCallGamma, bool pblnGammaSwitch, ref double pdblCallVega, bool pblnVegaSwitch, ref double pdblCallRho, ref double pdblPutRho)
        {
            // The present value of the cash dividends comes off the stock price
            double dblStockPrice = pdblStockPrice;
            for (int intI = 0; pdblDividendAmountArr != null && intI < pdblDividendAmountArr.Length; intI++)
                dblStockPrice -= pdblDividendAmountArr[intI] * Math.Exp(-pdblInterestRate * pdblDividendTimeArr[intI]);
            BinPriceGreeks(dblStockPrice, pdblExercisePrice, pdblInterestRate, pdblTimeToMaturity, pdblVolatility, pdblDividend, pintModelType, pdblForeignRate, pintSteps, pintFlagEurAm,
                ref pdblCallPrice, ref pdblPutPrice, ref pdblCallDelta, ref pdblPutDelta, ref pdblCallTheta, ref pdblPutTheta, ref pdblCallGamma, pblnGammaSwitch, ref pdblCallVega, pblnVegaSwitch, ref pdblCallRho, ref pdblPutRho);
        }

        public double BinCallImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, int pintSteps, int pintFlagEurAm, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BinValue(true, pdblExercisePrice, pdblDividend, pintSteps, pintFlagEurAm, true), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double BinPutImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, int pintSteps, int pintFlagEurAm, double pdblPutPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BinValue(false, pdblExercisePrice, pdblDividend, pintSteps, pintFlagEurAm, true), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// The binomial tree's value alone, on a stock paying the yield q
        /// </summary>
        private ValueFunction BinValue(bool pblnCall, double pdblX, double pdblQ, int pintSteps, int pintFlagEurAm, bool pblnAbortable)
        {
            double dblDelta, dblGamma, dblTheta;
            return (pdblS, pdblT, pdblR, pdblV) => BinTree(pblnCall, pdblS, pdblX, pdblT, pdblR, pdblR - pdblQ, pdblV, pintSteps, pintFlagEurAm, pblnAbortable, out dblDelta, out dblGamma, out dblTheta);
        }

        /// <summary>
        /// Cox-Ross-Rubinstein tree with cost of carry b, exercised at expiry only (flag 0) or at every
        /// node (flag 1). Delta, gamma and theta come from the tree's first nodes. An abortable tree
        /// stops and returns 0 once Abort is called.
        /// </summary>
        private double BinTree(bool pblnCall, double pdblS, double pdblX, double pdblT, double pdblR, double pdblB, double pdblV, int pintSteps, int pintFlagEurAm, bool pblnAbortable,
            out double pdblDelta, out double pdblGamma, out double pdblTheta)
        {
            double dblDt = pdblT / pintSteps;
            double dblUp = Math.Exp(pdblV * Math.Sqrt(dblDt)), dblDown = 1.0 / dblUp;
            double dblP = (Math.Exp(pdblB * dblDt) - dblDown) / (dblUp - dblDown);
            double dblDiscount = Math.Exp(-pdblR * dblDt);
            double dblSign = pblnCall ? 1.0 : -1.0;
            double[] dblValues = new double[pintSteps + 1];
            double[] dblStepTwo = new double[3], dblStepOne = new double[2];
            pdblDelta = pdblGamma = pdblTheta = 0.0;

            for (int intNode = 0; intNode <= pintSteps; intNode++)
                dblValues[intNode] = Math.Max(0.0, dblSign * (pdblS * Math.Pow(dblUp, 2 * intNode - pintSteps) - pdblX));
            for (int intStep = pintSteps - 1; intStep >= 0; intStep--)
            {
                if (pblnAbortable && blnAbort)
                    return 0.0;
                for (int intNode = 0; intNode <= intStep; intNode++)
                {
                    dblValues[intNode] = dblDiscount * (dblP * dblValues[intNode + 1] + (1.0 - dblP) * dblValues[intNode]);
                    if (pintFlagEurAm == 1)
                        dblValues[intNode] = Math.Max(dblValues[intNode], dblSign * (pdblS * Math.Pow(dblUp, 2 * intNode - intStep) - pdblX));
                }
                if (intStep == 2)
                    Array.Copy(dblValues, dblStepTwo, 3);
                if (intStep == 1)
                    Array.Copy(dblValues, dblStepOne, 2);
            }

            pdblDelta = (dblStepOne[1] - dblStepOne[0]) / (pdblS * dblUp - pdblS * dblDown);
            pdblGamma = ((dblStepTwo[2] - dblStepTwo[1]) / (pdblS * dblUp * dblUp - pdblS) - (dblStepTwo[1] - dblStepTwo[0]) / (pdblS - pdblS * dblDown * dblDown))
                / (0.5 * (pdblS * dblUp * dblUp - pdblS * dblDown * dblDown));
            pdblTheta = (dblStepTwo[1] - dblValues[0]) / (2.0 * dblDt);
            return dblValues[0];
        }

        // ---------------------------------------------------------------- Barone-Adesi-Whaley
        public double BAWCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            return BAWValue(true, pdblExercisePrice, pdblDividend)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BAWPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            return BAWValue(false, pdblExercisePrice, pdblDividend)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BAWDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            pdblCallDelta = Delta(BAWValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutDelta = Delta(BAWValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BAWTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            pdblCallTheta = Theta(BAWValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutTheta = Theta(BAWValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BAWGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(BAWValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BAWVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallVega)
        {
            pdblCallVega = Vega(BAWValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BAWRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallRho, ref double pdblPutRho)
        {
            pdblCallRho = Rho(BAWValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(BAWValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BAWImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BAWValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double BAWImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblPutPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BAWValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// Barone-Adesi and Whaley (1987) quadratic approximation on a stock paying the yield q
        /// </summary>
        private static ValueFunction BAWValue(bool pblnCall, double pdblX, double pdblQ)
        {
            return (pdblS, pdblT, pdblR, pdblV) => BAW(pblnCall, pdblS, pdblX, pdblT, pdblR, pdblR - pdblQ, pdblV);
        }

        /// <summary>
        /// American call (phi 1) or put (phi -1) by the quadratic approximation: the European value
        /// plus the early exercise premium A (S / S*)^q up to the critical price S*, found by Newton
        /// iteration, and the exercise value past it. A call with b >= r is the European call.
        /// </summary>
        private static double BAW(bool pblnCall, double pdblS, double pdblX, double pdblT, double pdblR, double pdblB, double pdblV)
        {
            if (pblnCall && pdblB >= pdblR)
                return GBS(true, pdblS, pdblX, pdblT, pdblR, pdblB, pdblV);
            double dblPhi = pblnCall ? 1.0 : -1.0;
            double dblVolTime = pdblV * Math.Sqrt(pdblT);
            double dblCarry = Math.Exp((pdblB - pdblR) * pdblT);
            double dblN = 2.0 * pdblB / (pdblV * pdblV);
            double dblK = 2.0 * pdblR / (pdblV * pdblV * (1.0 - Math.Exp(-pdblR * pdblT)));
            double dblQ = (-(dblN - 1.0) + dblPhi * Math.Sqrt((dblN - 1.0) * (dblN - 1.0) + 4.0 * dblK)) / 2.0;

            // Seed: the critical price of the perpetual option, pulled towards X for short maturities
            // and for low volatilities
            double dblQInfinite = (-(dblN - 1.0) + dblPhi * Math.Sqrt((dblN - 1.0) * (dblN - 1.0) + 8.0 * pdblR / (pdblV * pdblV))) / 2.0;
            double dblSInfinite = pdblX / (1.0 - 1.0 / dblQInfinite);
            double dblH = Math.Min(0.0, -(pdblB * pdblT + dblPhi * 2.0 * dblVolTime) * pdblX / (dblSInfinite - pdblX));
            double dblCritical = pdblX + (dblSInfinite - pdblX) * (1.0 - Math.Exp(dblH));

            // Newton on phi (S* - X) = V(S*) + phi (1 - e^((b-r)T) N(phi d1)) S* / q
            double dblD1 = 0.0;
            for (int intIter = 0; intIter < 100; intIter++)
            {
                dblD1 = (Math.Log(dblCritical / pdblX) + (pdblB + pdblV * pdblV / 2.0) * pdblT) / dblVolTime;
                double dblRight = GBS(pblnCall, dblCritical, pdblX, pdblT, pdblR, pdblB, pdblV) + dblPhi * (1.0 - dblCarry * CND(dblPhi * dblD1)) * dblCritical / dblQ;
                double dblSlope = dblPhi * dblCarry * CND(dblPhi * dblD1) * (1.0 - 1.0 / dblQ) + (dblPhi - dblCarry * ND(dblD1) / dblVolTime) / dblQ;
                double dblError = dblPhi * (dblCritical - pdblX) - dblRight;
                if (Math.Abs(dblError) < 1e-10 * pdblX)
                    break;
                dblCritical -= dblError / (dblPhi - dblSlope);
            }

            if (dblPhi * (dblCritical - pdblS) <= 0.0)
                return dblPhi * (pdblS - pdblX);
            double dblA = dblPhi * (dblCritical / dblQ) * (1.0 - dblCarry * CND(dblPhi * dblD1));
            return GBS(pblnCall, pdblS, pdblX, pdblT, pdblR, pdblB, pdblV) + dblA * Math.Pow(pdblS / dblCritical, dblQ);
        }

        // ---------------------------------------------------------------- Bjerksund-Stensland
        public double BJECallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            return BJEValue(true, pdblExercisePrice, pdblDividend)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BJEPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            return BJEValue(false, pdblExercisePrice, pdblDividend)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BJEDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            pdblCallDelta = Delta(BJEValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutDelta = Delta(BJEValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BJETheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            pdblCallTheta = Theta(BJEValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutTheta = Theta(BJEValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BJEGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(BJEValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BJEVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallVega)
        {
            pdblCallVega = Vega(BJEValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void BJERho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallRho, ref double pdblPutRho)
        {
            pdblCallRho = Rho(BJEValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
            pdblPutRho = Rho(BJEValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double BJEImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BJEValue(true, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        public double BJEImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblPutPrice, int pintMaxIter)
        {
            return ImpliedVolatility(BJEValue(false, pdblExercisePrice, pdblDividend), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblPutPrice, pintMaxIter);
        }

        /// <summary>
        /// Bjerksund and Stensland (1993) on a stock paying the yield q; the put through
        /// P(S, X, T, r, b, sigma) = C(X, S, T, r - b, -b, sigma)
        /// </summary>
        private static ValueFunction BJEValue(bool pblnCall, double pdblX, double pdblQ)
        {
            return (pdblS, pdblT, pdblR, pdblV) => pblnCall
                ? BJECall(pdblS, pdblX, pdblT, pdblR, pdblR - pdblQ, pdblV)
                : BJECall(pdblX, pdblS, pdblT, pdblQ, -(pdblR - pdblQ), pdblV);
        }

        /// <summary>
        /// Bjerksund-Stensland (1993) American call with a flat exercise boundary I
        /// </summary>
        private static double BJECall(double pdblS, double pdblX, double pdblT, double pdblR, double pdblB, double pdblV)
        {
            if (pdblB >= pdblR)
                return GBS(true, pdblS, pdblX, pdblT, pdblR, pdblB, pdblV);
            double dblV2 = pdblV * pdblV;
            double dblBeta = (0.5 - pdblB / dblV2) + Math.Sqrt(Math.Pow(pdblB / dblV2 - 0.5, 2.0) + 2.0 * pdblR / dblV2);
            double dblBInfinity = dblBeta / (dblBeta - 1.0) * pdblX;
            double dblB0 = Math.Max(pdblX, pdblR / (pdblR - pdblB) * pdblX);
            double dblHt = -(pdblB * pdblT + 2.0 * pdblV * Math.Sqrt(pdblT)) * dblB0 / (dblBInfinity - dblB0);
            double dblI = dblB0 + (dblBInfinity - dblB0) * (1.0 - Math.Exp(dblHt));
            if (pdblS >= dblI)
                return pdblS - pdblX;
            double dblAlpha = (dblI - pdblX) * Math.Pow(dblI, -dblBeta);
            return dblAlpha * Math.Pow(pdblS, dblBeta)
                - dblAlpha * BJEPhi(pdblS, pdblT, dblBeta, dblI, dblI, pdblR, pdblB, pdblV)
                + BJEPhi(pdblS, pdblT, 1.0, dblI, dblI, pdblR, pdblB, pdblV)
                - BJEPhi(pdblS, pdblT, 1.0, pdblX, dblI, pdblR, pdblB, pdblV)
                - pdblX * BJEPhi(pdblS, pdblT, 0.0, dblI, dblI, pdblR, pdblB, pdblV)
                + pdblX * BJEPhi(pdblS, pdblT, 0.0, pdblX, dblI, pdblR, pdblB, pdblV);
        }

        /// <summary>
        /// The function phi(S, T, gamma, H, I) of the Bjerksund-Stensland approximation
        /// </summary>
        private static double BJEPhi(double pdblS, double pdblT, double pdblGamma, double pdblH, double pdblI, double pdblR, double pdblB, double pdblV)
        {
            double dblVolTime = pdblV * Math.Sqrt(pdblT);
            double dblLambda = (-pdblR + pdblGamma * pdblB + 0.5 * pdblGamma * (pdblGamma - 1.0) * pdblV * pdblV) * pdblT;
            double dblD = -(Math.Log(pdblS / pdblH) + (pdblB + (pdblGamma - 0.5) * pdblV * pdblV) * pdblT) / dblVolTime;
            double dblKappa = 2.0 * pdblB / (pdblV * pdblV) + (2.0 * pdblGamma - 1.0);
            return Math.Exp(dblLambda) * Math.Pow(pdblS, pdblGamma)
                * (CND(dblD) - Math.Pow(pdblI / pdblS, dblKappa) * CND(dblD - 2.0 * Math.Log(pdblI / pdblS) / dblVolTime));
        }

        // ---------------------------------------------------------------- Roll-Geske-Whaley
        public double RGWCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime)
        {
            return RGWValue(pdblExercisePrice, pdblDividendAmount, pdblDividendTime, pdblTimeToMaturity)(pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void RGWDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallDelta)
        {
            pdblCallDelta = Delta(RGWValue(pdblExercisePrice, pdblDividendAmount, pdblDividendTime, pdblTimeToMaturity), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void RGWTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallTheta)
        {
            pdblCallTheta = Theta(RGWValue(pdblExercisePrice, pdblDividendAmount, pdblDividendTime, pdblTimeToMaturity), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void RGWGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallGamma)
        {
            pdblCallGamma = Gamma(RGWValue(pdblExercisePrice, pdblDividendAmount, pdblDividendTime, pdblTimeToMaturity), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void RGWVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallVega)
        {
            pdblCallVega = Vega(RGWValue(pdblExercisePrice, pdblDividendAmount, pdblDividendTime, pdblTimeToMaturity), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public void RGWRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallRho)
        {
            pdblCallRho = Rho(RGWValue(pdblExercisePrice, pdblDividendAmount, pdblDividendTime, pdblTimeToMaturity), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblVolatility);
        }

        public double RGWImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividendAmount, double pdblDividendTime, double pdblCallPrice, int pintMaxIter)
        {
            return ImpliedVolatility(RGWValue(pdblExercisePrice, pdblDividendAmount, pdblDividendTime, pdblTimeToMaturity), pdblStockPrice, pdblTimeToMaturity, pdblInterestRate, pdblCallPrice, pintMaxIter);
        }

        /// <summary>
        /// Roll-Geske-Whaley call; the dividend draws nearer as the maturity does, so a time T
        /// puts the dividend at t1 - (T0 - T), T0 being the maturity it was given with
        /// </summary>
        private static ValueFunction RGWValue(double pdblX, double pdblD, double pdblT1, double pdblT0)
        {
            return (pdblS, pdblT, pdblR, pdblV) => RGWCall(pdblS, pdblX, pdblT, pdblR, pdblV, pdblD, pdblT1 - (pdblT0 - pdblT));
        }

        /// <summary>
        /// Roll-Geske-Whaley American call on a stock paying one cash dividend D at t1 before T
        /// </summary>
        private static double RGWCall(double pdblS, double pdblX, double pdblT, double pdblR, double pdblV, double pdblD, double pdblT1)
        {
            double dblSx = pdblS - pdblD * Math.Exp(-pdblR * pdblT1);
            if (pdblD <= pdblX * (1.0 - Math.Exp(-pdblR * (pdblT - pdblT1))) || pdblT1 >= pdblT)
                return GBS(true, dblSx, pdblX, pdblT, pdblR, pdblR, pdblV);

            // The critical price I solves BSCall(I, X, T - t1) = I + D - X. Newton from X - D,
            // where the left side is above the right, rises to it as the call is convex in I.
            double dblTail = pdblT - pdblT1, dblTailVol = pdblV * Math.Sqrt(dblTail);
            double dblI = pdblX - pdblD;
            for (int intIter = 0; intIter < 100; intIter++)
            {
                double dblExcess = GBS(true, dblI, pdblX, dblTail, pdblR, pdblR, pdblV) - dblI - pdblD + pdblX;
                if (dblExcess < 1e-12 * pdblX)
                    break;
                double dblCallDelta = CND((Math.Log(dblI / pdblX) + (pdblR + pdblV * pdblV / 2.0) * dblTail) / dblTailVol);
                dblI += dblExcess / (1.0 - dblCallDelta);
            }

            double dblVolT = pdblV * Math.Sqrt(pdblT), dblVolT1 = pdblV * Math.Sqrt(pdblT1);
            double dblA1 = (Math.Log(dblSx / pdblX) + (pdblR + pdblV * pdblV / 2.0) * pdblT) / dblVolT;
            double dblA2 = dblA1 - dblVolT;
            double dblB1 = (Math.Log(dblSx / dblI) + (pdblR + pdblV * pdblV / 2.0) * pdblT1) / dblVolT1;
            double dblB2 = dblB1 - dblVolT1;
            double dblRho = -Math.Sqrt(pdblT1 / pdblT);
            return dblSx * CND(dblB1) + dblSx * CBND(dblA1, -dblB1, dblRho)
                - pdblX * Math.Exp(-pdblR * pdblT) * CBND(dblA2, -dblB2, dblRho)
                - (pdblX - pdblD) * Math.Exp(-pdblR * pdblT1) * CND(dblB2);
        }

        // ---------------------------------------------------------------- Shared maths
        /// <summary>
        /// Generalized Black-Scholes-Merton value with cost of carry b
        /// </summary>
        private static double GBS(bool pblnCall, double pdblS, double pdblX, double pdblT, double pdblR, double pdblB, double pdblV)
        {
            double dblVolTime = pdblV * Math.Sqrt(pdblT);
            double dblD1 = (Math.Log(pdblS / pdblX) + (pdblB + pdblV * pdblV / 2.0) * pdblT) / dblVolTime;
            double dblD2 = dblD1 - dblVolTime;
            if (pblnCall)
                return pdblS * Math.Exp((pdblB - pdblR) * pdblT) * CND(dblD1) - pdblX * Math.Exp(-pdblR * pdblT) * CND(dblD2);
            return pdblX * Math.Exp(-pdblR * pdblT) * CND(-dblD2) - pdblS * Math.Exp((pdblB - pdblR) * pdblT) * CND(-dblD1);
        }

        /// <summary>
        /// Standard normal distribution, by the series 0.5 + n(x) (x + x^3/3 + x^5/(3*5) + ...),
        /// within 1e-15 of the true value
        /// </summary>
        private static double CND(double pdblX)
        {
            if (pdblX < -9.0)
                return 0.0;
            if (pdblX > 9.0)
                return 1.0;
            double dblSum = pdblX, dblLast = 0.0, dblTerm = pdblX;
            for (int intOdd = 3; dblSum != dblLast && intOdd < 1000; intOdd += 2)
            {
                dblLast = dblSum;
                dblTerm *= pdblX * pdblX / intOdd;
                dblSum += dblTerm;
            }
            return 0.5 + dblSum * ND(pdblX);
        }

        /// <summary>
        /// Bivariate standard normal distribution M(a, b; rho): the integral up to a of
        /// n(x) N((b - rho x) / sqrt(1 - rho^2)), by Simpson's rule
        /// </summary>
        private static double CBND(double pdblA, double pdblB, double pdblRho)
        {
            const int intIntervals = 2000;
            const double dblLow = -9.0;
            if (pdblA <= dblLow)
                return 0.0;
            double dblWidth = (pdblA - dblLow) / intIntervals;
            double dblRoot = Math.Sqrt(1.0 - pdblRho * pdblRho);
            double dblSum = 0.0;
            for (int intPoint = 0; intPoint <= intIntervals; intPoint++)
            {
                double dblX = dblLow + intPoint * dblWidth;
                double dblWeight = (intPoint == 0 || intPoint == intIntervals) ? 1.0 : (intPoint % 2 == 1 ? 4.0 : 2.0);
                dblSum += dblWeight * ND(dblX) * CND((pdblB - pdblRho * dblX) / dblRoot);
            }
            return dblSum * dblWidth / 3.0;
        }

        /// <summary>
        /// Standard normal density
        /// </summary>
        private static double ND(double pdblX)
        {
            return Math.Exp(-0.5 * pdblX * pdblX) / Math.Sqrt(2.0 * Math.PI);
        }

        /// <summary>
        /// dV/dS by central difference
        /// </summary>
        private static double Delta(ValueFunction pfnValue, double pdblS, double pdblT, double pdblR, double pdblV)
        {
            double dblStep = 1e-4 * pdblS;
            return (pfnValue(pdblS + dblStep, pdblT, pdblR, pdblV) - pfnValue(pdblS - dblStep, pdblT, pdblR, pdblV)) / (2.0 * dblStep);
        }

        /// <summary>
        /// d2V/dS2 by central difference
        /// </summary>
        private static double Gamma(ValueFunction pfnValue, double pdblS, double pdblT, double pdblR, double pdblV)
        {
            double dblStep = 1e-3 * pdblS;
            return (pfnValue(pdblS + dblStep, pdblT, pdblR, pdblV) - 2.0 * pfnValue(pdblS, pdblT, pdblR, pdblV)
                + pfnValue(pdblS - dblStep, pdblT, pdblR, pdblV)) / (dblStep * dblStep);
        }

        /// <summary>
        /// -dV/dT by central difference: the value's change per year as time passes
        /// </summary>
        private static double Theta(ValueFunction pfnValue, double pdblS, double pdblT, double pdblR, double pdblV)
        {
            double dblStep = Math.Min(1e-5, pdblT / 2.0);
            return (pfnValue(pdblS, pdblT - dblStep, pdblR, pdblV) - pfnValue(pdblS, pdblT + dblStep, pdblR, pdblV)) / (2.0 * dblStep);
        }

        /// <summary>
        /// dV/dsigma by central difference
        /// </summary>
        private static double Vega(ValueFunction pfnValue, double pdblS, double pdblT, double pdblR, double pdblV)
        {
            double dblStep = 1e-4 * pdblV;
            return (pfnValue(pdblS, pdblT, pdblR, pdblV + dblStep) - pfnValue(pdblS, pdblT, pdblR, pdblV - dblStep)) / (2.0 * dblStep);
        }

        /// <summary>
        /// dV/dr by central difference
        /// </summary>
        private static double Rho(ValueFunction pfnValue, double pdblS, double pdblT, double pdblR, double pdblV)
        {
            const double dblStep = 1e-5;
            return (pfnValue(pdblS, pdblT, pdblR + dblStep, pdblV) - pfnValue(pdblS, pdblT, pdblR - dblStep, pdblV)) / (2.0 * dblStep);
        }

        /// <summary>
        /// The implied volatility search that every model shares: bisection for the volatility
        /// between 0.01 and 10 at which the model's value equals the price. Returns 0 when no
        /// volatility in that range reaches the price, or when Abort stops the search.
        /// </summary>
        private double ImpliedVolatility(ValueFunction pfnValue, double pdblS, double pdblT, double pdblR, double pdblPrice, int pintMaxIter)
        {
            blnAbort = false;
            double dblLow = 0.01, dblHigh = 10.0;
            if (!(pfnValue(pdblS, pdblT, pdblR, dblLow) < pdblPrice && pfnValue(pdblS, pdblT, pdblR, dblHigh) >= pdblPrice))
                return 0.0;
            for (int intIter = 0; intIter < pintMaxIter && dblHigh - dblLow > 1e-10; intIter++)
            {
                double dblMid = (dblLow + dblHigh) / 2.0;
                if (pfnValue(pdblS, pdblT, pdblR, dblMid) < pdblPrice)
                    dblLow = dblMid;
                else
                    dblHigh = dblMid;
                if (blnAbort)
                    return 0.0;
            }
            return (dblLow + dblHigh) / 2.0;
        }
    }
}
