using System;
using System.Activities;
using System.Linq;
using System.Net;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Lists the IP addresses one server has on the named network and returns them as a List in
    /// OutIPAddresses.
    /// </summary>
    public class CloudServerListAddressesByNetwork : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ServerId { get; set; }

        [RequiredArgument]
        public InArgument<string> Network { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<System.Collections.Generic.List<IPAddress>> OutIPAddresses { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudServersProvider = this.CloudServersProvider.Get(context);

            // This is the same null guard as in the other activities: a bound but null provider
            // fails here rather than inside the call.
            if (cloudServersProvider == null)
            {
                throw new Exception("Cloud Server provider cannot be null");
            }

            var networkAddressList = cloudServersProvider.ListAddressesByNetwork(
                this.ServerId.Get(context),
                this.Network.Get(context),
                this.Region.Get(context),
                this.CloudIdentityToUse.Get(context));

            // The out argument is typed as List, so the returned sequence is copied here. An empty
            // result gives an empty list.
            var ipAddressList = networkAddressList.ToList();
            this.OutIPAddresses.Set(context, ipAddressList);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
