using Tasks.Automation.Common;
using System.Activities;
using System;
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
    /// Returns the tau-th quantile of the sample, with tau between 0 and 1.
    /// </summary>
    public class StatsQuantile : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
       
        public InArgument<double> Tau { get; set; }

        public OutArgument<double> TauThQuantile { get; set; }
       
        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Null entries are ignored. Tau 0.5 is the median, so [1, 2, 3, 4] gives 2.5, and 0.75
            // matches StatsUpperQuartile. A tau outside 0 to 1 yields NaN.
            TauThQuantile.Set( context , Statistics.Quantile(Sample1.Get(context), Tau.Get(context) ));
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
