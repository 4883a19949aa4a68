using System.Activities;
using System.ComponentModel;
using Quartz;
using Tasks.Automation.Common;

namespace Tasks.Automation.Scheduling
{
    /// <summary>
    /// Stops scheduler object to prevent any further job scheduling and execution
    /// </summary>
    public class StopScheduler : VIPNativeActivity
    {
        public StopScheduler()
        {
            // Only the designer colour is set; there is no other construction state.
            BackgroundColorName = BackgroundColors.YELLOW;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<IScheduler> Scheduler { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<bool> WaitForJobsToComplete { get; set; }

        /// <summary>
        /// Blocks until shutdown returns. When WaitForJobsToComplete is true, this includes waiting
        /// for running jobs to finish. A Quartz scheduler that has been shut down cannot be started
        /// again.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var scheduler = Scheduler.Get(context);
            scheduler.Shutdown(WaitForJobsToComplete.Get(context)).GetAwaiter().GetResult();

        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
