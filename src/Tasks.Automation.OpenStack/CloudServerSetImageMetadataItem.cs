using System;
using System.Activities;

using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Providers.Rackspace;

using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
  /// <summary>
  /// Workflow activity that sets a single metadata key and value on an image.
  /// </summary>
  public class CloudServerSetImageMetadataItem : VIPNativeActivity
  {
    //Provider for the Cloud Servers
    [RequiredArgument]
    public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

    //Image ID
    [RequiredArgument]
    public InArgument<string> ImageId { get; set; }

    //Metadata Key
    [RequiredArgument]
    public InArgument<string> MetadataKey { get; set; }

    //Metadata Value
    [RequiredArgument]
    public InArgument<string> MetadataValue { get; set; }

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
        // A bound provider argument can still evaluate to null, so this fails before the request.
        throw new Exception("Cloud Server provider cannot be null");
      }

      // Key and value are passed exactly as given, with no splitting on "," or "=" as in the
      // comma-separated activity.
      bool _OutIsMetadataSet = _CloudServersProviderValue.SetImageMetadataItem(ImageId.Get(context), MetadataKey.Get(context), MetadataValue.Get(context), Region.Get(context), CloudIdentityToUse.Get(context));
      OutIsMetadataSet.Set(context, _OutIsMetadataSet);
    }

    public override void PreExecute(NativeActivityContext context)
    { }

    public override void PostExecute(NativeActivityContext context)
    { }
  }
}
