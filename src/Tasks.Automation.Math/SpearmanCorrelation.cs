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

namespace Tasks.Automation.Math
{
    /// <summary>
    /// Spearman rank correlation is the Pearson correlation of the ranks rather than of the values.
    /// </summary>
    public class SpearmanCorrelation : VIPNativeActivity
    {
        public InArgument<List<double>> DataA { get; set; }
        public InArgument<List<double>> DataB { get; set; }
        public OutArgument<double> SpearmanRankedCorrelation { get; set; }
       
        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Detects any monotonic relation, so [1, 2, 3] with [1, 4, 9] gives exactly 1 even
            // though the relation is not linear. Ranges from -1 to 1.
            SpearmanRankedCorrelation.Set( context , MathNet.Numerics.Statistics.Correlation.Spearman(DataA.Get(context), (DataB.Get(context))) );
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
