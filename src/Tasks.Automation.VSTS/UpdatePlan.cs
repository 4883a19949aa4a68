using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using System;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Microsoft.VisualStudio.Services.Client;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Updates an existing test plan, identified by TestPlanId, either from a ready PlanUpdateModel
    /// or from individual plan properties.
    /// </summary>
    public class UpdatePlan : VIPNativeActivity
    {
        public UpdatePlan() : base()
        {
            BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> TestPlanId { get; set; }


        /// <summary>
        /// Every individual property is required within its group, so the designer asks for all of
        /// them when PlanModel is not used.
        /// </summary>
        [RequiredArgument, OverloadGroup("PlanCreateModel Object Individual Properties")]
        [Category("Plan Properties")]
        public InArgument<string> PlanName { get; set; }

        [RequiredArgument, OverloadGroup("PlanCreateModel Object Individual Properties")]
        [Category("Plan Properties")]
        public InArgument<string> PlanDescription { get; set; }


        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<string> Iteration { get; set; }

        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<DateTime?> StartDate { get; set; }

        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<DateTime?> EndDate { get; set; }
        
        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<TestEnvironment> ManualTestEnvironment { get; set; }

        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<TestEnvironment> AutomatedTestEnvironment { get; set; }

        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<TestSettings> ManualTestSettings { get; set; }

        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<TestSettings> AutomatedTestSettings { get; set; }

        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<string> State { get; set; }

        [Category("Plan Properties"), OverloadGroup("PlanCreateModel Object Individual Properties"), RequiredArgument]
        public InArgument<string> Status { get; set; }
        
        [Category("Project Properties"), RequiredArgument]
        public InArgument<string> ProjectName { get; set; }

        /// <summary>
        /// When this is non-null it is sent as it is, and the individual plan properties are
        /// ignored.
        /// </summary>
        [RequiredArgument]
        [OverloadGroup("PlanCreateModel Object")]
        [Category("Input Plan Create Model")]
        public InArgument<PlanUpdateModel> PlanModel { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<TestPlan> OutTestPlan { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            TestManagementHttpClient client = VssConnection.Get(context).GetClient<TestManagementHttpClient>();

            TestPlan updatedTestplan = null;

            if (PlanModel.Get(context) != null)
            {
                // TestPlanId and ProjectName are used on both paths.
                updatedTestplan = client.UpdateTestPlanAsync(PlanModel.Get(context), ProjectName.Get(context), TestPlanId.Get(context)).Result;
            }    
            else
            {
                string planName = PlanName.Get(context);
                string planDescription = PlanDescription.Get(context);
                string iteration = Iteration.Get(context);
                

                // The arguments are positional and their order must match the PlanUpdateModel
                // constructor. The nulls fill slots with no activity property. Dates become
                // "yyyy-MM-dd" strings with the time dropped, and a missing date becomes an empty
                // string.
                PlanUpdateModel planUpdateModel = new PlanUpdateModel(planName, planDescription, null, iteration, null, StartDate.Get(context).HasValue ? StartDate.Get(context).Value.ToString("yyyy-MM-dd") : String.Empty, EndDate.Get(context).HasValue ? EndDate.Get(context).Value.ToString("yyyy-MM-dd") : String.Empty, ManualTestEnvironment.Get(context), AutomatedTestEnvironment.Get(context), ManualTestSettings.Get(context), AutomatedTestSettings.Get(context), null, State.Get(context), Status.Get(context));
                updatedTestplan = client.UpdateTestPlanAsync(planUpdateModel, ProjectName.Get(context), TestPlanId.Get(context)).Result;
            }
            
            // .Result blocks on both paths, and a service error surfaces as an AggregateException.
            OutTestPlan.Set(context, updatedTestplan);                           
        }

        public override void PreExecute(NativeActivityContext context)
        {           
        }
        public override void PostExecute(NativeActivityContext context)
        {
        }

        
    }
}
