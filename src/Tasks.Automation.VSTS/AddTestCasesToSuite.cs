using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using Microsoft.VisualStudio.Services.WebApi;
using Tasks.Automation.Common;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Adds test cases to an existing test suite.
    /// </summary>
    public class AddTestCasesToSuite : VIPNativeActivity
    {
        /// <summary>
        /// TestCaseIds is a single string rather than a list, and it is passed to the service
        /// unchanged.
        /// </summary>
        [Category("Input Properties")] [RequiredArgument] public InArgument<VssConnection> VssConnection { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<int> TestPlanId { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<int> SuiteId { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<string> TestCaseIds { get; set; }
        [Category("Project Properties")][RequiredArgument] public InArgument<string> ProjectName { get; set; }
        [Category("Output Properties")][RequiredArgument] public OutArgument<List<SuiteTestCase>> OutTestCasesInSuite { get; set; }

        public AddTestCasesToSuite()
        {
            BackgroundColorName = Common.BackgroundColors.VSTSBgColor;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var client = this.VssConnection.Get(context).GetClient<TestManagementHttpClient>();

            // Result blocks the workflow thread until the service replies. A failed call throws an
            // AggregateException, so OutTestCasesInSuite is never set in that case.
            List<SuiteTestCase> result = client.AddTestCasesToSuiteAsync(ProjectName.Get(context), TestPlanId.Get(context), SuiteId.Get(context), TestCaseIds.Get(context)).Result;
            OutTestCasesInSuite.Set(context, result);
        }
        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
