using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ImageProcessor;
using Tasks.Automation.ImageProcessor;
using Xunit;

namespace Tasks.Automation.Tests.Images
{
    public class ImageProcessorTests : IDisposable
    {
        private static readonly Color Red = Color.FromArgb(255, 0, 0), Blue = Color.FromArgb(0, 0, 255);
        /// <summary>
        /// A fresh directory per test instance, deleted with its contents in Dispose.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "ImageProcessorTests-" + Guid.NewGuid().ToString("N"));
        private readonly string source;

        public ImageProcessorTests()
        {
            // 40 x 20: red left half, blue right half
            source = Draw("source.png", 40, 20, g => { g.Clear(Red); g.FillRectangle(new SolidBrush(Blue), 20, 0, 20, 20); });
        }

        public void Dispose()
        {
            Directory.Delete(directory, true);
        }

        private string Draw(string name, int width, int height, Action<Graphics> paint)
        {
            // Created on first use. The constructor draws the source, so the directory exists
            // before Dispose runs.
            Directory.CreateDirectory(directory);
            var path = Path.Combine(directory, name);
            using (var bitmap = new Bitmap(width, height))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    paint(g);
                }
                // PNG keeps exact pixel values, so the source colours are known.
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Runs ImageProcessorActivity on the file with the steps and an ExportImageActivity as its children, as a flow joins them,
        /// and reads the saved image back.
        /// </summary>
        private Bitmap Process(string file, Func<Variable<ImageFactory>, Activity> step, string format = null, int? quality = null)
        {
            var factory = new Variable<ImageFactory>("factory");
            // A new file name per call, so several Process calls in one test never write to the
            // same output.
            var output = Path.Combine(directory, "out", Guid.NewGuid().ToString("N") + "." + (format ?? "png"));
            var container = new ImageProcessorActivity { FilePath = file, ImageFactory = factory };
            if (step != null)
            {
                container.Children.Add(step(factory));
            }
            // Export reads and writes the same variable the step filled. With no format, the
            // result is expected to be PNG.
            container.Children.Add(new ExportImageActivity { FilePath = output, FileFormat = format, FileQuality = quality, ImageFactory = factory, OutImageFactory = factory });
            // The variable is declared on the enclosing Sequence so the container and its children
            // share one factory.
            WorkflowRunner.Run(new Sequence { Variables = { factory }, Activities = { container } });
            // Image.FromFile holds the file until disposed. new Bitmap copies the pixels so the
            // returned image outlives the file handle.
            using (var saved = Image.FromFile(output))
            {
                Assert.Equal(format == "jpeg" ? ImageFormat.Jpeg.Guid : ImageFormat.Png.Guid, saved.RawFormat.Guid);
                return new Bitmap(saved);
            }
        }

        private Bitmap Process(Func<Variable<ImageFactory>, Activity> step)
        {
            return Process(source, step);
        }

        private static void Near(Color expected, Color actual, int tolerance = 8)
        {
            // Alpha is compared too. The default tolerance of 8 absorbs rounding in the filters.
            Assert.True(System.Math.Abs(expected.R - actual.R) <= tolerance && System.Math.Abs(expected.G - actual.G) <= tolerance
                && System.Math.Abs(expected.B - actual.B) <= tolerance && System.Math.Abs(expected.A - actual.A) <= tolerance, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void ProcessorSavesTheEditedImageAsPngAndJpeg()
        {
            var png = Process(source, f => new RotateImageActivity { ImageFactory = f, OutImageFactory = f, Degrees = 180 });
            Assert.Equal(new Size(40, 20), png.Size);
            // Turning 180 degrees swaps the halves, so x = 5 is now blue.
            Near(Blue, png.GetPixel(5, 10));
            Near(Red, png.GetPixel(35, 10));

            var jpeg = Process(source, null, "jpeg", 95);
            // JPEG is lossy, hence the wider tolerance of 30.
            Near(Red, jpeg.GetPixel(5, 10), 30);
            Near(Blue, jpeg.GetPixel(35, 10), 30);
        }

        [Fact]
        public void FlipWithoutOptionsAndExportHandTheFactoryOn()
        {
            using (var factory = new ImageFactory().Load(source))
            {
                // Even with no options, the same factory instance is handed on.
                Assert.Same(factory, WorkflowRunner.Run(new FlipImageActivity(), new Dictionary<string, object> { { "ImageFactory", factory } })["OutImageFactory"]);
                var exported = WorkflowRunner.Run(new ExportImageActivity(), new Dictionary<string, object> { { "ImageFactory", factory }, { "FilePath", Path.Combine(directory, "copy.png") } });
                Assert.Same(factory, exported["OutImageFactory"]);
            }
        }

        [Fact]
        public void TwoRunsOfOneProcessorEachRunAllTheirChildren()
        {
            var ran = new ConcurrentQueue<string>();
            var started = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var container = new ImageProcessorActivity { FilePath = source };
            // the first run waits in its first child while a second run of the same definition goes through
            container.Children.Add(new Step { DisplayName = "first", Ran = name => { ran.Enqueue(name); if (!started.IsSet) { started.Set(); release.Wait(); } } });
            container.Children.Add(new Step { DisplayName = "second", Ran = ran.Enqueue });

            // The first run waits inside its first child until the second run has gone through all
            // of its children.
            var firstRun = Task.Run(() => WorkflowRunner.Run(container));
            started.Wait();
            WorkflowRunner.Run(container);
            release.Set();
            firstRun.Wait();

            // Each run keeps its own place among the children. Shared progress would skip or
            // repeat a child.
            Assert.Equal(new[] { "first", "first", "second", "second" }, ran);
        }

        [Fact]
        public void ExportRejectsAnUnknownFormat()
        {
            var ex = Assert.Throws<Exception>(() => Process(source, null, "webp"));
            Assert.Equal("gif, jpeg, png and tiff formats are supported", ex.Message);
        }

        [Fact]
        public void ColourAndToneStepsChangeThePixels()
        {
            // 50 percent of alpha 255 is about 127, inside 120 to 135.
            Assert.InRange(Process(f => new AlphaImageActivity { ImageFactory = f, OutImageFactory = f, Percentage = 50 }).GetPixel(5, 10).A, 120, 135);
            // Red at brightness +50 moves halfway to white: (255, 127, 127).
            Near(Color.FromArgb(255, 127, 127), Process(f => new BrightnessImageActivity { ImageFactory = f, OutImageFactory = f, Brightness = 50 }).GetPixel(5, 10));
            // Red at brightness -20 keeps 80 percent: 255 × 0.8 = 204.
            Near(Color.FromArgb(204, 0, 0), Process(f => new BrightnessImageActivity { ImageFactory = f, OutImageFactory = f, Brightness = -20 }).GetPixel(5, 10), 1);
            // Pure red is already fully saturated, so +50 leaves it unchanged.
            Near(Red, Process(f => new SaturationImageActivity { ImageFactory = f, OutImageFactory = f, Saturation = 50 }).GetPixel(5, 10), 1);
            var grey = Process(f => new SaturationImageActivity { ImageFactory = f, OutImageFactory = f, Saturation = -100 }).GetPixel(5, 10);
            Assert.True(grey.R == grey.G && grey.G == grey.B, grey.ToString());
            // Setting the hue to 120 degrees turns red into green.
            Near(Color.FromArgb(0, 255, 0), Process(f => new HueImageActivity { ImageFactory = f, OutImageFactory = f, Degrees = 120 }).GetPixel(5, 10));
            // With Rotate, blue at 240 degrees moves by 60 to 300, which is magenta.
            Near(Color.FromArgb(255, 0, 255), Process(f => new HueImageActivity { ImageFactory = f, OutImageFactory = f, Degrees = 60, Rotate = true }).GetPixel(35, 10));
            var tinted = Process(f => new TintImageActivity { ImageFactory = f, OutImageFactory = f, TintHtmlColor = "#FF0000" });
            Near(Red, tinted.GetPixel(5, 10));
            // A red tint keeps red and turns pure blue black.
            Near(Color.Black, tinted.GetPixel(35, 10));
            var replaced = Process(f => new ReplaceColorImageActivity
            {
                ImageFactory = f, OutImageFactory = f, TargetHtmlColor = "#F80404", ReplacementHtmlColor = "#00FF00", Fuzziness = 10
            });
            // #F80404 is within fuzziness 10 of the red half, so red is replaced while blue is
            // not.
            Near(Color.FromArgb(0, 255, 0), replaced.GetPixel(5, 10));
            Near(Blue, replaced.GetPixel(35, 10));
        }

        [Fact]
        public void FiltersApplyOnlyTheChosenOnes()
        {
            var inverted = Process(f => new FilterImageActivity { ImageFactory = f, OutImageFactory = f, InvertFilter = true });
            // Inverting red gives cyan.
            Near(Color.FromArgb(0, 255, 255), inverted.GetPixel(5, 10));
            var both = Process(f => new FilterImageActivity { ImageFactory = f, OutImageFactory = f, InvertFilter = true, GreyScaleFilter = true }).GetPixel(5, 10);
            // With both filters on, the pixel is grey and bright.
            Assert.True(both.R == both.G && both.G == both.B && both.R > 150, both.ToString());
            // With no filter chosen, the pixels stay as they were.
            Near(Red, Process(f => new FilterImageActivity { ImageFactory = f, OutImageFactory = f }).GetPixel(5, 10));
        }

        [Fact]
        public void GeometryStepsChangeSizeAndPlace()
        {
            // In pixel mode Right and Bottom act as width and height: x 15 to 25, y 5 to 15, which
            // straddles the red/blue border at x = 20.
            var pixels = Process(f => new CropImageActivity { ImageFactory = f, OutImageFactory = f, Left = 15, Top = 5, Right = 10, Bottom = 10 });
            Assert.Equal(new Size(10, 10), pixels.Size);
            Near(Red, pixels.GetPixel(2, 5));
            Near(Blue, pixels.GetPixel(7, 5));
            // CropMode 1 reads the values as percentages. The 20 × 10 that remains lies in the
            // blue half.
            var percent = Process(f => new CropImageActivity { ImageFactory = f, OutImageFactory = f, Left = 50, Bottom = 50, CropMode = 1 });
            Assert.Equal(new Size(20, 10), percent.Size);
            Near(Blue, percent.GetPixel(1, 1));

            var square = Draw("square.png", 40, 40, g => { g.Clear(Color.White); g.FillRectangle(Brushes.Black, 10, 20, 10, 10); });
            // Entropy crop trims the white margin down to the 10 × 10 black square, give or take
            // edge pixels.
            Assert.InRange(Process(square, f => new EntropyCropImageActivity { ImageFactory = f, OutImageFactory = f }).Width, 10, 12);

            // The default mode keeps the aspect ratio: 40 × 20 fitted into 20 × 20 gives 20 × 10.
            var max = Process(f => new ResizeImageActivity { ImageFactory = f, OutImageFactory = f, ResizeWidth = 20, ResizeHeight = 20, Upscale = true });
            Assert.Equal(new Size(20, 10), max.Size);
            // Mode 1 fills 20 × 20 and cuts the sides. The left edge of the result is still red.
            var cropped = Process(f => new ResizeImageActivity { ImageFactory = f, OutImageFactory = f, ResizeWidth = 20, ResizeHeight = 20, ResizeMode = 1 });
            Assert.Equal(new Size(20, 20), cropped.Size);
            Near(Red, cropped.GetPixel(2, 2));
            // Mode 3 centres the 20 × 10 result in 20 × 20, so rows 0 to 4 are transparent.
            var padded = Process(f => new ResizeImageActivity { ImageFactory = f, OutImageFactory = f, ResizeWidth = 20, ResizeHeight = 20, ResizeMode = 3 });
            Assert.Equal(0, padded.GetPixel(10, 1).A);
            Near(Blue, padded.GetPixel(15, 10));
            // Mode 4 does not upscale: 40 × 20 sits centred in 60 × 60 at (10, 20), with
            // transparency around it.
            var boxed = Process(f => new ResizeImageActivity { ImageFactory = f, OutImageFactory = f, ResizeWidth = 60, ResizeHeight = 60, ResizeMode = 4 });
            Near(Red, boxed.GetPixel(11, 21));
            Assert.Equal(0, boxed.GetPixel(5, 5).A);

            var rotated = Process(f => new RotateImageActivity { ImageFactory = f, OutImageFactory = f, Degrees = 90 });
            // A quarter turn swaps width and height, and the red half ends up on top.
            Assert.Equal(new Size(20, 40), rotated.Size);
            Near(Red, rotated.GetPixel(10, 5));

            // A horizontal flip swaps the halves. The default flip keeps every column's colour.
            Near(Blue, Process(f => new FlipImageActivity { ImageFactory = f, OutImageFactory = f, FlipHorizontal = true }).GetPixel(5, 10));
            Near(Red, Process(f => new FlipImageActivity { ImageFactory = f, OutImageFactory = f }).GetPixel(5, 10));

            var rounded = Process(f => new RoundedCornerImageActivity { ImageFactory = f, OutImageFactory = f, Radius = 8 });
            // With radius 8 the corner pixel is cut away, while (8, 10) lies outside the curve.
            Assert.Equal(0, rounded.GetPixel(0, 0).A);
            Near(Red, rounded.GetPixel(8, 10));
        }

        [Fact]
        public void EffectsBlendAndBlockThePixels()
        {
            var blurred = Process(f => new GaussianBlurImageActivity { ImageFactory = f, OutImageFactory = f, BlurKernelSize = 5 });
            // Blur mixes the colours at the border column x = 19, and away from the border red
            // stays red.
            Assert.True(blurred.GetPixel(19, 10).R < 250 && blurred.GetPixel(19, 10).B > 5, blurred.GetPixel(19, 10).ToString());
            Near(Red, blurred.GetPixel(5, 10));

            var grey = Draw("grey.png", 40, 20, g => { g.Clear(Color.FromArgb(100, 100, 100)); g.FillRectangle(new SolidBrush(Color.FromArgb(150, 150, 150)), 20, 0, 20, 20); });
            var sharpened = Process(grey, f => new GaussianSharpenImageActivity { ImageFactory = f, OutImageFactory = f, SharpenKernelSize = 5 });
            // Sharpening overshoots at the edge: darker than 100 on one side, brighter than 150 on
            // the other.
            Assert.True(sharpened.GetPixel(19, 10).R < 100 && sharpened.GetPixel(20, 10).R > 150);

            // The region x 16 to 24 is one 8-pixel block across the border, so it becomes a single
            // colour. Pixels outside the region keep theirs.
            var pixelated = Process(f => new PixelateImageActivity { ImageFactory = f, OutImageFactory = f, PixelSize = 8, X = 16, Y = 0, Width = 8, Height = 20 });
            Assert.Equal(pixelated.GetPixel(16, 3), pixelated.GetPixel(23, 3));
            Near(Red, pixelated.GetPixel(15, 3));
            Near(Blue, pixelated.GetPixel(24, 3));

            var wide = Draw("wide.png", 200, 60, g => g.Clear(Color.White));
            var vignette = Process(wide, f => new VignetteImageActivity { ImageFactory = f, OutImageFactory = f, VignetteHtmlColor = "#000000" });
            // The vignette leaves the centre white and darkens towards the edges and corners.
            Near(Color.White, vignette.GetPixel(100, 30));
            Assert.True(vignette.GetPixel(50, 30).R > 200 && vignette.GetPixel(150, 30).R > 200, vignette.GetPixel(50, 30).ToString());
            Assert.True(vignette.GetPixel(0, 0).R < 60 && vignette.GetPixel(0, 30).R < vignette.GetPixel(50, 30).R, vignette.GetPixel(0, 0).ToString());
        }

        [Fact]
        public void OverlaysDrawOpaqueUnlessToldOtherwise()
        {
            var white = Draw("white.png", 4, 4, g => g.Clear(Color.White));
            // The 4 × 4 overlay is scaled to 6 × 6 at (2, 3), covering x 2 to 7 and y 3 to 8. (9,
            // 8) stays red.
            var overlaid = Process(f => new OverlayImageActivity { ImageFactory = f, OutImageFactory = f, OverlayImagePath = white, X = 2, Y = 3, OverlayWidth = 6, OverlayHeight = 6 });
            Near(Color.White, overlaid.GetPixel(5, 6));
            Near(Red, overlaid.GetPixel(9, 8));
            // Without a size the overlay keeps 4 × 4. At 50 percent opacity, white over red gives
            // (255, 127, 127).
            var faint = Process(f => new OverlayImageActivity { ImageFactory = f, OutImageFactory = f, OverlayImagePath = white, X = 2, Y = 3, Opacity = 50 });
            Near(Color.FromArgb(255, 127, 127), faint.GetPixel(3, 4));

            var black = Draw("black.png", 120, 40, g => g.Clear(Color.Black));
            // A font name that does not exist must still produce visible text.
            foreach (var font in new[] { "DejaVu Sans", "No Such Font" })
            {
                var marked = Process(black, f => new WatermarkImageActivity
                {
                    ImageFactory = f, OutImageFactory = f, WatermarkText = "MMMM", TextHtmlColor = "#FFFFFF", FontFamilyType = font, FontSize = 30
                });
                var brightest = 0;
                for (int x = 0; x < 120; x++)
                {
                    brightest = System.Math.Max(brightest, marked.GetPixel(x, 20).R);
                }
                Assert.True(brightest > 200, font);
            }
        }
    }
}
