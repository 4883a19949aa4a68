using System;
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
    /// Add a run to the test plan. A test run is a collection of tests.
    /// </summary>
    public class AddRun : VIPNativeActivity
    {
        [Category("Input Properties")] [RequiredArgument] public InArgument<VssConnection> VssConnection { get; set; }
        [Category("Run Properties")] [OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> Iteration { get; set; }

        [Category("Run Properties")]
        [RequiredArgument]
        [OverloadGroup("RunCreateModel Object Individual Properties")]
        public InArgument<string> RunName { get; set; }

        [Category("Run Properties")] [RequiredArgument] [OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<int> PlanId { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<List<int>> PointIds { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<int> BuildId { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> State { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<bool> IsAutomated { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> ErrorMessage { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<DateTime?> DueDate { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> Type { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> Controller { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> BuildDropLocation { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> Comment { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> TestEnvironmentId { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<DateTime?> StartedDate { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<DateTime?> CompletedDate { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<List<int>> ConfigIds { get; set; }
        /// <summary>
        /// BuildPlatform is in no overload group, so it can be set with either group. It only takes
        /// effect when RunCreateModel is null.
        /// </summary>
        [Category("Run Properties")] public InArgument<string> BuildPlatform { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> BuildFlavor { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> ReleaseUri { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> ReleaseEnvironmentUri { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<TimeSpan?> RunTimeout { get; set; }
        [Category("Run Properties")][OverloadGroup("RunCreateModel Object Individual Properties")] public InArgument<string> TestConfigurationMapping { get; set; }
        [Category("Project Properties")][RequiredArgument] public InArgument<string> ProjectName { get; set; }
        /// <summary>
        /// When this is non-null it is sent as it is, and every individual run property is ignored.
        /// </summary>
        [Category("Input Run Create Model")][RequiredArgument][OverloadGroup("RunCreateModel Object")] public InArgument<RunCreateModel> RunCreateModel { get; set; }
        [Category("Output Properties")] public OutArgument<TestRun> OutTestRun { get; set; }

        public AddRun()
        {
            BackgroundColorName = Common.BackgroundColors.VSTSBgColor;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var connection = this.VssConnection.Get(context);

            var client = connection.GetClient<TestManagementHttpClient>();
            var runName = this.RunName.Get(context);
            var iteration = this.Iteration.Get(context);
            // A missing list stays null and does not become an empty array.
            int[] pointIds = this.PointIds.Get(context)?.ToArray();
            RunCreateModel runCreateModel;
            TestRun result;
            var planId = PlanId.Get(context);
            // Only the plan id is filled in; the name and url are left empty.
            ShallowReference plan = new ShallowReference(planId.ToString(), "", "");
            // BuildId is a non-nullable int, so an unset argument gives 0.
            var buildId = BuildId.Get(context);
            var state = State.Get(context);
            // IsAutomated is a plain bool, so an unset argument gives false and never null.
            bool? isAutomated = IsAutomated.Get(context);
            var errorMessage = ErrorMessage.Get(context);
            // Dates are sent as "yyyy-MM-dd" strings, so the time of day is dropped. A missing
            // date becomes an empty string. StartedDate and CompletedDate follow the same rule.
            var dueDate = DueDate.Get(context)?.ToString("yyyy-MM-dd") ?? string.Empty;
            var type = Type.Get(context);
            var controller = Controller.Get(context);
            var buildDropLocation = BuildDropLocation.Get(context);
            var comment = Comment.Get(context);
            var testEnvironmentId = TestEnvironmentId.Get(context);
            var startedDate = StartedDate.Get(context)?.ToString("yyyy-MM-dd") ?? string.Empty;
            var completedDate = CompletedDate.Get(context)?.ToString("yyyy-MM-dd") ?? string.Empty;
            int[] configIds = this.ConfigIds.Get(context)?.ToArray();
            string buildPlatform = this.BuildPlatform.Get(context);
            string buildFlavor = this.BuildFlavor.Get(context);
            string releaseUri = this.ReleaseUri.Get(context);
            string releaseEnvironmentUri = this.ReleaseEnvironmentUri.Get(context);
            TimeSpan? runTimeout = this.RunTimeout.Get(context);
            var testConfigurationMapping = this.TestConfigurationMapping.Get(context);

            // The constructor arguments are positional and their order must match the
            // RunCreateModel constructor. The nulls fill slots that have no activity property.
            runCreateModel = this.RunCreateModel.Get(context) ?? new RunCreateModel(
                runName, iteration, pointIds, plan, null, buildId, state, isAutomated, errorMessage,
                dueDate, type, controller, buildDropLocation, comment, testEnvironmentId, startedDate,
                completedDate, configIds, null, null, null, null, buildPlatform, buildFlavor, releaseUri, releaseEnvironmentUri, runTimeout, testConfigurationMapping, null);


            // .Result blocks until the request completes. A service error surfaces as an
            // AggregateException.
            result = client.CreateTestRunAsync(runCreateModel, ProjectName.Get(context)).Result;
            OutTestRun.Set(context, result);
        }


        public override void PreExecute(NativeActivityContext context)
        {
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
