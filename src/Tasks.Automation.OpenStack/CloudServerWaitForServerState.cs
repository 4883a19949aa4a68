using System.Activities;
using System.Collections.Generic;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that waits for the server to reach ExpectedServerState. The states named
    /// in InServerErrorStates are passed to the provider as error states, and the resulting server
    /// is returned in OutServer.
    /// </summary>
    public class CloudServerWaitForServerState : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ServerId { get; set; }

        [RequiredArgument]
        public InArgument<string> ExpectedServerState { get; set; }

        [RequiredArgument]
        public InArgument<string> InServerErrorStates { get; set; }

        public InArgument<int> RefreshCount { get; set; }
        public InArgument<System.TimeSpan?> RefreshDelay { get; set; }
        public InArgument<string> Region { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<Server> OutServer { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudServersProvider service = CloudServersProvider.Get(context);
            if (service == null)
            {
                throw new System.Exception("Cloud Server provider cannot be null");
            }

            ServerState expectedSvrState = null;
            // ExpectedServerState must not be null, because ToLower is called on it. Only the
            // exact case labels below match, ignoring case, so "HardReboot" and "hardreboot" both
            // map to ServerState.HardReboot.
            switch (ExpectedServerState.Get(context).ToLower())
            {
                case "active":
                    expectedSvrState = ServerState.Active;
                    break;
                case "deleted":
                    expectedSvrState = ServerState.Deleted;
                    break;
                case "error":
                    expectedSvrState = ServerState.Error;
                    break;
                case "build":
                    expectedSvrState = ServerState.Build;
                    break;
                case "hardreboot":
                    expectedSvrState = ServerState.HardReboot;
                    break;
                case "migrating":
                    expectedSvrState = ServerState.Migrating;
                    break;
                case "password":
                    expectedSvrState = ServerState.Password;
                    break;
                case "preprescue":
                    expectedSvrState = ServerState.PrepRescue;
                    break;
                case "prepunrescue":
                    expectedSvrState = ServerState.PrepUnrescue;
                    break;
                case "reboot":
                    expectedSvrState = ServerState.Reboot;
                    break;
                case "rebuild":
                    expectedSvrState = ServerState.Rebuild;
                    break;
                case "rescue":
                    expectedSvrState = ServerState.Rescue;
                    break;
                case "resize":
                    expectedSvrState = ServerState.Resize;
                    break;
                case "revertresize":
                    expectedSvrState = ServerState.RevertResize;
                    break;
                case "suspended":
                    expectedSvrState = ServerState.Suspended;
                    break;
                case "verifyresize":
                    expectedSvrState = ServerState.VerifyResize;
                    break;
                case "unknown":
                    expectedSvrState = ServerState.Unknown;
                    break;
                default:
                    // A name that matches no label goes to ServerState.FromName with its original
                    // casing.
                    expectedSvrState = ServerState.FromName(ExpectedServerState.Get(context));
                    break;
            }

            // The list is comma-separated, so "error,unknown" yields two states.
            List<string> stateList = HelperFunctions.GetList(InServerErrorStates.Get(context), ",", true);
            // This starts as an empty array, so a null or empty list still passes an empty array
            // to the provider and never null.
            ServerState[] inSvrStates = new ServerState[0];
            if (stateList != null && stateList.Count > 0)
            {
                List<ServerState> inSvrStatesList = new List<ServerState>();
                foreach (string state in stateList)
                {
                    ServerState svrState = null;
                    // Each entry uses the same case-insensitive mapping as the expected state, and
                    // unmatched entries go to FromName with their original casing.
                    switch (state.ToLower())
                    {
                        case "active":
                            svrState = ServerState.Active;
                            break;
                        case "deleted":
                            svrState = ServerState.Deleted;
                            break;
                        case "error":
                            svrState = ServerState.Error;
                            break;
                        case "build":
                            svrState = ServerState.Build;
                            break;
                        case "hardreboot":
                            svrState = ServerState.HardReboot;
                            break;
                        case "migrating":
                            svrState = ServerState.Migrating;
                            break;
                        case "password":
                            svrState = ServerState.Password;
                            break;
                        case "preprescue":
                            svrState = ServerState.PrepRescue;
                            break;
                        case "prepunrescue":
                            svrState = ServerState.PrepUnrescue;
                            break;
                        case "reboot":
                            svrState = ServerState.Reboot;
                            break;
                        case "rebuild":
                            svrState = ServerState.Rebuild;
                            break;
                        case "rescue":
                            svrState = ServerState.Rescue;
                            break;
                        case "resize":
                            svrState = ServerState.Resize;
                            break;
                        case "revertresize":
                            svrState = ServerState.RevertResize;
                            break;
                        case "suspended":
                            svrState = ServerState.Suspended;
                            break;
                        case "verifyresize":
                            svrState = ServerState.VerifyResize;
                            break;
                        case "unknown":
                            svrState = ServerState.Unknown;
                            break;
                        default:
                            svrState = ServerState.FromName(state);
                            break;
                    }
                    // Only non-null results go into the array, so its length can be less than the
                    // number of listed names.
                    if (svrState != null)
                    {
                        inSvrStatesList.Add(svrState);
                    }
                }
                inSvrStates = inSvrStatesList.ToArray();
            }
            // An unset count reads as 0. Zero or a negative count is replaced with 600 before the
            // provider is called.
            if (RefreshCount.Get(context) <= 0)
            {
                RefreshCount.Set(context, 600);
            }

            // RefreshDelay, Region and CloudIdentityToUse are optional and are passed on as given,
            // including null.
            var result = service.WaitForServerState(ServerId.Get(context), expectedSvrState, inSvrStates, RefreshCount.Get(context), RefreshDelay.Get(context), null, Region.Get(context), CloudIdentityToUse.Get(context));
            OutServer.Set(context, result);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
