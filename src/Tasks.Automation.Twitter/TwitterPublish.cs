using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Tweetinvi;
using Tweetinvi.Core.Interfaces;

namespace Tasks.Automation.Twitter
{
    public class TwitterPublish : VIPNativeActivity
    {
        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Tweet { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // No credentials are passed here; publishing relies on those set earlier, for example
            // by TwitterAuthenticate.
            Tweetinvi.Tweet.PublishTweet(this.Tweet.Get(context));
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

    }
}
