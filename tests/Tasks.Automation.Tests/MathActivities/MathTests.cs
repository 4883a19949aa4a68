using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Statistics;
using Tasks.Automation.Math;
using CreateVector = Tasks.Automation.Math.CreateVector;
using Xunit;

namespace Tasks.Automation.Tests.MathActivities
{
    /// <summary>
    /// Each test runs one activity through WorkflowRunner and checks its outputs against values
    /// worked by hand. Doubles compare to 10 decimal places.
    /// </summary>
    public class MathTests
    {
        /// <summary>
        /// B - A is {1, 2, 2, 0, 0}, and most of the distance figures follow from it.
        /// </summary>
        static readonly List<double> A = new List<double> { 1, 2, 3, 4, 5 };
        static readonly List<double> B = new List<double> { 2, 4, 5, 4, 5 };

        /// <summary>
        /// Takes input names and values in turn. An odd count throws IndexOutOfRangeException on
        /// the missing value, and a repeated name keeps the last value.
        /// </summary>
        static IDictionary<string, object> Run(Activity activity, params object[] namesAndValues)
        {
            var inputs = new Dictionary<string, object>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                inputs[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return WorkflowRunner.Run(activity, inputs);
        }

        /// <summary>
        /// Throws if the output is absent or is not a boxed double.
        /// </summary>
        static double Out(Activity activity, string output, params object[] namesAndValues)
        {
            return (double)Run(activity, namesAndValues)[output];
        }

        /// <summary>
        /// Builds a List&lt;double?&gt; for activities whose sample inputs are nullable.
        /// </summary>
        static List<double?> Sample(params double[] values)
        {
            return values.Select(v => (double?)v).ToList();
        }

        [Fact]
        public void DistancesBetweenTwoVectors()
        {
            object[] ab = { "DataA", A, "DataB", B };
            // Canberra is 1/3 + 2/6 + 2/8 = 11/12. Chebyshev is 2, Euclidean is sqrt(9), three
            // positions differ, MAE is 5/5, MSE is 9/5, and Manhattan and SAD are 5.
            Assert.Equal(11.0 / 12, Out(new DistanceCanberra(), "CanberraDistance", ab), 10);
            Assert.Equal(2, Out(new DistanceChebyshev(), "ChebyshevDistance", ab), 10);
            // A·B = 66, |A|² = 55 and |B|² = 86.
            Assert.Equal(1 - 66 / System.Math.Sqrt(55 * 86), Out(new DistanceCosine(), "CosineDistance", ab), 10);
            Assert.Equal(3, Out(new DistanceEuclidean(), "EuclideanDistance", ab), 10);
            Assert.Equal(3, Out(new DistanceHamming(), "HammingDistance", ab), 10);
            Assert.Equal(0.6, Out(new DistanceJaccard(), "JaccardDistance", ab), 10);
            Assert.Equal(1, Out(new DistanceMAE(), "MAEDistance", ab), 10);
            Assert.Equal(1.8, Out(new DistanceMSE(), "MSEDistance", ab), 10);
            Assert.Equal(5, Out(new DistanceManhattan(), "ManhattanDistance", ab), 10);
            // With PNorm 3 the cubes are 1 + 8 + 8 = 17, then cube-rooted.
            Assert.Equal(System.Math.Pow(17, 1.0 / 3), Out(new DistanceMinkowski(), "MinkowskiDistance", "DataA", A, "DataB", B, "PNorm", 3.0), 10);
            // One minus the Pearson correlation checked below.
            Assert.Equal(1 - 6 / System.Math.Sqrt(60), Out(new DistancePearson(), "PearsonDistance", ab), 10);
            Assert.Equal(5, Out(new DistanceSAD(), "SADDistance", ab), 10);
            Assert.Equal(9, Out(new DistanceSSD(), "SSDDistance", ab), 10);
        }

        [Fact]
        public void CorrelationAndCovariance()
        {
            // Deviations from the means 3 and 4 give a cross sum of 6 and square sums of 10 and 6.
            Assert.Equal(6 / System.Math.Sqrt(60), Out(new PearsonCorrelation(), "PearsonProductMomentCorrelation", "DataA", A, "DataB", B), 10);
            // Ties in B share ranks {1, 2.5, 4.5, 2.5, 4.5}, giving a cross sum of 7 and square
            // sums of 10 and 9.
            Assert.Equal(7 / System.Math.Sqrt(90), Out(new SpearmanCorrelation(), "SpearmanRankedCorrelation", "DataA", A, "DataB", B), 10);

            object[] samples = { "Sample1", Sample(1, 2, 3, 4, 5), "Sample2", Sample(2, 4, 5, 4, 5) };
            // The sample covariance divides the cross sum 6 by n - 1 = 4. The population type
            // divides by 5.
            Assert.Equal(1.5, Out(new StatsCovariance(), "CovarianceResult", samples), 10);
            Assert.Equal(1.2, Out(new StatsCovariance(), "CovarianceResult", samples.Concat(new object[] { "ConvarianceType", "PopulationConvariance" }).ToArray()), 10);
        }

        [Fact]
        public void DescriptiveStatistics()
        {
            var data = Sample(2, 4, 4, 4, 5, 5, 7, 9);
            var stats = Run(new DescriptiveStats(), "InputData", data);
            // The count is a boxed long, so an int 8 would not compare equal.
            Assert.Equal(8L, stats["OutCount"]);
            Assert.Equal(5, (double)stats["OutMean"], 10);
            Assert.Equal(2, (double)stats["OutMinimum"], 10);
            Assert.Equal(9, (double)stats["OutMaximum"], 10);
            // Squared deviations from the mean 5 sum to 32, and the sample variance divides by 7.
            Assert.Equal(32.0 / 7, (double)stats["OutVariance"], 10);
            Assert.Equal(System.Math.Sqrt(32.0 / 7), (double)stats["OutStandardDeviation"], 10);
            Assert.Equal(0.8184875533567996, (double)stats["OutSkewness"], 10);
            Assert.Equal(0.94062499999999980, (double)stats["OutKurtosis"], 10);

            Assert.Equal(0.94062499999999980, Out(new StatsKurtosis(), "UnbiasedPopulationKurtosis", "Sample1", data), 10);
            // Population figures use n = 8 and population sd 2. The fourth powers sum to 356, and
            // 44.5 / 16 - 3 = -0.21875.
            Assert.Equal(-0.21875, Out(new StatsPopulationKurtosis(), "FullPopulationKurtosis", "Sample1", data), 10);
            // The cubed deviations sum to 42, and 5.25 / 8 = 0.65625.
            Assert.Equal(0.65625, Out(new StatsPopulationSkewness(), "PopulationSkewness", "Sample1", data), 10);
            // The squares sum to 232, a mean of 29.
            Assert.Equal(System.Math.Sqrt(29), Out(new StatsRootMeanSquare(), "RootMeanSquare", "Sample1", data), 10);
            // frequencies 1/8, 3/8, 2/8, 1/8, 1/8, in bits
            Assert.Equal(3 * 0.375 + 0.375 * System.Math.Log(8.0 / 3, 2) + 0.5, Out(new StatsEntropy(), "Entropy", "Sample1", data), 10);
            // With window 2 the first value stands alone, then each value is averaged with its
            // predecessor.
            Assert.Equal(new List<double> { 1, 1.5, 2.5, 3.5, 4.5 }, Run(new StatsMovingAverage(), "Sample1", A, "WindowSize", 2)["MovingAverage"]);
        }

        [Fact]
        public void OrderStatisticsQuantilesRanksAndHistogram()
        {
            // Sorted, this is 1, 1, 2, 3, 4, 5, 6, 9.
            var sample = Sample(3, 1, 4, 1, 5, 9, 2, 6);
            Assert.Equal(3.5, Out(new StatsPercentile(), "PPercentileValue", "Sample1", sample, "PercentileSelector", 50), 10);
            Assert.Equal(17.0 / 12, Out(new StatsQuantile(), "TauThQuantile", "Sample1", sample, "Tau", 0.25), 10);
            Assert.Equal(17.0 / 12, Out(new StatsLowerQuartile(), "FirstQuartileValue", "Sample1", sample), 10);
            Assert.Equal(67.0 / 12, Out(new StatsUpperQuartile(), "ThirdUpperQuartileValue", "Sample1", sample), 10);
            // 67/12 - 17/12.
            Assert.Equal(50.0 / 12, Out(new StatsInterQuartileRange(), "InterQuartileRange", "Sample1", sample), 10);
            Assert.Equal(new[] { 1, 1.41666667, 3.5, 5.58333333, 9 }, ((double[])Run(new StatsFiveNumberSummary(), "Sample1", sample)["Summary"]).Select(v => System.Math.Round(v, 8)));
            // The inverse CDF at 0.5 gives the fourth sorted value, and four of the eight values
            // are at most 3.
            Assert.Equal(3, Out(new StatsEmpiricalInvCDF(), "EmpiricalInvCDFAtX", "Sample1", sample, "TAU", 0.5), 10);
            Assert.Equal(0.5, Out(new StatsEmpiricalCDF(), "EmpiricalCDFAtX", "Sample1", sample, "X", 3.0), 10);
            // Order is 1-based: this is the second smallest of {1, 1, 3, 4, 5}.
            Assert.Equal(1, Out(new StatsOrderStatistic(), "OrderStatistic", "Sample1", new List<double> { 3, 1, 4, 1, 5 }, "Order", 2), 10);
            // The tied 1s share ranks 1 and 2 as 1.5.
            Assert.Equal(new[] { 4, 1.5, 5, 1.5, 6, 8, 3, 7 }, (double[])Run(new StatsAverageRank(), "Sample1", sample)["AverageRanks"]);
            // 4 has rank 5 of 8, so (5 - 1) / (8 - 1).
            Assert.Equal(4.0 / 7, Out(new StatsQuantileRank(), "QuantileRank", "Sample1", sample, "X", 4.0), 10);

            // The range 1 to 9 splits into two buckets of width 4: 1 to 4 fall in the first and 9
            // sits alone in the second.
            var buckets = (List<Bucket>)Run(new HistogramBuckets(), "Data", new List<double> { 1, 2, 2, 3, 4, 9 }, "NoOfBuckets", 2)["OutBuckets"];
            Assert.Equal(new[] { 5.0, 1.0 }, buckets.Select(b => b.Count));
        }

        [Fact]
        public void DiscreteDistributionReturnsItsValuesAndCdf()
        {
            // With p = 0.3 and n = 10, the mean is 3, the variance is 10 · 0.3 · 0.7 = 2.1 and the
            // maximum is n.
            var binomial = Run(new DiscreteDistribution(), "DistributionType", "Binomial", "FirstDouble", 0.3, "First", 10, "X", 3);
            Assert.Equal(3, (double)binomial["MeanOfGammaDistribution"], 10);
            Assert.Equal(2.1, (double)binomial["VarianceOfGammaDistribution"], 10);
            Assert.Equal(10, (double)binomial["MaxOfGammaDistribution"], 10);
            Assert.Equal(0.2668279319999998, (double)binomial["Probability"], 10);
            Assert.Equal(0.6496107184000002, (double)binomial["CumulativeDistributionAtX"], 10);

            // MathNet has no closed form for the median of a negative binomial: that output is NaN, the others are computed
            var negativeBinomial = Run(new DiscreteDistribution(), "DistributionType", "Negative Binomial", "FirstDouble", 2.0, "SecondDouble", 0.5, "X", 1);
            Assert.True(double.IsNaN((double)negativeBinomial["MedianOfGammaDistribution"]));
            // With r = 2 and p = 0.5, the mean is r(1 - p) / p = 2.
            Assert.Equal(2, (double)negativeBinomial["MeanOfGammaDistribution"], 10);
        }

        [Fact]
        public void ContinuousDistributionReturnsItsValuesAndCdf()
        {
            // Second is the standard deviation, so the variance is 4 and the CDF at 1 is Φ(0.5).
            var normal = Run(new ContinuousDistribution(), "DistributionType", "Normal", "First", 0.0, "Second", 2.0, "X", 1.0);
            Assert.Equal(0, (double)normal["MedianOfGammaDistribution"], 10);
            Assert.Equal(4, (double)normal["VarianceOfGammaDistribution"], 10);
            Assert.Equal(0.17603266338214976, (double)normal["DensityDistributionAtX"], 10);
            Assert.Equal(0.6914624612740131, (double)normal["CumulativeDistributionAtX"], 10);

            var gamma = Run(new ContinuousDistribution(), "DistributionType", "Gamma", "First", 2.0, "Second", 0.5, "X", 3.0);
            // With shape 2 and rate 0.5, the mean is 2 / 0.5 and the mode is (2 - 1) / 0.5. The
            // median output is NaN.
            Assert.Equal(4, (double)gamma["MeanOfGammaDistribution"], 10);
            Assert.Equal(2, (double)gamma["ModeOfGammaDistribution"], 10);
            Assert.True(double.IsNaN((double)gamma["MedianOfGammaDistribution"]));
            Assert.Equal(0.4421745996289252, (double)gamma["CumulativeDistributionAtX"], 10);

            var studentT = Run(new ContinuousDistribution(), "DistributionType", "Student-T", "First", 0.0, "Second", 1.0, "Third", 5.0, "X", 0.0);
            Assert.Equal(0.3796066898224944, (double)studentT["DensityDistributionAtX"], 10);
            // The distribution is symmetric about location 0, so the CDF there is one half.
            Assert.Equal(0.5, (double)studentT["CumulativeDistributionAtX"], 10);
        }

        [Fact]
        public void LeastSquaresRegression()
        {
            var x = new List<double> { 0, 1, 2, 3, 4 };
            // For y = 1 + 2x, Item1 is the intercept and Item2 the slope.
            var line = (Tuple<double, double>)Run(new RegressionFitLine(), "DataA", x, "DataB", new List<double> { 1, 3, 5, 7, 9 })["LeastSquaresFitting"];
            Assert.Equal(1, line.Item1, 10);
            Assert.Equal(2, line.Item2, 10);

            // y = 1 + x^2
            object[] parabola = { "DataA", x, "DataB", new List<double> { 1, 2, 5, 10, 17 }, "Order", 2 };
            // Every method must return the coefficients lowest order first.
            foreach (var fit in new Activity[] { new RegressionFitPolynomialMethodNormalEquations(), new RegressionFitPolynomialMethodQR(), new RegressionFitPolynomialMethodSvd() })
            {
                var coefficients = (List<double>)Run(fit, parabola)["LeastSquaresFitting"];
                Assert.Equal(new[] { 1.0, 0, 1 }, coefficients.Select(c => System.Math.Round(c, 8) + 0.0));
            }
        }

        [Fact]
        public void CreateVectorFeedsVectorNorms()
        {
            var vector = Run(new CreateVector(), "CommaSeparatedDoubleVectorItems", "3, -4, 12")["OutVector"];
            var norms = Run(new CalculateVectorColumnNorm(), "InVector", vector);
            // |3| + |-4| + |12| = 19, and sqrt(9 + 16 + 144) = 13.
            Assert.Equal(19, (double)norms["OutVectorL1Norm"], 10);
            Assert.Equal(13, (double)norms["OutVectorL2Norm"], 10);
        }

        [Fact]
        public void CreateVectorWithAnInvalidValueGivesNoVector()
        {
            Assert.Null(Run(new CreateVector(), "CommaSeparatedDoubleVectorItems", "1, two, 3")["OutVector"]);
        }

        [Fact]
        public void DelimitedFileMatrixFeedsNormsCholeskyAndSolve()
        {
            // A unique name keeps parallel runs from sharing the file.
            string path = Path.Combine(Path.GetTempPath(), "matrix-" + Guid.NewGuid() + ".csv");
            // header line, a quoted value, and a missing value (row 3, column 1)
            File.WriteAllText(path, "a;b;c\n4;12;\"-16\"\n12;37;-43\n;-43;98\n");
            try
            {
                // The missing cell takes -16, which makes the matrix symmetric positive definite
                // as Cholesky needs.
                var matrix = (Matrix<double>)Run(new ExcelMatrixDataReader { HasHeader = true }, "FilePath", path, "Delimiter", ";", "MissingValue", (double?)-16)["OutMatrix"];
                Assert.Equal(new double[,] { { 4, 12, -16 }, { 12, 37, -43 }, { -16, -43, 98 } }, matrix.ToArray());

                var columnNorms = (Vector<double>)Run(new CalculateMatrixColumnNorm(), "InMatrix", matrix, "Norm", 1.0)["OutVector"];
                // Column sums of absolute values are 4 + 12 + 16, 12 + 37 + 43 and 16 + 43 + 98.
                Assert.Equal(new double[] { 32, 92, 157 }, columnNorms.ToArray());

                var cholesky = Run(new CholeskyDecomposition(), "InMatrix", matrix);
                // L has diagonal 2, 1, 3, so the determinant is (2 · 1 · 3)² = 36.
                Assert.Equal(36, (double)cholesky["Determinant"], 8);
                Assert.Equal(System.Math.Log(36), (double)cholesky["DeterminantLn"], 8);

                var b = Run(new CreateVector(), "CommaSeparatedDoubleVectorItems", "0,6,39")["OutVector"];
                // b holds the row sums of the matrix, so x is all ones.
                var x = (Vector<double>)Run(new SolveLUDecomposition(), "AMatrix", matrix, "BVector", b)["OutxVector"];
                Assert.Equal(new double[] { 1, 1, 1 }, x.Select(v => System.Math.Round(v, 8)));

                // an empty field and a cell missing from a short row take the missing value; NaN when none is given
                File.WriteAllText(path, "1,,3\n4,5\n6,7,8\n");
                // Without HasHeader the first line is data.
                var gaps = (Matrix<double>)Run(new ExcelMatrixDataReader(), "FilePath", path, "Delimiter", ",", "MissingValue", (double?)-1)["OutMatrix"];
                Assert.Equal(new double[,] { { 1, -1, 3 }, { 4, 5, -1 }, { 6, 7, 8 } }, gaps.ToArray());
                Assert.True(double.IsNaN(((Matrix<double>)Run(new ExcelMatrixDataReader(), "FilePath", path)["OutMatrix"])[0, 1]));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
