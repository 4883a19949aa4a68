using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Quartz;
using Tasks.Automation.Common;

namespace Tasks.Automation.Scheduling
{
    /// <summary>
    /// This activity triggers specific job when activity is executed. If cron expression is specified it will
    /// create a job that is triggered on cron expression. Otherwise it creates a job that can be used for chaining
    /// </summary>
    [DisallowConcurrentExecution()]
    public class ScheduleJob : VIPNativeActivity, IJob
    {
        private Dispatcher _dispatcher;

        public ScheduleJob()
        {
            BackgroundColorName = BackgroundColors.YELLOW;
        }

        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> JobName { get; set; }

        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<string> GroupName { get; set; }

        [System.ComponentModel.Category("Input Properties")]
        [System.ComponentModel.Description("If not provided a dormant job will be created which can be used as child job")]
        public InArgument<string> CronExpression { get; set; }

        [System.ComponentModel.Category("Input Properties - Job Chaining")]
        public InArgument<List<IJobDetail>> ChildJobs { get; set; }

        [System.ComponentModel.Category("Input Properties - Job Chaining")]
        public InArgument<bool> PassInputArguments { get; set; }

        [System.ComponentModel.Category("Input Properties - Job Chaining")]
        public InArgument<bool> PassOutputArguments { get; set; }
        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties - Flow")]
        public InArgument<string> FlowPath { get; set; }

        [System.ComponentModel.Category("Input Properties - Flow")]
        public InArgument<bool> AllowConcurrentExecution { get; set; }

        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties - Flow")]
        public InArgument<string> LogDirectory { get; set; }

        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties - Flow")]
        public InArgument<List<DynamicArgument>> FlowArguments { get; set; }

        [RequiredArgument]
        [System.ComponentModel.Category("Input Properties")]
        public InArgument<IScheduler> Scheduler { get; set; }

        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<IJobDetail> OutScheduledJob { get; set; }

        [System.ComponentModel.Category("Output Properties")]
        public OutArgument<ITrigger> OutTrigger { get; set; }

        /// <summary>
        /// Quartz's default job factory makes a new instance for each firing, so these belong to
        /// one run only.
        /// </summary>
        List<DynamicArgument> args = new List<DynamicArgument>();
        /// <summary>
        /// Starts unsignalled. OnApplicationCompleted sets it so that Execute can wait for the flow
        /// to end.
        /// </summary>
        AutoResetEvent idleEvent = new AutoResetEvent(false);

        public Activity GetActivity(string flowPath)
        {
            return new ActivityHelper().GetActivity(flowPath);
        }

        /// <summary>
        /// Called by Quartz when a trigger fires. Runs the flow stored in the job's data map, waits
        /// for it to end, then schedules any child jobs with the arguments they inherit.
        /// </summary>
        public async Task Execute(IJobExecutionContext context)
        {
            var flowPath = context.JobDetail.JobDataMap["FlowPath"].ToString();
            var logDir = context.JobDetail.JobDataMap["LogDirectory"].ToString();
            // Each run logs to its own folder under the job's log directory, named by start time
            // in yyyyMMdd_HHmmssfff form, down to the millisecond.
            FlowExecutor executor = new FlowExecutor(flowPath, Path.Combine(logDir, DateTime.Now.ToString("yyyyMMdd_HHmmssfff")));
            try
            {


                Logger.LogMessage(string.Format("Execution starting: {0} - {1}", context.JobDetail.Key.Name,
                    flowPath), LoggingMode.Independent);

                Activity flowActivity = null;
                if (ExecutionProperty.IsInConsoleMode)
                {
                    flowActivity = new ActivityHelper().GetActivity(flowPath);
                }
                else
                {
                    flowActivity = new ActivityHelper().GetActivity(flowPath);
                }
                var parameters = new Dictionary<string, object>();
                var jArgs = context.JobDetail.JobDataMap["FlowArguments"] as List<DynamicArgument>;
                if (jArgs != null)
                {
                    foreach (var arg in jArgs)
                    {
                        try
                        {
                            // Each non-null value is decrypted before it reaches the flow. A value
                            // that fails to decrypt is passed on unchanged.
                            if (arg.ArgumentValue != null)
                            {
                                arg.ArgumentValue = (EncryptDecryptString.Decrypt(arg.ArgumentValue.ToString(), "PASSWORD_SALT_PLACEHOLDER"));
                            }
                        }
                        catch (Exception e)
                        {

                        }
                        // A duplicate ArgumentName makes Add throw, which ends the run through the
                        // catch below.
                        parameters.Add(arg.ArgumentName, arg.ArgumentValue);

                    }
                }
                var wfApp = new WorkflowApplication(flowActivity, parameters);
                wfApp.Completed += OnApplicationCompleted;
                // Cleared before Run so only this run's outputs reach child jobs.
                args.Clear();
                wfApp.Run();

                // Blocks the Quartz worker thread until the flow completes, faults or is
                // cancelled. Only a normal close yields outputs.
                idleEvent.WaitOne();

                var childJobs = context.MergedJobDataMap["NextJobs"] as List<IJobDetail>;
                if (childJobs != null && childJobs.Count > 0)
                {
                    foreach (var job in childJobs)
                    {

                        // The child job is deleted first because Quartz rejects ScheduleJob for a
                        // job key that already exists.
                        context.Scheduler.DeleteJob(job.Key).GetAwaiter().GetResult();
                        ITrigger trigger = null;
                        // The trigger key is "VIPTrigger_" plus the job name in the job's group,
                        // the same key ExecuteActivity gives cron triggers.
                        if (context.Scheduler.CheckExists(
                            new TriggerKey("VIPTrigger_" + job.Key.Name, job.Key.Group)).GetAwaiter().GetResult())
                        {
                            trigger = context.Scheduler.GetTrigger(new TriggerKey("VIPTrigger_" + job.Key.Name, job.Key.Group)).GetAwaiter().GetResult();
                        }
                        else
                        {
                            trigger = TriggerBuilder.Create()
                                .WithIdentity("VIPTrigger_" + job.Key.Name, job.Key.Group)
                                .ForJob(job)
                                .StartNow()
                                .Build();
                        }
                        // These casts need the keys set by ExecuteActivity. A job built without
                        // them fails here.
                        var passInputs = (bool)context.JobDetail.JobDataMap["PassInputArguments"];
                        var passOutputs = (bool)context.JobDetail.JobDataMap["PassOutputArguments"];
                        // A child with no FlowArguments list of its own gets nothing from the
                        // parent.
                        var childJobArguments = job.JobDataMap["FlowArguments"] as List<DynamicArgument>;
                        if (childJobArguments != null)
                        {
                            if (passInputs && jArgs != null)
                            {
                                // Parent inputs whose names the child lacks are appended as the
                                // same objects, not copies.
                                childJobArguments.AddRange(
                                    jArgs.FindAll(
                                        x =>
                                            childJobArguments.FirstOrDefault(
                                                y =>
                                                    y.ArgumentName ==
                                                    x.ArgumentName) ==
                                            null));
                                // Every same-named child argument then takes the parent's value,
                                // so parent inputs override the child's own.
                                foreach (var cArg in childJobArguments)
                                {
                                    foreach (var pArg in jArgs)
                                    {
                                        if (cArg.ArgumentName == pArg.ArgumentName)
                                        {
                                            cArg.ArgumentValue = pArg.ArgumentValue;
                                        }
                                    }
                                }
                            }
                            // Outputs are applied after inputs, so an output wins over an input of
                            // the same name.
                            if (passOutputs && args != null)
                            {
                                childJobArguments.AddRange(
                                    args.FindAll(
                                        x =>
                                            childJobArguments.FirstOrDefault(
                                                y =>
                                                    y.ArgumentName ==
                                                    x.ArgumentName) ==
                                            null));
                                foreach (var cArg in childJobArguments)
                                {
                                    foreach (var pArg in args)
                                    {
                                        if (cArg.ArgumentName == pArg.ArgumentName)
                                        {
                                            cArg.ArgumentValue = pArg.ArgumentValue;
                                        }
                                    }
                                }
                            }

                            // Removed and added again so the map holds the merged list.
                            job.JobDataMap.Remove("FlowArguments");
                            job.JobDataMap.Add("FlowArguments", childJobArguments);
                        }

                        context.Scheduler.ScheduleJob(job, trigger).GetAwaiter().GetResult();
                    }

                }
            }
            catch (Exception e)
            {
                // Failures are logged, not rethrown, so Quartz sees the run as finished. Child
                // jobs after the failing point are not scheduled.
                Console.WriteLine(string.Format("Execution failed: {0} - {1} - {2} - {3}", context.JobDetail.Key.Name, flowPath,e.Message,e.StackTrace));
                Logger.LogMessageToMainLog(string.Format("Execution failed: {0} - {1} - {2} - {3}", context.JobDetail.Key.Name, flowPath, e.Message, e.StackTrace), LoggingMode.Independent);
                if (e.InnerException != null)
                {
                    Console.WriteLine(e.InnerException.Message);
                    Logger.LogMessageToMainLog(e.InnerException.Message, LoggingMode.Independent);
                }
            }
            finally
            {
                // Disposed whether or not the flow ran.
                executor?.Dispose();
            }
        }

        /// <summary>
        /// Keeps outputs only for a normal close. idleEvent is set in finally, so Execute stops
        /// waiting even if collecting outputs throws.
        /// </summary>
        private void OnApplicationCompleted(WorkflowApplicationCompletedEventArgs e)
        {
            try
            {
                if (e.CompletionState == ActivityInstanceState.Closed)
                {
                    if (e.Outputs != null)
                    {
                        foreach (var output in e.Outputs)
                        {
                            args.Add(new DynamicArgument() { ArgumentName = output.Key, ArgumentValue = output.Value });

                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            finally
            {
                idleEvent.Set();
            }
        }

        /// <summary>
        /// Only defines and stores the job. The flow itself runs later in Execute.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            IJobDetail Job = JobBuilder.Create<ScheduleJob>()
         .WithIdentity(JobName.Get(context), GroupName.Get(context))
         .Build();
            Job.JobDataMap.Add("FlowPath", FlowPath.Get(context));
            // An empty LogDirectory defaults to WORKING_DIRECTORY\GroupName\JobName.
            Job.JobDataMap.Add("LogDirectory", string.IsNullOrEmpty(LogDirectory.Get(context)) ? Path.Combine(AppiumHelper.WORKING_DIRECTORY, GroupName.Get(context), JobName.Get(context)) : LogDirectory.Get(context));
            Job.JobDataMap.Add("FlowArguments", FlowArguments.Get(context));
            Job.JobDataMap.Add("NextJobs", ChildJobs.Get(context));
            Job.JobDataMap.Add("PassInputArguments", PassInputArguments.Get(context));
            Job.JobDataMap.Add("PassOutputArguments", PassOutputArguments.Get(context));
            Job.JobDataMap.Add("Dispatcher", Dispatcher.CurrentDispatcher);

            ITrigger trigger = null;
            // Without a cron expression no trigger is made, and the job is stored dormant until a
            // parent schedules it.
            if (!String.IsNullOrEmpty(CronExpression.Get(context)))
            {
                trigger = TriggerBuilder.Create()
                    .WithIdentity("VIPTrigger_" + JobName.Get(context), GroupName.Get(context))
                    .ForJob(Job)
                    .WithSchedule(CronScheduleBuilder.CronSchedule(CronExpression.Get(context)))
                    .Build();
            }

            OutScheduledJob.Set(context, Job);
            if (trigger != null)
            {
                OutTrigger.Set(context, trigger);
            }

            if (trigger != null)
            {
                // Quartz throws here if a job with this key already exists.
                Scheduler.Get(context).ScheduleJob(Job, trigger).GetAwaiter().GetResult();
            }
            else
            {
                // replace overwrites an existing job with the same key. The second true lets
                // Quartz store a non-durable job that has no trigger yet.
                Scheduler.Get(context).AddJob(Job, true, true).GetAwaiter().GetResult();
            }

           
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
