/*
 * Drives the video editing window in-process. Each test opens DlgVideoconverterMain on a clip,
 * calls a private click or key handler through reflection, answers the confirmation dialog that
 * handler opens, waits for the operation to finish, then checks the resulting file with
 * MediaAttributes or the window's status text. Answer has to be armed before the Click that opens
 * a dialog, because a modal dialog keeps the handler call from returning until it closes, and the
 * armed timer ticks inside that dialog's message loop. The settings key of the current user is
 * cleared before and after every test, and Dispose also clears the static event subscribers the
 * window leaves behind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.video;
using com.mivenia.video.dialogs;
using Microsoft.Win32;
using Xunit;

namespace com.mivenia.tests
{
    /// <summary>
    /// The editing jobs of the video window, each started from its handler as a click would, with
    /// its question answered by a click on the answer, on clips made with ffmpeg.
    /// </summary>
    public class ElbeLioJobsTests : IDisposable
    {
        /// <summary>
        /// Every setting the window reads is stored under this current-user key; tests write to it
        /// through Setting.
        /// </summary>
        private const string PicdbKey = @"Software\VB and VBA Program Settings\PictureDB\picdb";
        private readonly string _folder = Clips.NewFolder();
        /// <summary>
        /// Set by Open and disposed in Dispose, so a failing test still closes its window.
        /// </summary>
        private DlgVideoconverterMain _window;

        public ElbeLioJobsTests()
        {
            // The false argument makes a missing key no error, so each test starts from the
            // default settings.
            Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
        }

        public void Dispose()
        {
            if (_window != null && !_window.IsDisposed) _window.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(PicdbKey, false);
            ForgetWindows();
        }

        /// <summary>
        /// A window stays subscribed to the static events of logging and message boxes, as a
        /// program has only the one; a test process has many, and drops those of the closed ones.
        /// </summary>
        internal static void ForgetWindows()
        {
            // Setting the static delegate fields of these events to null drops every subscriber at
            // once, including any from windows that are still open.
            foreach (var handler in new[]
            {
                typeof(LogManager).GetField("HealthChanged", BindingFlags.Static | BindingFlags.NonPublic),
                typeof(LogManager).GetField("TraceEnabledChanged", BindingFlags.Static | BindingFlags.NonPublic),
                typeof(XMessageBox).GetField("CountChanged", BindingFlags.Static | BindingFlags.NonPublic),
                typeof(XMessageBox).GetField("LinkClicked", BindingFlags.Static | BindingFlags.NonPublic)
            })
            {
                handler.SetValue(null, null);
            }
        }

        private void Open(string video)
        {
            _window = new DlgVideoconverterMain(video);
            _window.Show();
            // Lets the window handle its pending load and paint messages before the test reads its
            // fields.
            Application.DoEvents();
        }

        private void Click(string handler)
        {
            // The handler gets the window as sender and empty event args, as a button click would
            // pass them, and runs synchronously on the test thread.
            typeof(DlgVideoconverterMain).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(_window, new object[] { _window, EventArgs.Empty });
            Application.DoEvents();
        }

        private void Press(Keys keys, int times = 1)
        {
            for (var i = 0; i < times; i++)
            {
                ElbeLioWindowTests.Press(_window, keys);
            }
        }

        private T Field<T>(string name)
        {
            return ElbeLioWindowTests.Field<T>(_window, name);
        }

        private string Time
        {
            // The label reads hours, minutes, seconds and milliseconds, as in 00:00:00:040.
            get { return Field<Label>("labelCurrentTime").Text; }
        }

        private string Status
        {
            get { return Field<ToolStripStatusLabel>("_sbMode").Text; }
        }

        /// <summary>
        /// The next dialog that opens gets this done to it, for instance a click on its answer.
        /// </summary>
        private static void Mouse(Control control, string handler, int x)
        {
            // Calls the control's protected OnMouseDown or OnMouseMove directly with a left-button
            // event at x and at y 5, with no real input involved.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, 5, 0) });
        }

        internal static IDisposable Answer(Action<Form> answer)
        {
            // Forms open at this moment are excluded, so only a form that opens later counts as
            // the dialog.
            var main = Application.OpenForms.Cast<Form>().ToList();
            // A Windows Forms timer ticks on the UI thread, and only while messages are pumped,
            // either by DoEvents or by a modal dialog's own loop.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !main.Contains(f) && f.Visible);
                if (dialog == null) return;
                // Disposed before the answer runs, so it acts on one dialog only, even if the
                // answer opens another.
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
            // Returned so that a caller can disarm it with using when no dialog should appear.
            return timer;
        }

        internal static IDisposable Answer(string button)
        {
            // Single throws when the dialog has no button with that exact text, or more than one.
            return Answer(dialog => Controls<Button>(dialog).Single(b => b.Text == button).PerformClick());
        }

        internal static IEnumerable<T> Controls<T>(Control parent)
        {
            // Searches depth-first: each matching child is yielded before its own descendants; the
            // cast through object is needed because T is unconstrained.
            foreach (Control child in parent.Controls)
            {
                if (child is T) yield return (T)(object)child;
                foreach (var grandChild in Controls<T>(child)) yield return grandChild;
            }
        }

        /// <summary>
        /// Until the window allows operations again, that is until the running one has ended.
        /// </summary>
        private void WaitForOperation()
        {
            // Fails at once if the flag is already true, which would mean the operation never
            // started or had ended before this check.
            Assert.False(Field<bool>("_operationsAllowed"), "no operation started");
            WaitFor(() => Field<bool>("_operationsAllowed"));
        }

        private void WaitFor(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            // Polls every 20 ms while pumping messages, and gives up after 60 seconds.
            while (!done() && watch.Elapsed < TimeSpan.FromSeconds(60))
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Evaluates the condition once more, so a success just at the deadline still passes;
            // on failure, the status text shows where the window stopped.
            Assert.True(done(), "Status: " + Status);
        }

        private static MediaAttributes Probe(string video)
        {
            // Reads the attributes of stream 0 as the first video stream.
            return new MediaAttributes(video) { FirstVideoIndex = 0 };
        }

        private static double Seconds(string video)
        {
            // Invariant culture keeps the dot in a value such as 2.000000 as the decimal
            // separator; a German culture would read it as a group separator.
            return double.Parse(Probe(video).GetFormatAttributeValue("duration"), System.Globalization.CultureInfo.InvariantCulture);
        }

        private static void Setting(string name, string value)
        {
            // CreateSubKey opens the key or creates it, and the value is written as a string.
            using (var key = Registry.CurrentUser.CreateSubKey(PicdbKey))
            {
                key.SetValue(name, value);
            }
        }

        private static bool ReadOnly(string file)
        {
            return (File.GetAttributes(file) & FileAttributes.ReadOnly) != 0;
        }

        [Fact]
        public void RotatingRightReplacesTheVideoWithAReadOnlyTurnedCopy()
        {
            var video = Clips.Make(_folder, "drehen.mp4");
            Open(video);

            // Armed before the click, since the confirmation opens inside the handler.
            Answer("Ja");
            Click("BtnRotateRightClick");
            WaitForOperation();
            Assert.True(ReadOnly(video));

            Assert.Equal("120", Probe(video).GetAttributeValueFromFirstVideoStream("width"));
            // No numbered copy may remain beside the video once it has been replaced.
            Assert.False(File.Exists(Path.Combine(_folder, "drehen-1.mp4")));
        }

        [Fact]
        public void RotatingAVideoWithoutBitRateWorksToo()
        {
            var video = Clips.Make(_folder, "drehen.mkv");
            Open(video);

            Answer("Ja");
            Click("BtnRotateLeftClick");
            WaitForOperation();
            Assert.True(ReadOnly(video));

            Assert.Equal("160", Probe(video).GetAttributeValueFromFirstVideoStream("height"));
        }

        [Fact]
        public void SplittingWritesTwoPartsBesideTheVideo()
        {
            var video = Clips.Make(_folder, "teilen.mp4");
            Open(video);
            // Each Next steps one frame of 40 ms, so 20 presses put the split point at 0.8 s, and
            // the parts of the 2 s clip are expected at 0.8 s and 1.2 s.
            Press(Keys.Next, 20);

            Answer("Ja");
            Click("ButtonSplitClick");
            WaitForOperation();
            Assert.StartsWith("Film wurde geteilt", Status);

            // The last argument, 1, compares both values rounded to one decimal place.
            Assert.Equal(0.8, Seconds(Path.Combine(_folder, "teilen-1.mp4")), 1);
            Assert.Equal(1.2, Seconds(Path.Combine(_folder, "teilen-2.mp4")), 1);
        }

        [Fact]
        public void TrimmingTheStartKeepsTheRestInPlaceOfTheVideo()
        {
            var video = Clips.Make(_folder, "schneiden.mp4");
            Open(video);
            // 25 frames of 40 ms put the new start at 1.0 s, leaving 1.0 s of the clip.
            Press(Keys.Next, 25);

            // This click opens no dialog, so the answer is armed only for the cut that follows.
            Click("AnfangAbschneidenToolStripMenuItemClick");
            Answer("Ja");
            Click("SchneidenToolStripMenuItemClick");
            WaitForOperation();
            Assert.True(ReadOnly(video));

            Assert.Equal(1.0, Seconds(video), 1);
        }

        [Fact]
        public void TrimmingStartAndEndKeepsTheRangeChosenOnTheSlider()
        {
            var video = Clips.Make(_folder, "mitte.mp4", seconds: 4);
            Open(video);
            var slider = Field<SelectionRangeSlider>("_trackBar");

            Click("AnfangUndEndeAbschneidenToolStripMenuItemClick");
            // On the 4 s clip the kept range runs from 1 s to 3 s, so 2.0 s are expected to
            // remain.
            slider.SelectedMinimum = slider.Maximum / 4;
            slider.SelectedMaximum = slider.Maximum * 3 / 4;
            // a click nearer the value than the selection takes the nearer end, a drag stops it at the other
            Mouse(slider, "OnMouseDown", slider.Width / 10);
            // Integer arithmetic maps the pixel to a value: with a width of 200 and a maximum of
            // 100, x = 20 gives 20 * 100 / 200 = 10.
            Assert.Equal(slider.Width / 10 * slider.Maximum / slider.Width, slider.SelectedMinimum);
            Assert.Equal(slider.Maximum * 3 / 4, slider.SelectedMaximum);
            // Dragging past the selected maximum must leave the minimum stopped at that maximum.
            Mouse(slider, "OnMouseMove", slider.Width * 9 / 10);
            Assert.Equal(slider.Maximum * 3 / 4, slider.SelectedMinimum);
            // Restores the quarter so that the cut runs on the planned range.
            slider.SelectedMinimum = slider.Maximum / 4;
            Answer("Ja");
            Click("SchneidenToolStripMenuItemClick");
            WaitForOperation();
            Assert.True(ReadOnly(video));

            Assert.Equal(2.0, Seconds(video), 1);
        }

        [Fact]
        public void SceneStillsGoToTheFolderOfTheSettings()
        {
            var stills = Clips.NewFolder();
            // The folder and a count of 3 are set before the window opens, and exactly three
            // stills are expected there.
            Setting("VerzeichnisSzenenbilder", stills);
            Setting("AnzahlSzenenbilder", "3");
            Open(Clips.Make(_folder, "szenen.mp4"));

            Answer("Ja");
            Click("BtnExplodeClick");
            WaitForOperation();
            Assert.StartsWith("Zum Film", Status);

            Assert.Equal(3, Directory.GetFiles(stills, "szenen-scene-*.jpg").Length);
        }

        [Fact]
        public void SceneChangeStillsAreTakenAtTheCuts()
        {
            var stills = Clips.NewFolder();
            Setting("VerzeichnisSzenenbilder", stills);
            // With ShouldExplode off, the same button is expected to take stills at scene changes,
            // using the threshold 30.
            Setting("ShouldExplode", "False");
            Setting("SchwellwertSzenenwechselbilder", "30");
            var video = Path.Combine(_folder, "schnitt.mp4");
            // One second of test pattern followed by one of colour bars gives a single cut at 1 s.
            Clips.Run("-y -v error -f lavfi -i testsrc=size=160x120:rate=25:duration=1 -f lavfi -i smptebars=size=160x120:rate=25:duration=1" +
                      " -filter_complex \"[0:v][1:v]concat=n=2:v=1[v]\" -map \"[v]\" \"" + video + "\"");
            Open(video);

            Answer("Ja");
            Click("BtnExplodeClick");
            WaitForOperation();
            Assert.StartsWith("Zum Film", Status);

            Assert.Equal(new[] { "schnitt-scd00001.jpg" }, Directory.GetFiles(stills).Select(Path.GetFileName));

            // a second run numbers its stills anew
            File.Delete(Directory.GetFiles(stills).Single());
            Answer("Ja");
            Click("BtnExplodeClick");
            WaitForOperation();
            Assert.Equal("Zum Film schnitt.mp4 wurden erfolgreich 1 Szenenbilder erstellt.", Status);
            Assert.Equal(new[] { "schnitt-scd00001.jpg" }, Directory.GetFiles(stills).Select(Path.GetFileName));
        }

        [Fact]
        public void TheMetadataViewShowsTheStreamsAndTheCreationTime()
        {
            var video = Path.Combine(_folder, "datum.mp4");
            Clips.Run("-y -v error -f lavfi -i testsrc=size=160x120:rate=25 -t 1 -metadata creation_time=2019-07-01T10:00:00Z \"" + video + "\"");
            Open(video);
            var report = string.Empty;

            // The dialog's only text box is read before it is closed; Click returns only after the
            // modal dialog has closed, so report is filled when checked.
            Answer(dialog =>
            {
                report = Controls<TextBox>(dialog).Single().Text;
                dialog.Close();
            });
            Click("BtnInfoClick");

            Assert.Contains("Creation Time                           : 2019-07-01T10:00:00", report);
            Assert.Contains("Width                                   : 160", report);
        }

        [Fact]
        public void CancellingARunningRotationKeepsTheVideo()
        {
            var video = Path.Combine(_folder, "lang.mp4");
            // Thirty seconds at 1280x720 keep the rotation running long enough to be cancelled.
            Clips.Run("-y -v error -f lavfi -i testsrc=size=1280x720:rate=25 -t 30 -c:v libx264 -preset ultrafast \"" + video + "\"");
            Open(video);

            Answer("Ja");
            Click("BtnRotateRightClick");
            // Armed after the first click has returned with the rotation under way, so this answer
            // confirms the cancel question.
            Answer("Ja");
            Click("TsCancelThreadClick");
            WaitForOperation();
            Assert.Equal("Abbruch ohne Operation.", Status);

            // Not read-only and still 1280 wide, so the video was left untouched.
            Assert.False(ReadOnly(video));
            Assert.Equal("1280", Probe(video).GetAttributeValueFromFirstVideoStream("width"));
        }

        [Fact]
        public void GoToSceneJumpsToThePercentChosen()
        {
            Open(Clips.Make(_folder, "springen.mp4", seconds: 4));

            Answer(dialog =>
            {
                // Half of the 4 s clip, which the test expects to show as 00:00:01:960.
                Controls<TrackBar>(dialog).Single().Value = 50;
                Controls<Button>(dialog).Single(b => b.Text == "OK").PerformClick();
            });
            Click("GoToSceneToolStripMenuItemClick");

            Assert.Equal("00:00:01:960", Time);
        }

        [Fact]
        public void PlayingStartsThePlayerOfTheSettingsWithTheVideo()
        {
            var video = Clips.Make(_folder, "spielen im urlaub.mp4");
            var played = Path.Combine(_folder, "gespielt.txt");
            var player = Path.Combine(_folder, "player.sh");
            // The script writes its first argument to gespielt.txt, so the test can see the path
            // the player received; the space in the video name checks that the path arrives as one
            // argument.
            File.WriteAllText(player, "#!/bin/sh\necho \"$1\" > " + played + "\n");
            Process.Start("chmod", "+x " + player).WaitForExit();
            Setting("Sonderformat_MP4", player);
            Open(video);

            Click("AbspielenToolStripMenuItemClick");
            WaitFor(() => File.Exists(played) && File.ReadAllText(played).Trim() == video);
        }

        [Fact]
        public void FastPlayRunsUntilPausedAndThenStepsOneFrameAgain()
        {
            Open(Clips.Make(_folder, "schnell.mp4", seconds: 4));

            Answer("Ja");
            Click("FastPlayToolStripMenuItemClick");
            // Waits until fast play has moved the position off the start.
            WaitFor(() => Time != "00:00:00:000");
            Click("ButtonPauseClick");
            var paused = Time;
            // The pause must hold: after 300 ms and a message pump, the time must not have
            // changed.
            Thread.Sleep(300);
            Application.DoEvents();
            Assert.Equal(paused, Time);

            // Home returns to the start, and one Next steps a single 40 ms frame.
            Press(Keys.Home);
            Press(Keys.Next);
            Assert.Equal("00:00:00:040", Time);
        }

        [Fact]
        public void SavingAStillWritesTheFrameIntoTheFolderChosenBefore()
        {
            var stills = Clips.NewFolder();
            Open(Clips.Make(_folder, "bild.mp4"));
            // These private fields mark an image as saved before and give its folder, so Ctrl+S is
            // expected to write there; no Answer is armed, so any dialog would block the test.
            typeof(DlgVideoconverterMain).GetField("_imageSaved", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_window, true);
            typeof(DlgVideoconverterMain).GetField("_currentSaveAsDirectory", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_window, stills);

            Press(Keys.Next, 5);
            Press(Keys.Control | Keys.S);

            var still = Directory.GetFiles(stills).Single();
            Assert.StartsWith("bild-", Path.GetFileName(still));
            Assert.Contains("Thumbnail " + still + " wurde erstellt.", Status);
        }
    }
}
