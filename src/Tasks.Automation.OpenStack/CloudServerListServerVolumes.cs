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
  /// Workflow activity that lists the volumes attached to one server and returns them as a list.
  /// </summary>
  public class CloudServerListServerVolumes : VIPNativeActivity
  {
    //Provider for the Cloud Servers
    [RequiredArgument]
    public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

    //Server ID
    [RequiredArgument]
    public InArgument<string> ServerId { get; set; }

    //Region
    public InArgument<string> Region { get; set; }

    //CloudIdentityToUse
    public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

    //Output Server Volumes
    public OutArgument<List<ServerVolume>> OutServerVolumes { get; set; }

    public override void ExecuteActivity(NativeActivityContext context)
    {
      CloudServersProvider _CloudServersProviderValue = CloudServersProvider.Get(context);
      // A bound provider argument can still evaluate to null, so this fails before any request is
      // sent.
      if (_CloudServersProviderValue == null)
      {
        throw new Exception("Cloud Server provider cannot be null");
      }

      // ToList copies the returned sequence into the List<ServerVolume> that the out argument
      // expects.
      List<ServerVolume> _OutServerVolumes = _CloudServersProviderValue.ListServerVolumes(ServerId.Get(context), Region.Get(context), CloudIdentityToUse.Get(context)).ToList();
      OutServerVolumes.Set(context, _OutServerVolumes);
    }

    public override void PreExecute(NativeActivityContext context)
    { }

    public override void PostExecute(NativeActivityContext context)
    { }
  }
}
