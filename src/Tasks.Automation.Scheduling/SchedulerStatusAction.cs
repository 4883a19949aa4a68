using System;
using System.Activities;
using System.Linq;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Tasks.Automation.Common;

namespace Tasks.Automation.Scheduling
{
    /// <summary>
    /// This activity provides interactive scheduler status monitoring
    /// </summary>
    public class SchedulerStatusAction : VIPNativeActivity

    {
        /// <summary>
        /// Asks for a group prefix, lists the matching jobs by index, then prints the next and
        /// previous fire time (UTC) of every trigger of the chosen job. Does nothing while no
        /// scheduler has been created.
        /// </summary>
        private void ShowJobDetails()
        {
            if (CreateScheduler.JobsScheduler != null)
            {
                Console.WriteLine("Please select group:");
                var groupName = Console.ReadLine();

                var scheduler = CreateScheduler.JobsScheduler;
                // Groups are matched by prefix, so one entry can list jobs from several groups.
                // The keys are materialized into a list so the index typed next refers to the
                // order printed here.
                var jobKeys = scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupStartsWith(groupName)).GetAwaiter().GetResult().ToList();
                // The counter is reused below to hold the parsed index.
                int i = 0;
                foreach (var jobKey in jobKeys)
                {
                    Console.WriteLine(i + " - " + jobKey.Name);
                    i++;
                }

                Console.WriteLine("Please enter job index to see job details:");
                // TryParse overwrites the counter. Only an index from 0 to Count - 1 shows
                // details; any other input, or an empty job list, prints nothing more.
                if (Int32.TryParse(Console.ReadLine(), out i) && i >= 0 && jobKeys.Count > i)
                {
                    var key = jobKeys[i];
                    
                    scheduler.GetJobDetail(key);
                    
                    var triggers = scheduler.GetTriggersOfJob(key).GetAwaiter().GetResult();
                    foreach (var trigger in triggers)
                    {
                        Console.WriteLine("------------------------------------");
                        // A trigger with no next or previous fire time yields null here, which
                        // concatenates as empty text after the label.
                        Console.WriteLine("Next Fire Time: " + trigger.GetNextFireTimeUtc()?.ToString("yyyy-MM-dd HH:mm:ss"));
                        Console.WriteLine("Last Fire Time: " + trigger.GetPreviousFireTimeUtc()?.ToString("yyyy-MM-dd HH:mm:ss"));
                        Console.WriteLine("------------------------------------");
                    }
                }
            }
        }

        /// <summary>
        /// Lists the names of jobs in groups starting with the typed text; the header repeats the
        /// text as typed, not the matched group names.
        /// </summary>
        private void ShowGroupJobs()
        {
            if (CreateScheduler.JobsScheduler != null)
            {
                Console.WriteLine("Please enter group name:");
                var groupName = Console.ReadLine();

                var jobKeys = CreateScheduler.JobsScheduler.GetJobKeys(GroupMatcher<JobKey>.GroupStartsWith(groupName)).GetAwaiter().GetResult().ToList();
                Console.WriteLine("Jobs in group: {0}", groupName);
                foreach (var jobKey in jobKeys)
                {
                    Console.WriteLine(jobKey.Name);
                }
            }
        }
        /// <summary>
        /// Prints every job group name known to the scheduler, or nothing while no scheduler has
        /// been created.
        /// </summary>
        private void ShowGroups()
        {
            if (CreateScheduler.JobsScheduler != null)
            {
                foreach (var group in CreateScheduler.JobsScheduler.GetJobGroupNames().GetAwaiter().GetResult())

                {
                    Console.WriteLine(group);
                }
            }
        }
        /// <summary>
        /// Blocks the workflow thread reading console commands until "exit" or end of input.
        /// Commands are case-insensitive and unknown ones are ignored.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            while (true)
            {
                string cmd = Console.ReadLine();
                // The null check must run first, because ReadLine returns null at end of input and
                // ToLower would then throw.
                if (cmd == null || cmd.ToLower() == "exit")
                {
                    break;
                }

                switch (cmd.ToLower())
                {
                    case "groups":
                    case "g":
                        ShowGroups();
                        break;
                    case "groupjobs":
                    case "gj":
                        ShowGroupJobs();
                        break;
                    case "jobsched":
                    case "jobschedule":
                    case "js":
                        ShowJobDetails();
                        break;
                }
            }
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
