using System;
using System.Activities;

using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Reads all metadata of one image and returns the provider's Metadata object in OutMetadata.
    /// </summary>
    public class CloudServerListImageMetadata : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ImageId { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<Metadata> OutMetadata { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudServersProvider = this.CloudServersProvider.Get(context);

            // RequiredArgument ensures binding only, so a null provider is rejected here before
            // any request.
            if (cloudServersProvider == null)
            {
                throw new Exception("Cloud Server provider cannot be null");
            }

            var metadata = cloudServersProvider.ListImageMetadata(
                this.ImageId.Get(context),
                this.Region.Get(context),
                this.CloudIdentityToUse.Get(context));

            this.OutMetadata.Set(context, metadata);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
