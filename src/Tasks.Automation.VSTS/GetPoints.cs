using Microsoft.VisualStudio.Services.Client;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.VisualStudio.Services.WebApi.Patch;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Microsoft.TeamFoundation.TestManagement.WebApi;
using System.Collections.Generic;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Reads the test points of one suite in a test plan and hands them to the workflow as a list.
    /// </summary>
    public class GetPoints : VIPNativeActivity
    {
        public GetPoints():base()
        {
            // Light purple is shared by every activity in this namespace.
            BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> PlanId { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> SuiteId { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> ProjectName { get; set; }
       

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<List<TestPoint>> OutTestPoints { get; set; }


        /// <summary>
        /// Execute function for the activity
        /// </summary>
        /// <param name="context">NativeActivityContext: Provides access to environment data and properties 
        /// that you can use in an activity.  This context is only valid within the Execute method of the activity 
        /// and should never be cached.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var connection = VssConnection.Get(context);
            TestManagementHttpClient testmanagement =connection.GetClient<TestManagementHttpClient>();
            // Result blocks the workflow thread until the service replies, and a failed request
            // throws an AggregateException wrapping the service error. SuiteId must be a suite of
            // plan PlanId in ProjectName.
            List<TestPoint> testpoints = testmanagement.GetPointsAsync(ProjectName.Get(context), PlanId.Get(context), SuiteId.Get(context)).Result;

            OutTestPoints.Set(context, testpoints);

        }

        /// <summary>
        /// Left empty: all work is in ExecuteActivity.
        /// </summary>
        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
