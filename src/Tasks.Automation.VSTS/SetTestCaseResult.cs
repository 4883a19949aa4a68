using Microsoft.VisualStudio.Services.Client;
using Microsoft.VisualStudio.Services.WebApi;
using Microsoft.VisualStudio.Services.WebApi.Patch;
using Microsoft.VisualStudio.Services.WebApi.Patch.Json;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;
using Microsoft.TeamFoundation.TestManagement.WebApi;

namespace Tasks.Automation.VSTS
{
    /// <summary>
    /// Builds a TestCaseResult object in memory only. No connection is taken and nothing is sent to
    /// the server.
    /// </summary>
    public class SetTestCaseResult : VIPNativeActivity
    {
        public SetTestCaseResult() : base()
        {
            BackgroundColorName = BackgroundColors.LightPurple;
        }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> State { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<string> Outcome { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<int> TestCaseId { get; set; }
        
        
        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<TestCaseResult> OutTestCaseResult { get; set; }
        
        /// <summary>
        /// Execute function for the activity
        /// </summary>
        /// <param name="context">NativeActivityContext: Provides access to environment data and properties 
        /// that you can use in an activity.  This context is only valid within the Execute method of the activity 
        /// and should never be cached.</param>
        public override void ExecuteActivity(NativeActivityContext context)
        {
                // TestCaseId becomes the result's own Id. State and Outcome are copied as plain
                // strings, with no check of their values here.
                TestCaseResult testCaseResult = new TestCaseResult()
                {
                    State = State.Get(context),
                    Outcome = Outcome.Get(context),
                    Id = TestCaseId.Get(context)
                };
    
                // To apply this result to a run, pass it inside the list given to
                // UpdateTestCaseResult.
                OutTestCaseResult.Set(context, testCaseResult);
                                               
        }

        public override void PostExecute(NativeActivityContext context)
        {
        }

        public override void PreExecute(NativeActivityContext context)
        {
        }
    }
}
