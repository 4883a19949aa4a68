using System;
using System.Activities;
using System.Collections.Generic;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tasks.Automation.Tests
{
    /// <summary>
    /// Runs one activity as the root of a WorkflowApplication, as the scheduler runs flows, and hands back its outputs.
    /// </summary>
    public static class WorkflowRunner
    {
        /// <summary>
        /// Blocks until the workflow ends. Inputs bind to arguments by name, and outputs come back
        /// keyed by argument name.
        /// </summary>
        public static IDictionary<string, object> Run(Activity root, IDictionary<string, object> inputs = null)
        {
            var done = new ManualResetEventSlim();
            WorkflowApplicationCompletedEventArgs completed = null;
            Exception aborted = null;
            var app = inputs == null ? new WorkflowApplication(root) : new WorkflowApplication(root, inputs);
            app.Completed = e => { completed = e; done.Set(); };
            app.Aborted = e => { aborted = e.Reason; done.Set(); };
            app.Run();
            // A hung workflow fails the test after two minutes instead of blocking the whole run.
            Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "the workflow did not end");
            if (aborted != null)
            {
                throw aborted;
            }
            if (completed.TerminationException != null)
            {
                // Rethrows with the original type and stack trace, so Assert.Throws can match the
                // activity's exception type.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(completed.TerminationException).Throw();
            }
            return completed.Outputs;
        }
    }

    /// <summary>
    /// A child activity that reports its display name when it runs.
    /// </summary>
    public class Step : NativeActivity
    {
        public Action<string> Ran;

        protected override void Execute(NativeActivityContext context)
        {
            // Ran must be set before the workflow runs.
            Ran(DisplayName);
        }
    }
}
