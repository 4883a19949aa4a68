using Tasks.Automation.Common;
using System.Activities;
using System.Collections.Generic;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.Statistics;
using MathNet.Numerics.Integration;
using MathNet.Numerics.IntegralTransforms;
using MathNet.Numerics.Providers;
using MathNet.Numerics.Random;
using MathNet.Numerics.Distributions;
using MathNet.Numerics.Data.Text;
using MathNet.Numerics.LinearRegression;

namespace Tasks.Automation.Math
{
    /// <summary>
    /// Returns the p-th percentile of the sample, with p given by PercentileSelector from 0 to 100.
    /// </summary>
    public class StatsPercentile : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
       
        public InArgument<int> PercentileSelector { get; set; }
       
        public OutArgument<double> PPercentileValue { get; set; }
        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Null entries are ignored. Results between data points are interpolated, so [1, 2, 3,
            // 4] at 50 gives 2.5, which is not itself a sample value.
            PPercentileValue.Set( context , Statistics.Percentile( Sample1.Get(context), PercentileSelector.Get(context)));
        }

        #endregion

        public override void PreExecute(NativeActivityContext context)
        {
        }
        
        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
