// Replacement for the imaging library Atalasoft DotImage, which no registry serves: only the members
// that the Gfx kernel and the database check call, doing the work through System.Drawing
// (libgdiplus), with Debian's dcraw for camera RAW files and ImageMagick for the formats GDI+ does
// not write.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ColorManagement;

namespace Atalasoft.Imaging
{
    /// <summary>The progress of a long image operation; the replacement reports none.</summary>
    public delegate void ProgressEventHandler(object sender, EventArgs e);

    public enum PixelFormat { Other, Pixel8bppGrayscale, Pixel24bppBgr, Pixel32bppBgr, Pixel32bppBgra, Pixel32bppCmyk }

    public enum ResolutionUnit { Inch }

    public struct Dpi
    {
        /// <summary>
        /// The unit argument is ignored in this stub, while DotImage's Dpi keeps its unit. Only X
        /// and Y are stored, and the Resolution setter hands them to GDI+ as dots per inch.
        /// </summary>
        public Dpi(double x, double y, ResolutionUnit unit) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
    }

    /// <summary>
    /// A picture in memory.
    /// </summary>
    public class AtalaImage : IDisposable
    {
        internal Bitmap Bitmap { get; set; }

        public AtalaImage(string file) : this(RegisteredDecoders.Decode(file))
        {
        }

        internal AtalaImage(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public static AtalaImage FromBitmap(Bitmap bitmap)
        {
            return new AtalaImage(new Bitmap(bitmap));
        }

        public int Width { get { return Bitmap.Width; } }
        public int Height { get { return Bitmap.Height; } }
        public ColorProfile ColorProfile { get; set; }

        /// <summary>
        /// GDI+ writes no resolution, so the JPEG encoder writes the one set here.
        /// </summary>
        public Dpi Resolution
        {
            set
            {
                Bitmap.SetResolution((float)value.X, (float)value.Y);
                ResolutionSet = value;
            }
        }

        internal Dpi? ResolutionSet { get; private set; }

        public PixelFormat PixelFormat
        {
            get
            {
                // Only three GDI+ formats are mapped. Every other one, 8-bit indexed pictures
                // included, reads as Other, so Pixel8bppGrayscale and Pixel32bppCmyk are never
                // returned by this stub, whereas DotImage reports the picture's own format.
                switch (Bitmap.PixelFormat)
                {
                    case System.Drawing.Imaging.PixelFormat.Format24bppRgb: return PixelFormat.Pixel24bppBgr;
                    case System.Drawing.Imaging.PixelFormat.Format32bppRgb: return PixelFormat.Pixel32bppBgr;
                    case System.Drawing.Imaging.PixelFormat.Format32bppArgb: return PixelFormat.Pixel32bppBgra;
                    default: return PixelFormat.Other;
                }
            }
        }

        public AtalaImage GetChangedPixelFormat(PixelFormat format)
        {
            // Any requested format other than the two 32-bit ones, Pixel8bppGrayscale and
            // Pixel32bppCmyk included, yields a 24-bit picture in this stub, unlike DotImage,
            // which converts to the format asked for.
            var target = format == PixelFormat.Pixel32bppBgra ? System.Drawing.Imaging.PixelFormat.Format32bppArgb
                : format == PixelFormat.Pixel32bppBgr ? System.Drawing.Imaging.PixelFormat.Format32bppRgb
                : System.Drawing.Imaging.PixelFormat.Format24bppRgb;
            return new AtalaImage(Copy(Bitmap, Bitmap.Width, Bitmap.Height, target, Color.Transparent));
        }

        /// <summary>
        /// The number of distinct colours.
        /// </summary>
        public int CountColors()
        {
            var colors = new HashSet<int>();
            using (var copy = Copy(Bitmap, Width, Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb, Color.Transparent))
            {
                BitmapData data = copy.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, copy.PixelFormat);
                var row = new int[Width];
                for (int y = 0; y < Height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, Width);
                    colors.UnionWith(row);
                }
                copy.UnlockBits(data);
            }
            return colors.Count;
        }

        public void Save(string file, ImageEncoder encoder, object progress)
        {
            using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                encoder.Save(stream, this, progress);
            }
        }

        public void Dispose()
        {
            Bitmap.Dispose();
        }

        /// <summary>
        /// The picture drawn anew at that size and in that format, on a background colour.
        /// </summary>
        internal static Bitmap Copy(Image source, int width, int height, System.Drawing.Imaging.PixelFormat format, Color background)
        {
            var copy = new Bitmap(width, height, format);
            if (source.HorizontalResolution > 0 && source.VerticalResolution > 0)
                copy.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics graphics = Graphics.FromImage(copy))
            {
                graphics.Clear(background);
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.DrawImage(source, new Rectangle(0, 0, width, height), 0, 0, source.Width, source.Height, GraphicsUnit.Pixel);
            }
            return copy;
        }
    }
}

namespace Atalasoft.Imaging.ColorManagement
{
    public enum ColorSpace { Rgb, Cmyk }

    /// <summary>
    /// Pictures are decoded to RGB here, so no picture carries a profile.
    /// </summary>
    public class ColorProfile
    {
        public ColorSpace ColorSpace { get; set; }
    }
}

namespace Atalasoft.Imaging.ImageProcessing
{
    public class ImageResults
    {
        public ImageResults(AtalaImage image)
        {
            Image = image;
        }

        public AtalaImage Image { get; private set; }
    }

    public abstract class ImageCommand
    {
        public ImageResults Apply(AtalaImage image)
        {
            return new ImageResults(new AtalaImage(Process(image.Bitmap)));
        }

        protected abstract Bitmap Process(Bitmap source);
    }

    /// <summary>
    /// Resamples to a size, or with one number so that the longer side has that length.
    /// </summary>
    public class ResampleCommand : ImageCommand
    {
        private readonly Size _size;
        private readonly int _longerSide;

        public ResampleCommand(Size size)
        {
            _size = size;
        }

        public ResampleCommand(int longerSide)
        {
            _longerSide = longerSide;
        }

        protected override Bitmap Process(Bitmap source)
        {
            Size size = _size;
            if (_longerSide > 0)
            {
                double factor = (double)_longerSide / Math.Max(source.Width, source.Height);
                size = new Size(Math.Max(1, (int)Math.Round(source.Width * factor)), Math.Max(1, (int)Math.Round(source.Height * factor)));
            }
            var format = Image.IsAlphaPixelFormat(source.PixelFormat) ? System.Drawing.Imaging.PixelFormat.Format32bppArgb : System.Drawing.Imaging.PixelFormat.Format24bppRgb;
            return AtalaImage.Copy(source, size.Width, size.Height, format, Color.Transparent);
        }

        public override string ToString()
        {
            return "Resample " + (_longerSide > 0 ? _longerSide.ToString() : _size.Width + "x" + _size.Height);
        }
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Channels
{
    /// <summary>
    /// Lays the picture on a background colour, leaving no transparency.
    /// </summary>
    public class FlattenAlphaCommand : ImageCommand
    {
        private readonly Color _background;

        public FlattenAlphaCommand(Color background)
        {
            _background = background;
        }

        protected override Bitmap Process(Bitmap source)
        {
            return AtalaImage.Copy(source, source.Width, source.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb, _background);
        }
    }
}

namespace Atalasoft.Imaging.ImageProcessing.Transforms
{
    /// <summary>
    /// Turns the picture clockwise by an angle in degrees; the canvas grows to hold it, and the
    /// corners it gains are black.
    /// </summary>
    public class RotateCommand : ImageCommand
    {
        private readonly double _angle;

        public RotateCommand(double angle)
        {
            _angle = angle;
        }

        protected override Bitmap Process(Bitmap source)
        {
            double angle = ((_angle % 360) + 360) % 360;
            bool quarter = angle % 90 == 0;
            double radians = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            int width = (int)Math.Round(source.Width * cos + source.Height * sin);
            int height = (int)Math.Round(source.Width * sin + source.Height * cos);
            var result = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            if (source.HorizontalResolution > 0 && source.VerticalResolution > 0)
                result.SetResolution(source.HorizontalResolution, source.VerticalResolution);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.Clear(Color.Black);
                // Quarter turns move each pixel whole.
                graphics.InterpolationMode = quarter ? InterpolationMode.NearestNeighbor : InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = quarter ? PixelOffsetMode.Half : PixelOffsetMode.Default;
                graphics.TranslateTransform(width / 2f, height / 2f);
                graphics.RotateTransform((float)angle);
                graphics.DrawImage(source, -source.Width / 2f, -source.Height / 2f, source.Width, source.Height);
            }
            return result;
        }

        public override string ToString()
        {
            return "Rotate " + _angle;
        }
    }
}

namespace Atalasoft.Imaging.Drawing
{
    public enum FontQuality { Default, AntiAliased }

    public abstract class Fill
    {
        internal abstract Color Color { get; }
    }

    public class SolidFill : Fill
    {
        private readonly Color _color;

        public SolidFill(Color color)
        {
            _color = color;
        }

        internal override Color Color { get { return _color; } }
    }

    public class TextFormat
    {
        public TextFormat()
        {
            Alignment = StringAlignment.Near;
        }

        public TextFormat(StringAlignment alignment, double angle, double interCharacterSpace)
        {
            Alignment = alignment;
            Angle = angle;
            InterCharacterSpace = interCharacterSpace;
        }

        public StringAlignment Alignment { get; set; }
        public double Angle { get; set; }
        public double InterCharacterSpace { get; set; }
    }

    /// <summary>
    /// Draws on a picture.
    /// </summary>
    public class Canvas
    {
        private readonly AtalaImage _image;

        public Canvas(AtalaImage image)
        {
            _image = image;
            if ((image.Bitmap.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) != 0)
            {
                Bitmap old = image.Bitmap;
                image.Bitmap = AtalaImage.Copy(old, old.Width, old.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb, Color.White);
                old.Dispose();
            }
        }

        public double SmoothingLevel { get; set; }
        public FontQuality FontQuality { get; set; }

        /// <summary>
        /// The size of the text in pixels.
        /// </summary>
        public static SizeF CalculateTextSize(string text, Font font)
        {
            using (var bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (Font installed = Installed(font))
            {
                return graphics.MeasureString(text, installed);
            }
        }

        /// <summary>
        /// libgdiplus measures and draws a font of a PrivateFontCollection at one size whatever its
        /// size, so the installed font of that family is used.
        /// </summary>
        private static Font Installed(Font font)
        {
            return new Font(font.FontFamily.Name, font.Size, font.Style, font.Unit);
        }

        /// <summary>
        /// Draws the text with its top left corner at the position, on a background box unless
        /// the background is transparent.
        /// </summary>
        public void DrawText(string text, Point position, Font font, Fill fill, Fill background, TextFormat format)
        {
            using (Graphics graphics = Graphics.FromImage(_image.Bitmap))
            using (var brush = new SolidBrush(fill.Color))
            using (Font installed = Installed(font))
            {
                // format.Alignment and format.InterCharacterSpace are not used in this stub, so
                // the text always starts at the position with normal letter spacing, while
                // DotImage applies both.
                graphics.PageUnit = GraphicsUnit.Pixel;
                graphics.TextRenderingHint = FontQuality == FontQuality.AntiAliased
                    ? System.Drawing.Text.TextRenderingHint.AntiAlias : System.Drawing.Text.TextRenderingHint.SystemDefault;
                graphics.SmoothingMode = SmoothingLevel > 0 ? SmoothingMode.AntiAlias : SmoothingMode.Default;
                graphics.TranslateTransform(position.X, position.Y);
                graphics.RotateTransform((float)format.Angle);
                SizeF size = graphics.MeasureString(text, installed);
                if (background.Color.A > 0)
                {
                    using (var back = new SolidBrush(background.Color))
                        graphics.FillRectangle(back, 0, 0, size.Width, size.Height);
                }
                graphics.DrawString(text, installed, brush, 0, 0);
            }
        }
    }
}
