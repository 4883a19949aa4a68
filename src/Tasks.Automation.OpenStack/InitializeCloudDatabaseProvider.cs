using System.Activities;
using System.ComponentModel;
using net.openstack.Core.Domain;
using net.openstack.Core.Providers;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// This activity initializes the provider to use the NextGen Rackspace Cloud.
    /// </summary>
    public class InitializeCloudDatabaseProvider : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudIdentity> CloudIdentity { get; set; }

        [RequiredArgument]
        [Description("Use initialized CloudIdentityProvider")]
        public InArgument<IIdentityProvider> IIdentityProvider { get; set; }

        /// <summary>
        /// Region the provider uses when an activity names none.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> DefaultRegion { get; set; }

        public OutArgument<CloudDatabasesProvider> OutCloudDatabasesProvider { get; set; }

        /// <summary>
        /// Builds the provider from the identity, the default region and the identity provider.
        /// Later database activities reuse the instance set on OutCloudDatabasesProvider.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var provider = new CloudDatabasesProvider(
                CloudIdentity.Get(context),
                DefaultRegion.Get(context),
                IIdentityProvider.Get(context));

            OutCloudDatabasesProvider.Set(context, provider);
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
