using System;
using System.Activities;
using net.openstack.Core.Collections;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using net.openstack.Providers.Rackspace.Objects.Databases;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Asks the provider for a form POST URI on a container. The URI and dictionary it returns are
    /// passed back through Response.
    /// </summary>
    public class CloudFilesCreateFromPostUri : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudFilesProvider> CloudFilesProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> Container { get; set; }

        [RequiredArgument]
        public InArgument<string> ObjectPrefix { get; set; }

        [RequiredArgument]
        public InArgument<string> Key { get; set; }

        [RequiredArgument]
        public InArgument<DateTimeOffset> ExpirationDate { get; set; }

        [RequiredArgument]
        public InArgument<string> Url { get; set; }

        [RequiredArgument]
        public InArgument<long> MaxFileSizeInBytes { get; set; }

        [RequiredArgument]
        public InArgument<int> MaxFileCount { get; set; }

        public InArgument<CloudIdentity> InCloudIdentity { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<bool> UseInternalURL { get; set; }

        public OutArgument<Tuple<Uri, ReadOnlyDictionary<string, string>>> Response { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudFilesProvider = CloudFilesProvider.Get(context);
            // A missing provider fails here with a clear message, before any other argument is
            // read.
            if (cloudFilesProvider == null)
            {
                throw new Exception("Cloud Files provider cannot be null");
            }

            // Url must be an absolute URI string, because the Uri constructor throws on a relative
            // or malformed value and on null.
            var resp = cloudFilesProvider.CreateFormPostUri(Container.Get(context), ObjectPrefix.Get(context),
                Key.Get(context), ExpirationDate.Get(context), new Uri(Url.Get(context)),
                MaxFileSizeInBytes.Get(context), MaxFileCount.Get(context), Region.Get(context),
                UseInternalURL.Get(context), InCloudIdentity.Get(context));

            // Response is only set when the provider call returns. Any exception above leaves it
            // unbound.
            Response.Set(context, resp);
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
