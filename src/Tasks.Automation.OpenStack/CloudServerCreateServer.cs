using System;
using System.Activities;
using System.ComponentModel;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Creates a cloud server from the provider made by InitializeCloudServersProvider and returns
    /// the NewServer result. Optional string inputs left empty are passed on as null.
    /// </summary>
    public class CloudServerCreateServer : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> CloudServerName { get; set; }

        [RequiredArgument]
        public InArgument<string> ImageName { get; set; }

        [RequiredArgument]
        public InArgument<string> Flavor { get; set; }

        [Description("Auto, Manual or Disk Configuration Name")]
        public InArgument<string> DiskConfigurationValue { get; set; }
        public InArgument<string> Region { get; set; }
        public InArgument<string> CommaSeparatedMetaData { get; set; }
        public InArgument<Personality[]> Personalities { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }
        public InArgument<bool> AttachToServiceNetwork { get; set; }
        public InArgument<bool> AttachToPublicNetwork { get; set; }
        public InArgument<string> CommaSeparatedNetworks { get; set; }

        public OutArgument<NewServer> OutNewServer { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var provider = CloudServersProvider.Get(context);
            // Checked before any input is parsed, so a missing provider fails with this message
            // rather than with a null reference.
            if (provider == null)
                throw new Exception("Cloud Server provider cannot be null");

            // Stays null when no metadata is given, so the request carries no metadata.
            Metadata metadataToBeSet = null;

            if (!string.IsNullOrEmpty(CommaSeparatedMetaData.Get(context)))
            {
                // GetDictionary is given ',' to separate entries and '=' to separate each key from
                // its value.
                var dictionaryOfMetaData = HelperFunctions.GetDictionary(CommaSeparatedMetaData.Get(context), ",", "=");
                metadataToBeSet = new Metadata();
                foreach (var keyValuePair in dictionaryOfMetaData)
                {
                    metadataToBeSet.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }

            DiskConfiguration diskConfiguration = null;

            // An empty value leaves the disk configuration null, and the choice is left to the
            // service.
            if (!string.IsNullOrEmpty(DiskConfigurationValue.Get(context)))
            {
                // Only "auto" and "manual" are matched ignoring case. Any other name goes to
                // FromName with its casing unchanged.
                switch (DiskConfigurationValue.Get(context).ToLower())
                {
                    case "auto":
                        diskConfiguration = DiskConfiguration.Auto;
                        break;
                    case "manual":
                        diskConfiguration = DiskConfiguration.Manual;
                        break;
                    default:
                        diskConfiguration = DiskConfiguration.FromName(DiskConfigurationValue.Get(context));
                        break;
                }
            }

            // Networks go as null when the input is empty, otherwise as the list split on ','.
            var newServer = provider.CreateServer(
                CloudServerName.Get(context),
                ImageName.Get(context),
                Flavor.Get(context),
                diskConfiguration,
                metadataToBeSet,
                Personalities.Get(context),
                AttachToServiceNetwork.Get(context),
                AttachToPublicNetwork.Get(context),
                string.IsNullOrEmpty(CommaSeparatedNetworks.Get(context)) ? null : HelperFunctions.GetList(CommaSeparatedNetworks.Get(context),",",true),
                Region.Get(context),
                CloudIdentityToUse.Get(context));

            OutNewServer.Set(context, newServer);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
