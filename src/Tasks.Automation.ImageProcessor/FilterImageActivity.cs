using ImageProcessor;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ImageProcessor.Imaging.Filters.Photo;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    /// <summary>
    /// Applies any combination of the ten photo matrix filters to one image. The switches are plain
    /// bools rather than InArguments, so they are fixed when the workflow is designed and cannot be
    /// bound to variables.
    /// </summary>
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.Filter", Justification = "Modifies internal image state")]
    public class FilterImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<ImageFactory> ImageFactory { get; set; }

        [Category("Input Properties")]
        public bool BlackWhiteFilter { get; set; }

        [Category("Input Properties")]
        public bool ComicFilter { get; set; }

        [Category("Input Properties")]
        public bool GothamFilter { get; set; }

        [Category("Input Properties")]
        public bool GreyScaleFilter { get; set; }

        [Category("Input Properties")]
        public bool HiSatchFilter { get; set; }

        [Category("Input Properties")]
        public bool InvertFilter { get; set; }

        [Category("Input Properties")]
        public bool LomographFilter { get; set; }

        [Category("Input Properties")]
        public bool LoSatchFilter { get; set; }

        [Category("Input Properties")]
        public bool PolaroidFilter { get; set; }

        [Category("Input Properties")]
        public bool SepiaFilter { get; set; }

        [Category("Output Properties")]
        [RequiredArgument]
        public OutArgument<ImageFactory> OutImageFactory { get; set; }

        /// <summary>
        /// Executes the activity.
        /// </summary>
        public override void ExecuteActivity(NativeActivityContext context)
        {
            // Enabled filters stack. Each one runs on the result of the one above, which is stored
            // back into the ImageFactory argument. Reordering these lines changes the output
            // whenever more than one filter is on.
            if (BlackWhiteFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.BlackWhite));

            if (ComicFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.Comic));

            if (GothamFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.Gotham));

            if (GreyScaleFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.GreyScale));

            if (HiSatchFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.HiSatch));

            if (InvertFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.Invert));

            if (LomographFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.Lomograph));

            if (LoSatchFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.LoSatch));

            if (PolaroidFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.Polaroid));

            if (SepiaFilter) ImageFactory.Set(context, ImageFactory.Get(context).Filter(MatrixFilters.Sepia));
            
            // With every switch off, this passes the input factory through unchanged.
            OutImageFactory.Set(context, ImageFactory.Get(context));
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
