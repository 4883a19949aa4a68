using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using MathNet.Numerics;
using MathNet.Numerics.Data.Text;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;
using Tasks.Automation.Common;

namespace Tasks.Automation.Math
{
	/// <summary>
	/// Emits one average per input value, using fewer values until WindowSize of them have been
	/// seen. For example, [1, 2, 3, 4] with window 2 gives [1, 1.5, 2.5, 3.5].
	/// </summary>
	public class StatsMovingAverage : VIPNativeActivity
    {
        public InArgument<List<double>> Sample1 { get; set; }
        public InArgument<int> WindowSize { get; set; }

        public OutArgument<List<double>> MovingAverage { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
           // ToList evaluates the lazy sequence now, so the output holds values rather than a
           // deferred query.
           MovingAverage.Set(context, Sample1.Get(context).MovingAverage(WindowSize.Get(context)).ToList());
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

    }

    /// <summary>
    /// The nullable overloads skip entries without a value; the other single-sample activities
    /// below work the same way.
    /// </summary>
    public class StatsLowerQuartile : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public OutArgument<double> FirstQuartileValue { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            FirstQuartileValue.Set(context, Sample1.Get(context).LowerQuartile());
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// Needs at least four values; with fewer, the result is NaN.
    /// </summary>
    public class StatsKurtosis : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public OutArgument<double> UnbiasedPopulationKurtosis { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            UnbiasedPopulationKurtosis.Set(context, Sample1.Get(context).Kurtosis());
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    public class StatsInterQuartileRange : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public OutArgument<double> InterQuartileRange { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            InterQuartileRange.Set(context, Sample1.Get(context).InterquartileRange());
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// Summary holds five values in this order: minimum, lower quartile, median, upper quartile,
    /// maximum.
    /// </summary>
    public class StatsFiveNumberSummary : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public OutArgument<double[]> Summary { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            Summary.Set(context, Sample1.Get(context).FiveNumberSummary());
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// Shannon entropy in bits of how often each distinct value occurs. For example, [1, 1, 2, 2]
    /// gives 1.
    /// </summary>
    public class StatsEntropy : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public OutArgument<double> Entropy { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            Entropy.Set(context, Statistics.Entropy(Sample1.Get(context)));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// TAU is a probability from 0 to 1, and the result is the sample value at that quantile.
    /// </summary>
    public class StatsEmpiricalInvCDF : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public InArgument<double> TAU { get; set; }
        public OutArgument<double> EmpiricalInvCDFAtX { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            EmpiricalInvCDFAtX.Set(context, Sample1.Get(context).EmpiricalInvCDF(TAU.Get(context)));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// Fraction of values at or below X. For example, [1, 2, 3, 4] with X = 2 gives 0.5.
    /// </summary>
    public class StatsEmpiricalCDF : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public InArgument<double> X { get; set; }
        public OutArgument<double> EmpiricalCDFAtX { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            EmpiricalCDFAtX.Set(context, Sample1.Get(context).EmpiricalCDF(X.Get(context)));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }


    /// <summary>
    /// Sample covariance divides by n - 1 and population covariance by n, so for x = y = [1, 2, 3]
    /// they give 1 and 2/3. Sample1 and Sample2 must be the same length.
    /// </summary>
    public class StatsCovariance : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
        public InArgument<List<double?>> Sample2 { get; set; }
        public OutArgument<double> CovarianceResult { get; set; }

        [System.ComponentModel.Description("Convariance type can be - Convariance, PopulationConvariance")]
        public InArgument<string> ConvarianceType { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            double covariance = 0.0;

            // A null or empty type is written back into the argument as the default, so the switch
            // below never calls ToLower on null.
            if(string.IsNullOrEmpty(ConvarianceType.Get(context)))
            {
                ConvarianceType.Set(context, "Convariance");
            }

            switch(ConvarianceType.Get(context).ToLower())
            {
                case "populationconvariance":
                    covariance = Sample1.Get(context).PopulationCovariance(Sample2.Get(context));
                    break;
                // Any unrecognised type string, not only the default, falls through to sample
                // covariance.
                default: // default is Convariance 
                case "convariance":
                    covariance = Sample1.Get(context).Covariance(Sample2.Get(context));
                    break;
            }              

            CovarianceResult.Set(context, covariance);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
    
    /// <summary>
    /// IncreasedAccuracy is a plain property rather than an InArgument, so it is fixed when the
    /// workflow is designed, not per run.
    /// </summary>
    public class DescriptiveStats : VIPNativeActivity
    {
        public InArgument<List<double?>> InputData { get; set; }
        public bool IncreasedAccuracy { get; set; }
        public OutArgument<long> OutCount { get; set; }
        public OutArgument<double> OutKurtosis { get; set; }
        public OutArgument<double> OutMaximum { get; set; }
        public OutArgument<double> OutMean { get; set; }
        public OutArgument<double> OutMinimum { get; set; }
        public OutArgument<double> OutSkewness { get; set; }
        public OutArgument<double> OutStandardDeviation { get; set; }
        public OutArgument<double> OutVariance { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Entries without a value are skipped, so OutCount is the number of non-null entries.
            // Variance needs two values, skewness three and kurtosis four; with fewer, those
            // outputs are NaN.
            var descriptiveStatistics = new DescriptiveStatistics(InputData.Get(context), IncreasedAccuracy);
            
            OutCount.Set(context, descriptiveStatistics.Count);
            OutKurtosis.Set(context, descriptiveStatistics.Kurtosis);
            OutMaximum.Set(context, descriptiveStatistics.Maximum);
            OutMean.Set(context, descriptiveStatistics.Mean);
            OutMinimum.Set(context, descriptiveStatistics.Minimum);
            OutSkewness.Set(context, descriptiveStatistics.Skewness);
            OutStandardDeviation.Set(context, descriptiveStatistics.StandardDeviation);
            OutVariance.Set(context, descriptiveStatistics.Variance);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    // MathNet throws NotSupportedException for a property a distribution has no closed form for (e.g. the median of Gamma)
    internal static class DistributionProperty
    {
        /// <summary>
        /// Only NotSupportedException becomes NaN; any other exception from the property still
        /// propagates.
        /// </summary>
        public static double OrNaN(Func<double> property)
        {
            try
            {
                return property();
            }
            catch (NotSupportedException)
            {
                return double.NaN;
            }
        }
    }

    /// <summary>
    /// DistributionType is matched case-insensitively and must not be null. Each type reads only
    /// the arguments it needs, and the distribution constructor rejects invalid parameters before
    /// any output is set.
    /// </summary>
    public class DiscreteDistribution : VIPNativeActivity
    {
        public InArgument<int> First { get; set; }
        public InArgument<double> FirstDouble { get; set; }
        public InArgument<int> Second { get; set; }
        public InArgument<double> SecondDouble { get; set; }
        public InArgument<int> Third { get; set; }
        public InArgument<int> Fourth { get; set; }
        public InArgument<int> X { get; set; }
        public InArgument<string> DistributionType { get; set; }
        public OutArgument<double> CumulativeDistributionAtX { get; set; }

        public OutArgument<double> Probability { get; set; }
        public OutArgument<double> MeanOfGammaDistribution { get; set; }
        public OutArgument<double> MedianOfGammaDistribution { get; set; }
        public OutArgument<double> ModeOfGammaDistribution { get; set; }
        public OutArgument<double> MinOfGammaDistribution { get; set; }
        public OutArgument<double> MaxOfGammaDistribution { get; set; }
        public OutArgument<double> VarianceOfGammaDistribution { get; set; }
        public OutArgument<double> StdDevOfGammaDistribution { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            IDiscreteDistribution discreteUnivariateDistribution = null;

            if (DistributionType.Get(context).ToLower() == "discrete uniform" || DistributionType.Get(context).ToLower() == "discreteuniform")
            {
                // First and Second are the lower and upper bounds, both inclusive.
                discreteUnivariateDistribution = new DiscreteUniform(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "bernoulli")
            {
                // FirstDouble is the success probability.
                discreteUnivariateDistribution = new Bernoulli(FirstDouble.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "binomial")
            {
                // Success probability FirstDouble over First trials.
                discreteUnivariateDistribution = new Binomial(FirstDouble.Get(context), First.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "negative binomial" || DistributionType.Get(context).ToLower() == "negativebinomial")
            {
                // FirstDouble is the number of successes r and SecondDouble the success
                // probability p.
                discreteUnivariateDistribution = new NegativeBinomial(FirstDouble.Get(context), SecondDouble.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "geometric")
            {
                discreteUnivariateDistribution = new Geometric(FirstDouble.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "hypergeometric")
            {
                // Population size, number of successes in the population, and number of draws, in
                // that order.
                discreteUnivariateDistribution = new Hypergeometric(First.Get(context), Second.Get(context), Third.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "poisson")
            {
                discreteUnivariateDistribution = new Poisson(FirstDouble.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "conway-maxwell-poisson")
            {
                // FirstDouble is lambda and SecondDouble is nu.
                discreteUnivariateDistribution = new ConwayMaxwellPoisson(FirstDouble.Get(context), SecondDouble.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "zipf")
            {
                // FirstDouble is the exponent s and First is the number of elements.
                discreteUnivariateDistribution = new Zipf(FirstDouble.Get(context), First.Get(context));
            }
            else
            {
                // Unknown names fail here, before any output is set.
                throw new NotSupportedException("Unknown discrete distribution type: " + DistributionType.Get(context));
            }

            // These outputs hold the properties of whichever distribution was built above. A
            // property with no closed form comes out as NaN instead of failing the activity.
            MeanOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => discreteUnivariateDistribution.Mean));
            MedianOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => discreteUnivariateDistribution.Median));
            ModeOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => discreteUnivariateDistribution.Mode));
            // Minimum is read directly, so an exception from it is not turned into NaN.
            MinOfGammaDistribution.Set(context, discreteUnivariateDistribution.Minimum);
            MaxOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => discreteUnivariateDistribution.Maximum));
            VarianceOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => discreteUnivariateDistribution.Variance));
            StdDevOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => discreteUnivariateDistribution.StdDev));

            // X is an int, so only integer points are evaluated.
            Probability.Set(context, discreteUnivariateDistribution.Probability(X.Get(context)));
            CumulativeDistributionAtX.Set(context, discreteUnivariateDistribution.CumulativeDistribution(X.Get(context)));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    // Linear algebraic
    // Vectors

    public class CreateVector : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<string> CommaSeparatedDoubleVectorItems { get; set; }
        public OutArgument<Vector<double>> OutVector { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // RemoveEmptyEntries drops empty items, so "1,,2" gives two values. An item of only
            // spaces, such as " ", is kept and fails the check below.
            var commaSeparatedDoubles = CommaSeparatedDoubleVectorItems.Get(context).Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            double tempDouble = 0;

            // Every item must parse before any is converted. An empty string yields no items, and
            // TrueForAll is true for an empty list.
            if (commaSeparatedDoubles.TrueForAll(x => double.TryParse(x.Trim(), out tempDouble)))
            {
                var dblValues = commaSeparatedDoubles.ConvertAll(x => Convert.ToDouble(x));
                OutVector.Set(context, Vector<double>.Build.Dense(dblValues.ToArray()));
            }
            else
            {
                // On invalid input, nothing is set on OutVector; the activity only logs and
                // completes.
                Logger.LogMessage(string.Format("{0} has invalid values. Comma separated values should only have real no.", CommaSeparatedDoubleVectorItems.Get(context)), LoggingMode.WriteToEvent);
            }
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }


    // Matrices / reading from delimited files

    public class ExcelMatrixDataReader : VIPNativeActivity
    {
        public InArgument<string> FilePath { get; set; }
        public bool HasHeader { get; set; }
        public bool ConstructSparseMatrix { get; set; }
        public InArgument<string> Delimiter { get; set; }
        public InArgument<string> FormatProvider { get; set; }
        public InArgument<Nullable<double>> MissingValue { get; set; }
        public OutArgument<Matrix<double>> OutMatrix { get; set; }


        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The default delimiter is a comma, and it is written back into the argument.
            if (string.IsNullOrEmpty(Delimiter.Get(context)))
            {
                Delimiter.Set(context, ",");
            }

            System.Globalization.CultureInfo cultureInfo = null;

            // FormatProvider is a culture name such as "de-DE", which reads "1,5" as 1.5; an
            // unknown name throws. Without it, the invariant culture reads "1.5" the same way on
            // every machine.
            if (!string.IsNullOrEmpty(FormatProvider.Get(context)))
            {
                cultureInfo = new System.Globalization.CultureInfo(FormatProvider.Get(context));
            }
            else
            {
                cultureInfo = System.Globalization.CultureInfo.InvariantCulture;
            }

            // ConstructSparseMatrix chooses sparse or dense storage, and MissingValue, when given,
            // is used for empty fields.
            OutMatrix.Set(context, DelimitedReader.Read<double>(FilePath.Get(context), ConstructSparseMatrix, Delimiter.Get(context), HasHeader, cultureInfo, MissingValue.Get(context)));
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }
    
    /// <summary>
    /// Same scheme as DiscreteDistribution: DistributionType must not be null, it is matched
    /// case-insensitively, and each type reads only the First to Fourth arguments it needs.
    /// </summary>
    public class ContinuousDistribution : VIPNativeActivity
    {
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<double> First { get; set; }
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<double> Second { get; set; }
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<double> Third { get; set; }
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<double> Fourth { get; set; }
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<double> X { get; set; }
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> DistributionType { get; set; }
        [System.ComponentModel.Category("Input Properties")]
        public OutArgument<double> CumulativeDistributionAtX { get; set; }

        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> DensityDistributionAtX { get; set; }
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> MeanOfGammaDistribution { get; set; }
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> MedianOfGammaDistribution { get; set; }
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> ModeOfGammaDistribution { get; set; }
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> MinOfGammaDistribution { get; set; }
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> MaxOfGammaDistribution { get; set; }
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> VarianceOfGammaDistribution { get; set; }
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<double> StdDevOfGammaDistribution { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            IContinuousDistribution continuousUnivariateDistribution = null;

            if (DistributionType.Get(context).ToLower() == "gamma")
            {
                // Shape First and rate Second.
                continuousUnivariateDistribution = new Gamma(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "continuousuniform" || DistributionType.Get(context).ToLower() == "continuous uniform")
            {
                continuousUnivariateDistribution = new ContinuousUniform(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "normal")
            {
                // Mean First and standard deviation Second.
                continuousUnivariateDistribution = new Normal(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "log normal" || DistributionType.Get(context).ToLower() == "lognormal")
            {
                // First and Second are the mean and standard deviation of the logarithm.
                continuousUnivariateDistribution = new LogNormal(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "beta")
            {
                continuousUnivariateDistribution = new Beta(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "cauchy")
            {
                // Location First and scale Second.
                continuousUnivariateDistribution = new Cauchy(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "chi")
            {
                continuousUnivariateDistribution = new Chi(First.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "chisquared" || DistributionType.Get(context).ToLower() == "chi squared")
            {
                continuousUnivariateDistribution = new ChiSquared(First.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "erlang")
            {
                // Convert.ToInt32 rounds half to even, so a shape of 2.5 becomes 2 and 3.5 becomes
                // 4.
                continuousUnivariateDistribution = new Erlang(Convert.ToInt32(First.Get(context)), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "exponential")
            {
                continuousUnivariateDistribution = new Exponential(First.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "fisher-snedecor")
            {
                continuousUnivariateDistribution = new FisherSnedecor(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "inverse gamma" || DistributionType.Get(context).ToLower() == "inversegamma")
            {
                continuousUnivariateDistribution = new InverseGamma(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "laplace")
            {
                continuousUnivariateDistribution = new Laplace(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "pareto")
            {
                // Scale First and shape Second.
                continuousUnivariateDistribution = new Pareto(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "rayleigh")
            {
                continuousUnivariateDistribution = new Rayleigh(First.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "stable")
            {
                // Alpha, beta, scale and location, in that order.
                continuousUnivariateDistribution = new Stable(First.Get(context), Second.Get(context), Third.Get(context), Fourth.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "student-t" || DistributionType.Get(context).ToLower() == "studentt")
            {
                // Location, scale and degrees of freedom, in that order.
                continuousUnivariateDistribution = new StudentT(First.Get(context), Second.Get(context), Third.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "weibull")
            {
                // Shape First and scale Second.
                continuousUnivariateDistribution = new Weibull(First.Get(context), Second.Get(context));
            }
            else if (DistributionType.Get(context).ToLower() == "triangular")
            {
                // Lower bound, upper bound and mode, in that order.
                continuousUnivariateDistribution = new Triangular(First.Get(context), Second.Get(context), Third.Get(context));
            }
            else
            {
                throw new NotSupportedException("Unknown continuous distribution type: " + DistributionType.Get(context));
            }

            // A property with no closed form gives NaN; Minimum below is not guarded.
            MeanOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => continuousUnivariateDistribution.Mean));
            MedianOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => continuousUnivariateDistribution.Median));
            ModeOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => continuousUnivariateDistribution.Mode));
            MinOfGammaDistribution.Set(context, continuousUnivariateDistribution.Minimum);
            MaxOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => continuousUnivariateDistribution.Maximum));
            VarianceOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => continuousUnivariateDistribution.Variance));
            StdDevOfGammaDistribution.Set(context, DistributionProperty.OrNaN(() => continuousUnivariateDistribution.StdDev));

            // X is a double here, so any real point can be evaluated.
            DensityDistributionAtX.Set(context, continuousUnivariateDistribution.Density(X.Get(context)));
            CumulativeDistributionAtX.Set(context, continuousUnivariateDistribution.CumulativeDistribution(X.Get(context)));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// Solves AMatrix · x = BVector, so BVector's length must equal AMatrix's row count. For A =
    /// [[2, 0], [0, 4]] and b = [2, 8], x is [1, 2].
    /// </summary>
    public class SolveLUDecomposition : VIPNativeActivity
    {
        public InArgument<Vector<double>> BVector { get; set; }
        public InArgument<Matrix<double>> AMatrix { get; set; }
        public OutArgument<Vector<double>> OutxVector { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            OutxVector.Set(context, AMatrix.Get(context).Solve(BVector.Get(context)));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }   
}
