// Stands in for ImageProcessor.Imaging.CropLayer and CropMode of ImageProcessor 2.x (not served).
namespace ImageProcessor.Imaging
{
    public enum CropMode
    {
        /// <summary>Left and Top are the position, Right and Bottom the width and height, in pixels.</summary>
        Pixels,

        /// <summary>Left, Top, Right and Bottom are the percentages cut off each side.</summary>
        Percentage
    }

    public class CropLayer
    {
        public CropLayer(float left, float top, float right, float bottom, CropMode cropMode = CropMode.Percentage)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            CropMode = cropMode;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }

        public CropMode CropMode { get; set; }
    }
}
