using ImageProcessor;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    /// <summary>
    /// Crops the incoming image by entropy and passes the result on as OutImageFactory. No crop
    /// settings are exposed as inputs.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.EntropyCrop", Justification = "Modifies internal image state")]
    public class EntropyCropImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ImageFactory> ImageFactory { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ImageFactory> OutImageFactory { get; set; }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Called with no arguments, so the library's defaults decide how much is trimmed.
            // Exposing a setting would mean adding an argument here.
            OutImageFactory.Set(context, ImageFactory.Get(context).EntropyCrop());
        }

        /// <summary>
        /// Performs operations before the execution of the main functionality of activity
        /// </summary>
        /// <param name="context">execution context</param>
        public override void PreExecute(NativeActivityContext context)
        {
        }

        /// <summary>
        /// Performs operations after the execution the main functionality of activity
        /// </summary>
        /// <param name="context">execution context</param>
        public override void PostExecute(NativeActivityContext context)
        {
        }
    }
}
