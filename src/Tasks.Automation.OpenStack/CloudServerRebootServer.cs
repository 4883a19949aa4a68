using System;
using System.Activities;

using net.openstack.Core.Domain;
using net.openstack.Core.Exceptions;
using net.openstack.Providers.Rackspace;

using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
  /// <summary>
  /// Workflow activity that asks the provider to reboot one server, with the reboot type given as
  /// text.
  /// </summary>
  public class CloudServerRebootServer : VIPNativeActivity
  {
    //Provider for the Cloud Servers
    [RequiredArgument]
    public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

    //Server ID
    [RequiredArgument]
    public InArgument<string> ServerId { get; set; }

    //Reboot Type
    [RequiredArgument]
    public InArgument<string> InRebootType { get; set; }

    //Region
    public InArgument<string> Region { get; set; }

    //CloudIdentityToUse
    public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

    //IsRebootRequestSubmitted
    public OutArgument<bool> OutIsRebootRequestSubmitted { get; set; }

    public override void ExecuteActivity(NativeActivityContext context)
    {
      CloudServersProvider _CloudServersProviderValue = CloudServersProvider.Get(context);
      // A bound provider argument can still evaluate to null, so this fails before the reboot
      // request.
      if (_CloudServersProviderValue == null)
      {
        throw new Exception("Cloud Server provider cannot be null");
      }

      // The switch below always assigns this. "HARD" and "hard" both map to RebootType.Hard, and
      // any unlisted text goes to FromName with its original casing.
      RebootType _RebootTypeValue = null;

      //convert input param values of RebootType from string to RebootType object
      switch (InRebootType.Get(context).ToLower())
      {
        case "hard":
          _RebootTypeValue = RebootType.Hard;
          break;
        case "soft":
          _RebootTypeValue = RebootType.Soft;
          break;
        default: //If not for the above list, try constructing object using 'FromName'
          _RebootTypeValue = RebootType.FromName(InRebootType.Get(context));
          break;
      }

      // The provider's bool result goes straight into OutIsRebootRequestSubmitted.
      bool _OutRebootRequest = _CloudServersProviderValue.RebootServer(ServerId.Get(context), _RebootTypeValue, Region.Get(context), CloudIdentityToUse.Get(context));
      OutIsRebootRequestSubmitted.Set(context, _OutRebootRequest);
    }

    public override void PreExecute(NativeActivityContext context)
    { }

    public override void PostExecute(NativeActivityContext context)
    { }
  }
}
