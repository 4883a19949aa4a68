using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Creates a bucket with the given name through the supplied S3 client and returns the
    /// response.
    /// </summary>
    public class S3PutBucket : Common.VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonS3> S3Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> BucketName { get; set; }
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<PutBucketResponse> OutPutBucketResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Only the name is sent, so all other bucket settings come from the client and the
            // service defaults.
            PutBucketResponse response = S3Client.Get(context).PutBucket(BucketName.Get(context));
            OutPutBucketResponse.Set(context, response);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
