using System;
using System.Activities;
using System.Linq;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Lists images with full details, filtered by server, name, state, change time and type, and
    /// paged with MarkerId and Limit.
    /// </summary>
    public class CloudServerListImagesWithDetails : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        public InArgument<string> Server { get; set; }

        public InArgument<string> ImageName { get; set; }

        public InArgument<string> InImageState { get; set; }

        public InArgument<DateTimeOffset?> ChangesSince { get; set; }

        public InArgument<string> MarkerId { get; set; }

        public InArgument<int?> Limit { get; set; }

        public InArgument<string> InImageType { get; set; }

        public InArgument<string> Region { get; set; }

        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<System.Collections.Generic.List<ServerImage>> OutServerImages { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var cloudServersProvider = this.CloudServersProvider.Get(context);

            if (cloudServersProvider == null)
            {
                throw new Exception("Cloud Server provider cannot be null");
            }

            // Null means no filter. Each stays null when its input string is null or empty.
            ImageState imageState = null;
            ImageType imageType = null;

            if (!string.IsNullOrEmpty(this.InImageState.Get(context)))
            {
                // Known names match in any letter case, so "Saving" and "SAVING" both give
                // ImageState.Saving.
                switch (this.InImageState.Get(context).ToLower())
                {
                    case "active":
                        imageState = ImageState.Active;
                        break;

                    case "deleted":
                        imageState = ImageState.Deleted;
                        break;

                    case "error":
                        imageState = ImageState.Error;
                        break;

                    case "saving":
                        imageState = ImageState.Saving;
                        break;

                    case "unknown":
                        imageState = ImageState.Unknown;
                        break;

                    default:
                        // Unlisted names reach FromName with their original casing, not the
                        // lower-cased form used for matching.
                        imageState = ImageState.FromName(this.InImageState.Get(context));
                        break;
                }
            }

            if (!string.IsNullOrEmpty(this.InImageType.Get(context)))
            {
                // Only "base" and "snapshot" are matched case-insensitively. Other values go to
                // FromName unchanged.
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

            // Arguments are positional. Here changesSince sits between state and marker, unlike in
            // ListServers.
            var serverImageList = cloudServersProvider.ListImagesWithDetails(
                this.Server.Get(context),
                this.ImageName.Get(context),
                imageState,
                this.ChangesSince.Get(context),
                this.MarkerId.Get(context),
                this.Limit.Get(context),
                imageType,
                this.Region.Get(context),
                this.CloudIdentityToUse.Get(context));

            // Copies the returned sequence into the List the out argument declares.
            var list = serverImageList.ToList();
            this.OutServerImages.Set(context, list);
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }

        public override void PostExecute(NativeActivityContext context)
        {

        }
    }
}
