using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi;
using Microsoft.TeamFoundation.WorkItemTracking.WebApi.Models;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;
using Tasks.Automation.Common;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Creates a "Test Case" work item from the given field patch operations plus an optional list
    /// of steps.
    /// </summary>
    public class AddTestCaseWithSteps : VIPNativeActivity
    {
        [Category("Input Properties")] [RequiredArgument] public InArgument<VssConnection> VssConnection { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<string> ProjectName { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<List<JsonPatchOperation>> FieldsValues { get; set; }
        [Category("Input Properties")] [RequiredArgument] public InArgument<List<TestCaseStep>> TestSteps { get; set; }

        [Category("Output Properties")] [RequiredArgument] public OutArgument<WorkItem> OutWorkItem { get; set; }

        public AddTestCaseWithSteps()
        {
            BackgroundColorName = Common.BackgroundColors.VSTSBgColor;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var client = this.VssConnection.Get(context).GetClient<WorkItemTrackingHttpClient>();
            var jsonPatchDocument = new JsonPatchDocument();
            // The operations are copied in order, and a null list throws here.
            foreach (var prop in FieldsValues.Get(context))
            {
                jsonPatchDocument.Add(prop);
            }

            var testHelper = new TestBaseHelper();
            ITestBase testCase = testHelper.Create();

            // A null step list adds no steps, but SaveActions still runs on the document.
            if (TestSteps.Get(context) != null)
            {
                foreach (TestCaseStep step in TestSteps.Get(context))
                {
                    ITestStep testStep = testCase.CreateTestStep();
                    testStep.Title = $"{step.Title}";
                    testStep.Description = step.Description;
                    // A null or empty expected result is stored as an empty string.
                    testStep.ExpectedResult = !string.IsNullOrEmpty(step.ExpectedResult) ? step.ExpectedResult : string.Empty;
                    testCase.Actions.Add(testStep);
                }
            }

            // This runs after every step has been added, so that all of them are written into the
            // patch document.
            jsonPatchDocument = testCase.SaveActions(jsonPatchDocument);
            // "Test Case" must name a work item type that exists in the project's process.
            var result = client.CreateWorkItemAsync(
                jsonPatchDocument, ProjectName.Get(context), "Test Case")
                .Result;
            OutWorkItem.Set(context, result);
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
