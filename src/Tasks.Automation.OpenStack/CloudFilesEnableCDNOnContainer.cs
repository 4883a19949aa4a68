using System;
using System.Activities;
using System.Collections.Generic;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Enables CDN on a container. The dictionary the provider returns is passed back through
    /// Response.
    /// </summary>
    public class CloudFilesEnableCDNOnContainer : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudFilesProvider> CloudFilesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> Container { get; set; }

        public InArgument<bool?> LogRetention { get; set; }

        public InArgument<Int64?> TimeToLive { get; set; }

        public InArgument<CloudIdentity> InCloudIdentity { get; set; }

        public InArgument<string> Region { get; set; }

        public OutArgument<Dictionary<string, string>> Response { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudFilesProvider = CloudFilesProvider.Get(context);
            // A missing provider fails here with a clear message, before any other argument is
            // read.
            if (cloudFilesProvider == null)
            {
                throw new Exception("Cloud Files provider cannot be null");
            }

            Dictionary<string, string> uris = null;

            // The both-values case must be tested first. Otherwise a single-value branch would
            // catch it and drop the other setting.
            if (LogRetention.Get(context).HasValue && TimeToLive.Get(context).HasValue)
            {
                // The casts cannot throw, because HasValue was checked for both values just above.
                uris = cloudFilesProvider.EnableCDNOnContainer(Container.Get(context), (Int64) TimeToLive.Get(context),
                    (bool) LogRetention.Get(context), Region.Get(context), InCloudIdentity.Get(context));
            }
            else if (LogRetention.Get(context).HasValue)
            {
                uris = cloudFilesProvider.EnableCDNOnContainer(Container.Get(context),
                    (bool) LogRetention.Get(context),
                    Region.Get(context), InCloudIdentity.Get(context));

            }
            else if (TimeToLive.Get(context).HasValue)
            {
                uris = cloudFilesProvider.EnableCDNOnContainer(Container.Get(context), (Int64)TimeToLive.Get(context),
                    Region.Get(context), InCloudIdentity.Get(context));
            }
            else
            {
                // With neither value set, no provider call is made and Response stays unbound.
                throw new Exception("Either Time to Live or Log Retention value is required");
            }

            Response.Set(context, uris);
        }

        void NotifyProgress(DatabaseInstance obj)
        {
            // No need to implement this method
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
