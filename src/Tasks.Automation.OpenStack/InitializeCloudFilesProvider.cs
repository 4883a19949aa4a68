using System.Activities;
using net.openstack.Core.Domain;
using net.openstack.Core.Providers;
using net.openstack.Providers.Rackspace;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Builds the CloudFilesProvider that the other Cloud Files activities take as their required
    /// input.
    /// </summary>
    public class InitializeCloudFilesProvider : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudIdentity> CloudIdentity { get; set; }

        [RequiredArgument]
        [Description("Use initialized CloudIdentityProvider")]
        public InArgument<IIdentityProvider> IIdentityProvider { get; set; }

        public OutArgument<CloudFilesProvider> OutCloudFilesProvider { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Both arguments go straight to the constructor with no null check in this activity.
            var provider = new CloudFilesProvider(CloudIdentity.Get(context), IIdentityProvider.Get(context));

            OutCloudFilesProvider.Set(context, provider);
        }

        public override void PreExecute(NativeActivityContext context)
        {
            // No need to implement this method
        }

        public override void PostExecute(NativeActivityContext context)
        {
            // No need to implement this method
        }
    }
}
