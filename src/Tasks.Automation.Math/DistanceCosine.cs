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
using MathNet.Numerics.LinearRegression;

namespace Tasks.Automation.Math
{
    /// <summary>
    /// Cosine distance is 1 minus the cosine of the angle between the two lists taken as vectors.
    /// Only direction counts and magnitude is ignored.
    /// </summary>
    public class DistanceCosine : VIPNativeActivity
    {
        public InArgument<List<double>> DataA { get; set; }

        public InArgument<List<double>> DataB { get; set; }


        public OutArgument<double> CosineDistance { get; set; }

        #region Constructors

        public DistanceCosine()
        {
        }

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Ranges from 0 (same direction) to 2 (opposite direction). [1, 0] and [0, 1] give 1,
            // and [1, 2] and [2, 4] give 0.
            CosineDistance.Set(context, MathNet.Numerics.Distance.Cosine(DataA.Get(context).ToArray(), DataB.Get(context).ToArray()));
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
