// Stands in for ImageProcessor.Imaging.TextLayer of ImageProcessor 2.x (not served).
using System.Drawing;

namespace ImageProcessor.Imaging
{
    public class TextLayer
    {
        public string Text { get; set; }

        public Color FontColor { get; set; } = Color.Black;

        public FontFamily FontFamily { get; set; } = FontFamily.GenericSansSerif;

        /// <summary>Font size in pixels.</summary>
        public int FontSize { get; set; } = 48;

        /// <summary>Opacity in percent.</summary>
        public int Opacity { get; set; } = 100;

        public bool DropShadow { get; set; }
    }
}
