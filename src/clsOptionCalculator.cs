/*
 * Prices a call and a put together under one of nine option models, and solves call and put
 * implied volatilities from market prices, by passing the stored inputs to a COM pricing object.
 * Inputs live in private fields filled by the constructors, the Update methods or the properties.
 * The Update methods store their inputs and then call PriceOptions, GetImpliedVol or both for the
 * model held in intOptions. Results go out through property setters that raise PropertyChanged, so
 * bound views refresh as each value arrives. SetPut picks whether the combined outputs follow the
 * put or the call, and Abort reaches the library's iterative solvers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace RENBEMEX.Zeus.Options
{
    /// <summary>
    /// Option calculator class serves as a bridge between C# and COM Pricing Library
    /// </summary>
    public class clsOptionCalculator : INotifyPropertyChanged
    {
        // for the custom event handler
        public event PropertyChangedEventHandler PropertyChanged;

        // Member Private Variables
        private int intAbortAll = 0;  // to signal abort split method/library calculations
        /// <summary>
        /// Each calculator has its own COM object. Every price, Greek and implied-volatility call
        /// goes through it, and Clone gives each copy a fresh one.
        /// </summary>
        private OptionsNET objOptionsNET;	    // COM Pricing Library
        private double dblStockPrice;		    // Stock Price: S
        private double dblExercisePrice;	    // Exercise Price: X
        private double dblInterestRate;		    // Interest Rate: r
        /// <summary>
        /// PriceOptions and GetImpliedVol divide this by 365 before any library call, so the stored
        /// value is treated as days: 73 reaches the library as 0.2 years.
        /// </summary>
        private double dblTimeToMaturity;	    // Time to Maturity (in years): T
        private double dblVolatility;		    // Volatility: sigma
        /// <summary>
        /// Passed as the dividend argument to the Black-Scholes, binomial, Bjerksund-Stensland,
        /// Barone-Adesi-Whaley and French 84 calls. The Black 76, Garman-Kohlhagen, Merton and
        /// Roll-Geske-Whaley calls do not take it.
        /// </summary>
        private double dblDividend;			    // Dividend: q
        /// <summary>
        /// Passed straight to the binomial pricing and implied-volatility calls, and read by no
        /// other model.
        /// </summary>
        private int intFlagEurAm;	    // Flag for European or American
        private int intBinSteps;		// The number of  steps for the binomial tree
        /// <summary>
        /// Holds an enumOtions value as an int, which the parameterless PriceOptions and
        /// GetImpliedVol overloads cast back. It starts at 0, which selects BlackScholes.
        /// </summary>
        private int intOptions;		    // Flag specifying option type
        /// <summary>
        /// No member of this class assigns it after its initialiser, so the binomial,
        /// Bjerksund-Stensland and Barone-Adesi-Whaley calls all receive 0 as their model-type
        /// argument.
        /// </summary>
        private int intModelType = 0;	// input for GeneralizedBSPriceGreeks
        /// <summary>
        /// Garman-Kohlhagen takes this where Black-Scholes takes Dividend. It is also passed to the
        /// binomial, Bjerksund-Stensland and Barone-Adesi-Whaley calls alongside intModelType.
        /// </summary>
        private double dblForeignRate;	// Foreign Rate:rf
        private double dblGammaJ;		// Mertons jump diffusion:gamma
        private double dblLambda;		// Merton's jump diffusion:lambda
        /// <summary>
        /// The four day counts go to the French 84 calls as given, with no division by 365. That
        /// model does not read TimeToMaturity.
        /// </summary>
        private double dblCalDaysMaturity; // For French 84 model
        private double dblCalDaysYear;     // For French 84 model
        private double dblTradingDaysMaturity; // For French 84 model
        private double dblTradingDaysYear; // For French 84 model
        /// <summary>
        /// Read only by the Roll-Geske-Whaley case, which passes this cash amount rather than the
        /// Dividend yield.
        /// </summary>
        private double dblDividendAmount;  // Discrete Cash Dividend 1 for Roll, Geske, Whaley Model for CALLS
        /// <summary>
        /// Divided by 365 before use, so 91.25 days reaches the library as 0.25 years.
        /// </summary>
        private double dblDividendTime;	// Time until Dividend 1 ( in days ) for Roll, Geske, Whaley Model for CALLS
        /// <summary>
        /// Selects BinPriceGreeksDiv over BinPriceGreeks in the binomial case. It starts false.
        /// </summary>
        private bool blnUseDiscreteDividends = false; // flag for whether to price Binomial with discrete dividends
        /// <summary>
        /// These market prices are the targets the implied-volatility solvers must match. The
        /// model's own prices go to dblOCallPrice and dblOPutPrice instead.
        /// </summary>
        private double dblMCallPrice;		// Market Call Option Price
        private double dblMPutPrice;		// Market Put Option Price

        // Output
        private double dblOCallPrice;
        private double dblOPutPrice;
        private double dblOPrice;
        private double dblOTimeToMaturity;
        private double dblODividendTime;
        /// <summary>
        /// The OC fields hold call Greeks and the OP fields put Greeks. Both are stored after
        /// PriceOptions rescales theta to a per-day figure and rho to a one-percent rate move.
        /// </summary>
        private double dblOCDelta;
        private double dblOCTheta;
        private double dblOCRho;
        private double dblOPDelta;
        private double dblOPTheta;
        private double dblOPRho;
        /// <summary>
        /// Gamma and vega are single values shared by call and put, taken from the call ref outputs
        /// of the library.
        /// </summary>
        private double dblOGamma;
        private double dblOVega;
        private double dblOImpliedVolCall;
        private double dblOImpliedVolPut;
        /// <summary>
        /// These four copy either the put or the call results, chosen by blnSetPut each time
        /// PriceOptions or GetImpliedVol finishes.
        /// </summary>
        private double dblODelta;
        private double dblOTheta;
        private double dblORho;
        private double dblOImpliedVol;
        private bool blnSetPut;
        /// <summary>
        /// Sent as both the gamma switch and the vega switch argument to the binomial pricing
        /// calls.
        /// </summary>
        private bool blnGammaVegaSwitch = true;  // gamma and vega switch for the binomial library

        // Type of options
        public enum enumOtions
        {
            /// <summary>
            /// Each value is cast to int and stored in intOptions, and the switch cases in
            /// PriceOptions and GetImpliedVol compare against these ints. The Options property
            /// therefore selects a model by the same numbers.
            /// </summary>
            BlackScholes = 0,
            Binomial = 1,
            Black76 = 2,
            GarmanKohlhagen = 3,
            BjerksundStensland = 4,
            BaroneAdesiWhaley = 5,
            MertonJumpDiffusion = 6,
            French84 = 7,
            RollGeskeWhaley = 8
        };

        // Class constructor stub
        /// <summary>
        /// Constructor 0
        /// </summary>
        public clsOptionCalculator()
        {
            // All inputs start at zero and intOptions at 0, so a pricing call made before anything
            // is set runs Black-Scholes on zero inputs.
            objOptionsNET = new OptionsNET();
        }

        /// <summary>
        /// Constructor 0
        /// </summary>
        public clsOptionCalculator(double pdblStockPrice,
            double pdblExercisePrice,
            double pdblInterestRate,
            double pdblTimeToMaturity,
            double pdblVolatility)
        {
            // Stores the five core inputs without pricing anything. Dividends, model parameters
            // and market prices stay zero until set.
            objOptionsNET = new OptionsNET();

            // Set up
            this.dblStockPrice = pdblStockPrice;			// Stock Price: S
            this.dblExercisePrice = pdblExercisePrice;		// Exercise Price: X
            this.dblInterestRate = pdblInterestRate;		// Interest Rate: r
            this.dblTimeToMaturity = pdblTimeToMaturity;	// Time to maturity in years: T
            this.dblVolatility = pdblVolatility;			// Volatility: sigma
        }

        /// <summary>
        /// Constructor 1
        /// </summary>
        public clsOptionCalculator(double pdblStockPrice,
            double pdblExercisePrice,
            double pdblInterestRate,
            double pdblTimeToMaturity,
            double pdblVolatility,
            double pdblDividend,
            double pdblDividendAmount,
            double pdblDividendTime)
        {
            // Like the five-input constructor, with the dividend yield, cash amount and dividend
            // time in days added. Nothing is priced until an Update or PriceOptions call.
            objOptionsNET = new OptionsNET();

            // Set up
            this.dblStockPrice = pdblStockPrice;			// Stock Price: S
            this.dblExercisePrice = pdblExercisePrice;		// Exercise Price: X
            this.dblInterestRate = pdblInterestRate;		// Interest Rate: r
            this.dblTimeToMaturity = pdblTimeToMaturity;	// Time to maturity in years: T
            this.dblVolatility = pdblVolatility;			// Volatility: sigma
            this.dblDividend = pdblDividend;			    // Dividend
            this.dblDividendAmount = pdblDividendAmount;	// Cash Dividend
            this.dblDividendTime = pdblDividendTime;		// Cash Dividend Time in days
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdatePrice(enumOtions enOptions, double pdblStockPrice, double pdblExercisePrice)
        {
            // The model passed here stays in intOptions, so later calls to the overloads that take
            // no model keep pricing with it.
            this.intOptions = (int)enOptions;
            UpdatePrice(pdblStockPrice, pdblExercisePrice);
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdatePrice(double pdblStockPrice, double pdblExercisePrice)
        {
            // If PriceOptions throws, the exception leaves before GetImpliedVol runs, so the
            // implied volatilities keep their previous values.
            this.dblStockPrice = pdblStockPrice;
            this.dblExercisePrice = pdblExercisePrice;

            // now price the option
            PriceOptions();

            // calculate the implied volatility
            GetImpliedVol();
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdateBasics(enumOtions enOptions,
            double pdblStockPrice,
            double pdblExercisePrice,
            double pdblInterestRate,
            double pdblTimeToMaturity,
            double pdblVolatility)
        {
            // Stores the model before delegating, with the same lasting effect as the two-price
            // overload.
            this.intOptions = (int)enOptions;
            UpdateBasics(pdblStockPrice, pdblExercisePrice, pdblInterestRate, pdblTimeToMaturity, pdblVolatility);
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdateBasics(double pdblStockPrice,
            double pdblExercisePrice,
            double pdblInterestRate,
            double pdblTimeToMaturity,
            double pdblVolatility)
        {
            // Only prices. Implied volatilities keep their earlier values even though spot, rate
            // and time changed, until UpdatePrice, UpdateVolatility or GetImpliedVol runs.
            this.dblStockPrice = pdblStockPrice;
            this.dblExercisePrice = pdblExercisePrice;
            this.dblInterestRate = pdblInterestRate;
            this.dblTimeToMaturity = pdblTimeToMaturity;
            this.dblVolatility = pdblVolatility;

            // now price the option
            PriceOptions();
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdateDividend(enumOtions enOptions, double pdblDividend, double pdblDividendAmount, double pdblDividendTime)
        {

            // Stores the model for this and all later parameterless runs, then delegates.
            this.intOptions = (int)enOptions;
            UpdateDividend(pdblDividend, pdblDividendAmount, pdblDividendTime);
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdateDividend(double pdblDividend, double pdblDividendAmount, double pdblDividendTime)
        {
            // All three dividend inputs are replaced together. The model in intOptions decides
            // which of them pricing reads: Roll-Geske-Whaley uses only the amount and time, while
            // the yield-based models use only Dividend.
            this.dblDividend = pdblDividend;
            this.dblDividendAmount = pdblDividendAmount;
            this.dblDividendTime = pdblDividendTime;

            // now price the option
            PriceOptions();
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdateVolatility(enumOtions enOptions, double pdblMCallPrice, double pdblMPutPrice)
        {
            // Stores the model before delegating, so later pricing also uses it.
            this.intOptions = (int)enOptions;
            UpdateVolatility(pdblMCallPrice, pdblMPutPrice);
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        public void UpdateVolatility(double pdblMCallPrice, double pdblMPutPrice)
        {
            // Now calculate the implied volatility
            this.dblMCallPrice = pdblMCallPrice;
            // Only the implied volatilities are refreshed, and prices and Greeks stay as last
            // computed. The put price is stored even for Roll-Geske-Whaley, whose case makes no
            // put solve.
            this.dblMPutPrice = pdblMPutPrice;
            GetImpliedVol();
        }

        /// <summary>
        /// Binomial Parameter updating
        /// </summary>
        /// <param name="pintFlagEurAm"> Flag for European: 0, or American: 1</param>
        /// <param name="pintBinSteps"> Number of binomial tree steps</param>
        public void UpdateBinomial(int pintFlagEurAm, int pintBinSteps)
        {
            // Update the Parameters specific to the Binomial Model
            this.intFlagEurAm = pintFlagEurAm;
            // Calling this while another model is selected switches intOptions to Binomial for
            // later calls as well, because PriceOptions stores the model it is given.
            this.intBinSteps = pintBinSteps;

            PriceOptions(enumOtions.Binomial);
        }

        /// <summary>
        /// Garman-Kohlhagen Parameter updating
        /// </summary>
        /// <param name="pdblForeignRate"> Foreign Rate: rf</param>
        public void UpdateGarmanKohlhagen(double pdblForeignRate)
        {
            // Update the Parameters specific to the Garman-Kohlhagen Model
            this.dblForeignRate = pdblForeignRate;

            // Likewise leaves GarmanKohlhagen selected for later UpdatePrice, UpdateBasics or
            // UpdateDividend calls.
            PriceOptions(enumOtions.GarmanKohlhagen);
        }

        /// <summary>
        /// Merton Jump Diffusion Parameter updating
        /// </summary>
        /// <param name="pdblGammaJ"> Gamma: Jump Parameter for the Merton Jump-Diffusion Model</param>
        /// <param name="pdblLambda"> Lambda: Jump Parameter for the Merton Jump-Diffusion Model</param>
        public void UpdateMertonJumpDiffusion(double pdblGammaJ, double pdblLambda)
        {
            this.dblGammaJ = pdblGammaJ;
            this.dblLambda = pdblLambda;

            // Leaves MertonJumpDiffusion selected afterwards. The jump parameters replace any
            // dividend input in both pricing and implied volatility.
            PriceOptions(enumOtions.MertonJumpDiffusion);
        }

        /// <summary>
        /// French 84 Parameter updating
        /// </summary>
        public void UpdateFrench84(double pdblCalDaysMaturity,
            double pdblCalDaysYear,
            double pdblTradingDaysMaturity,
            double pdblTradingDaysYear)
        {
            this.dblCalDaysMaturity = pdblCalDaysMaturity;
            this.dblCalDaysYear = pdblCalDaysYear;
            this.dblTradingDaysMaturity = pdblTradingDaysMaturity;
            this.dblTradingDaysYear = pdblTradingDaysYear;

            // Prices without an implied-volatility solve and leaves French84 as the stored model.
            PriceOptions(enumOtions.French84);
        }

        // Properties for accessing private variables
        // Stock Price
        public double StockPrice
        {
            get
            {
                return dblStockPrice;
            }
            set
            {
                // Input setters only store and notify. None of them reprices, so a changed input
                // shows in the outputs only after the next Update or pricing call.
                this.dblStockPrice = value;
                // The string must match the property name exactly for a data binding to refresh
                // that property. Every setter below follows the same pattern with its own name.
                NotifyPropertyChanged("StockPrice");
            }
        }

        // Exercise Price
        public double ExercisePrice
        {
            get
            {
                return dblExercisePrice;
            }
            set
            {
                this.dblExercisePrice = value;
                NotifyPropertyChanged("ExercisePrice");
            }
        }

        // Interest Rate
        public double InterestRate
        {
            get
            {
                return dblInterestRate;
            }
            set
            {
                this.dblInterestRate = value;
                NotifyPropertyChanged("InterestRate");
            }
        }

        // Time to maturity for european or american options
        public double TimeToMaturity
        {
            get
            {
                return dblTimeToMaturity;
            }
            set
            {
                // Setting this has no effect on French 84 results, which use the four day counts
                // instead.
                this.dblTimeToMaturity = value;
                NotifyPropertyChanged("TimeToMaturity");
            }
        }

        // Volatility
        public double Volatility
        {
            get
            {
                return dblVolatility;
            }
            set
            {
                this.dblVolatility = value;
                NotifyPropertyChanged("Volatility");
            }
        }

        // Dividend
        public double Dividend
        {
            get
            {
                return dblDividend;
            }
            set
            {
                this.dblDividend = value;
                NotifyPropertyChanged("Dividend");
            }
        }

        // Binomial European/American Flag
        public int FlagEurAm
        {
            get
            {
                return intFlagEurAm;
            }
            set
            {
                this.intFlagEurAm = value;
                NotifyPropertyChanged("FlagEurAm");
            }
        }

        // Binomial number of steps
        public int BinSteps
        {
            get
            {
                return intBinSteps;
            }
            set
            {
                this.intBinSteps = value;
                NotifyPropertyChanged("BinSteps");
            }
        }

        // Option Type
        public int Options
        {
            get
            {
                return intOptions;
            }
            set
            {
                // A number outside 0 to 8 selects no model. PriceOptions then matches no case and
                // publishes zero for every price and Greek, and GetImpliedVol publishes zero
                // volatilities.
                this.intOptions = value;
                NotifyPropertyChanged("Options");
            }
        }

        // Foreign Rate: rf
        public double ForeignRate
        {
            get
            {
                return dblForeignRate;
            }
            set
            {
                this.dblForeignRate = value;
                NotifyPropertyChanged("ForeignRate");
            }
        }

        // Gamma Jump: gamma
        public double GammaJ
        {
            get
            {
                return dblGammaJ;
            }
            set
            {
                this.dblGammaJ = value;
                NotifyPropertyChanged("GammaJ");
            }
        }

        // Lambda Jump: lambda
        public double Lambda
        {
            get
            {
                return dblLambda;
            }
            set
            {
                this.dblLambda = value;
                NotifyPropertyChanged("Lambda");
            }
        }

        /// <summary>
        /// These four day-count properties are read by the French 84 pricing and implied-volatility
        /// calls in place of TimeToMaturity.
        /// </summary>
        public double CalDaysMaturity
        {
            get
            {
                return dblCalDaysMaturity;
            }
            set
            {
                this.dblCalDaysMaturity = value;
                NotifyPropertyChanged("CalDaysMaturity");
            }
        }

        public double CalDaysYear
        {
            get
            {
                return dblCalDaysYear;
            }
            set
            {
                this.dblCalDaysYear = value;
                NotifyPropertyChanged("CalDaysYear");
            }
        }

        public double TradingDaysMaturity
        {
            get
            {
                return dblTradingDaysMaturity;
            }
            set
            {
                this.dblTradingDaysMaturity = value;
                NotifyPropertyChanged("TradingDaysMaturity");
            }
        }

        public double TradingDaysYear
        {
            get
            {
                return dblTradingDaysYear;
            }
            set
            {
                this.dblTradingDaysYear = value;
                NotifyPropertyChanged("TradingDaysYear");
            }
        }

        // Dividend Amount
        public double DividendAmount
        {
            get
            {
                return dblDividendAmount;
            }
            set
            {
                // Feeds only the Roll-Geske-Whaley pricing and implied-volatility calls.
                dblDividendAmount = value;
                NotifyPropertyChanged("DividendAmount");
            }
        }

        // Dividend Time
        public double DividendTime
        {
            get
            {
                return dblDividendTime;
            }
            set
            {
                // Held in days and converted to years at each use.
                dblDividendTime = value;
                NotifyPropertyChanged("DividendTime");
            }
        }

        // Call Option Price
        public double CallPrice
        {
            get
            {
                // CallPrice and PutPrice are market inputs to the implied-volatility solvers, not
                // model results. The model results land in OCallPrice and OPutPrice.
                return dblMCallPrice;
            }
            set { dblMCallPrice = value;
                NotifyPropertyChanged("CallPrice");
            }
        }

        // Put Option Price
        public double PutPrice
        {
            get
            {
                return dblMPutPrice;
            }
            set
            {
                dblMPutPrice = value;
                NotifyPropertyChanged("PutPrice");
            }
        }

        // Output
        public double OCallPrice
        {
            get
            {
                return dblOCallPrice;
            }
            set
            {
                // Output setters are public, but PriceOptions overwrites these on each run, so a
                // value written from outside lasts only until the next pricing.
                dblOCallPrice = value;
                NotifyPropertyChanged("OCallPrice");
            }
        }
        public double OPutPrice
        {
            get
            {
                return dblOPutPrice;
            }
            set
            {
                dblOPutPrice = value;
                NotifyPropertyChanged("OPutPrice");
            }
        }

        public double OPrice
        {
            get
            {
                return dblOPrice;
            }
            set
            {
                dblOPrice = value;
                NotifyPropertyChanged("OPrice");
            }
        }

        /// <summary>
        /// No method in this class computes OTimeToMaturity or ODividendTime; they change only
        /// through their own setters.
        /// </summary>
        public double OTimeToMaturity
        {
            get
            {
                return dblOTimeToMaturity;
            }
            set
            {
                dblOTimeToMaturity = value;
                NotifyPropertyChanged("OTimeToMaturity");
            }
        }

        public double ODividendTime
        {
            get
            {
                return dblODividendTime;
            }
            set
            {
                dblODividendTime = value;
                NotifyPropertyChanged("ODividendTime");
            }
        }

        public double OCDelta
        {
            get
            {
                return dblOCDelta;
            }
            set
            {
                dblOCDelta = value;
                NotifyPropertyChanged("OCDelta");
            }
        }

        public double OCTheta
        {
            get
            {
                return dblOCTheta;
            }
            set
            {
                dblOCTheta = value;
                NotifyPropertyChanged("OCTheta");
            }
        }

        public double OCRho
        {
            get
            {
                return dblOCRho;
            }
            set
            {
                dblOCRho = value;
                NotifyPropertyChanged("OCRho");
            }
        }

        public double OPDelta
        {
            get
            {
                return dblOPDelta;
            }
            set
            {
                dblOPDelta = value;
                NotifyPropertyChanged("OPDelta");
            }
        }

        public double OPTheta
        {
            get
            {
                return dblOPTheta;
            }
            set
            {
                dblOPTheta = value;
                NotifyPropertyChanged("OPTheta");
            }
        }

        public double OPRho
        {
            get
            {
                return dblOPRho;
            }
            set
            {
                dblOPRho = value;
                NotifyPropertyChanged("OPRho");
            }
        }

        /// <summary>
        /// Gamma is not split into call and put. PriceOptions fills it from the call gamma ref
        /// output without rescaling.
        /// </summary>
        public double OGamma
        {
            get
            {
                return dblOGamma;
            }
            set
            {
                dblOGamma = value;
                NotifyPropertyChanged("OGamma");
            }
        }

        /// <summary>
        /// Holds vega per one-percent volatility move: a library vega of 12.5 is stored as 0.125.
        /// </summary>
        public double OVega
        {
            get
            {
                return dblOVega;
            }
            set
            {
                dblOVega = value;
                NotifyPropertyChanged("OVega");
            }
        }

        /// <summary>
        /// Set to zero, along with the put and combined values, whenever any implied-volatility
        /// call throws.
        /// </summary>
        public double OImpliedVolCall
        {
            get
            {
                return dblOImpliedVolCall;
            }
            set
            {
                dblOImpliedVolCall = value;
                NotifyPropertyChanged("OImpliedVolCall");
            }
        }

        public double OImpliedVolPut
        {
            get
            {
                return dblOImpliedVolPut;
            }
            set
            {
                dblOImpliedVolPut = value;
                NotifyPropertyChanged("OImpliedVolPut");
            }
        }

        /// <summary>
        /// ODelta, OTheta, ORho and OPrice are copies of call or put values chosen by SetPut inside
        /// PriceOptions. Changing SetPut alone leaves them as they are until the next pricing.
        /// </summary>
        public double ODelta
        {
            get
            {
                return dblODelta;
            }
            set { dblODelta = value;
                NotifyPropertyChanged("ODelta"); }
        }

        public double OTheta
        {
            get
            {
                return dblOTheta;
            }
            set
            {
                dblOTheta = value;
                NotifyPropertyChanged("OTheta");
            }
        }

        public double ORho
        {
            get
            {
                return dblORho;
            }
            set
            {
                dblORho = value;
                NotifyPropertyChanged("ORho");
            }
        }

        /// <summary>
        /// Copied from OImpliedVolPut or OImpliedVolCall, according to SetPut, at the end of
        /// GetImpliedVol.
        /// </summary>
        public double OImpliedVol
        {
            get
            {
                return dblOImpliedVol;
            }
            set
            {
                dblOImpliedVol = value;
                NotifyPropertyChanged("OImpliedVol");
            }
        }

        /// <summary>
        /// Unlike every other property, its setter raises no PropertyChanged. Flipping it changes
        /// no output until PriceOptions or GetImpliedVol runs again.
        /// </summary>
        public bool SetPut
        {
            get => blnSetPut;
            set => blnSetPut = value;
        }

        /// <summary>
        /// Reprices with whichever model intOptions holds. The Update methods that take no model
        /// argument rely on this overload.
        /// </summary>
        private void PriceOptions()
        {
            PriceOptions((enumOtions)this.intOptions);
        }

        /// <summary>
        /// Generalized Option pricing and Greeks calculator
        /// Called by all other purpose specific subroutines
        /// </summary>
        public void PriceOptions(enumOtions enOptions)
        {
            // The catch only rethrows with a bare throw, which keeps the original stack trace for
            // the caller.
            try
            {
                // The model is stored before any library call, so it stays selected for later
                // parameterless runs even if a call below throws.
                this.intOptions = (int)enOptions;
                // Every output local starts at zero, so any price or Greek a model's calls do not
                // fill is published as zero.
                double dblOut_CallPrice = 0, dblOut_PutPrice = 0;
                double dblOut_CallDelta = 0, dblOut_CallTheta = 0, dblOut_CallGamma = 0, dblOut_CallVega = 0, dblOut_CallRho = 0;
                double dblOut_PutDelta = 0, dblOut_PutTheta = 0, dblOut_PutRho = 0;
                //6/5/08 now in years, local
                double local_dblTimeToMaturity, local_dblDividendTime;

                // Initialize
                // 6/5/08 now in years
                local_dblTimeToMaturity = this.TimeToMaturity / 365.0;
                // Only the Roll-Geske-Whaley case reads local_dblDividendTime, and the French 84
                // case reads neither converted time.
                local_dblDividendTime = this.DividendTime / 365.0;

                // 6/5/08 now uses discrete divideds for binomial
                double[] dblDiscDividendAmountArr = null;
                // Passed by ref only to the discrete-dividend binomial call. No other path reads
                // them.
                double[] dblDiscDividendTimeArr = null;

                // Dispatches on the stored int rather than enOptions; both hold the same value
                // after the assignment above.
                switch (intOptions)
                {
                    // Each price and Greek call gets the same six inputs, with time in years. The
                    // library returns prices directly and fills Greeks through ref arguments.
                    case ((int)enumOtions.BlackScholes):

                        // BSCallPrice, BSPutPrice underlying assume annual
                        // rate and and time to expiry
                        // obj automatically assumed in COM
                        dblOut_CallPrice = this.objOptionsNET.BSCallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend);
                        dblOut_PutPrice = this.objOptionsNET.BSPutPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend);

                        // obj automatically assumed in COM
                        // Greeks
                        this.objOptionsNET.BSDelta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity,
                            this.Volatility, this.Dividend, ref dblOut_CallDelta, ref dblOut_PutDelta);
                        // Theta comes back per year and is divided by 365 when published below.
                        this.objOptionsNET.BSTheta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, ref  dblOut_CallTheta, ref  dblOut_PutTheta);
                        // Gamma is same
                        this.objOptionsNET.BSGamma(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, ref dblOut_CallGamma);
                        // Vega, like gamma, comes back as one value used for both call and put.
                        this.objOptionsNET.BSVega(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, ref dblOut_CallVega);
                        this.objOptionsNET.BSRho(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity,
                            this.Volatility, this.Dividend, ref dblOut_CallRho, ref dblOut_PutRho);
                        break;
                    // Both branches fill every price and Greek output in a single library call,
                    // rather than one call per Greek as in the closed-form cases.
                    case ((int)enumOtions.Binomial):

                        // pass options
                        // custom priced in COM, 6/5/08
                        if (blnUseDiscreteDividends)
                        {
                            // The discrete-dividend entry point takes the same inputs as
                            // BinPriceGreeks, plus the two dividend array locals by ref ahead of
                            // the model type.
                            this.objOptionsNET.BinPriceGreeksDiv(this.StockPrice, this.ExercisePrice, this.InterestRate,
                                local_dblTimeToMaturity, this.Volatility, this.Dividend, ref dblDiscDividendAmountArr, ref dblDiscDividendTimeArr,
                                this.intModelType, this.ForeignRate, this.BinSteps, this.FlagEurAm,
                                ref dblOut_CallPrice, ref dblOut_PutPrice,
                                ref dblOut_CallDelta, ref dblOut_PutDelta, ref dblOut_CallTheta, ref dblOut_PutTheta, ref dblOut_CallGamma,
                                this.blnGammaVegaSwitch, ref dblOut_CallVega, this.blnGammaVegaSwitch, ref dblOut_CallRho, ref dblOut_PutRho);
                        }
                        else
                        {
                            // This single call fills the call and put price, delta, theta and rho,
                            // plus one shared gamma and vega, through ref outputs.
                            // blnGammaVegaSwitch is passed as both the gamma and the vega switch.
                            this.objOptionsNET.BinPriceGreeks(this.StockPrice, this.ExercisePrice, this.InterestRate,
                                local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate,
                                this.BinSteps, this.FlagEurAm, ref dblOut_CallPrice, ref dblOut_PutPrice,
                                ref dblOut_CallDelta, ref dblOut_PutDelta, ref dblOut_CallTheta, ref dblOut_PutTheta, ref dblOut_CallGamma,
                                this.blnGammaVegaSwitch, ref dblOut_CallVega, this.blnGammaVegaSwitch, ref dblOut_CallRho, ref dblOut_PutRho);
                        }
                        break;
                    // Black 76 calls receive only the five core inputs, with no dividend, foreign
                    // rate or model type.
                    case ((int)enumOtions.Black76):


                        dblOut_CallPrice = this.objOptionsNET.BLCallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility);
                        dblOut_PutPrice = this.objOptionsNET.BLPutPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility);
                        this.objOptionsNET.BLDelta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, ref dblOut_CallDelta, ref dblOut_PutDelta);
                        this.objOptionsNET.BLTheta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, ref dblOut_CallTheta, ref dblOut_PutTheta);
                        this.objOptionsNET.BLGamma(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, ref dblOut_CallGamma);
                        this.objOptionsNET.BLVega(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, ref dblOut_CallVega);
                        this.objOptionsNET.BLRho(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, ref dblOut_CallRho, ref dblOut_PutRho);

                        break;
                    // ForeignRate takes the place that Dividend has in the Black-Scholes calls.
                    case ((int)enumOtions.GarmanKohlhagen):

                        dblOut_CallPrice = this.objOptionsNET.GKCallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.ForeignRate);
                        dblOut_PutPrice = this.objOptionsNET.GKPutPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.ForeignRate);
                        this.objOptionsNET.GKDelta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.ForeignRate, ref dblOut_CallDelta, ref dblOut_PutDelta);
                        this.objOptionsNET.GKTheta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.ForeignRate, ref dblOut_CallTheta, ref dblOut_PutTheta);
                        this.objOptionsNET.GKGamma(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.ForeignRate, ref dblOut_CallGamma);
                        this.objOptionsNET.GKVega(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.ForeignRate, ref dblOut_CallVega);
                        this.objOptionsNET.GKRho(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.ForeignRate, ref dblOut_CallRho, ref dblOut_PutRho);

                        break;
                    // Bjerksund-Stensland and, in the next case, Barone-Adesi-Whaley both take
                    // Dividend, intModelType and ForeignRate, in that order, after volatility.
                    case ((int)enumOtions.BjerksundStensland):


                        dblOut_CallPrice = this.objOptionsNET.BJECallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility,
                            this.Dividend, this.intModelType, this.ForeignRate);
                        dblOut_PutPrice = this.objOptionsNET.BJEPutPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity,
                            this.Volatility, this.Dividend, this.intModelType, this.ForeignRate);
                        this.objOptionsNET.BJEDelta(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate,
                            ref dblOut_CallDelta, ref dblOut_PutDelta);
                        this.objOptionsNET.BJETheta(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate,
                            ref dblOut_CallTheta, ref dblOut_PutTheta);
                        this.objOptionsNET.BJEGamma(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate, ref dblOut_CallGamma);
                        this.objOptionsNET.BJEVega(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate, ref dblOut_CallVega);
                        this.objOptionsNET.BJERho(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate,
                            ref dblOut_CallRho, ref dblOut_PutRho);

                        break;
                    case ((int)enumOtions.BaroneAdesiWhaley):

                        dblOut_CallPrice = this.objOptionsNET.BAWCallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate);
                        dblOut_PutPrice = this.objOptionsNET.BAWPutPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate);
                        this.objOptionsNET.BAWDelta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate, ref dblOut_CallDelta, ref dblOut_PutDelta);
                        this.objOptionsNET.BAWTheta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate, ref dblOut_CallTheta, ref dblOut_PutTheta);
                        this.objOptionsNET.BAWGamma(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate, ref dblOut_CallGamma);
                        this.objOptionsNET.BAWVega(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate, ref dblOut_CallVega);
                        this.objOptionsNET.BAWRho(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.Dividend, this.intModelType, this.ForeignRate, ref dblOut_CallRho, ref dblOut_PutRho);

                        break;
                    // The jump parameters GammaJ and Lambda follow volatility, and no dividend is
                    // passed.
                    case ((int)enumOtions.MertonJumpDiffusion):

                        dblOut_CallPrice = this.objOptionsNET.MJDCallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.GammaJ, this.Lambda);
                        dblOut_PutPrice = this.objOptionsNET.MJDPutPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.GammaJ, this.Lambda);
                        this.objOptionsNET.MJDDelta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.GammaJ, this.Lambda, ref dblOut_CallDelta, ref dblOut_PutDelta);
                        this.objOptionsNET.MJDTheta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.GammaJ, this.Lambda, ref dblOut_CallTheta, ref dblOut_PutTheta);
                        this.objOptionsNET.MJDGamma(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.GammaJ, this.Lambda, ref dblOut_CallGamma);
                        this.objOptionsNET.MJDVega(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.GammaJ, this.Lambda, ref dblOut_CallVega);
                        this.objOptionsNET.MJDRho(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.GammaJ, this.Lambda, ref dblOut_CallRho, ref dblOut_PutRho);

                        break;
                    // Time enters only through the four day counts, so this case does not read
                    // local_dblTimeToMaturity.
                    case ((int)enumOtions.French84):

                        dblOut_CallPrice = this.objOptionsNET.FR84CallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, this.CalDaysMaturity, this.CalDaysYear, this.TradingDaysMaturity, this.TradingDaysYear, this.Volatility, this.Dividend);
                        dblOut_PutPrice = this.objOptionsNET.FR84PutPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, this.CalDaysMaturity, this.CalDaysYear, this.TradingDaysMaturity, this.TradingDaysYear, this.Volatility, this.Dividend);
                        this.objOptionsNET.FR84Delta(this.StockPrice, this.ExercisePrice, this.InterestRate, this.CalDaysMaturity, this.CalDaysYear, this.TradingDaysMaturity, this.TradingDaysYear, this.Volatility, this.Dividend, ref dblOut_CallDelta, ref dblOut_PutDelta);
                        this.objOptionsNET.FR84Theta(this.StockPrice, this.ExercisePrice, this.InterestRate, this.CalDaysMaturity, this.CalDaysYear, this.TradingDaysMaturity, this.TradingDaysYear, this.Volatility, this.Dividend, ref dblOut_CallTheta, ref dblOut_PutTheta);
                        this.objOptionsNET.FR84Gamma(this.StockPrice, this.ExercisePrice, this.InterestRate, this.CalDaysMaturity, this.CalDaysYear, this.TradingDaysMaturity, this.TradingDaysYear, this.Volatility, this.Dividend, ref dblOut_CallGamma);
                        this.objOptionsNET.FR84Vega(this.StockPrice, this.ExercisePrice, this.InterestRate, this.CalDaysMaturity, this.CalDaysYear, this.TradingDaysMaturity, this.TradingDaysYear, this.Volatility, this.Dividend, ref dblOut_CallVega);
                        this.objOptionsNET.FR84Rho(this.StockPrice, this.ExercisePrice, this.InterestRate, this.CalDaysMaturity, this.CalDaysYear, this.TradingDaysMaturity, this.TradingDaysYear, this.Volatility, this.Dividend, ref dblOut_CallRho, ref dblOut_PutRho);

                        break;
                    // Only call values are computed, from the cash dividend amount and its time in
                    // years. The put price, delta, theta and rho stay at zero, so with SetPut set
                    // the combined outputs also read zero.
                    case ((int)enumOtions.RollGeskeWhaley):

                        dblOut_CallPrice = this.objOptionsNET.RGWCallPrice(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.DividendAmount, local_dblDividendTime);
                        this.objOptionsNET.RGWDelta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.DividendAmount, local_dblDividendTime, ref dblOut_CallDelta);
                        this.objOptionsNET.RGWTheta(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.DividendAmount, local_dblDividendTime, ref dblOut_CallTheta);
                        this.objOptionsNET.RGWGamma(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.DividendAmount, local_dblDividendTime, ref dblOut_CallGamma);
                        this.objOptionsNET.RGWVega(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.DividendAmount, local_dblDividendTime, ref dblOut_CallVega);
                        this.objOptionsNET.RGWRho(this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity, this.Volatility, this.DividendAmount, local_dblDividendTime, ref dblOut_CallRho);

                        break;
                }

                // Results are published only after every library call in the chosen case has
                // returned. If any call throws, no output changes and the error reaches the caller.
                this.OCallPrice = (dblOut_CallPrice);
                this.OPutPrice = (dblOut_PutPrice);
                this.OCDelta = (dblOut_CallDelta);
                this.OPDelta = (dblOut_PutDelta);
                //6/5/08,  covert to p/d instead of p/y
                this.OCTheta = (dblOut_CallTheta) / 365.0;
                this.OPTheta = (dblOut_PutTheta) / 365.0;
                //6/5/08 -- 1% movement
                this.OCRho = dblOut_CallRho / 100.0;
                this.OPRho = dblOut_PutRho / 100.0;
                this.OGamma = (dblOut_CallGamma);
                // 1% movement
                this.OVega = (dblOut_CallVega) / 100.0;

                // 6/20/08 set put greeks, etc
                // concern remains that this will break something
                if (SetPut)
                {
                    // Each assignment goes through a property setter. Subscribers therefore see
                    // the combined values change one at a time, after all the separate call and
                    // put outputs are published.
                    this.ODelta = this.OPDelta;
                    OTheta = this.OPTheta;
                    this.ORho = this.OPRho;
                    this.OPrice = this.OPutPrice;
                }
                else
                {
                    this.ODelta = this.OCDelta;
                    OTheta = this.OCTheta;
                    this.ORho = this.OCRho;
                    this.OPrice = this.OCallPrice;
                }

            }
            catch
            {
                // Get_Greeks failed
                throw;
            }
        }

        /// <summary>
        /// All Updates use same procedure
        /// </summary>
        private void GetImpliedVol()
        {
            // UpdatePrice and UpdateVolatility reach the solvers through this overload, using the
            // stored model.
            GetImpliedVol((enumOtions)this.intOptions);
        }

        /// <summary>
        /// Calculates implied volatilities for call and put
        /// </summary>
        public void GetImpliedVol(enumOtions enOptions)
        {
            // Unlike PriceOptions, a failure here is not passed on. The catch zeroes the three
            // outputs and the caller is not told.
            try
            {
                // As in PriceOptions, the given model becomes the stored one before any solve
                // starts.
                this.intOptions = (int)enOptions;
                double dblIVCall = 0, dblIVPut = 0;
                //6/5/08, local days to mat in years
                double local_dblTimeToMaturity, local_dblDividendTime;

                // TimeToMaturity is turned into years here, while DividendTime is converted only
                // inside the Roll-Geske-Whaley case.
                local_dblTimeToMaturity = this.TimeToMaturity / 365.0;

                // The flag is cleared at the start of each run, so an Abort from an earlier run
                // does not skip this run's binomial put solve.
                intAbortAll = 0;

                switch (intOptions)
                {
                    // The implied-volatility calls take no Volatility input. Each solves from the
                    // market price in CallPrice or PutPrice, and every one receives 100 as its
                    // last argument.
                    case ((int)enumOtions.BlackScholes):
                        dblIVCall = this.objOptionsNET.BSImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Dividend, this.CallPrice, 100);
                        dblIVPut = this.objOptionsNET.BSImpliedVolatilityPut(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Dividend, this.PutPrice, 100);
                        break;
                    case ((int)enumOtions.Binomial):
                        dblIVCall = this.objOptionsNET.BinCallImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Dividend, this.intModelType, this.ForeignRate, this.BinSteps, this.FlagEurAm, this.CallPrice, 100);
                        // If Abort has set the flag by the time the call solve returns, the put
                        // solve is skipped and dblIVPut stays zero.
                        if (intAbortAll != 1)
                            dblIVPut = this.objOptionsNET.BinPutImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                                local_dblTimeToMaturity, this.Dividend, this.intModelType, this.ForeignRate, this.BinSteps, this.FlagEurAm, this.PutPrice, 100);
                        break;
                    case ((int)enumOtions.Black76):
                        // The Black 76 solvers, like its pricing calls, take no dividend.
                        dblIVCall = this.objOptionsNET.BLImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.CallPrice, 100);
                        dblIVPut = this.objOptionsNET.BLImpliedVolatilityPut(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.PutPrice, 100);
                        break;
                    case ((int)enumOtions.GarmanKohlhagen):
                        // The Garman-Kohlhagen solvers take ForeignRate where the Black-Scholes
                        // solvers take Dividend.
                        dblIVCall = this.objOptionsNET.GKImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.ForeignRate, this.CallPrice, 100);
                        dblIVPut = this.objOptionsNET.GKImpliedVolatilityPut(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.ForeignRate, this.PutPrice, 100);
                        break;
                    case ((int)enumOtions.BjerksundStensland):
                        // The model type and foreign rate follow Dividend, matching the order used
                        // in the pricing calls.
                        dblIVCall = this.objOptionsNET.BJEImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Dividend, this.intModelType, this.ForeignRate, this.CallPrice, 100);

                        dblIVPut = this.objOptionsNET.BJEImpliedVolatilityPut(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Dividend, this.intModelType, this.ForeignRate, this.PutPrice, 100);
                        break;
                    case ((int)enumOtions.BaroneAdesiWhaley):
                        dblIVCall = this.objOptionsNET.BAWImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Dividend, this.intModelType, this.ForeignRate, this.CallPrice, 100);

                        dblIVPut = this.objOptionsNET.BAWImpliedVolatilityPut(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.Dividend, this.intModelType, this.ForeignRate, this.PutPrice, 100);
                        break;
                    case ((int)enumOtions.MertonJumpDiffusion):
                        // The Merton solvers take the market price before the jump parameters,
                        // whereas the pricing calls put the jump parameters right after
                        // volatility.
                        dblIVCall = this.objOptionsNET.MJDImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.CallPrice, this.GammaJ, this.Lambda, 100);
                        dblIVPut = this.objOptionsNET.MJDImpliedVolatilityPut(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            local_dblTimeToMaturity, this.PutPrice, this.GammaJ, this.Lambda, 100);
                        break;
                    case ((int)enumOtions.French84):
                        CalDaysMaturity = CalDaysMaturity;
                        CalDaysYear = CalDaysYear;
                        TradingDaysMaturity = TradingDaysMaturity;
                        TradingDaysYear = TradingDaysYear;

                        // FR84 combines to one implied vol
                        dblIVCall = this.objOptionsNET.FR84ImpliedVolatility(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            CalDaysMaturity, CalDaysYear, TradingDaysMaturity, TradingDaysYear, this.Dividend, this.CallPrice, 100);
                        // The put solve uses the same four day counts, with PutPrice as its
                        // target.
                        dblIVPut = this.objOptionsNET.FR84ImpliedVolatilityPut(this.StockPrice, this.ExercisePrice, this.InterestRate,
                            CalDaysMaturity, CalDaysYear, TradingDaysMaturity, TradingDaysYear, this.Dividend, this.PutPrice, 100);
                        break;
                    // Only the call implied volatility is solved. dblIVPut stays zero, so
                    // OImpliedVolPut reads zero, and so does OImpliedVol when SetPut is set.
                    case ((int)enumOtions.RollGeskeWhaley):
                        DividendAmount = DividendAmount;
                        // 6/5/08 days to maturity
                        local_dblDividendTime = this.DividendTime / 365.0;

                        // IV for Calls:
                        dblIVCall = objOptionsNET.RGWImpliedVolatility(
                            this.StockPrice, this.ExercisePrice, this.InterestRate, local_dblTimeToMaturity,
                            this.DividendAmount, local_dblDividendTime, this.CallPrice, 100);
                        break;
                }

                // Both values are published only when every solve in the case has returned. A
                // thrown exception publishes them as zero.
                this.OImpliedVolCall = (dblIVCall);
                this.OImpliedVolPut = (dblIVPut);

                // The combined value follows SetPut as it stands when the solves finish.
                if (SetPut)
                    this.OImpliedVol = this.OImpliedVolPut;
                else
                    this.OImpliedVol = this.OImpliedVolCall;


            }
            catch
            {
                // IV failed: no volatility is shown for these inputs
                this.OImpliedVolCall = 0;
                this.OImpliedVolPut = 0;
                this.OImpliedVol = 0;
            }
        }


        /// <summary>
        /// Abort Iterative Methods
        /// </summary>
        public void Abort()
        {
            // Setting the flag before forwarding lets a running GetImpliedVol skip its binomial
            // put solve. Clones have their own flag and library object, so aborting one calculator
            // does not reach another.
            intAbortAll = 1;
            this.objOptionsNET.Abort();
        }

        /// <summary>
        /// After copying, the clone's inputs, model choice and outputs change independently of the
        /// original, since every field except the COM object and the event is a value type.
        /// </summary>
        public clsOptionCalculator Clone()
        {
            // The copy takes every input and output of this calculator, with a COM object of its
            // own and none of this one's PropertyChanged subscribers.
            clsOptionCalculator clone = (clsOptionCalculator)this.MemberwiseClone();
            clone.objOptionsNET = new OptionsNET();
            // Without this line, the copied delegate field would send the clone's notifications to
            // the original's subscribers.
            clone.PropertyChanged = null;
            

            return clone;
        }

        /// <summary>
        /// Each setter passes its own property name. The event argument carries only that name, not
        /// the new value.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            // The handler is read once, so a subscriber that detaches meanwhile cannot make the
            // invoke throw.
            PropertyChangedEventHandler objHandler = PropertyChanged;
            if (objHandler != null)
            {
                // The sender is this calculator, so a handler attached to both a calculator and
                // its clone can tell which one changed.
                objHandler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
