using Amazon.EC2;
using Amazon.EC2.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Describes the instances named in a comma-separated string of IDs and returns the service
    /// response unchanged.
    /// </summary>
    public class EC2DescribeInstances : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonEC2> EC2Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> InstanceIdsCommaSeparated { get; set; }
        [Category("Output Properties")]
        public OutArgument<DescribeInstancesResponse> OutDescribeInstancesResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The helper is given "," as the separator, and the resulting list becomes the
            // request's InstanceIds.
            var instanceIds = Common.HelperFunctions.GetList(InstanceIdsCommaSeparated.Get(context), ",", true);
            var response = EC2Client.Get(context).DescribeInstances(new DescribeInstancesRequest
            {
                InstanceIds = instanceIds
            }
            );
            OutDescribeInstancesResponse.Set(context, response);
        }

        /// <summary>
        /// Does nothing; all work happens in ExecuteActivity.
        /// </summary>
        public override void PostExecute(NativeActivityContext context)
        {
            
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }
    }
}
