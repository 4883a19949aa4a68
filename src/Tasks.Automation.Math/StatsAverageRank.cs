using Tasks.Automation.Common;
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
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

namespace Tasks.Automation.Math
{
    /// <summary>
    /// Ranks each value in the sample, giving tied values the mean of the positions they share.
    /// </summary>
    public class StatsAverageRank : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
       
        public InArgument<double> X { get; set; }

        public OutArgument<double[]> AverageRanks { get; set; }
        #region Constructors

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Null entries are ignored, so the returned array can be shorter than the list. [10,
            // 20, 20, 30] ranks as [1, 2.5, 2.5, 4].
            AverageRanks.Set( context ,MathNet.Numerics.Statistics.Statistics.Ranks(Sample1.Get(context), RankDefinition.Average));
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
