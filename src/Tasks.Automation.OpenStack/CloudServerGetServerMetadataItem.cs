using System;
using System.Activities;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Reads one metadata value of a server through the supplied Cloud Servers provider and returns
    /// it in OutMetadataValue.
    /// </summary>
    public class CloudServerGetServerMetadataItem : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ServerId { get; set; }

        [RequiredArgument]
        public InArgument<string> MetadataKey { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<string> OutMetadataValue { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudServersProvider = this.CloudServersProvider.Get(context);

            // RequiredArgument only checks that the argument is bound, not that its value is
            // non-null. A null provider is therefore rejected here, before any request is made.
            if (cloudServersProvider == null)
            {
                throw new Exception("Cloud Server provider cannot be null");
            }

            var metadataItem = cloudServersProvider.GetServerMetadataItem(
                this.ServerId.Get(context),
                this.MetadataKey.Get(context),
                this.Region.Get(context),
                this.CloudIdentityToUse.Get(context));

            this.OutMetadataValue.Set(context, metadataItem);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
