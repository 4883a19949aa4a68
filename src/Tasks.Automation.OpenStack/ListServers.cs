using System.Activities;
using System.Collections.Generic;
using System.Linq;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// This activity lists instances in the Rackspace NextGen Cloud.
    /// </summary>
    public class ListServers : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        public InArgument<string> ImageId { get; set; }

        public InArgument<string> FlavorId { get; set; }

        public InArgument<string> Name { get; set; }

        public InArgument<string> MarkerId { get; set; }

        public InArgument<int?> Limit { get; set; }

        public InArgument<string> Region { get; set; }

        public OutArgument<List<SimpleServer>> OutServers { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {

            // The nulls fill parameters this activity does not expose. MarkerId and Limit page the
            // results: the list starts after the marker server and holds at most Limit entries.
            // ToList runs the query here, so OutServers holds a fixed list.
            var servers = CloudServersProvider.Get(context).ListServers(ImageId.Get(context), FlavorId.Get(context), Name.Get(context), null, MarkerId.Get(context), Limit.Get(context), null, Region.Get(context), null).ToList();

            OutServers.Set(context, servers);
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
