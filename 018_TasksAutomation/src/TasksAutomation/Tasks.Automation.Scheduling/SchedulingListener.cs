using Quartz;
using Quartz.Impl.Matchers;
using Tasks.Automation.Common;

namespace Tasks.Automation.Scheduling
{
    /// <summary>
    /// This class provides event handler for Job and Trigger life cylce
    /// </summary>

    public class SchedulingListener : ITriggerListener, IJobListener
    {
        public string Name
        {
            get
            {
                return "VIP Job Scheduling Listener";
            }
        }
        public void JobExecutionVetoed(IJobExecutionContext context)
        {
        }

        public void JobToBeExecuted(IJobExecutionContext context)
        {
        }

        public void JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException)
        {
            Logger.LogMessageToMainLog("Job executed - " + context.JobDetail.Key.Name + context.JobDetail.Key.Group, LoggingMode.Independent);
        }

        public void TriggerComplete(ITrigger trigger, IJobExecutionContext context, SchedulerInstruction triggerInstructionCode)
        {
        }

        public void TriggerFired(ITrigger trigger, IJobExecutionContext context)
        {
        }

        public void TriggerMisfired(ITrigger trigger)
        {
            Logger.LogMessageToMainLog("Trigger misfired - " + trigger.Key.Name + trigger.Key.Group, LoggingMode.Independent);
        }

        public bool VetoJobExecution(ITrigger trigger, IJobExecutionContext context)
        {
            return false;
        }
    }
}
