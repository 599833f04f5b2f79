// Replacement for Atalasoft DotImage's codecs (see Imaging.cs): decoders chosen by the file's
// first bytes, encoders by image type, and the APP and COM segments of JPEG files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Atalasoft.Imaging.Metadata;

namespace Atalasoft.Imaging.Codec
{
    public enum ImageType { Unknown, Jpeg, Png, Tiff, Pcx, Tga, Bmp, Wmf, Emf, Psd, Wbmp, Gif, Tla, Raw }

    /// <summary>
    /// In this stub ImageInfo carries only the image type, unlike Atalasoft's, which also reports
    /// the size, color depth, resolution and frame count.
    /// </summary>
    public class ImageInfo
    {
        internal ImageInfo(ImageType imageType)
        {
            ImageType = imageType;
        }

        public ImageType ImageType { get; private set; }
    }

    public abstract class ImageDecoder
    {
        internal abstract bool IsValidFormat(string file, byte[] header);
        internal abstract Bitmap Read(string file);

        /// <summary>
        /// Reads the picture of a file stream (by its file, which a RAW needs) or of any other stream.
        /// </summary>
        public AtalaImage Read(Stream stream, ProgressEventHandler progress)
        {
            // The progress handler is never called in this stub, whereas Atalasoft reports
            // decoding progress through it.
            var file = stream as FileStream;
            if (file != null) return new AtalaImage(Read(file.Name));
            var content = new MemoryStream();
            stream.CopyTo(content);
            return new AtalaImage(ReadWithGdi(content.ToArray()));
        }

        internal static Bitmap ReadWithGdi(byte[] content)
        {
            // The stream stays with the bitmap, which GDI+ reads from as long as it lives.
            return new Bitmap(new MemoryStream(content));
        }
    }

    /// <summary>
    /// The formats that GDI+ reads: JPEG, PNG, TIFF, BMP and GIF.
    /// </summary>
    internal class GdiDecoder : ImageDecoder
    {
        internal override bool IsValidFormat(string file, byte[] header)
        {
            ImageType type = RegisteredDecoders.TypeOf(header);
            return type == ImageType.Jpeg || type == ImageType.Png || type == ImageType.Tiff || type == ImageType.Bmp || type == ImageType.Gif;
        }

        internal override Bitmap Read(string file)
        {
            return ReadWithGdi(File.ReadAllBytes(file));
        }
    }

    public class JpegDecoder : ImageDecoder
    {
        internal override bool IsValidFormat(string file, byte[] header)
        {
            return RegisteredDecoders.TypeOf(header) == ImageType.Jpeg;
        }

        internal override Bitmap Read(string file)
        {
            return ReadWithGdi(File.ReadAllBytes(file));
        }
    }

    /// <summary>
    /// Camera RAW files, developed by dcraw with the camera's white balance.
    /// </summary>
    public class RawDecoder : ImageDecoder
    {
        internal static readonly string[] Extensions =
            { ".cr2", ".crw", ".nef", ".nrw", ".arw", ".srf", ".sr2", ".dng", ".orf", ".raf", ".rw2", ".pef", ".mrw", ".srw", ".x3f", ".kdc", ".dcr", ".3fr", ".erf", ".mef", ".mos", ".raw" };

        internal override bool IsValidFormat(string file, byte[] header)
        {
            return Extensions.Contains(Path.GetExtension(file).ToLowerInvariant());
        }

        internal override Bitmap Read(string file)
        {
            // RAW files are developed by starting the external dcraw program, which must be on the
            // path, unlike Atalasoft, which decodes them in-process.
            var start = new ProcessStartInfo("dcraw", "-c -w -T \"" + file + "\"")
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            using (Process dcraw = Process.Start(start))
            using (var tiff = new MemoryStream())
            {
                dcraw.StandardOutput.BaseStream.CopyTo(tiff);
                string error = dcraw.StandardError.ReadToEnd();
                dcraw.WaitForExit();
                if (dcraw.ExitCode != 0 || tiff.Length == 0)
                    throw new ArgumentException("RAW decoder: " + error.Trim());
                return ReadWithGdi(tiff.ToArray());
            }
        }
    }

    public static class RegisteredDecoders
    {
        /// <summary>
        /// In this stub the list starts with the GDI+ decoder only, unlike Atalasoft's, which
        /// starts out holding its built-in decoders.
        /// </summary>
        private static readonly List<ImageDecoder> s_decoders = new List<ImageDecoder> { new GdiDecoder() };

        public static List<ImageDecoder> Decoders { get { return s_decoders; } }

        public static ImageInfo GetImageInfo(string file)
        {
            byte[] header = Header(file);
            return new ImageInfo(new RawDecoder().IsValidFormat(file, header) ? ImageType.Raw : TypeOf(header));
        }

        /// <summary>
        /// The decoder for the stream's first bytes (and its file's name); throws when none reads it.
        /// </summary>
        public static ImageDecoder GetDecoder(Stream stream)
        {
            var header = new byte[16];
            stream.Read(header, 0, header.Length);
            var file = stream as FileStream;
            ImageDecoder found = s_decoders.FirstOrDefault(decoder => decoder.IsValidFormat(file == null ? "" : file.Name, header));
            if (found == null) throw new ArgumentException("No decoder found for the stream");
            return found;
        }

        internal static Bitmap Decode(string file)
        {
            byte[] header = Header(file);
            foreach (ImageDecoder decoder in s_decoders)
            {
                if (decoder.IsValidFormat(file, header)) return decoder.Read(file);
            }
            throw new ArgumentException("No decoder found for " + file);
        }

        private static byte[] Header(string file)
        {
            var header = new byte[16];
            using (var stream = File.OpenRead(file))
            {
                stream.Read(header, 0, header.Length);
            }
            return header;
        }

        internal static ImageType TypeOf(byte[] h)
        {
            if (h[0] == 0xFF && h[1] == 0xD8) return ImageType.Jpeg;
            if (h[0] == 0x89 && h[1] == 'P' && h[2] == 'N' && h[3] == 'G') return ImageType.Png;
            if ((h[0] == 'I' && h[1] == 'I' && h[2] == 42) || (h[0] == 'M' && h[1] == 'M' && h[3] == 42)) return ImageType.Tiff;
            if (h[0] == 'B' && h[1] == 'M') return ImageType.Bmp;
            if (h[0] == 'G' && h[1] == 'I' && h[2] == 'F') return ImageType.Gif;
            if (h[0] == '8' && h[1] == 'B' && h[2] == 'P' && h[3] == 'S') return ImageType.Psd;
            if (h[0] == 0x0A && h[2] == 1) return ImageType.Pcx;
            if (h[0] == 0xD7 && h[1] == 0xCD && h[2] == 0xC6 && h[3] == 0x9A) return ImageType.Wmf;
            return ImageType.Unknown;
        }
    }

    public abstract class ImageEncoder
    {
        /// <summary>
        /// Every encoder in this stub ignores the progress argument, unlike Atalasoft's encoders,
        /// which report progress.
        /// </summary>
        public abstract void Save(Stream stream, AtalaImage image, object progress);
    }

    public abstract class GdiEncoder : ImageEncoder
    {
        private readonly ImageFormat _format;

        protected GdiEncoder(ImageFormat format)
        {
            _format = format;
        }

        public override void Save(Stream stream, AtalaImage image, object progress)
        {
            using (var encoded = new MemoryStream())
            {
                image.Bitmap.Save(encoded, _format);
                byte[] content = encoded.ToArray();
                if (image.ResolutionSet.HasValue)
                    content = WithResolution(content, (uint)Math.Round(image.ResolutionSet.Value.X / 0.0254), (uint)Math.Round(image.ResolutionSet.Value.Y / 0.0254));
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// GDI+ writes no resolution, or 96 dpi: the file with the one set, in pixels per metre,
        /// for a type that carries one.
        /// </summary>
        protected virtual byte[] WithResolution(byte[] content, uint x, uint y)
        {
            return content;
        }
    }

    public class PngEncoder : GdiEncoder
    {
        public PngEncoder() : base(ImageFormat.Png) { }

        /// <summary>
        /// A pHYs chunk after the signature and the header chunk.
        /// </summary>
        protected override byte[] WithResolution(byte[] content, uint x, uint y)
        {
            var chunk = new List<byte>(Encoding.ASCII.GetBytes("pHYs"));
            chunk.AddRange(BitConverter.GetBytes(x).Reverse().Concat(BitConverter.GetBytes(y).Reverse()));
            chunk.Add(1);
            var png = new List<byte>(content.Take(33)) { 0, 0, 0, 9 };
            png.AddRange(chunk.Concat(BitConverter.GetBytes(System.IO.Hashing.Crc32.HashToUInt32(chunk.ToArray())).Reverse()));
            png.AddRange(content.Skip(33));
            return png.ToArray();
        }
    }

    public class BmpEncoder : GdiEncoder
    {
        public BmpEncoder() : base(ImageFormat.Bmp) { }

        protected override byte[] WithResolution(byte[] content, uint x, uint y)
        {
            BitConverter.GetBytes(x).CopyTo(content, 38);
            BitConverter.GetBytes(y).CopyTo(content, 42);
            return content;
        }
    }

    /// <summary>
    /// libgdiplus fails writing TIFF files, so they go through the TIFF writer of this replacement.
    /// </summary>
    public class TiffEncoder : ImageEncoder
    {
        /// <summary>
        /// In this stub TIFF is written by its own TIFF writer, not by GDI+.
        /// </summary>
        public override void Save(Stream stream, AtalaImage image, object progress)
        {
            var tiff = new Tiff.TiffFile();
            tiff.Images.Add(new Tiff.TiffDirectory(image));
            tiff.Save(stream);
        }
    }

    public class GifEncoder : GdiEncoder { public GifEncoder() : base(ImageFormat.Gif) { } }

    /// <summary>
    /// The formats GDI+ does not write go through ImageMagick's convert.
    /// </summary>
    public abstract class ConvertEncoder : ImageEncoder
    {
        private readonly string _format;

        protected ConvertEncoder(string format)
        {
            _format = format;
        }

        public override void Save(Stream stream, AtalaImage image, object progress)
        {
            // Writing these formats runs ImageMagick's convert on temporary files and fails with
            // NotSupportedException when convert does, unlike Atalasoft, which encodes them
            // in-process.
            string png = Path.GetTempFileName(), target = Path.GetTempFileName();
            try
            {
                image.Bitmap.Save(png, ImageFormat.Png);
                using (Process convert = Process.Start(new ProcessStartInfo("convert", "\"" + png + "\" " + _format + ":\"" + target + "\"") { UseShellExecute = false }))
                {
                    convert.WaitForExit();
                    if (convert.ExitCode != 0) throw new NotSupportedException("No encoder writes " + _format);
                }
                byte[] content = File.ReadAllBytes(target);
                stream.Write(content, 0, content.Length);
            }
            finally
            {
                File.Delete(png);
                File.Delete(target);
            }
        }
    }

    public class PcxEncoder : ConvertEncoder { public PcxEncoder() : base("PCX") { } }
    public class TgaEncoder : ConvertEncoder { public TgaEncoder() : base("TGA") { } }
    public class PsdEncoder : ConvertEncoder { public PsdEncoder() : base("PSD") { } }
    public class WbmpEncoder : ConvertEncoder { public WbmpEncoder() : base("WBMP") { } }
    public class WmfEncoder : ConvertEncoder { public WmfEncoder() : base("WMF") { } }
    public class EmfEncoder : ConvertEncoder { public EmfEncoder() : base("EMF") { } }
    public class TlaEncoder : ConvertEncoder { public TlaEncoder() : base("TLA") { } }

    /// <summary>
    /// JPEG at a quality, with the APP markers, IPTC tags and comments given in place of those
    /// GDI+ writes.
    /// </summary>
    public class JpegEncoder : ImageEncoder
    {
        private readonly int _quality;

        public JpegEncoder() : this(80)
        {
        }

        public JpegEncoder(int quality)
        {
            _quality = quality;
        }

        public IptcCollection IptcTags { get; set; }
        public ComTextCollection ComText { get; set; }
        public JpegMarkerCollection AppMarkers { get; set; }

        public override void Save(Stream stream, AtalaImage image, object progress)
        {
            using (var encoded = new MemoryStream())
            {
                var parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)_quality);
                image.Bitmap.Save(encoded, ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid), parameters);
                byte[] content = encoded.ToArray();
                if (image.ResolutionSet.HasValue && content.Length > 18 && content[3] == 0xE0)
                {
                    // JFIF: units 1 (dots per inch), then the horizontal and vertical density.
                    content[13] = 1;
                    content[14] = (byte)((int)image.ResolutionSet.Value.X >> 8);
                    content[15] = (byte)image.ResolutionSet.Value.X;
                    content[16] = (byte)((int)image.ResolutionSet.Value.Y >> 8);
                    content[17] = (byte)image.ResolutionSet.Value.Y;
                }
                if (AppMarkers != null || IptcTags != null || ComText != null) content = WithMarkers(content);
                stream.Write(content, 0, content.Length);
            }
        }

        /// <summary>
        /// Copies the compressed picture of one JPEG file unchanged into another, with the markers
        /// of this encoder.
        /// </summary>
        public void CopyJpegWithNewMarkers(string source, string destination)
        {
            File.WriteAllBytes(destination, WithMarkers(File.ReadAllBytes(source)));
        }

        /// <summary>
        /// The JFIF segment stays that of the compressed picture, which holds its resolution; IPTC
        /// tags take the place of the APP13 segments.
        /// </summary>
        private byte[] WithMarkers(byte[] jpeg)
        {
            var markers = new List<JpegMarker>(new JpegMarkerCollection(jpeg).Where(JpegMarkerCollection.IsJfif));
            markers.AddRange((AppMarkers ?? new JpegMarkerCollection()).Where(m => !JpegMarkerCollection.IsJfif(m)));
            if (IptcTags != null)
            {
                markers.RemoveAll(m => m.Type == JpegMarkerTypes.Application13);
                if (IptcTags.Count > 0) markers.Add(new JpegMarker(JpegMarkerTypes.Application13, IptcTags.CreatePhotoshopBlock()));
            }
            if (ComText != null)
                markers.AddRange(ComText.Select(text => new JpegMarker(JpegMarkerTypes.Comment, Encoding.UTF8.GetBytes(text))));
            return JpegMarkerCollection.Replace(jpeg, markers);
        }
    }

    public enum JpegMarkerTypes
    {
        Application0 = 0xE0, Application1Exif = 0xE1, Application1Xmp = 0x1E1, Application2 = 0xE2, Application3 = 0xE3,
        Application4 = 0xE4, Application5 = 0xE5, Application6 = 0xE6, Application7 = 0xE7, Application8 = 0xE8,
        Application9 = 0xE9, Application10 = 0xEA, Application11 = 0xEB, Application12 = 0xEC, Application13 = 0xED,
        Application14 = 0xEE, Application15 = 0xEF, Comment = 0xFE
    }

    /// <summary>
    /// A segment of a JPEG file: its payload, without the marker and length.
    /// </summary>
    public class JpegMarker
    {
        public JpegMarker(JpegMarkerTypes type, byte[] data)
        {
            Type = type;
            Data = data;
        }

        public JpegMarkerTypes Type { get; private set; }
        public byte[] Data { get; private set; }
    }

    /// <summary>
    /// The APP and COM segments of a JPEG file, in their order.
    /// </summary>
    public class JpegMarkerCollection : IEnumerable<JpegMarker>
    {
        internal static readonly byte[] ExifHeader = Encoding.ASCII.GetBytes("Exif\0\0");
        internal static readonly byte[] XmpHeader = Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0");
        private readonly List<JpegMarker> _markers = new List<JpegMarker>();

        public JpegMarkerCollection()
        {
        }

        /// <summary>
        /// The markers of a JPEG file; another file has none.
        /// </summary>
        public JpegMarkerCollection(string file) : this(File.ReadAllBytes(file))
        {
        }

        internal JpegMarkerCollection(byte[] jpeg)
        {
            Segments(jpeg, (type, start, length) => _markers.Add(new JpegMarker(type, Sub(jpeg, start, length))));
        }

        internal static bool IsJfif(JpegMarker marker)
        {
            return marker.Type == JpegMarkerTypes.Application0 && StartsWith(marker.Data, Encoding.ASCII.GetBytes("JFIF\0"));
        }

        public void Add(JpegMarker marker) { _markers.Add(marker); }
        public void Remove(JpegMarker marker) { _markers.Remove(marker); }
        public IEnumerator<JpegMarker> GetEnumerator() { return _markers.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        internal static byte[] Sub(byte[] data, int start, int length)
        {
            var result = new byte[length];
            Array.Copy(data, start, result, 0, length);
            return result;
        }

        internal static bool StartsWith(byte[] data, byte[] prefix)
        {
            return data.Length >= prefix.Length && prefix.Select((b, i) => data[i] == b).All(x => x);
        }

        /// <summary>
        /// Calls back for each APP and COM segment before the picture data, with the payload's
        /// position and length; returns where the segments end, or -1 for no JPEG.
        /// </summary>
        internal static int Segments(byte[] jpeg, Action<JpegMarkerTypes, int, int> segment)
        {
            if (jpeg.Length < 4 || jpeg[0] != 0xFF || jpeg[1] != 0xD8) return -1;
            int position = 2;
            while (position + 4 <= jpeg.Length && jpeg[position] == 0xFF)
            {
                int marker = jpeg[position + 1];
                if ((marker < 0xE0 || marker > 0xEF) && marker != 0xFE) break;
                int length = (jpeg[position + 2] << 8) + jpeg[position + 3] - 2;
                var type = (JpegMarkerTypes)marker;
                if (marker == 0xE1 && !StartsWith(Sub(jpeg, position + 4, Math.Min(length, ExifHeader.Length)), ExifHeader))
                    type = JpegMarkerTypes.Application1Xmp;
                segment(type, position + 4, length);
                position += 4 + length;
            }
            return position;
        }

        /// <summary>
        /// The JPEG file with its APP and COM segments replaced by these.
        /// </summary>
        internal static byte[] Replace(byte[] jpeg, IEnumerable<JpegMarker> markers)
        {
            int end = Segments(jpeg, (type, start, length) => { });
            using (var result = new MemoryStream())
            {
                result.Write(jpeg, 0, 2);
                foreach (JpegMarker marker in markers)
                {
                    result.WriteByte(0xFF);
                    result.WriteByte((byte)((int)marker.Type & 0xFF));
                    result.WriteByte((byte)((marker.Data.Length + 2) >> 8));
                    result.WriteByte((byte)(marker.Data.Length + 2));
                    result.Write(marker.Data, 0, marker.Data.Length);
                }
                result.Write(jpeg, end, jpeg.Length - end);
                return result.ToArray();
            }
        }
    }
}
