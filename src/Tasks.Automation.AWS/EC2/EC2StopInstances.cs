using Amazon.EC2.Model;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Stops the listed instances in a single StopInstances call.
    /// </summary>
    public class EC2StopInstances : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Amazon.EC2.IAmazonEC2> EC2Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> InstanceIdsCommaSeparated { get; set; }
        /// <summary>
        /// Required, so the stop mode is always chosen explicitly; true asks EC2 to force the stop.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<bool> Force { get; set; }
        [Category("Output Properties")]
        public OutArgument<StopInstancesResponse> OutStopInstancesResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The shared helper splits the comma-separated IDs, and all of them go into one
            // request.
            var instanceIds = HelperFunctions.GetList(InstanceIdsCommaSeparated.Get(context), ",", true);
            var response = this.EC2Client.Get(context).StopInstances(new StopInstancesRequest()
            {
                InstanceIds = instanceIds,
                Force = Force.Get(context)
            }
            );
            OutStopInstancesResponse.Set(context, response);
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }


        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }
}
