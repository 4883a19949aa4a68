using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Quartz;
using Tasks.Automation.Database;
using Tasks.Automation.Scheduling;
using Xunit;

namespace Tasks.Automation.Tests.Scheduling
{
    public class SchedulingTests : IDisposable
    {
        // A flow that runs the SQL statement given as its Query argument.
        private const string Flow = @"<ActivityBuilder xmlns=""clr-namespace:System.Activities;assembly=System.Activities""
  xmlns:s=""clr-namespace:System.Activities.Statements;assembly=System.Activities""
  xmlns:db=""clr-namespace:Tasks.Automation.Database;assembly=Tasks.Automation.Database""
  xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" xmlns:sys=""clr-namespace:System;assembly=mscorlib"">
  <ActivityBuilder.Properties>
    <DynamicActivityProperty Name=""Provider"" Type=""{x:Type InArgument(sys:String)}"" />
    <DynamicActivityProperty Name=""ConnectionString"" Type=""{x:Type InArgument(sys:String)}"" />
    <DynamicActivityProperty Name=""Query"" Type=""{x:Type InArgument(sys:String)}"" />
  </ActivityBuilder.Properties>
  <ActivityBuilder.Implementation>
    <s:Flowchart>
      <s:Flowchart.StartNode>
        <s:FlowStep><db:ExecuteNonQuery Provider=""[Provider]"" ConnectionString=""[ConnectionString]"" Query=""[Query]"" /></s:FlowStep>
      </s:Flowchart.StartNode>
    </s:Flowchart>
  </ActivityBuilder.Implementation>
</ActivityBuilder>";

        /// <summary>
        /// A per-instance folder holds the flow, the database and the logs; Dispose deletes it all.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "schedule-" + Guid.NewGuid().ToString("N"));
        private readonly string flowPath;
        private string ConnectionString { get { return "Data Source=" + Path.Combine(folder, "runs.sqlite"); } }

        public SchedulingTests()
        {
            Directory.CreateDirectory(folder);
            flowPath = Path.Combine(folder, "flow.xaml");
            File.WriteAllText(flowPath, Flow);
            // The table must exist before any job inserts into it.
            Sql("CREATE TABLE runs (job TEXT)");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private DataTable Sql(string query)
        {
            return (DataTable)WorkflowRunner.Run(new ExecuteDataSet(), new Dictionary<string, object>
            {
                { "Provider", "Mono.Data.Sqlite" }, { "ConnectionString", ConnectionString }, { "Query", query }
            })["OutDataTable"];
        }

        private List<DynamicArgument> Inserting(string job)
        {
            // The argument names must match the flow's DynamicActivityProperty names.
            return new List<DynamicArgument>
            {
                new DynamicArgument { ArgumentName = "Provider", ArgumentValue = "Mono.Data.Sqlite" },
                new DynamicArgument { ArgumentName = "ConnectionString", ArgumentValue = ConnectionString },
                new DynamicArgument { ArgumentName = "Query", ArgumentValue = "INSERT INTO runs VALUES ('" + job + "')" }
            };
        }

        private List<string> Runs()
        {
            // rowid order is insert order, so runs[0] is the first job that ran.
            return Sql("SELECT job FROM runs ORDER BY rowid").Rows.Cast<DataRow>().Select(r => (string)r[0]).ToList();
        }

        private static void Stop(IScheduler scheduler)
        {
            // Waits for running jobs to finish, so no insert lands after Stop returns.
            WorkflowRunner.Run(new StopScheduler(), new Dictionary<string, object> { { "Scheduler", scheduler }, { "WaitForJobsToComplete", true } });
        }
        static IScheduler CreateScheduler()
        {
            return (IScheduler)WorkflowRunner.Run(new CreateScheduler())["Scheduler"];
        }

        /// <summary>
        /// A null cron schedules a job with no timing of its own; childJobs may be null.
        /// </summary>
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
        public void CronJobRunsTheFlowUntilTheSchedulerStops()
        {
            var scheduler = CreateScheduler();
            // Seconds field "0/1": fires every second.
            Schedule(scheduler, "tick", "0/1 * * * * ?", flowPath, Inserting("tick"));
            // 3.5 s gives about three or four runs; the range 2 to 6 allows for timing slack.
            Thread.Sleep(3500);
            Stop(scheduler);
            // Lets any run still in flight finish before counting.
            Thread.Sleep(1000);

            int runs = Runs().Count;
            Assert.InRange(runs, 2, 6);
            Thread.Sleep(1500);
            // No runs may be added after the scheduler stops.
            Assert.Equal(runs, Runs().Count);
        }

        [Fact]
        public void ChildJobRunsAfterItsParent()
        {
            var scheduler = CreateScheduler();
            // With no cron, the child runs only after the parent.
            var child = Schedule(scheduler, "child", null, flowPath, Inserting("child"));
            Schedule(scheduler, "parent", "0/1 * * * * ?", flowPath, Inserting("parent"), new List<IJobDetail> { child });
            Thread.Sleep(3500);
            Stop(scheduler);

            var runs = Runs();
            Assert.Equal("parent", runs[0]);
            Assert.Contains("child", runs);
        }

        [Fact]
        public void StatusActionListsGroupsJobsAndNextFireTimes()
        {
            var scheduler = CreateScheduler();
            try
            {
                // Fires daily at 03:00; the next fire time is read from the job's only trigger.
                var job = Schedule(scheduler, "nightly", "0 0 3 * * ?", flowPath, new List<DynamicArgument>());
                var nextFire = scheduler.GetTriggersOfJob(job.Key).Result.Single().GetNextFireTimeUtc().Value;
                var output = new StringWriter();
                var input = Console.In;
                var console = Console.Out;
                // Lines are read in order, ending with exit. The assertions check the group list,
                // the jobs in group tests and job 0's next fire time.
                Console.SetIn(new StringReader("g\ngj\ntests\njs\ntests\n0\nexit\n"));
                Console.SetOut(output);
                try
                {
                    WorkflowRunner.Run(new SchedulerStatusAction());
                }
                finally
                {
                    // The console is restored even if the action throws, so later output does not
                    // go into the StringWriter.
                    Console.SetIn(input);
                    Console.SetOut(console);
                }
                var text = output.ToString();
                Assert.Contains("tests" + Environment.NewLine, text);
                Assert.Contains("Jobs in group: tests" + Environment.NewLine + "nightly", text);
                Assert.Contains("0 - nightly", text);
                // nextFire is in UTC, so the action must print the next fire time in UTC in this
                // format.
                Assert.Contains("Next Fire Time: " + nextFire.ToString("yyyy-MM-dd HH:mm:ss"), text);
            }
            finally
            {
                // Stops the scheduler even when an assertion fails, so its threads do not outlive
                // the test.
                Stop(scheduler);
            }
        }
    }
}
