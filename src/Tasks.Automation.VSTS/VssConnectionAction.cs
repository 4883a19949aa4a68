using Microsoft.VisualStudio.Services.Common;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.VisualStudio.Services.WebApi.Patch;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;
using System;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Builds a VssConnection from a collection URL and a personal access token, for the other
    /// activities to use.
    /// </summary>
    public class VssConnectionAction : VIPNativeActivity
    {
        public VssConnectionAction():base()
        {
            BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> CollectionURL { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        [Browsable(false)]
        public InArgument<string> Account { get; set; }

        /// <summary>
        /// PasswordPropertyText masks the token in the property grid.
        /// </summary>
        [RequiredArgument]
        [Category("Input Properties")]
        [PasswordPropertyText(true)]
        public InArgument<string> Token { get; set; }


        [RequiredArgument]
        [Category("Output Properties")]
        public OutArgument<VssConnection> VssConnection { get; set; }

        /// <summary>
        /// Execute function for the activity
        /// </summary>
        /// <param name="context">NativeActivityContext: Provides access to environment data and properties 
        /// that you can use in an activity.  This context is only valid within the Execute method of the activity 
        /// and should never be cached.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // This is basic authentication with an empty user name and the token as password. The
            // URL must be absolute or the Uri constructor throws a UriFormatException.
            VssConnection vssConnection = new VssConnection(new Uri(CollectionURL.Get(context)), new VssBasicCredential(string.Empty, Token.Get(context)));
            VssConnection.Set(context, vssConnection);
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
