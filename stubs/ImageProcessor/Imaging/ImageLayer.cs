// Stands in for ImageProcessor.Imaging.ImageLayer of ImageProcessor 2.x (not served).
using System.Drawing;

namespace ImageProcessor.Imaging
{
    public class ImageLayer
    {
        public Image Image { get; set; }

        /// <summary>Opacity in percent.</summary>
        public int Opacity { get; set; } = 100;

        /// <summary>Drawn size; empty = the image's own size.</summary>
        public Size Size { get; set; }

        /// <summary>Top left corner; null = centred.</summary>
        public Point? Position { get; set; }
    }
}
