using Amazon.EC2;
using Amazon.EC2.Model;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Reboots every instance listed in the comma-separated ID string with one RebootInstances
    /// call.
    /// </summary>
    public class EC2RebootInstances : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonEC2> EC2Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> InstanceIdsCommaSeparated { get; set; }
        [Category("Output Properties")]
        public OutArgument<RebootInstancesResponse> OutRebootInstancesResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The shared helper splits the input on ","; every entry is sent as an instance ID, so
            // all listed instances go in the same request.
            List<string> instanceIds = Common.HelperFunctions.GetList(InstanceIdsCommaSeparated.Get(context), ",", true);
            RebootInstancesResponse response = EC2Client.Get(context).RebootInstances(new RebootInstancesRequest
            {
                InstanceIds = instanceIds
            }
            );
            OutRebootInstancesResponse.Set(context, response);
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }


        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }
}
