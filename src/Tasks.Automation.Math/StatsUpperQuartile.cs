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
    /// Third quartile of the sample, the value below which about three quarters of the data lie.
    /// </summary>
    public class StatsUpperQuartile : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
       
        public OutArgument<double> ThirdUpperQuartileValue { get; set; }
        #region Constructors

        public StatsUpperQuartile()
        {
        }

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Null entries are ignored. Equivalent to StatsQuantile with Tau 0.75. The result may
            // be interpolated between two sample values rather than taken from the data.
            ThirdUpperQuartileValue.Set( context , Statistics.UpperQuartile( Sample1.Get(context) ));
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
