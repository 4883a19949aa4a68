using Tasks.Automation.Common;
using System;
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
    /// Pearson distance is 1 minus the Pearson correlation. It ranges from 0 (perfect positive
    /// relation) to 2 (perfect negative relation).
    /// </summary>
    public class DistancePearson : VIPNativeActivity
    {
        public InArgument<List<double>> DataA { get; set; }

        public InArgument<List<double>> DataB { get; set; }


        public OutArgument<double> PearsonDistance { get; set; }

        #region Constructors

        public DistancePearson()
        {
        }

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Unlike the other distances, this overload takes the lists as sequences, so there is
            // no ToArray call. [1, 2, 3] and [2, 4, 6] give 0.
            PearsonDistance.Set(context, MathNet.Numerics.Distance.Pearson(DataA.Get(context), DataB.Get(context)));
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
