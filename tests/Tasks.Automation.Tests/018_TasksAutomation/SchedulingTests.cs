using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quartz;
using Tasks.Automation.Scheduling;
using Xunit;

namespace Tasks.Automation.Tests.Scheduling
{
    public class SchedulingTests
    {
        static IScheduler CreateScheduler()
        {
            return (IScheduler)WorkflowRunner.Run(new CreateScheduler())["Scheduler"];
        }

        static IJobDetail Schedule(IScheduler scheduler, string name, string cron, string flowPath, List<DynamicArgument> arguments, List<IJobDetail> childJobs = null)
        {
            return (IJobDetail)WorkflowRunner.Run(new ScheduleJob(), new Dictionary<string, object>
            {
                { "Scheduler", scheduler }, { "JobName", name }, { "GroupName", "tests" }, { "CronExpression", cron },
                { "FlowPath", flowPath }, { "LogDirectory", Path.Combine(Path.GetDirectoryName(flowPath), "logs") },
                { "FlowArguments", arguments }, { "ChildJobs", childJobs }
            })["OutScheduledJob"];
        }

        [Fact]
        public void StatusActionListsGroupsJobsAndNextFireTimes()
        {
            var scheduler = CreateScheduler();
            try
            {
                var job = Schedule(scheduler, "nightly", "0 0 3 * * ?", "/tmp/none/flow.xaml", new List<DynamicArgument>());
                var nextFire = scheduler.GetTriggersOfJob(job.Key).Result.Single().GetNextFireTimeUtc().Value;
                var output = new StringWriter();
                var input = Console.In;
                var console = Console.Out;
                Console.SetIn(new StringReader("g\ngj\ntests\njs\ntests\n0\nexit\n"));
                Console.SetOut(output);
                try
                {
                    WorkflowRunner.Run(new SchedulerStatusAction());
                }
                finally
                {
                    Console.SetIn(input);
                    Console.SetOut(console);
                }
                var text = output.ToString();
                Assert.Contains("tests" + Environment.NewLine, text);
                Assert.Contains("Jobs in group: tests" + Environment.NewLine + "nightly", text);
                Assert.Contains("0 - nightly", text);
                Assert.Contains("Next Fire Time: " + nextFire.ToString("yyyy-MM-dd HH:mm:ss"), text);
            }
            finally
            {
                WorkflowRunner.Run(new StopScheduler(), new Dictionary<string, object> { { "Scheduler", scheduler }, { "WaitForJobsToComplete", true } });
            }
        }
    }
}
