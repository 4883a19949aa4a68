using System;
using System.Activities;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Snapshots a server into a named image, optionally tagged with metadata parsed from a
    /// comma-separated string.
    /// </summary>
    public class CloudServerCreateImage : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ServerId { get; set; }

        [RequiredArgument]
        public InArgument<string> ImageName { get; set; }

        public InArgument<string> Region { get; set; }
        public InArgument<string> CommaSeparatedMetaData { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<bool> OutIsSnapshotImageCreated { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var provider = CloudServersProvider.Get(context);
            if (provider == null)
                throw new Exception("Cloud Server provider cannot be null");

            // Stays null when no metadata text is given, so the provider receives null rather than
            // an empty Metadata.
            Metadata metadataToBeSet = null;

            if (!string.IsNullOrEmpty(CommaSeparatedMetaData.Get(context)))
            {
                // The separators passed are "," between pairs and "=" within a pair, so input
                // looks like "env=prod,tier=web".
                var dictionaryOfMetaData = HelperFunctions.GetDictionary(CommaSeparatedMetaData.Get(context), ",", "=");
                metadataToBeSet = new Metadata();
                foreach (var keyValuePair in dictionaryOfMetaData)
                {
                    metadataToBeSet.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }

            var outIsSnapshotImageCreated = provider.CreateImage(
                ServerId.Get(context),
                ImageName.Get(context),
                metadataToBeSet,
                Region.Get(context),
                CloudIdentityToUse.Get(context));

            OutIsSnapshotImageCreated.Set(context, outIsSnapshotImageCreated);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
