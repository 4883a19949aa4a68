using System.Activities;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Authenticates one identity and outputs both the access result and the provider built for it.
    /// </summary>
    public class AuthenticateCloudIdentity : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudIdentity> CloudIdentity { get; set; }

        public OutArgument<CloudIdentityProvider> OutCloudIdentityProvider { get; set; }
        public OutArgument<UserAccess> OutUserAccess { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudIdentityProvider = new CloudIdentityProvider(CloudIdentity.Get(context));
            var userAccess = cloudIdentityProvider.Authenticate(CloudIdentity.Get(context));
            // Outputs are set only after Authenticate returns; if it throws, neither output is
            // written.
            OutUserAccess.Set(context, userAccess);
            OutCloudIdentityProvider.Set(context, cloudIdentityProvider);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
