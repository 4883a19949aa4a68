using System;
using System.Activities;

using System.Linq;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Lists flavors, optionally filtered by minimum disk and RAM and paged with MarkerId and
    /// Limit, and returns them as a List in OutFlavors.
    /// </summary>
    public class CloudServerListFlavor : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        public InArgument<int?> MinDiskInGB { get; set; }

        public InArgument<int?> MinRAMInMB { get; set; }

        public InArgument<string> MarkerId { get; set; }

        public InArgument<int?> Limit { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<System.Collections.Generic.List<Flavor>> OutFlavors { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudServersProvider = this.CloudServersProvider.Get(context);

            if (cloudServersProvider == null)
            {
                throw new Exception("Cloud Server provider cannot be null");
            }

            // Arguments are positional and follow the provider's order: disk, RAM, marker, limit,
            // region, identity.
            var flavorList = cloudServersProvider.ListFlavors(
                this.MinDiskInGB.Get(context),
                this.MinRAMInMB.Get(context),
                this.MarkerId.Get(context),
                this.Limit.Get(context),
                this.Region.Get(context),
                this.CloudIdentityToUse.Get(context));

            // Copies the returned sequence into the List the out argument declares.
            var list = flavorList.ToList();
            this.OutFlavors.Set(context, list);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
