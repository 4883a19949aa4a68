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
    /// Splits Data into NoOfBuckets equal-width buckets spanning the range of the data. For
    /// example, values 0 to 10 in 5 buckets give buckets about 2 wide.
    /// </summary>
    public class HistogramBuckets : VIPNativeActivity
    {
        public InArgument<List<double>> Data { get; set; }
        public InArgument<int> NoOfBuckets { get; set; }
        
        public OutArgument<List<Bucket>> OutBuckets { get; set; }
       
        #region Protected Methods

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var histogram = new Histogram(Data.Get(context), NoOfBuckets.Get(context));
            var buckets = new List<Bucket>();
            // Buckets are copied in index order, so OutBuckets runs from the lowest bounds to the
            // highest.
            for (int i =0;i< histogram.BucketCount; i++)
            {
                buckets.Add(histogram[i]);
            }
            OutBuckets.Set(context, buckets);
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
