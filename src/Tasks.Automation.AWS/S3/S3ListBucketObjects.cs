using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Lists one page of a bucket's objects; the optional inputs are applied only when they are
    /// set.
    /// </summary>
    public class S3ListBucketObjects : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonS3> S3Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> BucketName { get; set; }
        [Category("Input Properties")]
        public InArgument<string> Marker { get; set; }
        [Category("Input Properties")]
        public InArgument<int> MaxKeys { get; set; }
        [Category("Input Properties")]
        public InArgument<string> PrefixFilter { get; set; }
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<ListObjectsResponse> OutListObjectsResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            ListObjectsRequest listObjectsRequest = new ListObjectsRequest();
            listObjectsRequest.BucketName = BucketName.Get(context);
            // A null or empty marker leaves the listing to start from the beginning of the bucket.
            if (!string.IsNullOrEmpty(Marker.Get(context)))
            {
                listObjectsRequest.Marker = Marker.Get(context);
            }
            // Zero or a negative value keeps the service's default page size instead of sending
            // MaxKeys.
            if (MaxKeys.Get(context) > 0)
            {
                listObjectsRequest.MaxKeys = MaxKeys.Get(context);
            }
            // An empty prefix is skipped, so every key in the bucket is eligible.
            if (!string.IsNullOrEmpty(PrefixFilter.Get(context)))
            {
                listObjectsRequest.Prefix = PrefixFilter.Get(context);
            }
            ListObjectsResponse response = S3Client.Get(context).ListObjects(listObjectsRequest);
            OutListObjectsResponse.Set(context, response);
        }

        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
