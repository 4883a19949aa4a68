using Amazon.EC2.Model;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Starts the listed instances in a single call and returns the service response.
    /// </summary>
    public class EC2StartInstances : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<Amazon.EC2.IAmazonEC2> EC2Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> InstanceIdsCommaSeparated { get; set; }
        /// <summary>
        /// Optional; when unbound its value is null and is passed to the request as is.
        /// </summary>
        [Category("Input Properties")]
        public InArgument<string> AdditionalInfo { get; set; }
        [Category("Output Properties")]
        public OutArgument<StartInstancesResponse> OutStartInstancesResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Uses the same comma-separated parsing as the other instance activities, with "," as
            // the separator.
            var instanceIds = Common.HelperFunctions.GetList(InstanceIdsCommaSeparated.Get(context), ",", true);
            var response = EC2Client.Get(context).StartInstances(new StartInstancesRequest
            {
                InstanceIds = instanceIds,
                AdditionalInfo = AdditionalInfo.Get(context)
            });
            OutStartInstancesResponse.Set(context, response);
        }

        public override void PreExecute(NativeActivityContext context)
        {
            
        }


        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }
}
