using System;
using System.Activities;
using System.Linq;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Lists servers in summary form, filtered by image, flavor, name, state and change time, and
    /// paged with MarkerId and Limit.
    /// </summary>
    public class CloudServerListServers : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        public InArgument<string> ImageId { get; set; }

        public InArgument<string> FlavorId { get; set; }

        public InArgument<string> ServerName { get; set; }

        public InArgument<string> InServerState { get; set; }

        public InArgument<DateTimeOffset?> ChangesSince { get; set; }

        public InArgument<string> MarkerId { get; set; }

        public InArgument<int?> Limit { get; set; }

        public InArgument<string> InImageType { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<System.Collections.Generic.List<SimpleServer>> OutSimpleServers { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudServersProvider = this.CloudServersProvider.Get(context);

            // A bound but null provider fails here before any request, because RequiredArgument
            // checks binding only.
            if (cloudServersProvider == null)
            {
                throw new Exception("Cloud Server provider cannot be null");
            }

            // Null means no filter. Each stays null when its input string is null or empty.
            ServerState serverState = null;
            ImageType imageType = null;

            if (!string.IsNullOrEmpty(this.InServerState.Get(context)))
            {
                // State names match in any letter case, so "HardReboot" and "hardreboot" both give
                // ServerState.HardReboot. The labels have no separators, so "hard_reboot" matches
                // none of them and falls through to FromName.
                switch (this.InServerState.Get(context).ToLower())
                {
                    case "active":
                        serverState = ServerState.Active;
                        break;

                    case "deleted":
                        serverState = ServerState.Deleted;
                        break;

                    case "error":
                        serverState = ServerState.Error;
                        break;

                    case "build":
                        serverState = ServerState.Build;
                        break;

                    case "hardreboot":
                        serverState = ServerState.HardReboot;
                        break;

                    case "migrating":
                        serverState = ServerState.Migrating;
                        break;

                    case "password":
                        serverState = ServerState.Password;
                        break;

                    case "preprescue":
                        serverState = ServerState.PrepRescue;
                        break;

                    case "prepunrescue":
                        serverState = ServerState.PrepUnrescue;
                        break;

                    case "reboot":
                        serverState = ServerState.Reboot;
                        break;

                    case "rebuild":
                        serverState = ServerState.Rebuild;
                        break;

                    case "rescue":
                        serverState = ServerState.Rescue;
                        break;

                    case "resize":
                        serverState = ServerState.Resize;
                        break;

                    case "revertresize":
                        serverState = ServerState.RevertResize;
                        break;

                    case "suspended":
                        serverState = ServerState.Suspended;
                        break;

                    case "verifyresize":
                        serverState = ServerState.VerifyResize;
                        break;

                    case "unknown":
                        serverState = ServerState.Unknown;
                        break;

                    default:
                        // Unlisted names reach FromName with their original casing.
                        serverState = ServerState.FromName(this.InServerState.Get(context));
                        break;
                }
            }

            // "base" and "snapshot" match in any letter case. Other values go to FromName
            // unchanged.
            if (!string.IsNullOrEmpty(this.InImageType.Get(context)))
            {
                switch (this.InImageType.Get(context).ToLower())
                {
                    case "base":
                        imageType = ImageType.Base;
                        break;

                    case "snapshot":
                        imageType = ImageType.Snapshot;
                        break;

                    default:
                        imageType = ImageType.FromName(this.InImageType.Get(context));
                        break;
                }
            }

            // Arguments are positional. Here changesSince follows limit, the reverse of
            // ListImages, so keep this order if the call is edited.
            var simpleServerList = cloudServersProvider.ListServers(
                this.ImageId.Get(context),
                this.FlavorId.Get(context),
                this.ServerName.Get(context),
                serverState,
                this.MarkerId.Get(context),
                this.Limit.Get(context),
                this.ChangesSince.Get(context),
                this.Region.Get(context),
                this.CloudIdentityToUse.Get(context));

            // Copies the returned sequence into the List the out argument declares.
            var list = simpleServerList.ToList();
            this.OutSimpleServers.Set(context, list);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
