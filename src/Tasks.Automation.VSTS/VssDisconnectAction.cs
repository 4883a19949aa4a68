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
    /// Ends the session of a VssConnection that the other activities share.
    /// </summary>
    public class VssDisconnectAction : VIPNativeActivity
    {
        public VssDisconnectAction():base()
        {
            BackgroundColorName = BackgroundColors.LightPurple;
        }

        
        /// <summary>
        /// Execute function for the activity
        /// </summary>
        /// <param name="context">NativeActivityContext: Provides access to environment data and properties 
        /// that you can use in an activity.  This context is only valid within the Execute method of the activity 
        /// and should never be cached.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Place this after the last activity that uses the connection, because clients taken
            // from it earlier depend on the same object.
            VssConnection.Get(context).Disconnect();                
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<VssConnection> VssConnection { get; set; }
    }
}
