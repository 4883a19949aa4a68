using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Net;

using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Providers.Rackspace;

using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
  /// <summary>
  /// Workflow activity that rebuilds one server. Optional text inputs are first converted into the
  /// address, metadata and disk configuration objects that RebuildServer takes.
  /// </summary>
  public class CloudServerRebuildServer : VIPNativeActivity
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

    //Image Name
    [RequiredArgument]
    public InArgument<string> ImageName { get; set; }

    //Flavor ID
    [RequiredArgument]
    public InArgument<string> FlavorId { get; set; }

    //Admin Password
    [RequiredArgument]
    public InArgument<string> AdminPassword { get; set; }

    //IPv4 address
    public InArgument<string> IP4 { get; set; }

    //IPv6 address
    public InArgument<string> IP6 { get; set; }

    //Comma Separated Meta Data
    public InArgument<string> CommaSeparatedMetaData { get; set; }

    //Disk Configuration Value
    public InArgument<string> DiskConfigurationValue { get; set; }

    //Region
    public InArgument<string> Region { get; set; }

    //CloudIdentityToUse
    public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

    //Rebuilding Server
    public OutArgument<Server> OutRebuildingServer { get; set; }

    public override void ExecuteActivity(NativeActivityContext context)
    {
      CloudServersProvider _CloudServersProviderValue = CloudServersProvider.Get(context);
      // A bound provider argument can still evaluate to null, so this fails before any input is
      // parsed.
      if (_CloudServersProviderValue == null)
      {
        throw new Exception("Cloud Server provider cannot be null");
      }

      // Each optional value stays null when its input is null or empty, and that null is passed on
      // to RebuildServer.
      IPAddress _IP4Value = null;
      IPAddress _IP6Value = null;
      Metadata _MetadataValue = null;

      //Handling special input arg: CommaSeparatedMetaData
      if (!string.IsNullOrEmpty(CommaSeparatedMetaData.Get(context)))
      {
        // Pairs are split on "," and each key is split from its value on "=". For example,
        // "Key1=Value1,Key2=Value2" gives two entries, Key1 and Key2.
        Dictionary<string, string> _dictMetadata = HelperFunctions.GetDictionary(CommaSeparatedMetaData.Get(context), ",", "=");
        _MetadataValue = new Metadata();
        foreach (var item in _dictMetadata)
        {
          _MetadataValue.Add(item.Key, item.Value);
        }
      }

      //Handling special input arg: IP4
      if (!string.IsNullOrEmpty(IP4.Get(context)))
      {
        // IPAddress.Parse throws a FormatException on text that is not an address, so the activity
        // fails before the rebuild request.
        _IP4Value = IPAddress.Parse(IP4.Get(context));
      }

      //Handling special input arg: IP6
      if (!string.IsNullOrEmpty(IP6.Get(context)))
      {
        // Same rule as IP4: empty input leaves null, and unparsable text throws before the
        // request.
        _IP6Value = IPAddress.Parse(IP6.Get(context));
      }

      DiskConfiguration _DiskConfigurationValue = null;

      //convert input param value of DiskConfiguration from string to DiskConfiguration object
      if (!string.IsNullOrEmpty(DiskConfigurationValue.Get(context)))
      {
        // "AUTO" and "auto" both map to DiskConfiguration.Auto. Unlisted text goes to FromName
        // with its original casing.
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

      //No personality files are loaded onto the server here
      Server _OutRebuildingServer = _CloudServersProviderValue.RebuildServer(ServerId.Get(context), ServerName.Get(context), ImageName.Get(context), FlavorId.Get(context), AdminPassword.Get(context), _IP4Value, _IP6Value, _MetadataValue, _DiskConfigurationValue, null, Region.Get(context), CloudIdentityToUse.Get(context));
      OutRebuildingServer.Set(context, _OutRebuildingServer);
    }

    public override void PreExecute(NativeActivityContext context)
    { }

    public override void PostExecute(NativeActivityContext context)
    { }
  }
}
