using ImageProcessor;
using ImageProcessor.Imaging;
using System.Activities;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
    [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "imageFactory.Watermark", Justification = "Modifies internal image state")]
    public class WatermarkImageActivity : VIPNativeActivity
    {
        [Category("Input Properties")]
        [RequiredArgument]
        public InArgument<string> WatermarkText { get; set; }

        [Category("Input Properties")]
        public InArgument<string> TextHtmlColor { get; set; }

        [Category("Input Properties")]
        public InArgument<string> FontFamilyType { get; set; }

        [Category("Input Properties")]
        public InArgument<int> FontSize { get; set; }

        [Category("Input Properties")]
        public InArgument<int> WatermarkOpacity { get; set; }

        /// <summary>
        /// This is a plain property, fixed at design time.
        /// </summary>
        [Category("Input Properties")]
        public bool DropShadow { get; set; }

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
            // The text is black unless TextHtmlColor is given. FromHtml accepts "#RRGGBB", "#RGB"
            // and named colors such as "Red".
            Color Color = Color.Black;

            if (!string.IsNullOrEmpty(TextHtmlColor.Get(context)))
            {
                Color = ColorTranslator.FromHtml(TextHtmlColor.Get(context));
            }

            TextLayer Layer = new TextLayer();
            Layer.DropShadow = DropShadow;
            Layer.FontColor = Color;
            // The font is matched by exact, case-sensitive name among installed families. If none
            // matches, a warning is logged and TextLayer keeps its default font.
            if (FontFamily.Families.FirstOrDefault(x => x.Name == FontFamilyType.Get(context)) == null)
            {
                Logger.LogMessage(string.Format("Font family with name '{0}' not found. Default sans-serif font will be used", FontFamilyType.Get(context)), LoggingMode.Warning);
            }
            else
            {
                Layer.FontFamily = FontFamily.Families.FirstOrDefault(x => x.Name == FontFamilyType.Get(context));
            }
            // An unset (0) or negative size keeps the layer's default font size.
            if (FontSize.Get(context) > 0)
            {
                Layer.FontSize = FontSize.Get(context);
            }
            // Zero or a negative value keeps the layer's default opacity.
            Layer.Opacity = WatermarkOpacity.Get(context) > 0 ? WatermarkOpacity.Get(context) : Layer.Opacity;
            Layer.Text = WatermarkText.Get(context);

            // Watermark draws onto the factory's image in place and returns the same factory.
            OutImageFactory.Set(context, ImageFactory.Get(context).Watermark(Layer));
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
