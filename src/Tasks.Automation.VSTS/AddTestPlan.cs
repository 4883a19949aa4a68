using System;
using System.Activities;
using System.ComponentModel;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using Microsoft.VisualStudio.Services.WebApi;
using Tasks.Automation.Common;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Creates a new test plan for testing.
    /// </summary>
    public class AddTestPlan : VIPNativeActivity
    {
        [Category("Input Properties")] [RequiredArgument] public InArgument<VssConnection> VssConnection { get; set; }
        /// <summary>
        /// Each plan property is in one overload group and PlanModel is in another.
        /// RequiredArgument applies only inside the group in use, so a workflow supplies either all
        /// of these or PlanModel.
        /// </summary>
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<string> PlanName { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<string> PlanDescription { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<string> Iteration { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<DateTime?> StartDate { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<DateTime?> EndDate { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<TestEnvironment> ManualTestEnvironment { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<TestEnvironment> AutomatedTestEnvironment { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<TestSettings> ManualTestSettings { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<TestSettings> AutomatedTestSettings { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<string> State { get; set; }
        [Category("Plan Properties")] [RequiredArgument] [OverloadGroup("PlanCreateModel Object Individual Properties")] public InArgument<string> Status { get; set; }
        [Category("Project Properties")][RequiredArgument] public InArgument<string> ProjectName { get; set; }
        [Category("Input Plan Create Model")][RequiredArgument][OverloadGroup("PlanCreateModel Object")] public InArgument<PlanUpdateModel> PlanModel { get; set; }
        [Category("Output Properties")][RequiredArgument] public OutArgument<TestPlan> OutTestPlan { get; set; }

        public AddTestPlan()
        {
            BackgroundColorName = Common.BackgroundColors.VSTSBgColor;
        }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            var client = this.VssConnection.Get(context).GetClient<TestManagementHttpClient>();

            TestPlan result = null;

            // A non-null PlanModel wins at runtime, and every individual plan property is then
            // ignored.
            if (this.PlanModel.Get(context) != null)
            {
                result = client.CreateTestPlanAsync(PlanModel.Get(context), ProjectName.Get(context)).Result;
            }
            else
            {
                var planName = this.PlanName.Get(context);
                var planDescription = this.PlanDescription.Get(context);
                var iteration = this.Iteration.Get(context);
                // Dates are sent as date-only strings, so any time of day is dropped. A missing
                // date becomes an empty string, not null.
                var startDate = this.StartDate.Get(context)?.ToString("yyyy-MM-dd") ?? string.Empty;
                var endDate = this.EndDate.Get(context)?.ToString("yyyy-MM-dd") ?? string.Empty;
                // Arguments bind by position, and most are strings, so a swapped pair would still
                // compile. The null slots leave those model fields unset.
                PlanUpdateModel planUpdateModel = new PlanUpdateModel(
                    planName, planDescription, null, iteration, null,
                    startDate, endDate, ManualTestEnvironment.Get(context), AutomatedTestEnvironment.Get(context),
                    ManualTestSettings.Get(context), AutomatedTestSettings.Get(context), null,
                    State.Get(context), Status.Get(context));
                // Result blocks until the plan is created, and a service failure surfaces as an
                // AggregateException before OutTestPlan is set.
                result = client.CreateTestPlanAsync(planUpdateModel, ProjectName.Get(context)).Result;
            }

            OutTestPlan.Set(context, result);

        }
        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
