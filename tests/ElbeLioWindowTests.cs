/*
 * Checks the video window and the framework dialogs in-process: stepping and seeking through
 * frames, opening a video from the program's entry point and from a file drop, the list of
 * suppressed messages and its manager, the registry settings, and a batch run given one combined
 * argument. Field and Press reach private fields and the private key handler by reflection, and
 * ElbeLioJobsTests shares them. The tests that open DlgVideoconverterMain call ForgetWindows
 * afterwards, so the window's static event subscriptions do not outlive it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.transfer.tools;
using com.mivenia.video.dialogs;
using Xunit;

namespace com.mivenia.tests
{
    /// <summary>
    /// The video window and the framework windows it opens, under Xvfb.
    /// </summary>
    public class ElbeLioWindowTests
    {
        /// <summary>
        /// The same key as in ElbeLioJobsTests; the settings test clears it before and after.
        /// </summary>
        private const string PicdbKey = @"Software\VB and VBA Program Settings\PictureDB\picdb";

        internal static T Field<T>(object form, string name)
        {
            // Reads a private instance field by name; a misspelled name makes GetField return
            // null, and the call throws.
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        internal static void Press(Form form, Keys key)
        {
            // Calls the window's key handler directly, as a key press would, then pumps messages
            // so the step is shown.
            form.GetType().GetMethod("FormMainKeyDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(form, new object[] { form, new KeyEventArgs(key) });
            Application.DoEvents();
        }

        [Fact]
        public void OpensTheVideoGivenAndStepsThroughItsFrames()
        {
            var video = Clips.Make(Clips.NewFolder(), "urlaub.mp4", seconds: 3);
            using (var window = new DlgVideoconverterMain(video))
            {
                window.Show();
                Application.DoEvents();
                var time = Field<Label>(window, "labelCurrentTime");
                var status = Field<ToolStripStatusLabel>(window, "_sbFilm");
                // The film status shows the file name and the length in whole seconds.
                Assert.Equal("urlaub.mp4 - 3 Sek", status.Text);
                Assert.NotNull(Field<PictureBox>(window, "pictureBoxPreview").Image);

                Press(window, Keys.End);
                // End jumps to 3 s, while Next and Prior step one 40 ms frame forward and back.
                Assert.Equal("00:00:03:000", time.Text);
                Press(window, Keys.Home);
                Assert.Equal("00:00:00:000", time.Text);
                Press(window, Keys.Next);
                Assert.Equal("00:00:00:040", time.Text);
                Press(window, Keys.Prior);
                Assert.Equal("00:00:00:000", time.Text);

                var slider = Field<SelectionRangeSlider>(window, "_trackBar");
                // The seek is triggered by calling TrackBarMouseUp after the value is set; half of
                // the 3 s clip is expected to show 00:00:01:480.
                slider.Value = slider.Maximum / 2;
                window.GetType().GetMethod("TrackBarMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(window, new object[] { slider, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                Assert.Equal("00:00:01:480", time.Text);
                window.Close();
            }
            // Called after the window is disposed, since its subscriptions to static events
            // remain.
            ElbeLioJobsTests.ForgetWindows();
            Assert.False(File.Exists(Path.ChangeExtension(video, ".err")));
        }

        [Fact]
        public void TheProgramOpensAVideoWhosePathHasASpace()
        {
            var video = Clips.Make(Clips.NewFolder(), "mein urlaub.mp4");
            string status = null;
            // Armed before Main opens the window; the timer finds the window, reads its film
            // status and closes it.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var window = Application.OpenForms.OfType<DlgVideoconverterMain>().FirstOrDefault();
                if (window == null) return;
                timer.Dispose();
                status = Field<ToolStripStatusLabel>(window, "_sbFilm").Text;
                window.Close();
            };
            timer.Start();
            typeof(DlgVideoconverterMain).Assembly.GetType("com.mivenia.video.main.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new[] { video } });
            ElbeLioJobsTests.ForgetWindows();
            Assert.Equal("mein urlaub.mp4 - 2 Sek", status);
        }

        [Fact]
        public void AVideoDroppedOnTheEmptyWindowOpens()
        {
            var video = Clips.Make(Clips.NewFolder(), "abgelegt.mp4");
            using (var window = new DlgVideoconverterMain())
            {
                window.Show();
                Application.DoEvents();
                // A file drop carries an array of paths in the FileDrop format.
                var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { video }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                window.GetType().GetMethod("FormMainDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window, new object[] { window, drop });

                Assert.Equal("abgelegt.mp4 - 2 Sek", Field<ToolStripStatusLabel>(window, "_sbFilm").Text);
                window.Close();
            }
            ElbeLioJobsTests.ForgetWindows();
        }

        [Fact]
        public void ASuppressedMessageAnswersWithoutShowingUntilTheManagerShowsItAgain()
        {
            var file = Path.Combine(Clips.NewFolder(), "elbeLioSuppressedMessages");
            // One suppressed question, with its stored answer No.
            File.WriteAllText(file, "<messages><message caption=\"Schneiden\" result=\"No\">Fortfahren?</message></messages>");
            var count = -1;
            // Records every count the message box reports.
            XMessageBox.CountChangedHandler counted = c => count = c;
            XMessageBox.CountChanged += counted;
            try
            {
                XMessageBox.LoadSuppressedMessages(file);
                Assert.Equal(1, count);

                // were it shown, it would be answered Yes
                using (ElbeLioJobsTests.Answer("Ja"))
                {
                    // The last argument, true, allows suppression, so the stored No comes back
                    // without a dialog; leaving the using block disarms the Yes click so it cannot
                    // act on the manager window later.
                    Assert.Equal(DialogResult.No, XMessageBox.Show(null, "Fortfahren?", "Schneiden", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true));
                }

                // Storing and then loading again must keep the one message.
                XMessageBox.StoreSuppressedMessages(file);
                XMessageBox.LoadSuppressedMessages(file);
                Assert.Equal(1, count);

                using (var manager = new XMessageBoxManager())
                {
                    manager.Show();
                    var list = manager.Controls.OfType<CheckedListBox>().Single();
                    // Each entry shows the caption, the text and the stored answer.
                    Assert.Equal("Schneiden: Fortfahren? (No)", list.Items[0].ToString());
                    list.SetItemChecked(0, true);
                    manager.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>()
                        .Single(b => b.Text == "Wieder anzeigen").PerformClick();
                    // Showing the checked message again removes it from the list and brings the
                    // count down to 0.
                    Assert.Equal(0, list.Items.Count);
                }
                Assert.Equal(0, count);
            }
            finally
            {
                // Unsubscribes, then reloads from a path in a new folder that nothing writes, so
                // this message does not stay suppressed for later tests.
                XMessageBox.CountChanged -= counted;
                XMessageBox.LoadSuppressedMessages(Path.Combine(Clips.NewFolder(), "keine"));
            }
        }

        [Fact]
        public void SettingsFallBackToTheirDefaultsAndTheDialogStoresThemAsText()
        {
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
            // With the key gone, each reader returns the default it is given, and a missing string
            // reads as null.
            Assert.Equal(4, RegistryAccessor.HKCUReadInt(PicdbKey, "SchnellvorlaufFaktor", 4));
            Assert.True(RegistryAccessor.HKCUReadBool(PicdbKey, "ShouldExplode", true));
            Assert.Null(RegistryAccessor.HKCUReadString(PicdbKey, "Sonderformat_mp4"));

            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(PicdbKey))
            {
                // Text where a number is expected falls back to the default 4, while Falsch reads
                // as false rather than the default true, and a DWORD of 1 reads as true.
                key.SetValue("SchnellvorlaufFaktor", "keine Zahl");
                key.SetValue("ShouldExplode", "Falsch");
                key.SetValue("IgnoreAutorotate", 1);
            }
            Assert.Equal(4, RegistryAccessor.HKCUReadInt(PicdbKey, "SchnellvorlaufFaktor", 4));
            Assert.False(RegistryAccessor.HKCUReadBool(PicdbKey, "ShouldExplode", true));
            Assert.True(RegistryAccessor.HKCUReadBool(PicdbKey, "IgnoreAutorotate", false));

            using (var properties = new DlgProperties())
            {
                properties.Show();
                var fields = properties.Controls.OfType<TableLayoutPanel>().Single().Controls;
                // The first numeric field is expected to hold the scene-still count, so 12 is read
                // back from AnzahlSzenenbilder.
                fields.OfType<NumericUpDown>().First().Value = 12;
                fields.OfType<FlowLayoutPanel>().SelectMany(p => p.Controls.OfType<Button>()).Single(b => b.Text == "OK").PerformClick();
            }
            Assert.Equal(12, RegistryAccessor.HKCUReadInt(PicdbKey, "AnzahlSzenenbilder", 10));
            Assert.False(RegistryAccessor.HKCUReadBool(PicdbKey, "ShouldExplode", true));
            // After the dialog has saved, IgnoreAutorotate is stored as the text True instead of
            // the number 1.
            Assert.Equal("True", RegistryAccessor.HKCUReadString(PicdbKey, "IgnoreAutorotate"));
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
        }

        [Fact]
        public void ASingleArgumentIsSplitIntoTheVideoAndItsOptions()
        {
            var video = Clips.Make(Clips.NewFolder(), "clip.mp4");

            // the video and its options in one quoted argument
            Assert.Equal(0, ElbeLioBatchTests.ElbeLio(video + " grepmode silent", string.Empty));
            // A thumbnail and an .ok marker with no .err show that the path was split off from
            // grepmode silent; options is empty, so the command line only gains a trailing space.
            Assert.True(File.Exists(Path.ChangeExtension(video, ".jpg")));
            Assert.True(File.Exists(Path.ChangeExtension(video, ".ok")));
            Assert.False(File.Exists(Path.ChangeExtension(video, ".err")));
        }
    }
}
