/*
 * Sends metadata requests to an in-process Gfx kernel through GfxKernelTests.Request and checks
 * both its answers and the files it writes. exiftool gives the test pictures their tags, and
 * ExifAnalyzer reads tags back. Each test starts from a deleted settings key with geodata checking
 * on and a fresh kernel whose server loop is not running; Dispose deletes the key and forgets open
 * windows. Every picture is 60x40 teal with a red corner, so comparing pixels shows whether
 * writing metadata changed the image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using com.mivenia.gfx.dialogs;
using com.mivenia.metadata;
using Microsoft.Win32;
using Xunit;
using static com.mivenia.tests.ElbeLioJobsTests;
using static com.mivenia.tests.GfxKernelTests;

namespace com.mivenia.tests
{
    /// <summary>
    /// The metadata requests of the Gfx kernel through its own dispatch, on pictures given their
    /// metadata by exiftool, and read back with it.
    /// </summary>
    public class GfxMetadataTests : IDisposable
    {
        private const string PicdbKey = @"Software\VB and VBA Program Settings\PictureDB\picdb";
        /// <summary>
        /// The fields of a writeIPTC request that follow source and target, in the order the kernel
        /// reads them. The comma list becomes the keywords, and 01.05.2020 is stored as DateCreated
        /// 2020:05:01.
        /// </summary>
        private const string Fields = "Titel#Schreiber#Überschrift#Hinweis#Meer,Sand#Urlaub#Anna Muster#Fotografin#Credit#Quelle#Objekt#01.05.2020#Rom,Neapel#Latium#Italien#REF1#(c) Anna#3#";
        private readonly string _folder = Clips.NewFolder();
        private readonly DlgGfxMain _kernel;

        public GfxMetadataTests()
        {
            Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
            // Geodata checking on is the baseline; one test turns it off.
            Setting("ja");
            _kernel = GfxKernelTests.Kernel();
        }

        public void Dispose()
        {
            _kernel.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
            ForgetWindows();
        }

        private static void Setting(string geoDatenPruefen)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PicdbKey)) key.SetValue("GeoDatenPruefen", geoDatenPruefen);
        }

        private string Picture(string name, ImageFormat format, string metadata = null)
        {
            string file = Path.Combine(_folder, name);
            using (var bitmap = new Bitmap(60, 40))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Teal);
                graphics.FillRectangle(Brushes.Red, 0, 0, 10, 10);
                bitmap.Save(file, format);
            }
            // A picture given no metadata arguments stays as drawn; otherwise exiftool rewrites it
            // in place.
            if (metadata != null) ExifTool(metadata + " \"" + file + "\"");
            return file;
        }

        private string Request(string request)
        {
            return GfxKernelTests.Request(_kernel, request);
        }

        private static string Tag(string file, string name)
        {
            return new ExifAnalyzer(file).GetTagByNameIgnoreCase(name);
        }

        [Fact]
        public void ReadsTheExifDataFullyOrFastAndOfAPictureWithout()
        {
            string jpeg = Picture("a.jpg", ImageFormat.Jpeg, "-Make=Canon -Model=\"EOS 5D\" -EXIF:Flash#=1 -EXIF:ColorSpace#=1 -Orientation#=8 -DateTimeOriginal=\"2020:05:01 10:20:30\" " +
                                                               "-GPSLatitude=48.5 -GPSLatitudeRef=S -GPSLongitude=11.25 -GPSLongitudeRef=E -GPSAltitude=520 -GPSImgDirection=90");
            // Make and model come first, then yes/no fields, orientation 8 as L, and date and time
            // apart. Next come the geodata flag and the coordinates, where S makes the latitude
            // negative, so 48.5 S reads -48.500000, followed by altitude and direction.
            Assert.Equal("Canon#EOS 5D#JA#JA#######L#01.05.2020#10:20:30#1#-48.500000#11.250000#520#90#", Request("getEXIFData#" + jpeg + "#"));
            Setting("nein");
            // With geodata checking off, GPS values are not read: the flag is ?, coordinates read
            // 0.000000, and altitude and direction 0. getImageHasGPSData still answers 1.
            Assert.Equal("Canon#EOS 5D#JA#JA#######L#01.05.2020#10:20:30#?#0.000000#0.000000#0#0#", Request("getEXIFData#" + jpeg + "#"));
            Assert.Equal("1#", Request("getImageHasGPSData#" + jpeg + "#"));

            string png = Picture("b.png", ImageFormat.Png);
            // A PNG drawn here has no GPS tags and answers 0.
            Assert.Equal("0#", Request("getImageHasGPSData#" + png + "#"));
            // without EXIF the file's date stands for the capture date
            Assert.StartsWith("##NEIN#JA#######0#" + File.GetLastWriteTime(png).ToString("dd.MM.yyyy") + "#", Request("getEXIFData#" + png + "#"));
        }

        [Fact]
        public void ReadsIptcOrElseXmpInTheCharacterSetTheFileNames()
        {
            string iptc = Picture("i.jpg", ImageFormat.Jpeg, "-IPTC:CodedCharacterSet=UTF8 -IPTC:Caption-Abstract=Überfahrt -IPTC:Keywords=Meer -IPTC:Keywords=Sand " +
                                                              "-IPTC:By-line=\"Anna Muster\" -IPTC:City=Rom -IPTC:DateCreated=2020:05:01");
            // The answer always has eighteen separators. Keywords are joined by commas, the space
            // in the byline becomes a comma, DateCreated comes back with a midnight time, and
            // unset fields stay empty.
            Assert.Equal("Überfahrt####Meer,Sand##Anna,Muster#####01.05.2020 00:00:00#Rom######", Request("getIPTCData#" + iptc + "#"));
            string xmp = Picture("x.jpg", ImageFormat.Jpeg, "-XMP-dc:Description=\"Nur XMP\" -XMP-dc:Subject=Berg -XMP-dc:Subject=Tal -XMP-photoshop:City=Wien");
            // Without IPTC, the same fields are filled from XMP: description, subjects and city.
            Assert.Equal("Nur XMP####Berg,Tal########Wien######", Request("getIPTCData#" + xmp + "#"));
            Assert.Equal("##################", Request("getIPTCData#" + Picture("n.png", ImageFormat.Png) + "#"));
            // a little-endian TIFF, whose IPTC exiftool stores as LONG values
            Assert.Equal("Überfahrt####Meer##############", Request("getIPTCData#" + Picture("i.tif", ImageFormat.Tiff, "-IPTC:CodedCharacterSet=UTF8 -IPTC:Caption-Abstract=Überfahrt -IPTC:Keywords=Meer") + "#"));
        }

        [Fact]
        public void WritesIptcLosslesslyIntoJpegInPlaceIntoTiffAndNotIntoPng()
        {
            string jpeg = Picture("a.jpg", ImageFormat.Jpeg, "-Make=Canon -IPTC:Keywords=Alt");
            // Written into a copy: the new keywords replace the old one, the date is stored in
            // IPTC form, and other EXIF tags stay. A full pixel row compares equal, so the JPEG
            // image data was not encoded again.
            Assert.Equal("OK#", Request("writeIPTC#" + jpeg + "#" + _folder + "/b.jpg#" + Fields));
            Assert.Equal("Meer, Sand", Tag(_folder + "/b.jpg", "Keywords"));
            Assert.Equal("2020:05:01", Tag(_folder + "/b.jpg", "DateCreated"));
            Assert.Equal("Canon", Tag(_folder + "/b.jpg", "Make"));
            using (var before = new Bitmap(jpeg))
            using (var after = new Bitmap(_folder + "/b.jpg"))
                Assert.True(Enumerable.Range(0, 60).All(x => before.GetPixel(x, 20) == after.GetPixel(x, 20)));

            // Source and target are the same TIFF, so it is written in place. Its orientation 3
            // must not be applied to the pixels, which the copy taken beforehand checks at two
            // points.
            string tiff = Picture("t.tif", ImageFormat.Tiff, "-Orientation#=3");
            File.Copy(tiff, _folder + "/before.tif");
            Assert.Equal("OK#", Request("writeIPTC#" + tiff + "#" + tiff + "#" + Fields));
            Assert.Equal("Titel", Tag(tiff, "Caption-Abstract"));
            Assert.Equal("60x40", Tag(tiff, "ImageSize"));
            using (var before = new Bitmap(_folder + "/before.tif"))
            using (var after = new Bitmap(tiff))
                Assert.True(new[] { 5, 55 }.All(x => before.GetPixel(x, 5) == after.GetPixel(x, 5)), "the pixels stay as they are stored");

            // into another file, taking the place of the Photoshop block
            string photoshop = Picture("s.tif", ImageFormat.Tiff, "-Photoshop:CopyrightFlag=True");
            Assert.Equal("OK#", Request("writeIPTC#" + photoshop + "#" + _folder + "/u.tif#" + Fields));
            Assert.Equal("Titel", Tag(_folder + "/u.tif", "Caption-Abstract"));
            Assert.Null(Tag(_folder + "/u.tif", "CopyrightFlag"));
            Assert.Null(Tag(photoshop, "Caption-Abstract"));

            // A PNG is answered OK but receives no IPTC.
            Assert.Equal("OK#", Request("writeIPTC#" + Picture("p.png", ImageFormat.Png) + "#" + _folder + "/q.png#" + Fields));
            Assert.Null(Tag(_folder + "/q.png", "Caption-Abstract"));
        }

        [Fact]
        public void ShiftsTheExifTimesForwardsAndBackwards()
        {
            string jpeg = Picture("a.jpg", ImageFormat.Jpeg, "-DateTimeOriginal=\"2020:05:01 10:20:30\"");
            // The six numbers shift years, months, days, hours, minutes and seconds: 1 day and 2
            // hours move 2020:05:01 10:20:30 to 2020:05:02 12:20:30.
            Assert.Equal("OK#", Request("timeshiftExif#" + jpeg + "#0#0#1#2#0#0#"));
            Assert.Equal("2020:05:02 12:20:30", Tag(jpeg, "DateTimeOriginal"));
            // One year and 30 minutes back: 2020:05:02 12:20:30 becomes 2019:05:02 11:50:30.
            Assert.Equal("OK#", Request("timeshiftExif#" + jpeg + "#-1#0#0#0#-30#0#"));
            Assert.Equal("2019:05:02 11:50:30", Tag(jpeg, "DateTimeOriginal"));
            // each amount in its own direction
            Assert.Equal("OK#", Request("timeshiftExif#" + jpeg + "#0#0#1#-2#0#0#"));
            // One day forward and two hours back: 2019:05:02 11:50:30 becomes 2019:05:03 09:50:30.
            Assert.Equal("2019:05:03 09:50:30", Tag(jpeg, "DateTimeOriginal"));
        }

        [Fact]
        public void WindowListsTheTagsOfThePictureAndSetsTheCharacterSet()
        {
            string jpeg = Picture("a.jpg", ImageFormat.Jpeg, "-Make=Canon");
            // Asking for the attributes first makes this the picture whose tags the metadata
            // button then lists.
            Request("getImageAttributes#" + jpeg + "#");
            string[] tags = null;
            using (Answer(dialog =>
            {
                // Each list row becomes group#tag#value from its first three columns.
                tags = Controls<ListView>(dialog).Single().Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "#" + i.SubItems[1].Text + "#" + i.SubItems[2].Text).ToArray();
                dialog.Close();
            }))
            {
                typeof(DlgGfxMain).GetMethod("BtnShowMetadataClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_kernel, new object[] { _kernel, EventArgs.Empty });
                // Messages are pumped for up to about a second, 50 rounds of 20 ms, until the
                // callback has filled the tags.
                for (int i = 0; i < 50 && tags == null; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            }
            Assert.Contains("EXIF#Make#Canon", tags);
            Assert.DoesNotContain(tags, t => t.StartsWith("ExifTool#"));
            _kernel.Show();
            Assert.True(ElbeLioWindowTests.Field<PictureBox>(_kernel, "btnShowMetadata").Visible);

            var charset = ElbeLioWindowTests.Field<ComboBox>(_kernel, "comboCharset");
            // Choosing a set in the combo box moves the analyzer's static index to that set's
            // position in CharacterSets. Latin is chosen again because the index is static and
            // would carry over into other tests.
            charset.SelectedItem = "Cyrillic";
            Assert.Equal(Array.IndexOf(ExifAnalyzer.CharacterSets.ToArray(), "Cyrillic"), ExifAnalyzer.CurrentCharacterSetIndex);
            charset.SelectedItem = "Latin";
            _kernel.Hide();
        }
    }
}
