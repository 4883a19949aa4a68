using Amazon.S3;
using Amazon.S3.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Builds an S3 client from an access key pair and a fixed endpoint, and outputs it so
    /// activities such as S3ListBuckets can take it as their S3Client input.
    /// </summary>
    public class S3InitializeClient : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> AWSAccessKey { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> AWSSecretAccessKey { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ServiceURL { get; set; }
        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<IAmazonS3> OutIAmazonS3Client { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            string awsAccessKey = this.AWSAccessKey.Get(context);
            string awsSecretAccessKey = this.AWSSecretAccessKey.Get(context);
            // ServiceURL sets the endpoint explicitly, so every call made through this client goes
            // to that URL.
            AmazonS3Config amazonS3Config = new AmazonS3Config
            {
                ServiceURL = this.ServiceURL.Get(context)
            };
            // A new client is made on every run. It is not disposed here; whoever receives the
            // output owns it.
            IAmazonS3 amazonS3Client = Amazon.AWSClientFactory.CreateAmazonS3Client(awsAccessKey, awsSecretAccessKey, amazonS3Config);
            OutIAmazonS3Client.Set(context, amazonS3Client);
        }

        /// <summary>
        /// Nothing to clean up, because this activity holds no state between runs.
        /// </summary>
        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
