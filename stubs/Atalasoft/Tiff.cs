// Replacement for Atalasoft DotImage's TIFF file classes (see Imaging.cs): reads the directories
// and tags of a TIFF file and writes each page uncompressed, with its tags and EXIF directories.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Metadata;

namespace Atalasoft.Imaging.Codec.Tiff
{
    public class TiffFile
    {
        private readonly List<TiffDirectory> _images = new List<TiffDirectory>();

        public List<TiffDirectory> Images { get { return _images; } }

        public void Read(Stream stream)
        {
            var content = new MemoryStream();
            stream.CopyTo(content);
            var reader = new TiffReader(content.ToArray());
            Bitmap pages = ImageDecoder.ReadWithGdi(content.ToArray());
            int page = 0;
            for (int offset = reader.FirstDirectory; offset != 0; offset = reader.NextDirectory(offset), page++)
            {
                pages.SelectActiveFrame(FrameDimension.Page, page);
                List<TiffTag> tags = reader.ReadDirectory(offset);
                // Every page is decoded into a bitmap while the file is read, so all pages are
                // held in memory at once; Atalasoft's TiffFile reads the directories without
                // decoding their image data.
                var image = AtalaImage.FromBitmap(pages);
                TiffTag orientation = tags.FirstOrDefault(t => t.ID == (int)TiffTagID.Orientation);
                // libgdiplus mirrors a page by its orientation (2 to 8), but does not transpose it:
                // mirrored back, the page keeps its pixels as they are stored, with its tag.
                int mirror = orientation == null ? 0 : (Convert.ToInt32(orientation.Data) + 3) % 4;
                if (mirror > 0) Mirror(image.Bitmap, mirror < 3, mirror > 1);
                var directory = new TiffDirectory(image);
                var exif = new ExifCollection();
                foreach (TiffTag tag in tags)
                {
                    if (tag.ID == (int)TiffTagID.ExifIfd || tag.ID == (int)TiffTagID.GpsIfd)
                    {
                        var ifd = tag.ID == (int)TiffTagID.ExifIfd ? ExifTagIfd.ExifIfd : ExifTagIfd.GpsIfd;
                        foreach (TiffTag inner in reader.ReadDirectory(Convert.ToInt32(tag.Data)))
                            exif.Add(new ExifTag(inner.ID, inner.Data, inner.Type, ifd));
                    }
                    else if (!TiffWriter.Structural.Contains(tag.ID))
                    {
                        directory.Tags.Add(tag);
                    }
                }
                directory.ExifTags = exif.Any() ? exif : null;
                _images.Add(directory);
            }
        }

        /// <summary>
        /// Mirrors the picture left to right and, or, top to bottom.
        /// </summary>
        private static void Mirror(Bitmap page, bool leftRight, bool topBottom)
        {
            int width = page.Width, height = page.Height;
            BitmapData data = page.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var pixels = new int[width * height];
            var mirrored = new int[pixels.Length];
            System.Runtime.InteropServices.Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            for (int i = 0; i < pixels.Length; i++)
                mirrored[(topBottom ? height - 1 - i / width : i / width) * width + (leftRight ? width - 1 - i % width : i % width)] = pixels[i];
            System.Runtime.InteropServices.Marshal.Copy(mirrored, 0, data.Scan0, pixels.Length);
            page.UnlockBits(data);
        }

        public void Save(string file)
        {
            File.WriteAllBytes(file, TiffWriter.Write(_images.Select(i => i.ToDirectory())));
        }

        public void Save(Stream stream)
        {
            byte[] content = TiffWriter.Write(_images.Select(i => i.ToDirectory()));
            stream.Write(content, 0, content.Length);
        }
    }

    public class TiffDirectory
    {
        private readonly AtalaImage _image;
        private readonly TiffTagCollection _tags = new TiffTagCollection();

        public TiffDirectory(AtalaImage image)
        {
            _image = image;
        }

        public ExifCollection ExifTags { get; set; }
        public TiffTagCollection Tags { get { return _tags; } }

        /// <summary>
        /// The page as 8-bit RGB in one strip, with its tags and the primary EXIF tags it lacks.
        /// </summary>
        internal TiffWriter.Directory ToDirectory()
        {
            int width = _image.Width, height = _image.Height;
            // Every page is rebuilt from its decoded bitmap as 24-bit RGB, so gray, palette and
            // 1-bit pages lose their stored format and grow; Atalasoft's TiffFile moves pages
            // without decoding or re-encoding their image data.
            var strip = new byte[width * height * 3];
            using (Bitmap rgb = AtalaImage.Copy(_image.Bitmap, width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb, Color.White))
            {
                BitmapData data = rgb.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, rgb.PixelFormat);
                var row = new byte[width * 3];
                for (int y = 0; y < height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                    {
                        strip[(y * width + x) * 3] = row[x * 3 + 2];
                        strip[(y * width + x) * 3 + 1] = row[x * 3 + 1];
                        strip[(y * width + x) * 3 + 2] = row[x * 3];
                    }
                }
                rgb.UnlockBits(data);
            }
            var tags = new List<TiffTag>
            {
                new TiffTag((int)TiffTagID.ImageWidth, (uint)width, TiffTagDataType.Long),
                new TiffTag((int)TiffTagID.ImageLength, (uint)height, TiffTagDataType.Long),
                new TiffTag((int)TiffTagID.BitsPerSample, new ushort[] { 8, 8, 8 }, TiffTagDataType.Short),
                new TiffTag((int)TiffTagID.Compression, (ushort)1, TiffTagDataType.Short),
                new TiffTag((int)TiffTagID.PhotometricInterpretation, (ushort)2, TiffTagDataType.Short),
                new TiffTag((int)TiffTagID.SamplesPerPixel, (ushort)3, TiffTagDataType.Short),
                new TiffTag((int)TiffTagID.RowsPerStrip, (uint)height, TiffTagDataType.Long),
                new TiffTag((int)TiffTagID.PlanarConfiguration, (ushort)1, TiffTagDataType.Short)
            };
            if (_image.ResolutionSet.HasValue)
            {
                tags.Add(new TiffTag((int)TiffTagID.XResolution, new Rational((long)Math.Round(_image.ResolutionSet.Value.X), 1), TiffTagDataType.Rational));
                tags.Add(new TiffTag((int)TiffTagID.YResolution, new Rational((long)Math.Round(_image.ResolutionSet.Value.Y), 1), TiffTagDataType.Rational));
                tags.Add(new TiffTag((int)TiffTagID.ResolutionUnit, (ushort)2, TiffTagDataType.Short));
            }
            tags.AddRange(_tags.Where(t => !TiffWriter.Structural.Contains(t.ID)));
            if (ExifTags != null)
                tags.AddRange(ExifTags.Where(t => t.Ifd == ExifTagIfd.PrimaryIfd && tags.All(o => o.ID != t.ID)));
            return new TiffWriter.Directory(tags, ExifTags) { Strip = strip };
        }
    }
}

namespace Atalasoft.Imaging.Metadata
{
    /// <summary>
    /// Reads the directories of a TIFF structure in either byte order.
    /// </summary>
    internal class TiffReader
    {
        private static readonly int[] Sizes = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };
        private readonly byte[] _data;
        private readonly bool _bigEndian;

        internal TiffReader(byte[] data)
        {
            _data = data;
            _bigEndian = data[0] == 'M';
        }

        internal int FirstDirectory { get { return (int)UInt(4, 4); } }

        internal int NextDirectory(int offset)
        {
            return (int)UInt(offset + 2 + 12 * (int)UInt(offset, 2), 4);
        }

        private uint UInt(int at, int size)
        {
            uint value = 0;
            for (int i = 0; i < size; i++)
                value = _bigEndian ? (value << 8) | _data[at + i] : value | ((uint)_data[at + i] << (8 * i));
            return value;
        }

        internal List<TiffTag> ReadDirectory(int offset)
        {
            var tags = new List<TiffTag>();
            int count = (int)UInt(offset, 2);
            for (int i = 0; i < count; i++)
            {
                int entry = offset + 2 + 12 * i;
                int id = (int)UInt(entry, 2), type = (int)UInt(entry + 2, 2), n = (int)UInt(entry + 4, 4);
                if (type < 1 || type > 10) continue;
                int size = Sizes[type];
                int at = size * n <= 4 ? entry + 8 : (int)UInt(entry + 8, 4);
                if (at + size * n > _data.Length) continue;
                tags.Add(new TiffTag(id, Value((TiffTagDataType)type, at, n, size), (TiffTagDataType)type));
            }
            return tags;
        }

        private object Value(TiffTagDataType type, int at, int n, int size)
        {
            if (type == TiffTagDataType.Ascii) return Encoding.UTF8.GetString(_data, at, n).TrimEnd('\0');
            if (type == TiffTagDataType.Undefined || (type == TiffTagDataType.Byte && n > 1))
                return JpegMarkerCollection.Sub(_data, at, n);
            var values = new object[n];
            for (int i = 0; i < n; i++)
            {
                int p = at + i * size;
                switch (type)
                {
                    case TiffTagDataType.Byte: values[i] = _data[p]; break;
                    case TiffTagDataType.SByte: values[i] = (sbyte)_data[p]; break;
                    case TiffTagDataType.Short: values[i] = (ushort)UInt(p, 2); break;
                    case TiffTagDataType.SShort: values[i] = (short)UInt(p, 2); break;
                    case TiffTagDataType.Long: values[i] = UInt(p, 4); break;
                    case TiffTagDataType.SLong: values[i] = (int)UInt(p, 4); break;
                    case TiffTagDataType.Rational: values[i] = new Rational(UInt(p, 4), UInt(p + 4, 4)); break;
                    default: values[i] = new Rational((int)UInt(p, 4), (int)UInt(p + 4, 4)); break;
                }
            }
            if (n == 1) return values[0];
            var array = Array.CreateInstance(values[0].GetType(), n);
            Array.Copy(values, array, n);
            return array;
        }

        /// <summary>
        /// The bytes of a tag's value as the file holds them, also when it is stored as LONG values.
        /// </summary>
        internal byte[] AsBytes(object data)
        {
            return data as byte[] ?? (data is uint[] ? ((uint[])data).SelectMany(v => _bigEndian ? BitConverter.GetBytes(v).Reverse() : BitConverter.GetBytes(v)).ToArray() : new[] { Convert.ToByte(data) });
        }
    }

    /// <summary>
    /// Writes a little-endian TIFF structure: each directory with its strip, and the EXIF and
    /// GPS tags in directories of their own.
    /// </summary>
    internal static class TiffWriter
    {
        internal static readonly HashSet<int> Structural = new HashSet<int> { 256, 257, 258, 259, 262, 273, 277, 278, 279, 284, 317, 320, 322, 323, 324, 325, 330, 338, 339, 347, 34665, 34853 };

        internal class Directory
        {
            internal Directory(List<TiffTag> tags, ExifCollection exif)
            {
                Tags = tags;
                Exif = exif;
            }

            internal List<TiffTag> Tags { get; private set; }
            internal ExifCollection Exif { get; private set; }
            internal byte[] Strip { get; set; }
        }

        /// <summary>
        /// A tag that EXIF carries in the first directory, not one that describes the pixels or
        /// holds other metadata.
        /// </summary>
        internal static bool IsExifTag(int id)
        {
            return !Structural.Contains(id) && id != (int)TiffTagID.IptcNaa && id != (int)TiffTagID.Photoshop && id != (int)TiffTagID.Xmp && id != 34675;
        }

        internal static byte[] Write(IEnumerable<Directory> directories)
        {
            var stream = new MemoryStream();
            stream.Write(new byte[] { (byte)'I', (byte)'I', 42, 0, 0, 0, 0, 0 }, 0, 8);
            long pointer = 4;
            foreach (Directory directory in directories)
            {
                var tags = new List<TiffTag>(directory.Tags.Where(t => t.ID != 273 && t.ID != 279 && t.ID != 34665 && t.ID != 34853));
                if (directory.Strip != null)
                {
                    tags.Add(new TiffTag(273, (uint)stream.Length, TiffTagDataType.Long));
                    tags.Add(new TiffTag(279, (uint)directory.Strip.Length, TiffTagDataType.Long));
                    stream.Write(directory.Strip, 0, directory.Strip.Length);
                }
                if (directory.Exif != null)
                {
                    foreach (var ifd in new[] { ExifTagIfd.ExifIfd, ExifTagIfd.GpsIfd })
                    {
                        List<TiffTag> inner = directory.Exif.Where(t => t.Ifd == ifd).Cast<TiffTag>().ToList();
                        long unused;
                        if (inner.Any())
                            tags.Add(new TiffTag(ifd == ExifTagIfd.ExifIfd ? 34665 : 34853, WriteDirectory(stream, inner, out unused), TiffTagDataType.Long));
                    }
                }
                long next;
                uint at = WriteDirectory(stream, tags, out next);
                stream.Position = pointer;
                stream.Write(BitConverter.GetBytes(at), 0, 4);
                stream.Position = stream.Length;
                pointer = next;
            }
            return stream.ToArray();
        }

        private static uint WriteDirectory(MemoryStream stream, List<TiffTag> tags, out long next)
        {
            if (stream.Length % 2 == 1) stream.WriteByte(0);
            uint at = (uint)stream.Length;
            var sorted = tags.GroupBy(t => t.ID).Select(g => g.First()).OrderBy(t => t.ID).ToList();
            long data = at + 2 + 12 * sorted.Count + 4;
            var directory = new BinaryWriter(new MemoryStream());
            var values = new MemoryStream();
            directory.Write((ushort)sorted.Count);
            foreach (TiffTag tag in sorted)
            {
                int count;
                byte[] value = Encode(tag, out count);
                directory.Write((ushort)tag.ID);
                directory.Write((ushort)tag.Type);
                directory.Write((uint)count);
                if (value.Length <= 4)
                {
                    directory.Write(value);
                    directory.Write(new byte[4 - value.Length]);
                }
                else
                {
                    directory.Write((uint)(data + values.Length));
                    values.Write(value, 0, value.Length);
                    if (values.Length % 2 == 1) values.WriteByte(0);
                }
            }
            directory.Write(0u);
            next = at + 2 + 12 * sorted.Count;
            ((MemoryStream)directory.BaseStream).WriteTo(stream);
            values.WriteTo(stream);
            return at;
        }

        private static byte[] Encode(TiffTag tag, out int count)
        {
            if (tag.Type == TiffTagDataType.Ascii)
            {
                byte[] text = Encoding.UTF8.GetBytes(Convert.ToString(tag.Data) + "\0");
                count = text.Length;
                return text;
            }
            if (tag.Data is byte[])
            {
                count = ((byte[])tag.Data).Length;
                return (byte[])tag.Data;
            }
            object[] items = tag.Data is Array ? ((Array)tag.Data).Cast<object>().ToArray() : new[] { tag.Data };
            count = items.Length;
            var bytes = new List<byte>();
            foreach (object item in items)
            {
                switch (tag.Type)
                {
                    case TiffTagDataType.Byte: case TiffTagDataType.Undefined: case TiffTagDataType.SByte: bytes.Add(Convert.ToByte(item)); break;
                    case TiffTagDataType.Short: bytes.AddRange(BitConverter.GetBytes(Convert.ToUInt16(item))); break;
                    case TiffTagDataType.SShort: bytes.AddRange(BitConverter.GetBytes(Convert.ToInt16(item))); break;
                    case TiffTagDataType.Long: bytes.AddRange(BitConverter.GetBytes(Convert.ToUInt32(item))); break;
                    case TiffTagDataType.SLong: bytes.AddRange(BitConverter.GetBytes(Convert.ToInt32(item))); break;
                    default:
                        var rational = (Rational)item;
                        bytes.AddRange(BitConverter.GetBytes((int)rational.Numerator));
                        bytes.AddRange(BitConverter.GetBytes((int)rational.Denominator));
                        break;
                }
            }
            return bytes.ToArray();
        }
    }
}
