/*
 * Drives a Gfx kernel window inside the test process and checks the files it writes, on pictures
 * drawn in a fresh temp folder. Request strings go through the kernel's private split and answer
 * methods by reflection, not through its server loop. Each test gets a new kernel and a deleted
 * settings key in the current user's registry with geodata checking on, and Dispose deletes the
 * key again and forgets open windows. The last test instead starts the kernel as its own process
 * and talks to it through its slot. The external tools exiftool and convert give pictures
 * metadata, or formats the drawing library cannot produce.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.mivenia.gfx.dialogs;
using com.mivenia.metadata;
using com.mivenia.stubs;
using Microsoft.Win32;
using Xunit;
using static com.mivenia.tests.ElbeLioJobsTests;

namespace com.mivenia.tests
{
    /// <summary>
    /// The requests of the Gfx kernel through its own dispatch, on pictures made here, and one
    /// request and the shutdown through the real slots.
    /// </summary>
    public class GfxKernelTests : IDisposable
    {
        /// <summary>
        /// The registry key the kernel reads its settings from; each test starts and ends with it
        /// deleted, so settings do not carry over between tests.
        /// </summary>
        private const string PicdbKey = @"Software\VB and VBA Program Settings\PictureDB\picdb";
        private readonly string _folder = Clips.NewFolder();
        private readonly DlgGfxMain _kernel;

        public GfxKernelTests()
        {
            // Passing false makes a missing key no error, so the first run works too.
            Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
            // Geodata checking on is the baseline: attribute answers then carry 0 where they carry
            // ? with it off.
            Setting("GeoDatenPruefen", "ja");
            _kernel = Kernel();
        }

        /// <summary>
        /// A kernel on the slot "test" that takes its requests through Request alone. Its server loop
        /// runs as long as the program does and would keep the test domain from unloading: it is
        /// not started when the window is shown, and a kernel that is shutting down stays hidden on
        /// an error.
        /// </summary>
        internal static DlgGfxMain Kernel()
        {
            var kernel = new DlgGfxMain("test");
            // Both private members are found by name; if one is renamed GetField returns null and
            // the test fails at this line.
            typeof(DlgGfxMain).GetField("_appIsShutDown", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(kernel, true);
            var worker = (BackgroundWorker)typeof(DlgGfxMain).GetField("_workerThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(kernel);
            // The delegate must be built on this same kernel and method, because -= only removes a
            // handler with an equal target and method; the worker is then left with no work to do.
            worker.DoWork -= (DoWorkEventHandler)Delegate.CreateDelegate(typeof(DoWorkEventHandler), kernel, "WorkerDoWork");
            return kernel;
        }

        public void Dispose()
        {
            _kernel.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
            ForgetWindows();
        }

        private static void Setting(string name, string value)
        {
            // CreateSubKey opens the key if it already exists, so several settings land in the
            // same key.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(PicdbKey)) key.SetValue(name, value);
        }

        private string Picture(string name, int width, int height, ImageFormat format)
        {
            string file = Path.Combine(_folder, name);
            // A grey picture with a red 10x10 square at the top left, which the rotate tests find
            // again by its pixel colour.
            using (var bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Gray);
                graphics.FillRectangle(Brushes.Red, 0, 0, 10, 10);
                bitmap.Save(file, format);
            }
            return file;
        }

        internal static void ExifTool(string arguments)
        {
            // exiftool is started directly from the PATH; -overwrite_original changes the file in
            // place without a backup copy, and the wait makes sure the file is complete before the
            // test reads it.
            using (var exiftool = Process.Start(new ProcessStartInfo("exiftool", "-q -overwrite_original " + arguments) { UseShellExecute = false }))
                exiftool.WaitForExit();
        }

        /// <summary>
        /// A request as the server loop hands it on: split by ServerCall, answered by Answer.
        /// </summary>
        internal static string Request(DlgGfxMain kernel, string request)
        {
            // ServerCall is static and returns its split arguments through an out parameter, which
            // reflection writes back into arguments[1].
            var arguments = new object[] { request, null };
            int code = (int)typeof(DlgGfxMain).GetMethod("ServerCall", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, arguments);
            var answer = new object[] { code, arguments[1], null };
            // Answer writes its reply text into answer[2]; its result 99 is turned into the text
            // Error, so tests can tell a refused request from the kernel's own ERROR# replies.
            int result = (int)typeof(DlgGfxMain).GetMethod("Answer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(kernel, answer);
            return result == 99 ? "Error" : (string)answer[2];
        }

        private string Request(string request)
        {
            return Request(_kernel, request);
        }

        private static Size SizeOf(string file)
        {
            // The image is disposed before returning, so the file is not held open for the next
            // request on it.
            using (var image = Image.FromFile(file)) return image.Size;
        }

        private static Color PixelOf(string file, int x, int y)
        {
            using (var image = new Bitmap(file)) return image.GetPixel(x, y);
        }

        [Fact]
        public void ZoomsKeepingTheExifDataAndFollowsTheScaleSettings()
        {
            string jpeg = Picture("a.jpg", 400, 300, ImageFormat.Jpeg);
            ExifTool("-Make=Canon -Orientation#=6 \"" + jpeg + "\"");
            // The picture is fitted into 200x200 keeping its aspect ratio: 400x300 scales by 0.5
            // to 200x150, and the Make tag survives the zoom.
            Assert.Equal("Zoom done", Request("zoom#" + jpeg + "#" + _folder + "/z.jpg#200#200#"));
            Assert.Equal(new Size(200, 150), SizeOf(_folder + "/z.jpg"));
            Assert.Equal("Canon", new ExifAnalyzer(_folder + "/z.jpg").GetTagByNameIgnoreCase("Make"));

            // skalformat overrides the output type, so the target named .png is written as t.tif;
            // 400x300 fitted into 100x100 gives 100x75.
            Setting("skalformat", "tif");
            Assert.Equal("Zoom done", Request("zoom#" + jpeg + "#" + _folder + "/t.png#100#100#"));
            Assert.Equal(new Size(100, 75), SizeOf(_folder + "/t.tif"));

            Setting("skalformat", "");
            // With skal_dpi on, the pixels are not resampled: the JPEG keeps its width of 400, and
            // the requested 300 ends up as its horizontal resolution.
            Setting("skal_dpi", "ja");
            Assert.Equal("Zoom done", Request("zoom#" + jpeg + "#" + _folder + "/d.jpg#300#300#"));
            using (var image = Image.FromFile(_folder + "/d.jpg"))
                Assert.Equal(new object[] { 400, 300f }, new object[] { image.Width, image.HorizontalResolution });
            // PNG stores resolution in pixels per metre, so the 150 that is read back is only
            // close and is rounded before comparing.
            Assert.Equal("Zoom done", Request("zoom#" + Picture("p.png", 40, 30, ImageFormat.Png) + "#" + _folder + "/d.png#150#150#"));
            using (var image = Image.FromFile(_folder + "/d.png"))
                Assert.Equal(150, Math.Round(image.HorizontalResolution));
        }

        [Fact]
        public void TellsTheAttributesOfAPictureAndOfAFileThatIsNone()
        {
            string png = Picture("b.png", 40, 30, ImageFormat.Png);
            // The third field reads 0 with geodata checking on and ? with it off; a text file is
            // answered with zeros rather than an error.
            Assert.Equal("40#30#0#2#", Request("getImageAttributes#" + png + "#"));
            Setting("GeoDatenPruefen", "nein");
            Assert.Equal("40#30#?#2#", Request("getImageAttributes#" + png + "#"));
            File.WriteAllText(_folder + "/x.txt", "kein Bild");
            Assert.Equal("0#0#?#0#", Request("getImageAttributes#" + _folder + "/x.txt#"));

            // The request answers width#height#last field and writes a copy fitted to 20: 40x30
            // becomes 20x15.
            Assert.Equal("40#30#2#", Request("getImageAttribsAndzoom#" + Picture("c.tif", 40, 30, ImageFormat.Tiff) + "#" + _folder + "/c.jpg#20#"));
            Assert.Equal(new Size(20, 15), SizeOf(_folder + "/c.jpg"));
        }

        [Fact]
        public void RotatesByQuarterAndFractionalAnglesAndFixesTheOrientationOfTheRotatedFile()
        {
            string jpeg = Picture("a.jpg", 40, 20, ImageFormat.Jpeg);
            ExifTool("-Orientation#=6 \"" + jpeg + "\"");
            // The source carries orientation 6, but the turn works on the stored pixels: 40x20
            // becomes 20x40, and the red top-left corner lands at the top right, around 15/3. The
            // copy has no orientation tag left, while the source keeps its own.
            Assert.Equal("FunctionCodeRotate done.", Request("rotate#" + jpeg + "#" + _folder + "/r.jpg#90#"));
            Assert.Equal(new Size(20, 40), SizeOf(_folder + "/r.jpg"));
            Assert.True(PixelOf(_folder + "/r.jpg", 15, 3).R > 200, "the red corner turned to the top right");
            Assert.Null(new ExifAnalyzer(_folder + "/r.jpg").GetTagByNameIgnoreCase("Orientation"));
            Assert.Equal("Rotate 90 CW", new ExifAnalyzer(jpeg).GetTagByNameIgnoreCase("Orientation"));

            string png = Picture("b.png", 200, 100, ImageFormat.Png);
            Request("rotate#" + png + "#" + _folder + "/r.png#180#");
            // A half turn moves the red corner to the bottom right of the 200x100 picture.
            Assert.True(PixelOf(_folder + "/r.png", 195, 95).R > 200);
            Request("rotate#" + png + "#" + _folder + "/f.png#30.5#");
            // A fractional angle grows the canvas to the bounding box: with cos 30.5° ≈ 0.862 and
            // sin ≈ 0.508, the width is 200·0.862+100·0.508 ≈ 223 and the height
            // 200·0.508+100·0.862 ≈ 188. A comma as decimal separator gives the same size.
            Assert.Equal(new Size(223, 188), SizeOf(_folder + "/f.png"));
            Request("rotate#" + png + "#" + _folder + "/g.png#30,5#");
            Assert.Equal(new Size(223, 188), SizeOf(_folder + "/g.png"));
        }

        [Fact]
        public void AnnotatesAtAGravityPositionOrAtPercentOfTheSize()
        {
            // The test needs this font file at this path, as found on a Linux system with DejaVu
            // fonts.
            string font = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
            string png = Picture("g.png", 250, 150, ImageFormat.Png);
            // white text on black, at 50 % of the width and height: its box starts at 125/75
            Assert.Equal("OK#", Request("annotate#" + png + "#" + _folder + "/p.png#Mitte#" + font + "#30#50#50#1#1#1#2#1##"));
            // Just outside the text box, at 123/73, the picture stays grey; just inside it, at
            // 126/76, the background is black.
            Assert.Equal(Color.Gray.ToArgb(), PixelOf(_folder + "/p.png", 123, 73).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), PixelOf(_folder + "/p.png", 126, 76).ToArgb());
            // gravity 9: bottom right, text as wide as half the picture
            Assert.Equal("OK#", Request("annotate#" + png + "#" + _folder + "/q.png#Ecke unten#" + font + "#50#0#0#0#0#0#1#9##"));
            // The text ends at the bottom-right corner, while at x=100 on the same row the picture
            // is still grey, left of the text.
            Assert.Equal(Color.White.ToArgb(), PixelOf(_folder + "/q.png", 248, 148).ToArgb());
            Assert.Equal(Color.Gray.ToArgb(), PixelOf(_folder + "/q.png", 100, 148).ToArgb());

            // a TIFF of ImageMagick, which libgdiplus cannot write back
            string tif = Path.Combine(_folder, "c.tif");
            // convert writes a 300x200 gradient TIFF; the annotated copy must still be written,
            // with white text at the bottom right and the blue of the gradient kept at the top
            // left.
            using (var convert = Process.Start("convert", "-size 300x200 gradient:blue-yellow \"" + tif + "\"")) convert.WaitForExit();
            Assert.Equal("OK#", Request("annotate#" + tif + "#" + _folder + "/c_text.tif#Urlaub 2020#" + font + "#50#0#0#1#0#0#1#9##"));
            Assert.Equal(Color.White.ToArgb(), PixelOf(_folder + "/c_text.tif", 298, 198).ToArgb());
            Assert.True(PixelOf(_folder + "/c_text.tif", 5, 5).B > 200, "the picture is kept");

            // an empty text
            Assert.Equal("OK#", Request("annotate#" + png + "#" + _folder + "/e.png##" + font + "#50#0#0#1#0#0#1#9##"));
        }

        [Fact]
        public void ConvertsTifAndRawFilesToJpegInTheTargetFolder()
        {
            string tif = Picture("s.tif", 300, 200, ImageFormat.Tiff);
            // The JPEG goes into the target folder under the source name with __ appended, so
            // s.tif becomes s__.jpg at full size.
            Assert.Equal("OK#", Request("convertTIF#" + tif + "#" + _folder + "#"));
            Assert.Equal(new Size(300, 200), SizeOf(_folder + "/s__.jpg"));
            // convertRAW writes to the same name, fitted into 100x100: 300x200 becomes 100x66,
            // since 66.7 is cut to 66.
            Assert.Equal("OK#", Request("convertRAW#" + tif + "#" + _folder + "#100#100#1#"));
            Assert.Equal(new Size(100, 66), SizeOf(_folder + "/s__.jpg"));
        }

        [Fact]
        public void AnswersErrorToUnknownFunctionsAndToMissingArguments()
        {
            // An unknown function and a zoom missing its second number both end in Answer's result
            // 99, shown as Error. A missing source or a target folder that does not exist reach
            // the kernel, which replies ERROR# with a text.
            Assert.Equal("Error", Request("drehen#a.jpg#"));
            Assert.Equal("Error", Request("zoom#a.jpg#b.jpg#100#"));
            Assert.StartsWith("ERROR#", Request("zoom#" + _folder + "/fehlt.jpg#" + _folder + "/b.jpg#100#100#"));
            // a picture that cannot be saved where it is asked for
            Assert.StartsWith("ERROR#", Request("zoom#" + Picture("a.jpg", 40, 30, ImageFormat.Jpeg) + "#" + _folder + "/fehlt/b.jpg#20#20#"));
        }

        private void Click(string handler, EventArgs e = null)
        {
            // Handlers are called with the kernel as sender, the way a control would call them;
            // EventArgs.Empty stands in when no particular arguments are needed.
            typeof(DlgGfxMain).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_kernel, new object[] { _kernel, e ?? EventArgs.Empty });
        }

        [Fact]
        public void WindowSwitchesTheFastModeOpensItsDialogsAndHidesInsteadOfClosing()
        {
            // The speed button switches geodata checking off in the registry, and the other button
            // switches it back on.
            Click("BtnSpeedClick");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PicdbKey)) Assert.Equal("nein", key.GetValue("GeoDatenPruefen"));
            Click("BtnNoSpeedClick");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(PicdbKey)) Assert.Equal("ja", key.GetValue("GeoDatenPruefen"));

            var opened = new System.Collections.Generic.List<string>();
            foreach (string handler in new[] { "BtnAboutClick", "TsDiagnoseClick", "OnToolbarButtonMessageboxClick" })
            {
                // The callback records the type of each dialog that opens and closes it, so the
                // loop can go on to the next handler.
                using (Answer(dialog => { opened.Add(dialog.GetType().Name); dialog.Close(); }))
                    Click(handler);
            }
            Assert.Equal(new[] { "DlgAbout", "DlgDiagnose", "XMessageBoxManager" }, opened);

            // Closing a shown kernel asks first; answering Ja cancels the close and hides the
            // window.
            _kernel.Show();
            var closing = new System.ComponentModel.CancelEventArgs();
            using (Answer("Ja"))
                Click("MiveniaGfxFormClosing", closing);
            Assert.True(closing.Cancel);
            Assert.False(_kernel.Visible);
        }

        [Fact]
        public void AnswersThroughTheSlotsAndEndsOnShutdownUnlessKeptAlive()
        {
            string png = Picture("b.png", 40, 30, ImageFormat.Png);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gfx.exe");
            // The kernel's slot shows up as a FIFO file under the temp folder, and the file
            // appearing is what the test waits for.
            string slot = Path.Combine(Path.GetTempPath(), "mailslot", "slottest", ".fifo");
            if (File.Exists(slot)) File.Delete(slot); // left by a kernel that was killed
            // The kernel runs under mono as its own process, with the slot name as its argument,
            // so its server loop does not live in the test domain.
            using (Process kernel = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" slottest") { UseShellExecute = false }))
            {
                try
                {
                    // Waits up to 30 seconds, 300 steps of 100 ms, for the slot to appear.
                    for (int wait = 0; wait < 300 && !File.Exists(slot); wait++) Thread.Sleep(100);
                    Assert.Equal("40#30#0#2#\n", SyroRixTests.ConsoleOutputOf(() => GfxClient.Main(new[] { "slottest", "getImageAttributes#" + png + "#" })).Replace("\r", ""));
                    // With KeepAlive on, a shutdown request leaves the process running; with it
                    // off, the same request ends it within ten seconds.
                    Setting("KeepAlive", "Ja");
                    GfxClient.Main(new[] { "slottest", "shutdown#", "2" });
                    Assert.False(kernel.HasExited);
                    Setting("KeepAlive", "nein");
                    GfxClient.Main(new[] { "slottest", "shutdown#", "2" });
                    Assert.True(kernel.WaitForExit(10000));
                }
                finally
                {
                    // Killing it here keeps a failed assertion from leaving a kernel running.
                    if (!kernel.HasExited) kernel.Kill();
                }
            }
        }
    }
}
