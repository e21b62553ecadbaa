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
            throw new NotImplementedException();
        }

        public void BinPriceGreeksDiv(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, ref double[] pdblDividendAmountArr, ref double[] pdblDividendTimeArr, int pintModelType, double pdblForeignRate, int pintSteps, int pintFlagEurAm, ref double pdblCallPrice, ref double pdblPutPrice, ref double pdblCallDelta, ref double pdblPutDelta, ref double pdblCallTheta, ref double pdblPutTheta, ref double pdblCallGamma, bool pblnGammaSwitch, ref double pdblCallVega, bool pblnVegaSwitch, ref double pdblCallRho, ref double pdblPutRho)
        {
            throw new NotImplementedException();
        }

        public double BinCallImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, int pintSteps, int pintFlagEurAm, double pdblCallPrice, int pintMaxIter)
        {
            throw new NotImplementedException();
        }

        public double BinPutImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, int pintSteps, int pintFlagEurAm, double pdblPutPrice, int pintMaxIter)
        {
            throw new NotImplementedException();
        }

        // ---------------------------------------------------------------- American approximations
        public double BJECallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            throw new NotImplementedException();
        }

        public double BJEPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            throw new NotImplementedException();
        }

        public void BJEDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            throw new NotImplementedException();
        }

        public void BJETheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            throw new NotImplementedException();
        }

        public void BJEGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallGamma)
        {
            throw new NotImplementedException();
        }

        public void BJEVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallVega)
        {
            throw new NotImplementedException();
        }

        public void BJERho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallRho, ref double pdblPutRho)
        {
            throw new NotImplementedException();
        }

        public double BAWCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            throw new NotImplementedException();
        }

        public double BAWPutPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate)
        {
            throw new NotImplementedException();
        }

        public void BAWDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallDelta, ref double pdblPutDelta)
        {
            throw new NotImplementedException();
        }

        public void BAWTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallTheta, ref double pdblPutTheta)
        {
            throw new NotImplementedException();
        }

        public void BAWGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallGamma)
        {
            throw new NotImplementedException();
        }

        public void BAWVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallVega)
        {
            throw new NotImplementedException();
        }

        public void BAWRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividend, int pintModelType, double pdblForeignRate, ref double pdblCallRho, ref double pdblPutRho)
        {
            throw new NotImplementedException();
        }

        public double RGWCallPrice(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime)
        {
            throw new NotImplementedException();
        }

        public void RGWDelta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallDelta)
        {
            throw new NotImplementedException();
        }

        public void RGWTheta(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallTheta)
        {
            throw new NotImplementedException();
        }

        public void RGWGamma(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallGamma)
        {
            throw new NotImplementedException();
        }

        public void RGWVega(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallVega)
        {
            throw new NotImplementedException();
        }

        public void RGWRho(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblVolatility, double pdblDividendAmount, double pdblDividendTime, ref double pdblCallRho)
        {
            throw new NotImplementedException();
        }

        public double BJEImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblCallPrice, int pintMaxIter)
        {
            throw new NotImplementedException();
        }

        public double BJEImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblPutPrice, int pintMaxIter)
        {
            throw new NotImplementedException();
        }

        public double BAWImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblCallPrice, int pintMaxIter)
        {
            throw new NotImplementedException();
        }

        public double BAWImpliedVolatilityPut(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividend, int pintModelType, double pdblForeignRate, double pdblPutPrice, int pintMaxIter)
        {
            throw new NotImplementedException();
        }

        public double RGWImpliedVolatility(double pdblStockPrice, double pdblExercisePrice, double pdblInterestRate, double pdblTimeToMaturity, double pdblDividendAmount, double pdblDividendTime, double pdblCallPrice, int pintMaxIter)
        {
            throw new NotImplementedException();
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
            for (int intOdd = 3; dblSum != dblLast; intOdd += 2)
            {
                dblLast = dblSum;
                dblTerm *= pdblX * pdblX / intOdd;
                dblSum += dblTerm;
            }
            return 0.5 + dblSum * ND(pdblX);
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
        /// between 0.0001 and 10 at which the model's value equals the price. Returns 0 when no
        /// volatility in that range reaches the price, or when Abort stops the search.
        /// </summary>
        private double ImpliedVolatility(ValueFunction pfnValue, double pdblS, double pdblT, double pdblR, double pdblPrice, int pintMaxIter)
        {
            blnAbort = false;
            double dblLow = 1e-4, dblHigh = 10.0;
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
