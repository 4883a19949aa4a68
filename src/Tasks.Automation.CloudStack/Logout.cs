using Tasks.Automation.Common;

namespace Tasks.Automation.CloudStack
{
    using System.Activities;
    using System.ComponentModel;
    using global::CloudStack.SDK;

    public class Logout : VIPNativeActivity
    {

        /// <summary>
        /// Workflow validation rejects this activity unless a client is bound to this argument.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<global::CloudStack.SDK.Client> CluodStackClient { get; set; }
       
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Logs out the client the workflow passed in; the client is not disposed here.
            CluodStackClient.Get(context).Logout();          
        }
        public override void PreExecute(NativeActivityContext context)
        {

        }
        public override void PostExecute(NativeActivityContext context)
        {

        }        

    } 
}
