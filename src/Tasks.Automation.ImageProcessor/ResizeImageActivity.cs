using ImageProcessor;
using ImageProcessor.Imaging;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
	public class ResizeImageActivity : VIPNativeActivity
	{
		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<int> ResizeWidth { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<int> ResizeHeight { get; set; }

		[Category("Input Properties")]
		public InArgument<int> ResizeMode { get; set; }

		[Category("Input Properties")]
		public bool Upscale { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<ImageFactory> ImageFactory { get; set; }

		[RequiredArgument]
		[Category("Output Properties")]
		public OutArgument<ImageFactory> OutImageFactory { get; set; }

		public override void ExecuteActivity(NativeActivityContext context)
		{
			// Pad and upscale set here are only starting values, because both are overwritten
			// below.
			var resizeLayer = new ResizeLayer(
				size: new System.Drawing.Size(
					width: ResizeWidth.Get(context),
					height: ResizeHeight.Get(context)
				),
				resizeMode: global::ImageProcessor.Imaging.ResizeMode.Pad,
				anchorPosition: AnchorPosition.Center,
				upscale: true
				);

			// Upscale is a plain bool rather than an InArgument, so it is fixed at design time and
			// cannot be bound per run.
			resizeLayer.Upscale = Upscale;

			// 1 is Crop, 3 Pad and 4 BoxPad; any other value, such as 0 or 2, falls to Max.
			if (ResizeMode.Get(context) == 1) // Crop
			{
				resizeLayer.ResizeMode = global::ImageProcessor.Imaging.ResizeMode.Crop;
			}
			else if (ResizeMode.Get(context) == 3)
			{
				resizeLayer.ResizeMode = global::ImageProcessor.Imaging.ResizeMode.Pad;
			}
			else if (ResizeMode.Get(context) == 4)
			{
				resizeLayer.ResizeMode = global::ImageProcessor.Imaging.ResizeMode.BoxPad;
			}
			else // Max
			{
				resizeLayer.ResizeMode = global::ImageProcessor.Imaging.ResizeMode.Max;
			}

			OutImageFactory.Set(context, ImageFactory.Get(context).Resize(resizeLayer));
		}

		public override void PreExecute(NativeActivityContext context)
		{
		}

		public override void PostExecute(NativeActivityContext context)
		{
		}
	}
}
