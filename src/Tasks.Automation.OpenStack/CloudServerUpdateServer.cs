using System.Activities;
using System.Net;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that updates a server's name and its IPv4 and IPv6 access addresses.
    /// OutIsServerUpdated receives the provider's boolean result.
    /// </summary>
    public class CloudServerUpdateServer : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ServerId { get; set; }

        public InArgument<string> ServerName { get; set; }
        public InArgument<string> IP4 { get; set; }
        public InArgument<string> IP6 { get; set; }

        public InArgument<string> Region { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<bool> OutIsServerUpdated { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudServersProvider service = CloudServersProvider.Get(context);
            if (service == null)
            {
                throw new System.Exception("Cloud Server provider cannot be null");
            }

            IPAddress ip4 = null;
            IPAddress ip6 = null;
            // A null or empty IP4 leaves ip4 null. Any other text must parse as an IP address, or
            // IPAddress.Parse throws FormatException before any update is sent.
            if (!string.IsNullOrEmpty(IP4.Get(context)))
            {
                ip4 = IPAddress.Parse(IP4.Get(context));
            }
            // IP6 follows the same rule.
            if (!string.IsNullOrEmpty(IP6.Get(context)))
            {
                ip6 = IPAddress.Parse(IP6.Get(context));
            }
            bool result = service.UpdateServer(ServerId.Get(context), ServerName.Get(context), ip4, ip6, Region.Get(context), CloudIdentityToUse.Get(context));
            OutIsServerUpdated.Set(context, result);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
