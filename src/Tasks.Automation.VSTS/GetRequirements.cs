using Microsoft.VisualStudio.Services.Client;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.VisualStudio.Services.WebApi.Patch;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Uses the shared VssConnection without disconnecting it, so the connection stays usable for
    /// activities that run later in the workflow.
    /// </summary>
    public class GetRequirements : VIPNativeActivity
    {
        public GetRequirements():base()
        {
            BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection { get; set; }

        
        /// <summary>
        /// Listed under Project Properties, while the other activities list ProjectName under Input
        /// Properties.
        /// </summary>
        [Category("Project Properties")]
        [RequiredArgument]
        public InArgument<string> ProjectName { get; set; }
        
        /// <summary>
        /// Execute function for the activity
        /// </summary>
        /// <param name="context">NativeActivityContext: Provides access to environment data and properties 
        /// that you can use in an activity.  This context is only valid within the Execute method of the activity 
        /// and should never be cached.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            var connection = VssConnection.Get(context);
            var testmanagement = connection.GetClient<Microsoft.TeamFoundation.TestManagement.WebApi.TestManagementHttpClient>();
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
