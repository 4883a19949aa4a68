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
    /// Kurtosis of the data treated as the full population, with no small-sample correction.
    /// </summary>
    public class StatsPopulationKurtosis : VIPNativeActivity
    {
        public InArgument<List<double?>> Sample1 { get; set; }
       
        public OutArgument<double> FullPopulationKurtosis { get; set; }
        #region Constructors

        public StatsPopulationKurtosis()
        {
        }

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Null entries are ignored. Fits data that is the whole population. For a sample drawn
            // from a larger set the sample estimator differs, most of all at small counts.
            FullPopulationKurtosis.Set( context , Statistics.PopulationKurtosis( Sample1.Get(context) ));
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
