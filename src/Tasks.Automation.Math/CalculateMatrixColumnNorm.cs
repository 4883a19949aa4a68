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
using System.ComponentModel;
using System;

namespace Tasks.Automation.Math
{
    /// <summary>
    /// Produces one p-norm per column, so the output vector has as many entries as the matrix has
    /// columns.
    /// </summary>
    public class CalculateMatrixColumnNorm : VIPNativeActivity
    {
        public InArgument<Matrix<double>> InMatrix { get; set; }


        [Description("Calculate p-norms for all column vectors. Specify 1.0 for L1 & 2.0 for L2 norm")]
        public InArgument<double> Norm { get; set; }
        
        public OutArgument<Vector<double>> OutVector { get; set; }

        #region Constructors

        public CalculateMatrixColumnNorm()
        {
        }

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Norm must be positive, and MathNet rejects zero or a negative value. For a column
            // [3, 4], Norm 1.0 gives 7 and Norm 2.0 gives 5.
            OutVector.Set(context, InMatrix.Get(context).ColumnNorms(Norm.Get(context)));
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
