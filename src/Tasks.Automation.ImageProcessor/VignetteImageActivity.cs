using ImageProcessor;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    /// <summary>
    /// Adds a vignette in a colour given as an HTML colour string, and passes the result on as
    /// OutImageFactory.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.Vignette", Justification = "Modifies internal image state")]
    public class VignetteImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> VignetteHtmlColor { get; set; }

        [RequiredArgument]
        [Category("Input Properties")]
        public InArgument<ImageFactory> ImageFactory { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ImageFactory> OutImageFactory { get; set; }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // The colour is parsed before Vignette runs, so a malformed string throws before the
            // image is changed. Accepted forms include "#000000", "#000" and named colours such as
            // "Black".
            Color Color = ColorTranslator.FromHtml(VignetteHtmlColor.Get(context));
            OutImageFactory.Set(context, ImageFactory.Get(context).Vignette(Color));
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
