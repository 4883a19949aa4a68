using System.Activities;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that waits for the server to become active. It returns the server the
    /// provider reports in OutServer.
    /// </summary>
    public class CloudServerWaitForServerActive : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ServerId { get; set; }

        public InArgument<int> RefreshCount { get; set; }
        public InArgument<System.TimeSpan?> RefreshDelay { get; set; }
        public InArgument<string> Region { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<Server> OutServer { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudServersProvider service = CloudServersProvider.Get(context);
            if (service == null)
            {
                throw new System.Exception("Cloud Server provider cannot be null");
            }
            // An unset count reads as 0. Zero or a negative count is replaced with 600 before the
            // provider is called.
            if (RefreshCount.Get(context) <= 0)
            {
                RefreshCount.Set(context, 600);
            }

            // RefreshDelay is nullable and is passed on unchanged, including when it is null.
            var result = service.WaitForServerActive(ServerId.Get(context), RefreshCount.Get(context), RefreshDelay.Get(context), null, Region.Get(context), CloudIdentityToUse.Get(context));
            OutServer.Set(context, result);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
