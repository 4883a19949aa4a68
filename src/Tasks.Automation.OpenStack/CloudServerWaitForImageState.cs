using System.Activities;
using System.Collections.Generic;
using net.openstack.Core.Domain;
using net.openstack.Providers.Rackspace;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// Workflow activity that waits for the image to reach ExpectedImageState. The states named in
    /// InImageErrorStates are passed to the provider as error states, and the resulting image is
    /// returned in OutServerImage.
    /// </summary>
    public class CloudServerWaitForImageState : VIPNativeActivity
    {
        [RequiredArgument]
        public InArgument<CloudServersProvider> CloudServersProvider { get; set; }

        [RequiredArgument]
        public InArgument<string> ImageId { get; set; }

        [RequiredArgument]
        public InArgument<string> ExpectedImageState { get; set; }

        [RequiredArgument]
        public InArgument<string> InImageErrorStates { get; set; }

        public InArgument<int> RefreshCount { get; set; }
        public InArgument<System.TimeSpan?> RefreshDelay { get; set; }
        public InArgument<string> Region { get; set; }
        public InArgument<CloudIdentity> CloudIdentityToUse { get; set; }

        public OutArgument<ServerImage> OutServerImage { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            CloudServersProvider service = CloudServersProvider.Get(context);
            if (service == null)
            {
                throw new System.Exception("Cloud Server provider cannot be null");
            }

            ImageState expectedImgState = null;
            // ExpectedImageState must not be null, because ToLower is called on it. The five
            // listed names match case-insensitively, so "ACTIVE" maps to ImageState.Active.
            switch (ExpectedImageState.Get(context).ToLower())
            {
                case "active":
                    expectedImgState = ImageState.Active;
                    break;
                case "deleted":
                    expectedImgState = ImageState.Deleted;
                    break;
                case "error":
                    expectedImgState = ImageState.Error;
                    break;
                case "saving":
                    expectedImgState = ImageState.Saving;
                    break;
                case "unknown":
                    expectedImgState = ImageState.Unknown;
                    break;
                default:
                    // Any other name goes to ImageState.FromName with its original casing.
                    expectedImgState = ImageState.FromName(ExpectedImageState.Get(context));
                    break;
            }

            // The list is comma-separated, so "error,unknown" yields two states.
            List<string> stateList = HelperFunctions.GetList(InImageErrorStates.Get(context), ",", true);
            // This starts as an empty array, so a null or empty list still passes an empty array
            // and never null.
            ImageState[] inImgStates = new ImageState[0];
            if (stateList!=null &&  stateList.Count > 0)
            {
                List<ImageState> inImgStatesList = new List<ImageState>();
                foreach (string state in stateList)
                {
                    ImageState imgstate = null;
                    // Each entry uses the same case-insensitive mapping as the expected state.
                    switch (state.ToLower())
                    {
                        case "active":
                            imgstate = ImageState.Active;
                            break;
                        case "deleted":
                            imgstate = ImageState.Deleted;
                            break;
                        case "error":
                            imgstate = ImageState.Error;
                            break;
                        case "saving":
                            imgstate = ImageState.Saving;
                            break;
                        case "unknown":
                            imgstate = ImageState.Unknown;
                            break;
                        default:
                            imgstate = ImageState.FromName(state);
                            break;
                    }
                    // Only non-null results go into the array.
                    if (imgstate != null)
                    {
                        inImgStatesList.Add(imgstate);
                    }
                }
                inImgStates = inImgStatesList.ToArray();
            }
            // An unset count reads as 0. Zero or a negative count is replaced with 600 before the
            // provider is called.
            if (RefreshCount.Get(context) <= 0)
            {
                RefreshCount.Set(context, 600);
            }

            var result = service.WaitForImageState(ImageId.Get(context), expectedImgState, inImgStates, RefreshCount.Get(context), RefreshDelay.Get(context), null, Region.Get(context), CloudIdentityToUse.Get(context));
            OutServerImage.Set(context, result);
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
