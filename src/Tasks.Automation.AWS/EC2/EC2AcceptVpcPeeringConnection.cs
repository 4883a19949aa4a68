using Amazon.EC2;
using Amazon.EC2.Model;
using System.Activities;
using System.ComponentModel;

namespace Tasks.Automation.AWS
{
    /// <summary>
    /// Accepts one VPC peering request through the supplied EC2 client and returns the raw service
    /// response.
    /// </summary>
    public class EC2AcceptVpcPeeringConnection : Common.VIPNativeActivity
    {

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IAmazonEC2> EC2Client { get; set; }
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> VpcPeeringConnectionId { get; set; }
        [Category("Output Properties")]
        public OutArgument<AcceptVpcPeeringConnectionResponse> OutAcceptVpcPeeringConnectionResponse { get; set; }
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Service errors are not caught here and propagate out of the activity.
            var response = EC2Client.Get(context).AcceptVpcPeeringConnection(new AcceptVpcPeeringConnectionRequest
            {
                VpcPeeringConnectionId = VpcPeeringConnectionId.Get(context)
            });
            OutAcceptVpcPeeringConnectionResponse.Set(context, response);
        }

        /// <summary>
        /// Does nothing; all work happens in ExecuteActivity.
        /// </summary>
        public override void PreExecute(NativeActivityContext context)
        {
            
        }


        public override void PostExecute(NativeActivityContext context)
        {
            
        }
    }
}
