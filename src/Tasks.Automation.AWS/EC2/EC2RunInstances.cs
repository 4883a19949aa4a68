using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Sends the given RunInstancesRequest, unchanged, through a client from EC2InitializeClient.
    /// </summary>
    public class EC2RunInstances : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Amazon.EC2.IAmazonEC2> EC2Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> InstanceIdsCommaSeparated { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Amazon.EC2.Model.RunInstancesRequest> RunInstancesRequest { get; set; }
        /// <summary>
        /// Not required, so the response can be dropped when only the side effect matters.
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<Amazon.EC2.Model.RunInstancesResponse> OutRunInstancesResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The call is synchronous, and any SDK exception reaches the workflow without being
            // caught here.
            var runInstancesResponse = EC2Client.Get(context).RunInstances(RunInstancesRequest.Get(context));
            OutRunInstancesResponse.Set(context, runInstancesResponse);
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }


        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }
}
