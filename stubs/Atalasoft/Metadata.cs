// Replacement for Atalasoft DotImage's metadata classes (see Imaging.cs): TIFF tags, EXIF read from
// and written to the TIFF structure of an APP1 segment or a TIFF file, IPTC records of an APP13
// Photoshop block or a TIFF tag, and the XMP packet of a file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Atalasoft.Imaging.Codec;

namespace Atalasoft.Imaging.Metadata
{
    public enum TiffTagDataType { Byte = 1, Ascii = 2, Short = 3, Long = 4, Rational = 5, SByte = 6, Undefined = 7, SShort = 8, SLong = 9, SRational = 10 }

    public enum TiffTagID
    {
        ImageWidth = 256, ImageLength = 257, BitsPerSample = 258, Compression = 259, PhotometricInterpretation = 262,
        ImageDescription = 270, Make = 271, Model = 272, StripOffsets = 273, Orientation = 274, SamplesPerPixel = 277,
        RowsPerStrip = 278, StripByteCounts = 279, XResolution = 282, YResolution = 283, PlanarConfiguration = 284,
        ResolutionUnit = 296, Software = 305, DateTime = 306, Artist = 315, Predictor = 317, ColorMap = 320,
        TileWidth = 322, TileLength = 323, TileOffsets = 324, TileByteCounts = 325, ExtraSamples = 338, SampleFormat = 339,
        JpegTables = 347, Xmp = 700, Copyright = 33432, IptcNaa = 33723, Photoshop = 34377, ExifIfd = 34665, GpsIfd = 34853
    }

    /// <summary>
    /// A fraction, as EXIF stores exposure times and apertures.
    /// </summary>
    public struct Rational
    {
        public Rational(long numerator, long denominator) : this()
        {
            Numerator = numerator;
            Denominator = denominator;
        }

        public long Numerator { get; private set; }
        public long Denominator { get; private set; }

        public override string ToString()
        {
            return Numerator + "/" + Denominator;
        }
    }

    public class TiffTag
    {
        public TiffTag(int id, object data, TiffTagDataType type)
        {
            ID = id;
            Data = data;
            Type = type;
        }

        public int ID { get; private set; }
        public object Data { get; set; }
        public TiffTagDataType Type { get; private set; }

        protected virtual string Name
        {
            get { return Enum.IsDefined(typeof(TiffTagID), ID) ? ((TiffTagID)ID).ToString() : ID.ToString(); }
        }

        /// <summary>
        /// "Name: value".
        /// </summary>
        public override string ToString()
        {
            return Name + ": " + (Data is Array ? string.Join(", ", ((Array)Data).Cast<object>()) : Data);
        }
    }

    public class TiffTagCollection : IEnumerable<TiffTag>
    {
        private readonly List<TiffTag> _tags = new List<TiffTag>();

        public void Add(TiffTag tag) { _tags.Add(tag); }
        public void Remove(TiffTag tag) { _tags.Remove(tag); }
        public IEnumerator<TiffTag> GetEnumerator() { return _tags.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public enum ExifTagIfd { PrimaryIfd, ExifIfd, GpsIfd }

    public enum ExifTagID
    {
        Orientation = 274, ExifMake = 271, ExifModel = 272, ExifExposureTime = 33434, ExifFNumber = 33437,
        ExifISOSpeedRatings = 34855, ExifDateTimeOriginal = 36867, ExifSubjectDistance = 37382, ExifFlash = 37385,
        ExifFocalLength = 37386, ExifColorSpace = 40961
    }

    public class ExifTag : TiffTag
    {
        private static readonly string[] Orientations =
            { "", "Top Left", "Top Right", "Rotate 180", "Bottom Left", "Left Top", "Right Top", "Bottom Right", "Left Bottom" };

        public ExifTag(int id, object data, TiffTagDataType type, ExifTagIfd ifd) : base(id, data, type)
        {
            Ifd = ifd;
        }

        public ExifTagIfd Ifd { get; private set; }

        /// <summary>
        /// "Name: value", with the orientation, flash and colour space in words.
        /// </summary>
        public override string ToString()
        {
            int number = Data is ushort ? (ushort)Data : -1;
            if (ID == (int)ExifTagID.Orientation && number > 0 && number < Orientations.Length)
                return "Orientation: " + Orientations[number];
            if (ID == (int)ExifTagID.ExifFlash && number >= 0)
                return "Flash: " + ((number & 1) == 1 ? "Flash fired" : "Flash did not fire");
            if (ID == (int)ExifTagID.ExifColorSpace && number >= 0)
                return "ColorSpace: " + (number == 1 ? "sRGB" : "Uncalibrated");
            return base.ToString();
        }

        protected override string Name
        {
            get { return Enum.IsDefined(typeof(ExifTagID), ID) ? ((ExifTagID)ID).ToString() : base.Name; }
        }
    }

    public class ExifCollection : IEnumerable<ExifTag>
    {
        private readonly List<ExifTag> _tags = new List<ExifTag>();

        public void Add(ExifTag tag) { _tags.Add(tag); }
        public IEnumerator<ExifTag> GetEnumerator() { return _tags.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public ExifTag LookupTag(ExifTagID id, ExifTagIfd ifd)
        {
            return _tags.FirstOrDefault(t => t.ID == (int)id && t.Ifd == ifd);
        }

        /// <summary>
        /// The payload of an APP1 EXIF segment: "Exif\0\0" and a little-endian TIFF structure.
        /// </summary>
        public byte[] ToByteArray()
        {
            var primary = _tags.Where(t => t.Ifd == ExifTagIfd.PrimaryIfd).Cast<TiffTag>().ToList();
            return JpegMarkerCollection.ExifHeader.Concat(TiffWriter.Write(new[] { new TiffWriter.Directory(primary, this) })).ToArray();
        }
    }

    public class ExifParser
    {
        /// <summary>
        /// The EXIF tags of a JPEG or TIFF file, or null when it has none.
        /// </summary>
        public ExifCollection ParseFromImage(string file)
        {
            byte[] content = File.ReadAllBytes(file);
            byte[] tiff = content;
            if (RegisteredDecoders.TypeOf(content) == ImageType.Jpeg)
            {
                JpegMarker app1 = new JpegMarkerCollection(file).FirstOrDefault(m => m.Type == JpegMarkerTypes.Application1Exif);
                if (app1 == null) return null;
                tiff = JpegMarkerCollection.Sub(app1.Data, 6, app1.Data.Length - 6);
            }
            else if (RegisteredDecoders.TypeOf(content) != ImageType.Tiff)
            {
                return null;
            }
            var reader = new TiffReader(tiff);
            var exif = new ExifCollection();
            List<TiffTag> primary = reader.ReadDirectory(reader.FirstDirectory);
            foreach (TiffTag tag in primary)
            {
                if (tag.ID == (int)TiffTagID.ExifIfd || tag.ID == (int)TiffTagID.GpsIfd)
                {
                    var ifd = tag.ID == (int)TiffTagID.ExifIfd ? ExifTagIfd.ExifIfd : ExifTagIfd.GpsIfd;
                    foreach (TiffTag inner in reader.ReadDirectory(Convert.ToInt32(tag.Data)))
                        exif.Add(new ExifTag(inner.ID, inner.Data, inner.Type, ifd));
                }
                else if (tiff != content || TiffWriter.IsExifTag(tag.ID))
                {
                    exif.Add(new ExifTag(tag.ID, tag.Data, tag.Type, ExifTagIfd.PrimaryIfd));
                }
            }
            return exif.Any() ? exif : null;
        }
    }

    public class IptcTag
    {
        public IptcTag(int section, int id, int index, string data)
        {
            Section = section;
            ID = id;
            Index = index;
            Data = data;
        }

        public int Section { get; private set; }
        public int ID { get; private set; }
        public int Index { get; private set; }
        public string Data { get; private set; }
    }

    /// <summary>
    /// IPTC IIM records; their text is UTF-8 when record 1:90 says so, else ISO-8859-1.
    /// </summary>
    public class IptcCollection : IEnumerable<IptcTag>
    {
        private const string Utf8 = "\u001B%G";
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private static readonly byte[] PhotoshopHeader = Encoding.ASCII.GetBytes("Photoshop 3.0\0");
        private readonly List<IptcTag> _tags = new List<IptcTag>();

        public int Count { get { return _tags.Count; } }

        /// <summary>
        /// Adds the tag, in place of one with the same record, dataset and index.
        /// </summary>
        public void Add(IptcTag tag)
        {
            IptcTag old = LookupTag(tag.Section, tag.ID, tag.Index);
            if (old == null) _tags.Add(tag);
            else _tags[_tags.IndexOf(old)] = tag;
        }
        public IEnumerator<IptcTag> GetEnumerator() { return _tags.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        /// <summary>
        /// The tag of that record and dataset; index counts repeated datasets from 0.
        /// </summary>
        public IptcTag LookupTag(int section, int id, int index)
        {
            return _tags.Where(t => t.Section == section && t.ID == id).Skip(index).FirstOrDefault();
        }

        public byte[] CreateIptcDataBlock()
        {
            using (var block = new MemoryStream())
            {
                Encoding encoding = LookupTag(1, 90, 0) != null && LookupTag(1, 90, 0).Data == Utf8 ? Encoding.UTF8 : Latin1;
                foreach (IptcTag tag in _tags.OrderBy(t => t.Section))
                {
                    byte[] data = (tag.Section == 1 ? Latin1 : encoding).GetBytes(tag.Data);
                    block.Write(new byte[] { 0x1C, (byte)tag.Section, (byte)tag.ID, (byte)(data.Length >> 8), (byte)data.Length }, 0, 5);
                    block.Write(data, 0, data.Length);
                }
                return block.ToArray();
            }
        }

        /// <summary>
        /// The payload of an APP13 segment: the IPTC block as Photoshop resource 0x0404.
        /// </summary>
        internal byte[] CreatePhotoshopBlock()
        {
            byte[] iptc = CreateIptcDataBlock();
            var resource = new List<byte>(PhotoshopHeader);
            resource.AddRange(Encoding.ASCII.GetBytes("8BIM"));
            resource.AddRange(new byte[] { 0x04, 0x04, 0, 0, (byte)(iptc.Length >> 24), (byte)(iptc.Length >> 16), (byte)(iptc.Length >> 8), (byte)iptc.Length });
            resource.AddRange(iptc);
            if (iptc.Length % 2 == 1) resource.Add(0);
            return resource.ToArray();
        }

        internal static IptcCollection Parse(byte[] block)
        {
            var iptc = new IptcCollection();
            Encoding encoding = Latin1;
            for (int i = 0; i + 5 <= block.Length && block[i] == 0x1C;)
            {
                int length = (block[i + 3] << 8) + block[i + 4];
                int index = iptc.Count(t => t.Section == block[i + 1] && t.ID == block[i + 2]);
                string data = (block[i + 1] == 1 ? Latin1 : encoding).GetString(block, i + 5, Math.Min(length, block.Length - i - 5));
                if (block[i + 1] == 1 && block[i + 2] == 90 && data == Utf8) encoding = Encoding.UTF8;
                iptc.Add(new IptcTag(block[i + 1], block[i + 2], index, data));
                i += 5 + length;
            }
            return iptc;
        }

        internal static byte[] FromPhotoshopBlock(byte[] app13)
        {
            for (int i = PhotoshopHeader.Length; i + 12 <= app13.Length;)
            {
                int id = (app13[i + 4] << 8) + app13[i + 5];
                int nameLength = app13[i + 6];
                int sizeAt = i + 6 + nameLength + 1 + ((nameLength + 1) % 2);
                int size = (app13[sizeAt] << 24) + (app13[sizeAt + 1] << 16) + (app13[sizeAt + 2] << 8) + app13[sizeAt + 3];
                if (id == 0x0404) return JpegMarkerCollection.Sub(app13, sizeAt + 4, size);
                i = sizeAt + 4 + size + size % 2;
            }
            return null;
        }
    }

    public class IptcParser
    {
        /// <summary>
        /// The IPTC records of a JPEG or TIFF file; none for a file without them.
        /// </summary>
        public IptcCollection ParseFromImage(string file)
        {
            byte[] content = File.ReadAllBytes(file);
            byte[] block = null;
            if (RegisteredDecoders.TypeOf(content) == ImageType.Jpeg)
            {
                JpegMarker app13 = new JpegMarkerCollection(file).FirstOrDefault(m => m.Type == JpegMarkerTypes.Application13);
                if (app13 != null) block = IptcCollection.FromPhotoshopBlock(app13.Data);
            }
            else if (RegisteredDecoders.TypeOf(content) == ImageType.Tiff)
            {
                var reader = new TiffReader(content);
                TiffTag tag = reader.ReadDirectory(reader.FirstDirectory).FirstOrDefault(t => t.ID == (int)TiffTagID.IptcNaa);
                if (tag != null) block = reader.AsBytes(tag.Data);
            }
            return block == null ? new IptcCollection() : IptcCollection.Parse(block);
        }
    }

    public class XmpParser
    {
        /// <summary>
        /// The XMP packet of a JPEG or TIFF file, or null when it has none.
        /// </summary>
        public XmlDocument ParseFromImage(string file)
        {
            byte[] content = File.ReadAllBytes(file);
            byte[] packet = null;
            if (RegisteredDecoders.TypeOf(content) == ImageType.Jpeg)
            {
                JpegMarker app1 = new JpegMarkerCollection(file).FirstOrDefault(m => m.Type == JpegMarkerTypes.Application1Xmp
                    && JpegMarkerCollection.StartsWith(m.Data, JpegMarkerCollection.XmpHeader));
                if (app1 != null) packet = JpegMarkerCollection.Sub(app1.Data, JpegMarkerCollection.XmpHeader.Length, app1.Data.Length - JpegMarkerCollection.XmpHeader.Length);
            }
            else if (RegisteredDecoders.TypeOf(content) == ImageType.Tiff)
            {
                var reader = new TiffReader(content);
                TiffTag tag = reader.ReadDirectory(reader.FirstDirectory).FirstOrDefault(t => t.ID == (int)TiffTagID.Xmp);
                if (tag != null) packet = reader.AsBytes(tag.Data);
            }
            if (packet == null) return null;
            var document = new XmlDocument();
            document.LoadXml(Encoding.UTF8.GetString(packet).Trim('\0', ' ', '\uFEFF'));
            return document;
        }
    }

    public class ComTextCollection : List<string>
    {
    }
}
