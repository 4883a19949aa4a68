using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Lists the buckets visible to the credentials that the given S3 client was built with.
    /// </summary>
    public class S3ListBuckets : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonS3> S3Client { get; set; }
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<ListBucketsResponse> OutListBucketsResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // This is a synchronous call; SDK exceptions are not caught here.
            var listBucketsResponse = S3Client.Get(context).ListBuckets();
            OutListBucketsResponse.Set(context, listBucketsResponse);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
