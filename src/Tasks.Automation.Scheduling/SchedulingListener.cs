using System.Threading;
using System.Threading.Tasks;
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
        /// <summary>
        /// Quartz identifies listeners by this name.
        /// </summary>
        public string Name
        {
            get
            {
                return "VIP Job Scheduling Listener";
            }
        }
        /// <summary>
        /// Handlers without await complete synchronously; the empty ones are required by the
        /// listener interfaces.
        /// </summary>
        public async Task JobExecutionVetoed(IJobExecutionContext context, CancellationToken cancellationToken)
        {
        }

        public async Task JobToBeExecuted(IJobExecutionContext context, CancellationToken cancellationToken)
        {
        }

        public async Task JobWasExecuted(IJobExecutionContext context, JobExecutionException jobException, CancellationToken cancellationToken)
        {
            // Name and group are joined with no separator. The job exception is not inspected, so
            // failed runs log the same line as successful ones.
            Logger.LogMessageToMainLog("Job executed - " + context.JobDetail.Key.Name + context.JobDetail.Key.Group, LoggingMode.Independent);
        }

        public async Task TriggerComplete(ITrigger trigger, IJobExecutionContext context, SchedulerInstruction triggerInstructionCode, CancellationToken cancellationToken)
        {
        }

        public async Task TriggerFired(ITrigger trigger, IJobExecutionContext context, CancellationToken cancellationToken)
        {
        }

        public async Task TriggerMisfired(ITrigger trigger, CancellationToken cancellationToken)
        {
            // Name and group are joined with no separator, as in the job log line.
            Logger.LogMessageToMainLog("Trigger misfired - " + trigger.Key.Name + trigger.Key.Group, LoggingMode.Independent);
        }

        /// <summary>
        /// Always false, so a fired trigger never blocks its job from running.
        /// </summary>
        public async Task<bool> VetoJobExecution(ITrigger trigger, IJobExecutionContext context, CancellationToken cancellationToken)
        {
            return false;
        }
    }
}
