using ImageProcessor;
using ImageProcessor.Imaging;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
	public class CropImageActivity : VIPNativeActivity
	{
		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<float> Left { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<float> Right { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<float> Top { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<float> Bottom { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<int> CropMode { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<ImageFactory> ImageFactory { get; set; }

		[RequiredArgument]
		[Category("Output Properties")]
		public OutArgument<ImageFactory> OutImageFactory { get; set; }

		public override void ExecuteActivity(NativeActivityContext context)
		{
			// Any CropMode value other than 1, such as 0 or 2, keeps pixel cropping.
			var cropMode = global::ImageProcessor.Imaging.CropMode.Pixels;

			// With 1, the four edge values are read as percentages instead of pixels.
			if (CropMode.Get(context) == 1)
			{
				cropMode = global::ImageProcessor.Imaging.CropMode.Percentage;
			}

			// CropLayer takes left, top, right, bottom in that order, which differs from the
			// property order, so keep this mapping.
			var cropLayer = new CropLayer(Left.Get(context), Top.Get(context), Right.Get(context), Bottom.Get(context), cropMode);
			OutImageFactory.Set(context, ImageFactory.Get(context).Crop(cropLayer));
		}

		public override void PreExecute(NativeActivityContext context)
		{
		}

		public override void PostExecute(NativeActivityContext context)
		{
		}
	}
}
