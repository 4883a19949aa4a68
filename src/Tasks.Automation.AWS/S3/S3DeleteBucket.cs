using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Deletes one S3 bucket by name and returns the response.
    /// </summary>
    public class S3DeleteBucket : Common.VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonS3> S3Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> BucketName { get; set; }
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<DeleteBucketResponse> OutDeleteBucketResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // S3 refuses to delete a bucket that still holds objects; that error is not caught
            // here and propagates.
            var response = S3Client.Get(context).DeleteBucket(BucketName.Get(context));
            OutDeleteBucketResponse.Set(context, response);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
