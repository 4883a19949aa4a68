using System.Activities;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// This activity initializes the provider for servers in the Rackspace NextGen Cloud.
    /// </summary>
    public class InitializeCloudServersProvider : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudIdentity> CloudIdentity { get; set; }

        public OutArgument<CloudServersProvider> OutCloudServersProvider { get; set; }
        public OutArgument<UserAccess> OutUserAccess { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Only the identity is passed here, so no region or identity provider is fixed. The
            // server activities take this provider as their input.
            var provider = new CloudServersProvider(CloudIdentity.Get(context));

            OutCloudServersProvider.Set(context, provider);
        }

        public override void PreExecute(NativeActivityContext context)
        {
            // Required by abstract base class but not used for this activity
        }

        public override void PostExecute(NativeActivityContext context)
        {
            // Required by abstract base class but not used for this activity
        }
    }
}
