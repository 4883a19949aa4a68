// Stands in for ImageProcessor.Imaging.Filters.Photo (IMatrixFilter and MatrixFilters) of ImageProcessor 2.x (not served):
// each filter is a colour matrix; Comic, Gotham and Lomograph keep only their colour matrix part.
using System.Drawing.Imaging;

namespace ImageProcessor.Imaging.Filters.Photo
{
    public interface IMatrixFilter
    {
        ColorMatrix Matrix { get; }
    }

    public static class MatrixFilters
    {
        public static IMatrixFilter BlackWhite => Create(1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f, -1, -1, -1);

        public static IMatrixFilter Comic => Create(2, -.5f, -.5f, -.5f, 2, -.5f, -.5f, -.5f, 2, 0, 0, 0);

        public static IMatrixFilter Gotham => Create(.3f, .3f, .35f, .6f, .6f, .65f, .1f, .1f, .2f, -.05f, -.05f, 0);

        public static IMatrixFilter GreyScale => Create(.33f, .33f, .33f, .59f, .59f, .59f, .11f, .11f, .11f, 0, 0, 0);

        public static IMatrixFilter HiSatch => Create(3, -1, -1, -1, 3, -1, -1, -1, 3, 0, 0, 0);

        public static IMatrixFilter Invert => Create(-1, 0, 0, 0, -1, 0, 0, 0, -1, 1, 1, 1);

        public static IMatrixFilter Lomograph => Create(1.5f, 0, 0, 0, 1.45f, 0, 0, 0, 1.09f, -.1f, .05f, -.08f);

        public static IMatrixFilter LoSatch => Create(1, 0, 0, 0, 1, 0, 0, 0, 1, .1f, .1f, .1f);

        public static IMatrixFilter Polaroid => Create(1.638f, -.062f, -.262f, -.122f, 1.378f, -.122f, 1.016f, -.016f, 1.383f, .06f, -.05f, -.05f);

        public static IMatrixFilter Sepia => Create(.393f, .349f, .272f, .769f, .686f, .534f, .189f, .168f, .131f, 0, 0, 0);

        /// <summary>Rows for red, green and blue input, then the added offsets; alpha is kept.</summary>
        private static IMatrixFilter Create(params float[] v)
        {
            return new MatrixFilter(new ColorMatrix(new[]
            {
                new[] { v[0], v[1], v[2], 0, 0 },
                new[] { v[3], v[4], v[5], 0, 0 },
                new[] { v[6], v[7], v[8], 0, 0 },
                new float[] { 0, 0, 0, 1, 0 },
                new[] { v[9], v[10], v[11], 0, 1 }
            }));
        }

        private class MatrixFilter : IMatrixFilter
        {
            public MatrixFilter(ColorMatrix matrix)
            {
                Matrix = matrix;
            }

            public ColorMatrix Matrix { get; }
        }
    }
}
