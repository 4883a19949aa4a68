using System.Activities;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Tasks.Automation.Common;

namespace Tasks.Automation.Scheduling
{
    /// <summary>
    /// Creates Scheduler that can be used to schedule other tasks
    /// </summary>
    public class CreateScheduler : VIPNativeActivity
    {
        public CreateScheduler()
        {
            BackgroundColorName = BackgroundColors.YELLOW;
        }

        [RequiredArgument]
        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<IScheduler> Scheduler { get; set; }

        /// <summary>
        /// Static, so every workflow in the process shares one scheduler.
        /// </summary>
        public static IScheduler JobsScheduler;

        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Quartz cannot restart a scheduler that was shut down, so a fresh one is built. The
            // listener is added only to each new scheduler, so events are not reported twice.
            if (JobsScheduler == null || JobsScheduler.IsShutdown)
            {
                ISchedulerFactory sf = new StdSchedulerFactory();
                JobsScheduler = sf.GetScheduler().GetAwaiter().GetResult();
                var listener = new SchedulingListener();
                JobsScheduler.ListenerManager.AddJobListener(listener, GroupMatcher<JobKey>.AnyGroup());
                JobsScheduler.ListenerManager.AddTriggerListener(listener, GroupMatcher<TriggerKey>.AnyGroup());
                JobsScheduler.Start().GetAwaiter().GetResult();
            }
            else if (!JobsScheduler.IsStarted)
            {
                // A scheduler that exists but was never started is started here.
                JobsScheduler.Start().GetAwaiter().GetResult();
            }

            Scheduler.Set(context, JobsScheduler);
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {

        }
    }
}
