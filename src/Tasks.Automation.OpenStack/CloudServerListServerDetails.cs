using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;

using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Providers.Rackspace;

using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
  /// <summary>
  /// Workflow activity that lists servers with full details through the given provider. Every
  /// filter input is optional and is passed to ListServersWithDetails as given or as a converted
  /// object.
  /// </summary>
  public class CloudServerListServerDetails : VIPNativeActivity
  {
    //Provider for the Cloud Servers
    [RequiredArgument]
    public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

    //Image ID
    public InArgument<string> ImageId { get; set; }

    //Flavor ID
    public InArgument<string> FlavorId { get; set; }

    //Server Name
    public InArgument<string> ServerName { get; set; }

    //Server State
    public InArgument<string> InServerState { get; set; }

    //Changes Since
    public InArgument<Nullable<DateTimeOffset>> ChangesSince { get; set; }

    //MarkerId: Marks beginning of item mentioned in Limit
    public InArgument<string> MarkerId { get; set; }

    //Pagination Limit
    public InArgument<int?> Limit { get; set; }

    //Image Type
    public InArgument<string> InImageType { get; set; }

    //Region
    public InArgument<string> Region { get; set; }

    //CloudIdentityToUse
    public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

    //Output Servers
    public OutArgument<List<Server>> OutServers { get; set; }

    public override void ExecuteActivity(NativeActivityContext context)
    {
      CloudServersProvider _CloudServersProviderValue = CloudServersProvider.Get(context);
      // [RequiredArgument] only makes sure an expression is bound, and that expression can still
      // evaluate to null at run time. The check stops here before any request is made.
      if (_CloudServersProviderValue == null)
      {
        throw new Exception("Cloud Server provider cannot be null");
      }
      // Stays null when InServerState is null or empty, so the listing is not narrowed by state.
      ServerState _InServerStateValue = null;

      //convert input param value of ServerState from string to ServerState object
      if (!string.IsNullOrEmpty(InServerState.Get(context)))
      {
        // Matching uses the lowercased input, so "ACTIVE", "Active" and "active" all map to
        // ServerState.Active.
        switch (InServerState.Get(context).ToLower())
        {
          case "active":
            _InServerStateValue = ServerState.Active;
            break;
          case "deleted":
            _InServerStateValue = ServerState.Deleted;
            break;
          case "error":
            _InServerStateValue = ServerState.Error;
            break;
          case "build":
            _InServerStateValue = ServerState.Build;
            break;
          case "hardreboot":
            _InServerStateValue = ServerState.HardReboot;
            break;
          case "migrating":
            _InServerStateValue = ServerState.Migrating;
            break;
          case "password":
            _InServerStateValue = ServerState.Password;
            break;
          case "preprescue":
            _InServerStateValue = ServerState.PrepRescue;
            break;
          case "prepunrescue":
            _InServerStateValue = ServerState.PrepUnrescue;
            break;
          case "reboot":
            _InServerStateValue = ServerState.Reboot;
            break;
          case "rebuild":
            _InServerStateValue = ServerState.Rebuild;
            break;
          case "rescue":
            _InServerStateValue = ServerState.Rescue;
            break;
          case "resize":
            _InServerStateValue = ServerState.Resize;
            break;
          case "revertresize":
            _InServerStateValue = ServerState.RevertResize;
            break;
          case "suspended":
            _InServerStateValue = ServerState.Suspended;
            break;
          case "verifyresize":
            _InServerStateValue = ServerState.VerifyResize;
            break;
          case "unknown":
            _InServerStateValue = ServerState.Unknown;
            break;
          // Any other text goes to FromName with the caller's original casing, not the lowercased
          // form.
          default: //If not for the above list, try constructing object using 'FromName'
            _InServerStateValue = ServerState.FromName(InServerState.Get(context));
            break;
        }
      }

      ImageType _InImageTypeValue = null;

      //convert input param value of ImageType from string to ImageType object
      if (!string.IsNullOrEmpty(InImageType.Get(context)))
      {
        switch (InImageType.Get(context).ToLower())
        {
          case "base":
            _InImageTypeValue = ImageType.Base;
            break;
          case "snapshot":
            _InImageTypeValue = ImageType.Snapshot;
            break;
          default: //If not for the above list, try constructing object using 'FromName'
            _InImageTypeValue = ImageType.FromName(InImageType.Get(context));
            break;
        }
      }

      // ToList turns the returned sequence into the List<Server> that OutServers expects. The
      // argument order follows ListServersWithDetails, where marker and limit come before
      // changes-since.
      List<Server> _OutServers = _CloudServersProviderValue.ListServersWithDetails(ImageId.Get(context), FlavorId.Get(context), ServerName.Get(context), _InServerStateValue, MarkerId.Get(context), Limit.Get(context), ChangesSince.Get(context), Region.Get(context), CloudIdentityToUse.Get(context)).ToList();
      OutServers.Set(context, _OutServers);
    }

    public override void PreExecute(NativeActivityContext context)
    { }

    public override void PostExecute(NativeActivityContext context)
    { }
  }
}
