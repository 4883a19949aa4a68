using System.Activities;
using net.openstack.Core.Domain;
using Tasks.Automation.Common;

namespace Tasks.Automation.OpenStack
{
    /// <summary>
    /// This activity builds the cloud identity used to sign in to the NextGen Rackspace Cloud.
    /// </summary>
    public class InitializeCloudIdentity : VIPNativeActivity
    {

        public InArgument<string> Username { get; set; }

        public InArgument<string> Password { get; set; }

        public InArgument<string> APIKey { get; set; }

        public OutArgument<CloudIdentity> OutCloudIdentity { get; set; }

        /// <summary>
        /// Username and API key are passed on as given, even when null or empty, since nothing
        /// checks them here.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            //Password is optional and only set when given
            var cloudIdentity = new CloudIdentity { Username = Username.Get(context), APIKey = APIKey.Get(context) };

            // A null or empty password is skipped, so the identity's Password keeps its default
            // rather than taking an empty string.
            if (!string.IsNullOrEmpty(Password.Get(context)))
                cloudIdentity.Password = Password.Get(context);

            OutCloudIdentity.Set(context, cloudIdentity);
        }

        public override void PreExecute(NativeActivityContext context)
        {
            // Required by abstract base class but not used for this activity
        }

        public override void PostExecute(NativeActivityContext context)
        {
            // Required by abstract base class but not used for this activity
        }
    }
}
