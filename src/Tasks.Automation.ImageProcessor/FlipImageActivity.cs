using ImageProcessor;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.Flip", Justification = "Modifies internal image state")]
    public class FlipImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ImageFactory> ImageFactory { get; set; }

        /// <summary>
        /// These are plain properties rather than arguments, so they are fixed at design time.
        /// </summary>
        [Category("Input Properties")]
        public bool FlipHorizontal { get; set; }

        [Category("Input Properties")]
        public bool FlipVertical { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ImageFactory> OutImageFactory { get; set; }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // ImageFactory.Flip takes (flipVertically, flipBoth), and false/false means a
            // horizontal flip. Each branch below maps the two flags onto that signature.
            if (FlipHorizontal && FlipVertical)
            {
                OutImageFactory.Set(context, ImageFactory.Get(context).Flip(false, true));
            }
            else if (FlipVertical)
            {
                OutImageFactory.Set(context, ImageFactory.Get(context).Flip(true, false));
            }
            else if (FlipHorizontal)
            {
                OutImageFactory.Set(context, ImageFactory.Get(context).Flip(false, false));
            }
            else
            {
                // With neither flag set, the factory is passed through unchanged.
                OutImageFactory.Set(context, ImageFactory.Get(context));
            }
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
