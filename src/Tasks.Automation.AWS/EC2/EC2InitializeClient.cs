using Amazon.EC2;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Builds an EC2 client from an access key pair and a fixed endpoint, and outputs it so
    /// activities such as EC2RunInstances can take it as their EC2Client input.
    /// </summary>
    public class EC2InitializeClient : Common.VIPNativeActivity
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
        public OutArgument<IAmazonEC2> OutIAmazonEC2Client { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            string awsAccessKey = this.AWSAccessKey.Get(context);
            string awsSecretAccessKey = this.AWSSecretAccessKey.Get(context);
            // ServiceURL sets the endpoint explicitly, so every call made through this client goes
            // to that URL.
            AmazonEC2Config amazonEC2Config = new AmazonEC2Config
            {
                ServiceURL = this.ServiceURL.Get(context)
            };
            // A new client is made on every run. It is not disposed here; whoever receives the
            // output owns it.
            IAmazonEC2 amazonEC2Client = Amazon.AWSClientFactory.CreateAmazonEC2Client(awsAccessKey, awsSecretAccessKey, amazonEC2Config);
            OutIAmazonEC2Client.Set(context, amazonEC2Client);
        }

        /// <summary>
        /// Nothing to prepare, because all inputs are read in ExecuteActivity.
        /// </summary>
        public override void PreExecute(NativeActivityContext context)
        {
            
        }


        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }
}
