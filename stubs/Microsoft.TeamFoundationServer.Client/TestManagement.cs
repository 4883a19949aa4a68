// Stand-in for Microsoft.TeamFoundation.TestManagement.WebApi (Azure DevOps client libraries, 16.x era): test plans with
// their root suite, suites, test cases in suites with one point each, runs over points with one result per point,
// results and run attachments, kept in the in-memory collection.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Services.WebApi;

namespace Microsoft.TeamFoundation.TestManagement.WebApi
{
    public class ShallowReference
    {
        public ShallowReference(string id = null, string name = null, string url = null)
        {
            Id = id;
            Name = name;
            Url = url;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
    }

    public class WorkItemReference
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// These four types have no members in this stub, while the library's classes carry properties
    /// of their own.
    /// </summary>
    public class TestEnvironment
    {
    }

    public class TestSettings
    {
    }

    public class RunFilter
    {
    }

    public class DtlEnvironmentDetails
    {
    }

    public class PlanUpdateModel
    {
        /// <summary>
        /// Only name, description, iteration, dates and state are kept; area, owner, environments,
        /// settings, build and status are taken and dropped, while the library's model keeps them.
        /// </summary>
        public PlanUpdateModel(string name = "", string description = "", ShallowReference area = null, string iteration = "", IdentityRef owner = null,
            string startDate = "", string endDate = "", TestEnvironment manualTestEnvironment = null, TestEnvironment automatedTestEnvironment = null,
            TestSettings manualTestSettings = null, TestSettings automatedTestSettings = null, ShallowReference build = null, string state = "", string status = "")
        {
            Name = name;
            Description = description;
            Iteration = iteration;
            StartDate = startDate;
            EndDate = endDate;
            State = state;
        }

        public string Name { get; set; }
        public string Description { get; set; }
        public string Iteration { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public string State { get; set; }
    }

    public class TestPlan
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Iteration { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string State { get; set; }
        public ShallowReference RootSuite { get; set; }
    }

    public class SuiteCreateModel
    {
        public SuiteCreateModel(string suiteType = "", string name = "", string queryString = "", int[] requirementIds = null)
        {
            SuiteType = suiteType;
            Name = name;
            QueryString = queryString;
            RequirementIds = requirementIds;
        }

        public string SuiteType { get; set; }
        public string Name { get; set; }
        public string QueryString { get; set; }
        public int[] RequirementIds { get; set; }
    }

    public class TestSuite
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string SuiteType { get; set; }
        public string QueryString { get; set; }
        public int RequirementId { get; set; }
        public ShallowReference Plan { get; set; }
        public ShallowReference Parent { get; set; }
    }

    public class SuiteTestCase
    {
        public WorkItemReference Workitem { get; set; }
    }

    public class TestPoint
    {
        public int Id { get; set; }
        public WorkItemReference TestCase { get; set; }
        public ShallowReference Suite { get; set; }
        public string Outcome { get; set; }
    }

    public class RunCreateModel
    {
        /// <summary>
        /// Only name, point ids, plan, state, automation flag and comment are kept; every other
        /// argument is taken and dropped, unlike the library's model, which holds them all.
        /// </summary>
        public RunCreateModel(string name = "", string iteration = "", int[] pointIds = null, ShallowReference plan = null, ShallowReference testSettings = null,
            int buildId = 0, string state = "", bool? isAutomated = null, string errorMessage = "", string dueDate = "", string type = "", string controller = "",
            string buildDropLocation = "", string comment = "", string testEnvironmentId = "", string startedDate = "", string completedDate = "",
            int[] configIds = null, RunFilter filter = null, ShallowReference dtlTestEnvironment = null, DtlEnvironmentDetails environmentDetails = null,
            IdentityRef owner = null, string buildPlatform = "", string buildFlavor = "", string releaseUri = "", string releaseEnvironmentUri = "",
            TimeSpan? runTimeout = null, string testconfigurationsMapping = "", ShallowReference dtlAutEnvironment = null)
        {
            Name = name;
            PointIds = pointIds;
            Plan = plan;
            State = state;
            IsAutomated = isAutomated ?? false;
            Comment = comment;
        }

        public string Name { get; set; }
        public int[] PointIds { get; set; }
        public ShallowReference Plan { get; set; }
        public string State { get; set; }
        public bool IsAutomated { get; set; }
        public string Comment { get; set; }
    }

    public class RunUpdateModel
    {
        /// <summary>
        /// Only name, state and comment are kept; completed, started and due dates, iteration,
        /// controller and build are dropped, while the library's model keeps them.
        /// </summary>
        public RunUpdateModel(string name = "", string completedDate = "", string iteration = "", string state = "", string controller = "",
            ShallowReference build = null, string startedDate = "", string dueDate = "", string comment = "")
        {
            Name = name;
            State = state;
            Comment = comment;
        }

        public string Name { get; set; }
        public string State { get; set; }
        public string Comment { get; set; }
    }

    public class TestRun
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public ShallowReference Plan { get; set; }
        public string State { get; set; }
        public bool IsAutomated { get; set; }
        public string Comment { get; set; }
        public int TotalTests { get; set; }
        internal readonly List<TestCaseResult> Results = new List<TestCaseResult>();
        internal readonly List<TestAttachmentRequestModel> Attachments = new List<TestAttachmentRequestModel>();
    }

    public class TestCaseResult
    {
        public int Id { get; set; }
        public string State { get; set; }
        public string Outcome { get; set; }
        public string TestCaseTitle { get; set; }
        public ShallowReference TestCase { get; set; }
        public ShallowReference TestPoint { get; set; }
        public ShallowReference TestRun { get; set; }

        internal TestCaseResult Copy()
        {
            return (TestCaseResult)MemberwiseClone();
        }
    }

    public class TestAttachmentRequestModel
    {
        public TestAttachmentRequestModel(string stream = "", string fileName = "", string comment = "", string attachmentType = "")
        {
            Stream = stream;
            FileName = fileName;
            Comment = comment;
            AttachmentType = attachmentType;
        }

        public string Stream { get; set; }
        public string FileName { get; set; }
        public string Comment { get; set; }
        public string AttachmentType { get; set; }
    }

    public class TestAttachmentReference
    {
        public int Id { get; set; }
        public string Url { get; set; }
    }

    /// <summary>
    /// No HTTP request is made: each call reads or changes the in-memory collection under its lock
    /// and returns an already completed task, whereas the library's client sends its calls to the
    /// Azure DevOps REST API.
    /// </summary>
    public class TestManagementHttpClient : VssHttpClientBase
    {
        public Task<TestPlan> CreateTestPlanAsync(PlanUpdateModel testPlan, string project)
        {
            lock (Collection)
            {
                var plan = new TestPlan { Id = Collection.NextId() };
                var root = new TestSuite { Id = Collection.NextId(), Name = testPlan.Name, SuiteType = "StaticTestSuite", Plan = new ShallowReference(plan.Id.ToString()) };
                Collection.Suites[root.Id] = root;
                plan.RootSuite = new ShallowReference(root.Id.ToString(), root.Name);
                Collection.Plans[plan.Id] = plan;
                return UpdateTestPlanAsync(testPlan, project, plan.Id);
            }
        }

        /// <summary>Sets what the model gives; empty values leave the plan as it is.</summary>
        public Task<TestPlan> UpdateTestPlanAsync(PlanUpdateModel planUpdateModel, string project, int planId)
        {
            lock (Collection)
            {
                TestPlan plan = Collection.Find(Collection.Plans, planId, "Test plan");
                plan.Name = string.IsNullOrEmpty(planUpdateModel.Name) ? plan.Name : planUpdateModel.Name;
                plan.Description = string.IsNullOrEmpty(planUpdateModel.Description) ? plan.Description : planUpdateModel.Description;
                plan.Iteration = string.IsNullOrEmpty(planUpdateModel.Iteration) ? plan.Iteration : planUpdateModel.Iteration;
                plan.State = string.IsNullOrEmpty(planUpdateModel.State) ? plan.State ?? "Active" : planUpdateModel.State;
                plan.StartDate = string.IsNullOrEmpty(planUpdateModel.StartDate) ? plan.StartDate : DateTime.Parse(planUpdateModel.StartDate, CultureInfo.InvariantCulture);
                plan.EndDate = string.IsNullOrEmpty(planUpdateModel.EndDate) ? plan.EndDate : DateTime.Parse(planUpdateModel.EndDate, CultureInfo.InvariantCulture);
                return Task.FromResult(plan);
            }
        }

        /// <summary>Creates the suite under suiteId; a requirement-based suite per requirement id.</summary>
        public Task<List<TestSuite>> CreateTestSuiteAsync(SuiteCreateModel testSuite, string project, int planId, int suiteId)
        {
            lock (Collection)
            {
                TestPlan plan = Collection.Find(Collection.Plans, planId, "Test plan");
                TestSuite parent = Collection.Find(Collection.Suites, suiteId, "Test suite");
                if (parent.Plan.Id != plan.Id.ToString() || parent.SuiteType != "StaticTestSuite")
                {
                    throw new InvalidOperationException($"Test suite {suiteId} of plan {planId} cannot hold suites.");
                }
                var requirements = testSuite.SuiteType == "RequirementTestSuite" ? testSuite.RequirementIds ?? new int[0] : new[] { 0 };
                var suites = requirements.Select(r => new TestSuite
                {
                    Id = Collection.NextId(), SuiteType = testSuite.SuiteType, QueryString = testSuite.QueryString, RequirementId = r,
                    Name = r == 0 ? testSuite.Name : $"{r} : {Collection.Find(Collection.WorkItems, r, "Work item").Fields["System.Title"]}",
                    Plan = parent.Plan, Parent = new ShallowReference(parent.Id.ToString(), parent.Name)
                }).ToList();
                suites.ForEach(s => Collection.Suites[s.Id] = s);
                return Task.FromResult(suites);
            }
        }

        /// <summary>Adds the comma-separated test cases to the suite, each with a new point.</summary>
        public Task<List<SuiteTestCase>> AddTestCasesToSuiteAsync(string project, int planId, int suiteId, string testCaseIds)
        {
            lock (Collection)
            {
                TestSuite suite = Collection.Find(Collection.Suites, suiteId, "Test suite");
                var added = new List<SuiteTestCase>();
                foreach (int id in testCaseIds.Split(',').Select(i => int.Parse(i.Trim())))
                {
                    var testCase = new WorkItemReference { Id = id.ToString(), Name = Convert.ToString(Collection.Find(Collection.WorkItems, id, "Work item").Fields["System.Title"]) };
                    var point = new TestPoint { Id = Collection.NextId(), TestCase = testCase, Suite = new ShallowReference(suite.Id.ToString(), suite.Name), Outcome = "Unspecified" };
                    Collection.Points[point.Id] = point;
                    added.Add(new SuiteTestCase { Workitem = testCase });
                }
                return Task.FromResult(added);
            }
        }

        public Task<List<TestPoint>> GetPointsAsync(string project, int planId, int suiteId)
        {
            lock (Collection)
            {
                Collection.Find(Collection.Suites, suiteId, "Test suite");
                return Task.FromResult(Collection.Points.Values.Where(p => p.Suite.Id == suiteId.ToString()).ToList());
            }
        }

        /// <summary>Creates the run with one pending result per point.</summary>
        public Task<TestRun> CreateTestRunAsync(RunCreateModel testRun, string project)
        {
            lock (Collection)
            {
                TestPlan plan = Collection.Find(Collection.Plans, int.Parse(testRun.Plan.Id), "Test plan");
                var run = new TestRun
                {
                    Id = Collection.NextId(), Name = testRun.Name, Plan = new ShallowReference(plan.Id.ToString(), plan.Name),
                    State = string.IsNullOrEmpty(testRun.State) ? "NotStarted" : testRun.State, IsAutomated = testRun.IsAutomated, Comment = testRun.Comment
                };
                foreach (int pointId in testRun.PointIds ?? new int[0])
                {
                    TestPoint point = Collection.Find(Collection.Points, pointId, "Test point");
                    run.Results.Add(new TestCaseResult
                    {
                        Id = Collection.NextId(), State = "Pending", Outcome = "Unspecified", TestCaseTitle = point.TestCase.Name,
                        TestCase = new ShallowReference(point.TestCase.Id, point.TestCase.Name), TestPoint = new ShallowReference(point.Id.ToString()),
                        TestRun = new ShallowReference(run.Id.ToString(), run.Name)
                    });
                }
                run.TotalTests = run.Results.Count;
                Collection.Runs[run.Id] = run;
                return Task.FromResult(run);
            }
        }

        public Task<TestRun> UpdateTestRunAsync(RunUpdateModel runUpdateModel, string project, int runId)
        {
            lock (Collection)
            {
                TestRun run = Collection.Find(Collection.Runs, runId, "Test run");
                run.Name = string.IsNullOrEmpty(runUpdateModel.Name) ? run.Name : runUpdateModel.Name;
                run.State = string.IsNullOrEmpty(runUpdateModel.State) ? run.State : runUpdateModel.State;
                run.Comment = string.IsNullOrEmpty(runUpdateModel.Comment) ? run.Comment : runUpdateModel.Comment;
                return Task.FromResult(run);
            }
        }

        public Task<List<TestCaseResult>> GetTestResultsAsync(string project, int runId)
        {
            lock (Collection)
            {
                return Task.FromResult(Collection.Find(Collection.Runs, runId, "Test run").Results.Select(r => r.Copy()).ToList());
            }
        }

        /// <summary>Sets the state and outcome of the results with the given ids; the outcome goes on to their points.</summary>
        public Task<List<TestCaseResult>> UpdateTestResultsAsync(TestCaseResult[] results, string project, int runId)
        {
            lock (Collection)
            {
                TestRun run = Collection.Find(Collection.Runs, runId, "Test run");
                var updated = new List<TestCaseResult>();
                foreach (TestCaseResult result in results)
                {
                    TestCaseResult stored = run.Results.FirstOrDefault(r => r.Id == result.Id)
                        ?? throw new InvalidOperationException($"Test result {result.Id} does not exist in run {runId}.");
                    stored.State = result.State ?? stored.State;
                    stored.Outcome = result.Outcome ?? stored.Outcome;
                    Collection.Points[int.Parse(stored.TestPoint.Id)].Outcome = stored.Outcome;
                    updated.Add(stored.Copy());
                }
                return Task.FromResult(updated);
            }
        }

        public Task<TestAttachmentReference> CreateTestRunAttachmentAsync(TestAttachmentRequestModel attachmentRequestModel, string project, int runId)
        {
            lock (Collection)
            {
                TestRun run = Collection.Find(Collection.Runs, runId, "Test run");
                Convert.FromBase64String(attachmentRequestModel.Stream);
                run.Attachments.Add(attachmentRequestModel);
                int id = Collection.NextId();
                return Task.FromResult(new TestAttachmentReference { Id = id, Url = $"{Collection.Url}/_apis/test/Runs/{runId}/Attachments/{id}" });
            }
        }
    }
}
