using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Deletes several objects from one bucket with a single multi-object delete request.
    /// </summary>
    public class S3DeleteObjects : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonS3> S3Client { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> BucketName { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> KeysCommaSeparated { get; set; }

        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<DeleteObjectsResponse> OutDeleteObjectsResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var deleteRequest = new DeleteObjectsRequest();
            deleteRequest.BucketName = BucketName.Get(context);

            // Each key from the comma-separated input is added to the same request; S3 accepts at
            // most 1000 keys per multi-object delete.
            foreach (var key in Common.HelperFunctions.GetList(KeysCommaSeparated.Get(context), ",", true))
            {
                deleteRequest.AddKey(key);
            }
            // The response is exposed as returned, and errors are not caught here.
            var response = S3Client.Get(context).DeleteObjects(deleteRequest);
            OutDeleteObjectsResponse.Set(context, response);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
