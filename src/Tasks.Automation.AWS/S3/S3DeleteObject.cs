using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Deletes a single object identified by its bucket and key.
    /// </summary>
    public class S3DeleteObject : Common.VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonS3> S3Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> BucketName { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Key { get; set; }
        /// <summary>
        /// The output is required, so the workflow must bind a target for the response.
        /// </summary>
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<DeleteObjectResponse> OutDeleteObjectResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // This SDK overload takes only bucket and key, so no version ID is sent.
            DeleteObjectResponse response = S3Client.Get(context).DeleteObject(BucketName.Get(context), Key.Get(context));
            OutDeleteObjectResponse.Set(context, response);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
