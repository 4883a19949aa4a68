using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using Microsoft.VisualStudio.Services.WebApi;
using Tasks.Automation.Common;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Creates a test suite for testing.
    /// Use AddTestCasesToSuite to populate the test suite with the test cases.
    /// </summary>
    public class AddTestSuite : VIPNativeActivity
    {
        [Category("Input Properties")] [RequiredArgument] public InArgument<VssConnection> VssConnection { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<int> TestPlanId { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<int> SuiteId { get; set; }
        [Category("Suite Properties")][RequiredArgument][OverloadGroup("SuiteCreateModel Object Individual Properties")] public InArgument<string> SuiteType { get; set; }
        [Category("Suite Properties")][RequiredArgument][OverloadGroup("SuiteCreateModel Object Individual Properties")] public InArgument<string> SuiteName { get; set; }
        [Category("Suite Properties")][RequiredArgument][OverloadGroup("SuiteCreateModel Object Individual Properties")] public InArgument<string> QueryString { get; set; }
        [Category("Suite Properties")][RequiredArgument][OverloadGroup("SuiteCreateModel Object Individual Properties")] public InArgument<List<int>> RequirementIds { get; set; } 
        [Category("Project Properties")][RequiredArgument] public InArgument<string> ProjectName { get; set; }
        [Category("Output Properties")][RequiredArgument] public OutArgument<List<TestSuite>> OutTestSuites { get; set; }

        public AddTestSuite()
        {
            BackgroundColorName = Common.BackgroundColors.VSTSBgColor;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var suiteType = this.SuiteType.Get(context);
            var suiteName = this.SuiteName.Get(context);
            var queryString = this.QueryString.Get(context);
            // A null list stays null instead of becoming an empty array. ToArray copies the list,
            // so later edits to the caller's list do not reach the request.
            int[] requirementIds = this.RequirementIds.Get(context)?.ToArray();
            // Arguments bind by position, and the first three are all strings, so a swapped order
            // would compile and send the wrong values.
            SuiteCreateModel suiteCreateModel = new SuiteCreateModel(
                suiteType, suiteName, queryString, requirementIds);

            // The service returns a list of suites rather than a single one. Result blocks until
            // it replies, and a failure throws an AggregateException before OutTestSuites is set.
            List<TestSuite> result = this.VssConnection.Get(context).GetClient<TestManagementHttpClient>().CreateTestSuiteAsync(
                suiteCreateModel, ProjectName.Get(context), TestPlanId.Get(context), SuiteId.Get(context)).Result;
            OutTestSuites.Set(context, result);
        }
        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
