/*
 * Runs elbeLio.exe under mono as a separate process on clips made with ffmpeg, and checks what
 * each batch operation leaves beside the video: the exit code, the rotated or converted video, and
 * marker files that share the video's name with the extensions .ok, .err or .jpg. ElbeLio builds
 * the command line and waits for the exit, Marker derives a marker's path, and CutAtOneSecond
 * makes a clip with a single hard cut. Each test works in its own folder. One test drives
 * VideoConverter directly rather than through a process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using com.mivenia.video;
using Xunit;

namespace com.mivenia.tests
{
    /// <summary>
    /// elbeLio's batch mode, run as the program: "video grepmode [silent] [operation]".
    /// </summary>
    public class ElbeLioBatchTests
    {
        /// <summary>
        /// The initializer runs for each test instance xUnit creates, so every test gets a fresh
        /// folder.
        /// </summary>
        private readonly string _folder = Clips.NewFolder();

        internal static int ElbeLio(string video, string options)
        {
            // The executable is looked up beside the test assembly.
            var elbeLio = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "elbeLio.exe");
            // The video path is quoted as one argument, while the options are appended unquoted so
            // that each word becomes its own argument.
            using (var run = Process.Start(new ProcessStartInfo("mono", "\"" + elbeLio + "\" \"" + video + "\" " + options) { UseShellExecute = false }))
            {
                // Fails the test if the process runs longer than 120000 ms, two minutes; the exit
                // code is read only after the process has ended.
                Assert.True(run.WaitForExit(120000));
                return run.ExitCode;
            }
        }

        private static string Marker(string video, string extension)
        {
            // For example, schnitt.mp4 with .ok gives schnitt.ok in the same folder.
            return Path.ChangeExtension(video, extension);
        }

        private string CutAtOneSecond()
        {
            var video = Path.Combine(_folder, "schnitt.mp4");
            // Concatenates one second of test pattern and one second of colour bars at 25 frames
            // per second, so the only cut falls at 1 s.
            Clips.Run("-y -v error -f lavfi -i testsrc=size=160x120:rate=25:duration=1 -f lavfi -i smptebars=size=160x120:rate=25:duration=1" +
                      " -filter_complex \"[0:v][1:v]concat=n=2:v=1[v]\" -map \"[v]\" \"" + video + "\"");
            return video;
        }

        [Fact]
        public void RotatesLeftInPlaceAndLeavesThumbnailAndOk()
        {
            var video = Clips.Make(_folder, "drehen.mkv");

            Assert.Equal(0, ElbeLio(video, "grepmode silent rotateleft"));

            // rotateleft turns the frames, so the width is expected to be 120; the file must also
            // end read-only, with a .jpg thumbnail and an .ok marker beside it.
            Assert.Equal("120", new MediaAttributes(video) { FirstVideoIndex = 0 }.GetAttributeValueFromFirstVideoStream("width"));
            Assert.True((File.GetAttributes(video) & FileAttributes.ReadOnly) != 0);
            Assert.True(File.Exists(Marker(video, ".jpg")));
            Assert.True(File.Exists(Marker(video, ".ok")));
        }

        [Fact]
        public void ExplodeListsItsStillsWithTheirPercentInTheOk()
        {
            var video = Clips.Make(_folder, "szenen.mp4");

            Assert.Equal(0, ElbeLio(video, "grepmode silent explode 4"));

            // Four stills split the clip into steps of 100/4, so the expected percents are 0, 25,
            // 50 and 75, one line per still.
            Assert.Equal(new[] { "szenen-scene-1.jpg|0", "szenen-scene-2.jpg|25", "szenen-scene-3.jpg|50", "szenen-scene-4.jpg|75" },
                File.ReadAllLines(Marker(video, ".ok")).Select(Path.GetFileName));
        }

        [Fact]
        public void ASilentExplodeAfterAFailedOneKeepsItsStills()
        {
            var converter = new VideoConverter { VideoFile = Clips.Make(_folder, "zweimal.mp4") };
            // The first run targets a folder that does not exist and must flag an error; the
            // second run, on the same converter, must still write both stills.
            converter.ExplodeDesPath = Path.Combine(_folder, "fehlt");
            converter.ExplodeSilent(2);
            Assert.True(converter.ErrorOccured);

            converter.ExplodeDesPath = _folder;
            converter.ExplodeSilent(2);
            Assert.Equal(2, Directory.GetFiles(_folder, "*.jpg").Length);
        }

        [Fact]
        public void SceneChangeDetectionTakesTheThresholdInPercent()
        {
            var video = CutAtOneSecond();

            // The threshold 30 is passed as a percent; the one cut at 1 s yields one still, listed
            // with its second.
            Assert.Equal(0, ElbeLio(video, "grepmode silent scenechangedetection 30"));
            Assert.Equal(new[] { "schnitt-scd00001.jpg|1" }, File.ReadAllLines(Marker(video, ".ok")).Select(Path.GetFileName));
        }

        [Fact]
        public void Convert4WebWritesThreeSizesAndEndsWithZero()
        {
            var video = Clips.Make(_folder, "web.avi");

            Assert.Equal(0, ElbeLio(video, "grepmode silent convert4web ultrafast"));

            // The _ori copy keeps the source width of 160, and _640 and _320 are the other two
            // sizes.
            Assert.Equal("160", new MediaAttributes(Path.Combine(_folder, "web_ori.mp4")) { FirstVideoIndex = 0 }.GetAttributeValueFromFirstVideoStream("width"));
            Assert.True(File.Exists(Path.Combine(_folder, "web_640.mp4")));
            Assert.True(File.Exists(Path.Combine(_folder, "web_320.mp4")));
            Assert.False(File.Exists(Marker(video, ".err")));
        }

        [Fact]
        public void AVisibleRunEndsByItselfAfterItsOperationWithOkOnly()
        {
            var video = Clips.Make(_folder, "sichtbar.mp4");

            // Without silent, the run must still end by itself with exit code 0.
            Assert.Equal(0, ElbeLio(video, "grepmode rotateright"));

            Assert.True(File.Exists(Marker(video, ".ok")));
            Assert.False(File.Exists(Marker(video, ".err")));
        }

        [Fact]
        public void AVideoThatCannotBeReadEndsWithOneAndNoOk()
        {
            var video = Path.Combine(_folder, "kaputt.mp4");
            // Plain text under a video's name, so the program cannot read it and must exit with 1.
            File.WriteAllText(video, "kein Video");

            Assert.Equal(1, ElbeLio(video, "grepmode silent"));
            Assert.False(File.Exists(Marker(video, ".ok")));
            Assert.False(File.Exists(Marker(video, ".jpg")));
        }
    }
}
