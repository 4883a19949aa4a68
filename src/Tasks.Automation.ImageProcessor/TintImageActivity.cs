using ImageProcessor;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    /// <summary>
    /// Tints the incoming image with a colour given as an HTML colour string, and passes the result
    /// on as OutImageFactory.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.Tint", Justification = "Modifies internal image state")]
    public class TintImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> TintHtmlColor { get; set; }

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
            // The colour is parsed before Tint runs, so a malformed string throws before the image
            // is changed. Accepted forms include "#FF0000", "#F00" and named colours such as
            // "Red".
            Color Color = ColorTranslator.FromHtml(TintHtmlColor.Get(context));
            OutImageFactory.Set(context, ImageFactory.Get(context).Tint(Color));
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
