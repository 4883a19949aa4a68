using System;
using System.Activities;

using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Providers.Rackspace;

using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
  /// <summary>
  /// Workflow activity that resizes one server to the given flavor, with an optional disk
  /// configuration.
  /// </summary>
  public class CloudServerResizeServer : VIPNativeActivity
  {
    //Provider for the Cloud Servers
    [RequiredArgument]
    public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

    //Server ID
    [RequiredArgument]
    public InArgument<string> ServerId { get; set; }

    //Server Name
    [RequiredArgument]
    public InArgument<string> ServerName { get; set; }

    //Flavor ID
    [RequiredArgument]
    public InArgument<string> FlavorId { get; set; }

    //Disk Configuration Value
    public InArgument<string> DiskConfigurationValue { get; set; }

    //Region
    public InArgument<string> Region { get; set; }

    //CloudIdentityToUse
    public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

    //IsResizing
    public OutArgument<bool> OutIsResizing { get; set; }

    public override void ExecuteActivity(NativeActivityContext context)
    {
      CloudServersProvider _CloudServersProviderValue = CloudServersProvider.Get(context);
      // A bound provider argument can still evaluate to null, so this fails before the resize
      // request.
      if (_CloudServersProviderValue == null)
      {
        throw new Exception("Cloud Server provider cannot be null");
      }

      // Stays null when DiskConfigurationValue is null or empty, and that null is passed to
      // ResizeServer.
      DiskConfiguration _DiskConfigurationValue = null;

      //Handling special input arg: DiskConfigurationValue
      if (!string.IsNullOrEmpty(DiskConfigurationValue.Get(context)))
      {
        // Matching is on the lowercased text. Unlisted names go to FromName with their original
        // casing.
        switch (DiskConfigurationValue.Get(context).ToLower())
        {
          case "auto":
            _DiskConfigurationValue = DiskConfiguration.Auto;
            break;
          case "manual":
            _DiskConfigurationValue = DiskConfiguration.Manual;
            break;
          default: //If not for the above list, try constructing object using 'FromName'
            _DiskConfigurationValue = DiskConfiguration.FromName(DiskConfigurationValue.Get(context));
            break;
        }
      }

      // The provider's bool result goes straight into OutIsResizing.
      bool _OutIsResizing = _CloudServersProviderValue.ResizeServer(ServerId.Get(context), ServerName.Get(context), FlavorId.Get(context), _DiskConfigurationValue, Region.Get(context), CloudIdentityToUse.Get(context));
      OutIsResizing.Set(context, _OutIsResizing);
    }

    public override void PreExecute(NativeActivityContext context)
    { }

    public override void PostExecute(NativeActivityContext context)
    { }
  }
}
