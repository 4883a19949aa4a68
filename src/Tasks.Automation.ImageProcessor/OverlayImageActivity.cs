using ImageProcessor;
using ImageProcessor.Imaging;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.Overlay", Justification = "Modifies internal image state")]
    public class OverlayImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ImageFactory> ImageFactory { get; set; }

        [Category("Input Properties")]
        public InArgument<string> OverlayImagePath { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> OverlayWidth { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> OverlayHeight { get; set; }

        [Category("Input Properties")]
        public InArgument<int> Opacity { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> X { get; set; }

        [Category("Input Properties")]
        public InArgument<int?> Y { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ImageFactory> OutImageFactory { get; set; }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            ImageLayer Layer = new ImageLayer();
            // A new Bitmap is loaded from OverlayImagePath on every run.
            Layer.Image = new Bitmap(OverlayImagePath.Get(context));
            // Zero or a negative value keeps ImageLayer's default opacity, so 0 cannot request
            // full transparency.
            Layer.Opacity = Opacity.Get(context) > 0 ? Opacity.Get(context) : Layer.Opacity;
            // Size is applied only when both width and height are given; a single value is
            // ignored.
            if ((OverlayWidth.Get(context) != null) && (OverlayHeight.Get(context) != null))
            {
                Layer.Size = new Size(OverlayWidth.Get(context).GetValueOrDefault(), OverlayHeight.Get(context).GetValueOrDefault());
            }
            // Position likewise needs both X and Y; otherwise the layer's default position is
            // used.
            if ((X.Get(context) != null) && (Y.Get(context) != null))
            {
                Layer.Position = new Point(X.Get(context).GetValueOrDefault(), Y.Get(context).GetValueOrDefault());
            }

            // Overlay changes the factory's image in place and returns the same factory, which
            // becomes the output.
            OutImageFactory.Set(context, ImageFactory.Get(context).Overlay(Layer));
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
