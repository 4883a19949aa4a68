using ImageProcessor;
using ImageProcessor.Imaging.Formats;
using System;
using System.Activities;
using System.ComponentModel;
using Tasks.Automation.Common;

namespace Tasks.Automation.ImageProcessor
{
	public class ExportImageActivity : VIPNativeActivity
	{
		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<string> FilePath { get; set; }

		[Category("Input Properties")]
		public InArgument<string> FileFormat { get; set; }

		[Category("Input Properties")]
		public InArgument<int?> FileQuality { get; set; }

		[RequiredArgument]
		[Category("Input Properties")]
		public InArgument<ImageFactory> ImageFactory { get; set; }

		[RequiredArgument]
		[Category("Output Properties")]
		public OutArgument<ImageFactory> OutImageFactory { get; set; }

		public override void ExecuteActivity(NativeActivityContext context)
		{
			var fileFormat = this.FileFormat.Get(context);
			var fileQuality = this.FileQuality.Get(context);
			ISupportedImageFormat format = null;

			if (!string.IsNullOrEmpty(fileFormat))
			{
				// Names are case-insensitive, with "jpg"/"jpeg" and "tif"/"tiff" as aliases, and
				// unknown names throw. A null or empty name keeps the factory's current format.
				switch (fileFormat.ToLower())
				{
					case "jpeg":
					case "jpg":
						format = new JpegFormat();
						break;

					case "png":
						format = new PngFormat();
						break;

					case "bmp":
						format = new BitmapFormat();
						break;

					case "tiff":
					case "tif":
						format = new TiffFormat();
						break;

					case "gif":
						format = new GifFormat();
						break;

					default:
						throw new Exception("gif, jpeg, png and tiff formats are supported");
				}
			}

			// Quality is applied only together with an explicit format; on its own it is ignored.
			if (fileQuality != null && format != null)
			{
				format.Quality = fileQuality.GetValueOrDefault();
			}

			if (format != null)
			{
				ImageFactory.Set(context, ImageFactory.Get(context).Format(format));
			}

			ImageFactory.Get(context).Save(FilePath.Get(context));
			// The same factory is passed on after saving, so later steps keep working on the
			// loaded image.
			OutImageFactory.Set(context, ImageFactory.Get(context));
		}

		public override void PreExecute(NativeActivityContext context)
		{
		}

		public override void PostExecute(NativeActivityContext context)
		{
		}
	}
}
