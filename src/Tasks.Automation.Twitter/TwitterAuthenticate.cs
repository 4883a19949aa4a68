using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.Twitter
{
    /// <summary>
    /// Sets Twitter credentials through a static Tweetinvi call and produces no output; later
    /// Twitter activities rely on that call.
    /// </summary>
    public class TwitterAuthenticate : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> AccessToken { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> AccessSecret { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ConsumerKey { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ConsumerSecret { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // All four values are strings, so a wrong argument order still compiles; keep the
            // order matched to SetCredentials' parameters.
            Tweetinvi.TwitterCredentials.SetCredentials(this.AccessToken.Get(context),
                                                        this.AccessSecret.Get(context),
                                                        this.ConsumerKey.Get(context),
                                                        this.ConsumerSecret.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

    }
}
