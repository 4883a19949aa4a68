using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Uploads a local file to a bucket and returns the service response.
    /// </summary>
    public class S3PutObject : Common.VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonS3> S3Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> BucketName { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> FilePath { get; set; }
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<PutObjectResponse> OutPutObjectResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            PutObjectRequest putObjectRequest = new PutObjectRequest();
            putObjectRequest.BucketName = BucketName.Get(context);
            // The SDK reads the file from this path during the upload, so it must exist and be
            // readable when the activity runs.
            putObjectRequest.FilePath = FilePath.Get(context);
            PutObjectResponse response = S3Client.Get(context).PutObject(putObjectRequest);
            OutPutObjectResponse.Set(context, response);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
