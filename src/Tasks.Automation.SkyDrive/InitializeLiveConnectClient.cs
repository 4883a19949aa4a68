using System.Activities;
using Tasks.Automation.Common;

namespace Tasks.Automation.SkyDrive
{
    public class InitializeLiveConnectClient : VIPNativeActivity
    {
        public override void ExecuteActivity( NativeActivityContext context )
        {
        }

        public override void PreExecute( NativeActivityContext context )
        {
        }

        public override void PostExecute( NativeActivityContext context )
        {
        }
    }
}
