using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.VisualStudio.Services.WebApi.Patch;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;
using Tasks.Automation.VSTS;
using Xunit;

namespace Tasks.Automation.Tests.VSTS
{
    public class VstsActivitiesTests
    {
        private const string Project = "Fabrikam";
        private readonly VssConnection connection;

        public VstsActivitiesTests()
        {
            // every test works in a new collection of the in-memory Azure DevOps
            connection = (VssConnection)WorkflowRunner.Run(new VssConnectionAction(), new Dictionary<string, object>
            {
                ["CollectionURL"] = "https://dev.azure.com/" + Guid.NewGuid().ToString("N"), ["Account"] = "tester", ["Token"] = "personal-access-token"
            })["VssConnection"];
        }

        /// <summary>
        /// Duplicate input names make ToDictionary throw. The connection is always added last and
        /// overrides any input of that name.
        /// </summary>
        private IDictionary<string, object> Run(Activity activity, params (string Name, object Value)[] inputs)
        {
            var values = inputs.ToDictionary(i => i.Name, i => i.Value);
            values["VssConnection"] = connection;
            return WorkflowRunner.Run(activity, values);
        }

        /// <summary>
        /// Custom.Kind repeats the type, so a stored query can filter on it and a WIQL select can
        /// be checked for leaving it out.
        /// </summary>
        private static List<JsonPatchOperation> Fields(string type, string title)
        {
            return new List<JsonPatchOperation>
            {
                new JsonPatchOperation { Operation = Operation.Add, Path = "/fields/System.Title", Value = title },
                new JsonPatchOperation { Operation = Operation.Add, Path = "/fields/Custom.Kind", Value = type }
            };
        }

        private WorkItem AddWorkItem(string type, string title)
        {
            return (WorkItem)Run(new AddVssWorkItem(), ("ProjectName", Project), ("WorkItemType", type), ("FieldsValues", Fields(type, title)))["OutWorkItem"];
        }

        private WorkItem AddTestCase(string title, params TestCaseStep[] steps)
        {
            return (WorkItem)Run(new AddTestCaseWithSteps(), ("ProjectName", Project), ("FieldsValues", Fields("Test", title)), ("TestSteps", steps.ToList()))["OutWorkItem"];
        }

        private TestPlan AddPlan(string name)
        {
            return (TestPlan)Run(new AddTestPlan(), ("ProjectName", Project), ("PlanModel", new PlanUpdateModel(name)))["OutTestPlan"];
        }

        /// <summary>A plan with a static suite holding two test cases; gives the suite's points.</summary>
        private List<TestPoint> PointsOfNewSuite(TestPlan plan)
        {
            // The root suite id comes as a string and must be parsed to the int the activity
            // takes.
            var suites = (List<TestSuite>)Run(new AddTestSuite(), ("ProjectName", Project), ("TestPlanId", plan.Id), ("SuiteId", int.Parse(plan.RootSuite.Id)),
                ("SuiteType", "StaticTestSuite"), ("SuiteName", "Smoke"), ("QueryString", ""), ("RequirementIds", new List<int>()))["OutTestSuites"];
            // TestCaseIds is one string of ids separated by a comma and a space.
            string ids = AddTestCase("Login works").Id + ", " + AddTestCase("Logout works").Id;
            var added = (List<SuiteTestCase>)Run(new AddTestCasesToSuite(), ("ProjectName", Project), ("TestPlanId", plan.Id), ("SuiteId", suites[0].Id), ("TestCaseIds", ids))["OutTestCasesInSuite"];
            Assert.Equal(2, added.Count);
            return (List<TestPoint>)Run(new GetPoints(), ("ProjectName", Project), ("PlanId", plan.Id), ("SuiteId", suites[0].Id))["OutTestPoints"];
        }

        [Fact]
        public void WorkItemsAddedAreFoundByWiqlThenDisconnect()
        {
            AddWorkItem("Bug", "Crash on save");
            AddWorkItem("User Story", "Export to CSV");
            AddWorkItem("Bug", "Slow start");

            // Only Id and Title are selected, so the returned items carry no Custom.Kind.
            var found = (List<WorkItem>)Run(new GetWorkItems(), ("ProjectName", Project),
                ("QueryWiql", "SELECT [System.Id], [System.Title] FROM WorkItems WHERE [Work Item Type] = 'Bug' AND [System.State] = 'New'"))["OutWorkItems"];
            // a later activity on the same connection still works with its work item client
            AddWorkItem("Bug", "Crash on load");
            Run(new VssDisconnectAction());

            // "Crash on load" was added after the query ran, so the list holds just the two
            // earlier bugs, in the order they were created.
            Assert.Equal(new object[] { "Crash on save", "Slow start" }, found.Select(w => w.Fields["System.Title"]));
            Assert.False(found[0].Fields.ContainsKey("Custom.Kind"));
        }

        [Fact]
        public void GetWorkItemsWithoutHitsGivesEmptyList()
        {
            AddWorkItem("Bug", "Crash on save");

            var found = (List<WorkItem>)Run(new GetWorkItems(), ("ProjectName", Project),
                ("QueryWiql", "SELECT [System.Id] FROM WorkItems WHERE [System.WorkItemType] = 'Epic'"))["OutWorkItems"];

            Assert.Empty(found);
        }

        [Fact]
        public void GetWorkItemsGivesMoreItemsThanTheServiceSendsAtOnce()
        {
            var client = connection.GetClient<WorkItemTrackingHttpClient>();
            // 201 items is one more than the 200 work items the service returns per batch request.
            // All of them must come back, in order.
            for (int i = 0; i < 201; i++)
            {
                // Only the title operation is sent, and the items go straight through the client
                // rather than the activity.
                client.CreateWorkItemAsync(new JsonPatchDocument { Fields("Task", "Task " + i)[0] }, Project, "Task").Wait();
            }

            var found = (List<WorkItem>)Run(new GetWorkItems(), ("ProjectName", Project), ("QueryWiql", "SELECT [System.Id] FROM WorkItems"))["OutWorkItems"];

            Assert.Equal(Enumerable.Range(0, 201).Select(i => "Task " + i), found.Select(w => w.Fields["System.Title"]));
        }

        [Fact]
        public void GetWorkItemsRunsStoredQueryByPath()
        {
            AddWorkItem("Bug", "Crash on save");
            AddWorkItem("Task", "Write docs");
            connection.GetClient<WorkItemTrackingHttpClient>().CreateQueryAsync(
                new QueryHierarchyItem { Name = "Open Tasks", Wiql = "SELECT [System.Id] FROM WorkItems WHERE [Custom.Kind] = 'Task'" }, Project, "Shared Queries").Wait();

            // The stored query is given by its folder path and name.
            var found = (List<WorkItem>)Run(new GetWorkItems(), ("ProjectName", Project), ("Query", "Shared Queries/Open Tasks"))["OutWorkItems"];

            Assert.Equal("Write docs", Assert.Single(found).Fields["System.Title"]);
        }

        [Fact]
        public void AddTestCaseWithStepsSavesTheSteps()
        {
            // The title "<login>" has to survive the steps XML and come back unescaped. The second
            // step has no expected result.
            WorkItem testCase = AddTestCase("Login works",
                new TestCaseStep { Title = "Open <login>", ExpectedResult = "Form shown" }, new TestCaseStep { Title = "Submit", Description = "twice" });

            XElement steps = XElement.Parse((string)testCase.Fields["Microsoft.VSTS.TCM.Steps"]);
            Assert.Equal("Test Case", testCase.Fields["System.WorkItemType"]);
            // A step with an expected result is a ValidateStep. One without is an ActionStep.
            Assert.Equal(new[] { "ValidateStep", "ActionStep" }, steps.Elements("step").Select(s => (string)s.Attribute("type")));
            Assert.Equal(new[] { "Open <login>", "Form shown" }, steps.Element("step").Elements("parameterizedString").Select(p => p.Value));
        }

        [Fact]
        public void TestPlanAddedThenUpdated()
        {
            // The plan is built from separate inputs rather than a PlanModel. EndDate may be null.
            var plan = (TestPlan)Run(new AddTestPlan(), ("ProjectName", Project), ("PlanName", "Release 1"), ("PlanDescription", "First release"),
                ("Iteration", "Fabrikam\\Sprint 1"), ("StartDate", (DateTime?)new DateTime(2026, 1, 5)), ("EndDate", (DateTime?)null),
                ("ManualTestEnvironment", new TestEnvironment()), ("AutomatedTestEnvironment", new TestEnvironment()),
                ("ManualTestSettings", new TestSettings()), ("AutomatedTestSettings", new TestSettings()), ("State", "Active"), ("Status", "Active"))["OutTestPlan"];

            var updated = (TestPlan)Run(new UpdatePlan(), ("ProjectName", Project), ("TestPlanId", plan.Id),
                ("PlanModel", new PlanUpdateModel("Release 1.1", state: "Inactive")))["OutTestPlan"];

            Assert.Equal(plan.Id, updated.Id);
            // Only the name and state were sent, so the description and start date are kept.
            Assert.Equal(("Release 1.1", "First release", "Inactive"), (updated.Name, updated.Description, updated.State));
            Assert.Equal(new DateTime(2026, 1, 5), updated.StartDate);
        }

        [Fact]
        public void SuiteGetsTestCasesWithAPointEach()
        {
            List<TestPoint> points = PointsOfNewSuite(AddPlan("Release 1"));

            Assert.Equal(new[] { "Login works", "Logout works" }, points.Select(p => p.TestCase.Name));
        }

        [Fact]
        public void RunResultsAreSetAndRunUpdated()
        {
            TestPlan plan = AddPlan("Release 1");
            List<TestPoint> points = PointsOfNewSuite(plan);
            var run = (TestRun)Run(new AddRun(), ("ProjectName", Project), ("RunName", "Nightly"), ("PlanId", plan.Id),
                ("PointIds", points.Select(p => p.Id).ToList()))["OutTestRun"];
            var results = (List<TestCaseResult>)Run(new GetTestResults(), ("ProjectName", Project), ("RunId", run.Id))["OutTestCaseResults"];

            // Building the result needs no connection, so the runner is called directly.
            // TestCaseId takes the result's id.
            var passed = (TestCaseResult)WorkflowRunner.Run(new SetTestCaseResult(), new Dictionary<string, object>
            {
                ["State"] = "Completed", ["Outcome"] = "Passed", ["TestCaseId"] = results[1].Id
            })["OutTestCaseResult"];
            Run(new UpdateTestCaseResult(), ("ProjectName", Project), ("TestRunId", run.Id), ("TestCaseResults", new List<TestCaseResult> { passed }));
            var updated = (TestRun)Run(new UpdateRun(), ("ProjectName", Project), ("TestRunId", run.Id),
                ("RunUpdateModel", new RunUpdateModel(state: "Completed")))["OutTestRun"];

            results = (List<TestCaseResult>)Run(new GetTestResults(), ("ProjectName", Project), ("RunId", run.Id))["OutTestCaseResults"];
            Assert.Equal(("Nightly", "Completed", 2), (updated.Name, updated.State, updated.TotalTests));
            // The first result was never updated and stays "Unspecified".
            Assert.Equal(new[] { "Unspecified", "Passed" }, results.Select(r => r.Outcome));
            Assert.Equal("Logout works", results[1].TestCaseTitle);
        }

        [Fact]
        public void AddRunTakesARunCreateModel()
        {
            TestPlan plan = AddPlan("Release 1");
            int[] pointIds = PointsOfNewSuite(plan).Select(p => p.Id).ToArray();

            var run = (TestRun)Run(new AddRun(), ("ProjectName", Project),
                ("RunCreateModel", new RunCreateModel("Weekly", pointIds: pointIds.Take(1).ToArray(), plan: new ShallowReference(plan.Id.ToString()))))["OutTestRun"];

            Assert.Equal(("Weekly", plan.Name, 1), (run.Name, run.Plan.Name, run.TotalTests));
        }

        [Fact]
        public void AttachFileToRunGivesTheAttachment()
        {
            TestPlan plan = AddPlan("Release 1");
            var run = (TestRun)Run(new AddRun(), ("ProjectName", Project), ("RunName", "Nightly"), ("PlanId", plan.Id))["OutTestRun"];
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "log line");

            var attachment = (TestAttachmentReference)Run(new AttachFileToRun(), ("ProjectName", Project), ("TestRunId", run.Id),
                ("FilePath", file), ("UploadAsZipFile", true))["OutTestAttachmentReference"];
            // The temp file is deleted before the asserts, so a failing assert does not leave it
            // behind.
            File.Delete(file);

            Assert.Contains($"/Runs/{run.Id}/Attachments/{attachment.Id}", attachment.Url);
        }
    }
}
