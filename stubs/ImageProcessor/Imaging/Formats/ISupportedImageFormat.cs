// Stands in for ImageProcessor.Imaging.Formats (ISupportedImageFormat and the five format classes) of ImageProcessor 2.x (not served).
using System.Drawing.Imaging;

namespace ImageProcessor.Imaging.Formats
{
    /// <summary>
    /// Only format and quality here; ImageProcessor's interface also loads, saves and processes
    /// images.
    /// </summary>
    public interface ISupportedImageFormat
    {
        ImageFormat ImageFormat { get; }

        /// <summary>Encoding quality in percent (used by JPEG).</summary>
        int Quality { get; set; }
    }

    public abstract class FormatBase : ISupportedImageFormat
    {
        protected FormatBase(ImageFormat imageFormat)
        {
            ImageFormat = imageFormat;
        }

        public ImageFormat ImageFormat { get; }

        public int Quality { get; set; } = 90;
    }

    public class JpegFormat : FormatBase
    {
        public JpegFormat() : base(ImageFormat.Jpeg)
        {
        }
    }

    public class PngFormat : FormatBase
    {
        public PngFormat() : base(ImageFormat.Png)
        {
        }
    }

    public class BitmapFormat : FormatBase
    {
        public BitmapFormat() : base(ImageFormat.Bmp)
        {
        }
    }

    public class TiffFormat : FormatBase
    {
        public TiffFormat() : base(ImageFormat.Tiff)
        {
        }
    }

    public class GifFormat : FormatBase
    {
        public GifFormat() : base(ImageFormat.Gif)
        {
        }
    }
}
