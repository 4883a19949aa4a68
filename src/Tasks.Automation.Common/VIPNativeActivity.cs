using System;
using System.Activities;

namespace Tasks.Automation.Common
{
    /// <summary>
    /// Colours the designer paints an activity with.
    /// </summary>
    public enum BackgroundColors
    {
        Default,
        Database,
        Green,
        LightBlue,
        LightGray,
        LightPurple,
        Mail,
        Seashell,
        Slack,
        Tan,
        VSTSBgColor,
        YELLOW
    }

    /// <summary>
    /// Base of every VIP activity: runs PreExecute, ExecuteActivity and PostExecute, logging a failure before it faults the activity.
    /// </summary>
    public abstract class VIPNativeActivity : NativeActivity
    {
        public BackgroundColors BackgroundColorName { get; set; }

        protected sealed override void Execute(NativeActivityContext context)
        {
            // Sealed so every subclass runs the same step sequence and failure logging.
            Run(this, context, PreExecute, ExecuteActivity, PostExecute);
        }

        /// <summary>
        /// Runs the three steps in order. If one throws, the later ones are skipped.
        /// </summary>
        internal static void Run(Activity activity, NativeActivityContext context, Action<NativeActivityContext> preExecute, Action<NativeActivityContext> executeActivity, Action<NativeActivityContext> postExecute)
        {
            try
            {
                preExecute(context);
                executeActivity(context);
                postExecute(context);
            }
            catch (Exception ex)
            {
                // Logged at Debug, so it reaches the console only in console mode.
                Logger.LogMessage(String.Format("{0} failed: {1}", activity.DisplayName, ex.Message), LoggingMode.Debug);
                // A bare throw keeps the original stack trace and lets the workflow fault the
                // activity.
                throw;
            }
        }

        public abstract void PreExecute(NativeActivityContext context);

        public abstract void ExecuteActivity(NativeActivityContext context);

        public virtual void PostExecute(NativeActivityContext context)
        {
        }
    }

    /// <summary>
    /// Base of the VIP activities that give a result.
    /// </summary>
    public abstract class VIPNativeActivity<T> : NativeActivity<T>
    {
        public BackgroundColors BackgroundColorName { get; set; }

        protected sealed override void Execute(NativeActivityContext context)
        {
            // Uses the same sequence as the non-generic base.
            VIPNativeActivity.Run(this, context, PreExecute, ExecuteActivity, PostExecute);
        }

        public abstract void PreExecute(NativeActivityContext context);

        public abstract void ExecuteActivity(NativeActivityContext context);

        public virtual void PostExecute(NativeActivityContext context)
        {
        }
    }
}
