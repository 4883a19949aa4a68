using System.Activities;
using System.Collections.Generic;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that parses "Key=Value" pairs from CommaSeparatedMetaData and sends them
    /// as the image's metadata. OutIsMetadataSet receives the provider's boolean result.
    /// </summary>
    public class CloudServerUpdateImageMetadata : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ImageId { get; set; }

        [RequiredArgument]
        public InArgument<string> CommaSeparatedMetaData { get; set; } // Of the form - "Key1=Value1,Key2=Value2..."

        public InArgument<string> Region { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<bool> OutIsMetadataSet { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudServersProvider service = CloudServersProvider.Get(context);
            if (service == null)
            {
                throw new System.Exception("Cloud Server provider cannot be null");
            }

            Metadata metaData = null;
            // A null or empty string leaves metaData null, and that null is what the provider
            // receives.
            if (!string.IsNullOrEmpty(CommaSeparatedMetaData.Get(context)))
            {
                // Pairs are split on "," and each pair on "=", so "a=1,b=2" gives two entries.
                Dictionary<string, string> dict = HelperFunctions.GetDictionary(CommaSeparatedMetaData.Get(context), ",", "=");
                metaData = new Metadata();
                foreach (KeyValuePair<string, string> pair
                    in dict)
                {
                    metaData.Add(pair.Key, pair.Value);
                }
            }

            // Region and CloudIdentityToUse are optional and may be passed on as null.
            bool result = service.UpdateImageMetadata(ImageId.Get(context), metaData, Region.Get(context), CloudIdentityToUse.Get(context));
            OutIsMetadataSet.Set(context, result);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
