using ImageProcessor;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    /// <summary>
    /// Pixelates the incoming image, with an optional rectangle to limit the area.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.Pixelate", Justification = "Modifies internal image state")]
    public class PixelateImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ImageFactory> ImageFactory { get; set; }

        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<int> PixelSize { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> X { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> Y { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> Width { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> Height { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ImageFactory> OutImageFactory { get; set; }


        /// <summary>
        /// Executes the activity.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // This stays null unless all four region values are supplied. A partial region is
            // ignored rather than filled in with zeros.
            Rectangle? rect = null;

            if ((X.Get(context) != null) && (Y.Get(context) != null) &&
                (Width.Get(context) != null) && (Height.Get(context) != null))
            {
                // The null checks above guarantee real values, so GetValueOrDefault never falls
                // back to 0 here. For example, X=10, Y=20, Width=100, Height=50 covers columns
                // 10–109 and rows 20–69.
                rect = new Rectangle(X.Get(context).GetValueOrDefault(), Y.Get(context).GetValueOrDefault(), Width.Get(context).GetValueOrDefault(), Height.Get(context).GetValueOrDefault());
            }

            // When rect is null, the library's default area applies.
            OutImageFactory.Set(context, ImageFactory.Get(context).Pixelate(PixelSize.Get(context), rect));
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
