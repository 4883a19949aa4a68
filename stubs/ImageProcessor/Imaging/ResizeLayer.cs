// Stands in for ImageProcessor.Imaging.ResizeLayer, ResizeMode and AnchorPosition of ImageProcessor 2.x (not served).
using System.Drawing;

namespace ImageProcessor.Imaging
{
    public enum ResizeMode
    {
        /// <summary>Fits the image inside the size, keeping its ratio, and pads the rest.</summary>
        Pad,

        /// <summary>Pads a smaller image without resizing it; resizes a larger one as Pad.</summary>
        BoxPad,

        /// <summary>Fills the size, keeping the ratio, and crops what overflows.</summary>
        Crop,

        /// <summary>Fits the image inside the size, keeping its ratio, without padding.</summary>
        Max
    }

    public enum AnchorPosition
    {
        Center
    }

    public class ResizeLayer
    {
        public ResizeLayer(Size size, ResizeMode resizeMode = ResizeMode.Pad, AnchorPosition anchorPosition = AnchorPosition.Center, bool upscale = true)
        {
            Size = size;
            ResizeMode = resizeMode;
            AnchorPosition = anchorPosition;
            Upscale = upscale;
        }

        public Size Size { get; set; }

        public ResizeMode ResizeMode { get; set; }

        public AnchorPosition AnchorPosition { get; set; }

        public bool Upscale { get; set; }
    }
}
