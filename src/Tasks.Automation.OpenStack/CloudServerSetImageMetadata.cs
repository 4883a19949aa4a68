using System;
using System.Activities;
using System.Collections.Generic;

using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Providers.Rackspace;

using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
  /// <summary>
  /// Workflow activity that sets an image's metadata from one comma-separated "key=value" string.
  /// </summary>
  public class CloudServerSetImageMetadata : VIPNativeActivity
  {
    //Provider for the Cloud Servers
    [RequiredArgument]
    public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        //Image ID
        [RequiredArgument]
        public InArgument<string> ImageId { get; set; }

        //Comma Separated MetaData (Key1=Value1,Key2=Value2)
        [RequiredArgument]
        public InArgument<string> CommaSeparatedMetaData { get; set; }

    //Region
    public InArgument<string> Region { get; set; }

    //CloudIdentityToUse
    public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

    //IsMetadataSet
    public OutArgument<bool> OutIsMetadataSet { get; set; }

    public override void ExecuteActivity(NativeActivityContext context)
    {
      CloudServersProvider _CloudServersProviderValue = CloudServersProvider.Get(context);
      if (_CloudServersProviderValue == null)
      {
        // A bound provider argument can still evaluate to null, so this fails before the metadata
        // is parsed.
        throw new Exception("Cloud Server provider cannot be null");
      }

      Dictionary<string, string> _dictMetadata;
      // [RequiredArgument] does not stop an empty string. In that case this stays null and null is
      // passed to SetImageMetadata.
      Metadata _MetadataValue = null;

      //Handling special input arg: CommaSeparatedMetaData
      if (!string.IsNullOrEmpty(CommaSeparatedMetaData.Get(context)))
      {
                // For example, "Key1=Value1,Key2=Value2" gives the two entries Key1 and Key2,
                // which are copied into a Metadata object.
                _dictMetadata = HelperFunctions.GetDictionary(CommaSeparatedMetaData.Get(context), ",", "=");
                _MetadataValue = new Metadata();
                foreach (var item in _dictMetadata)
                {
                  _MetadataValue.Add(item.Key, item.Value);
                }
      }

      // The provider's bool result goes straight into OutIsMetadataSet.
      bool _OutIsMetadataSet = _CloudServersProviderValue.SetImageMetadata(ImageId.Get(context), _MetadataValue, Region.Get(context), CloudIdentityToUse.Get(context));
      OutIsMetadataSet.Set(context, _OutIsMetadataSet);
    }

    public override void PreExecute(NativeActivityContext context)
    { }

    public override void PostExecute(NativeActivityContext context)
    { }
  }
}
