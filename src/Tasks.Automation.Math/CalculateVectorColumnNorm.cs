using Tasks.Automation.Common;
using System.Activities;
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
using MathNet.Numerics.LinearAlgebra.Factorization;
using System;

namespace Tasks.Automation.Math
{
    /// <summary>
    /// Returns both the L1 and the L2 norm of one vector in a single step.
    /// </summary>
    public class CalculateVectorColumnNorm : VIPNativeActivity
    {
        public InArgument<Vector<double>> InVector { get; set; }

        public OutArgument<double> OutVectorL1Norm { get; set; }

        public OutArgument<double> OutVectorL2Norm { get; set; }

        #region Constructors

        public CalculateVectorColumnNorm()
        {
        }

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // L1 sums absolute values and L2 is the square root of the sum of squares. For [3,
            // -4], L1 is 7 and L2 is 5.
            OutVectorL1Norm.Set(context, InVector.Get(context).L1Norm());
            OutVectorL2Norm.Set(context, InVector.Get(context).L2Norm());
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
