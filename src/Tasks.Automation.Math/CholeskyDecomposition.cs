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

namespace Tasks.Automation.Math
{
    public class CholeskyDecomposition : VIPNativeActivity
    {
        public InArgument<Matrix<double>> InMatrix { get; set; }

        public OutArgument<Cholesky<double>> OutCholeskyFactorization { get; set; }

        public OutArgument<double> Determinant { get; set; }

        public OutArgument<double> DeterminantLn { get; set; }


        #region Constructors

        public CholeskyDecomposition()
        {
        }

        #endregion

        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The matrix must be symmetric positive-definite; otherwise the factorization throws.
            var cholesky = InMatrix.Get(context).Cholesky();
            OutCholeskyFactorization.Set(context, cholesky);
            // The determinant is the product of the squared diagonal of L. Example: [[4,2],[2,3]]
            // gives L = [[2,0],[1,√2]] and det = (2·√2)² = 8.
            Determinant.Set(context, cholesky.Determinant);
            // The log form stays finite for large matrices whose determinant would overflow a
            // double.
            DeterminantLn.Set(context, cholesky.DeterminantLn);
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
