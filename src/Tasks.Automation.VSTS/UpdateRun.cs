using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Microsoft.VisualStudio.Services.Client;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Applies RunUpdateModel to run TestRunId in ProjectName and returns the run as the service
    /// reports it after the update.
    /// </summary>
    public class UpdateRun : VIPNativeActivity
    {
        public UpdateRun() : base()
        {
            BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> ProjectName { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> TestRunId { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<RunUpdateModel> RunUpdateModel { get; set; }


        /// <summary>
        /// Not marked required, unlike the inputs, so a workflow that needs no returned run may
        /// leave it unbound.
        /// </summary>
        [Category("Output Properties")]
        public OutArgument<TestRun> OutTestRun { get; set; }

        public override void ExecuteActivity(NativeActivityContext context)
        {
            TestManagementHttpClient client = VssConnection.Get(context).GetClient<TestManagementHttpClient>();
            // Blocks until the service replies. A failed update throws an AggregateException here.
            TestRun updatedTestRun = client.UpdateTestRunAsync(RunUpdateModel.Get(context), ProjectName.Get(context), TestRunId.Get(context)).Result;
            OutTestRun.Set(context, updatedTestRun);            
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
