using System;
using System.Activities;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Detaches the volume from the server and reports the provider's boolean result.
    /// </summary>
    public class CloudServerDetachServerVolume : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ServerId { get; set; }

        [RequiredArgument]
        public InArgument<string> VolumeId { get; set; }

        /// <summary>
        /// Optional; unbound values arrive as null and are passed along unchanged.
        /// </summary>
        public InArgument<string> Region { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<bool> OutServerVolumeDetached { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var provider = CloudServersProvider.Get(context);
            // Needed because RequiredArgument only ensures binding; the bound value itself may be
            // null at run time.
            if (provider == null)
                throw new Exception("Cloud Server provider cannot be null");

            var outServerVolumeDetached = provider.DetachServerVolume(
                ServerId.Get(context),
                VolumeId.Get(context),
                Region.Get(context),
                CloudIdentityToUse.Get(context));

            OutServerVolumeDetached.Set(context, outServerVolumeDetached);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
