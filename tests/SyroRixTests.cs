/*
 * Runs the syroRix program in-process and checks what it prints or writes for generated clips: one
 * "key#value" line per metadata field in a fixed order, an output file that is created once and
 * never overwritten, help text for bad arguments, and the reader's own error for a file that is
 * not a video. The last test checks `VideoConverter` directly: its stream counts, frame count and
 * whether tracking is enabled.
 */
using System;
using System.IO;
using System.Reflection;
using com.mivenia.video;
using Xunit;

namespace com.mivenia.tests
{
    public class SyroRixTests
    {
        private static string RunSyroRix(params string[] args)
        {
            // `Main` is static and non-public, so it is found by reflection. The whole `args`
            // array is wrapped in a one-element object array so that `Invoke` passes it as
            // `Main`'s single string[] parameter rather than as separate arguments.
            var main = Assembly.Load("syroRix").GetType("MetaDataExtractor.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            return ConsoleOutputOf(() => main.Invoke(null, new object[] { args }));
        }

        /// <summary>
        /// What the program printed to the console while it ran.
        /// </summary>
        internal static string ConsoleOutputOf(Action run)
        {
            // Console output goes to a buffer for the length of `run`.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                run();
            }
            finally
            {
                // The original writer is restored in `finally`, so an exception from `run` still
                // propagates but later tests print to the real console again.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void PrintsTheMetadataLinesForTheDatabase()
        {
            var video = Clips.Make(Clips.NewFolder(), "urlaub.mp4", sound: true);

            // RemoveEmptyEntries drops the empty piece left after the trailing newline, so every
            // remaining entry is a metadata line.
            var lines = RunSyroRix(video).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            // Taking the text before '#' from each line checks both the set of keys and their
            // order, whatever their values are.
            Assert.Equal(new[] { "Duration", "VideoFormat", "Width", "Height", "AspectRatio", "FrameCount", "AudioFormat", "SampleRate", "ChannelCount", "ChannelLayout" },
                Array.ConvertAll(lines, l => l.Split('#')[0]));
            Assert.Contains("VideoFormat#h264", lines);
            Assert.Contains("Width#160", lines);
            Assert.Contains("FrameCount#50", lines);
            Assert.Contains("AudioFormat#aac", lines);
            Assert.Contains("ChannelCount#1", lines);
        }

        [Fact]
        public void WritesANewOutputFileButNeverOverwritesOne()
        {
            var folder = Clips.NewFolder();
            var video = Clips.Make(folder, "stumm.avi");
            var output = Path.Combine(folder, "meta.txt");

            // When an output path is given, nothing goes to the console. The clip made without
            // sound still gets an AudioFormat line, just with an empty value.
            Assert.Equal(string.Empty, RunSyroRix(video, output));
            Assert.Contains("AudioFormat#" + Environment.NewLine, File.ReadAllText(output));

            File.WriteAllText(output, "alt");
            // The second run is refused with a message, and the file keeps the content written
            // just before.
            Assert.Contains("Output File " + output + " already exists", RunSyroRix(video, output));
            Assert.Equal("alt", File.ReadAllText(output));
        }

        [Fact]
        public void ShowsTheHelpForAMissingVideoOrWrongArguments()
        {
            Assert.Contains("does not exist", RunSyroRix(Path.Combine(Clips.NewFolder(), "fehlt.mp4")));
            Assert.Contains("usage: syroRix.exe", RunSyroRix());
            Assert.Contains("usage: syroRix.exe", RunSyroRix("a", "b", "c"));
        }

        [Fact]
        public void AFileFfprobeCannotReadGivesItsMessage()
        {
            var folder = Clips.NewFolder();
            var broken = Path.Combine(folder, "kaputt.mp4");
            File.WriteAllText(broken, "kein Video");

            var output = RunSyroRix(broken);
            Assert.Contains("Invalid data", output);
            // No '#' anywhere means no metadata line was printed once reading failed.
            Assert.DoesNotContain("#", output);
        }

        [Fact]
        public void CountsStreamsAndFramesWithTheFrameRateFloored()
        {
            var folder = Clips.NewFolder();
            var converter = new VideoConverter();

            converter.VideoFile = Clips.Make(folder, "ntsc.mp4", rate: "30000/1001", sound: true);
            Assert.Equal(1, converter.VideoStreamCount);
            Assert.Equal(1, converter.AudioStreamCount);
            // 58 is 29 times two, so the count uses a rate floored to 29 frames per second rather
            // than 29.97 or 30.
            Assert.Equal(58, converter.CountFrames);
            Assert.True(converter.TrackingEnabled);

            // Setting `VideoFile` again on the same converter recomputes every count. An
            // audio-only file has no video stream, so it has no frames and tracking is disabled.
            converter.VideoFile = Clips.Make(folder, "ton.wav", sound: true);
            Assert.Equal(0, converter.VideoStreamCount);
            Assert.Equal(0, converter.CountFrames);
            Assert.False(converter.TrackingEnabled);
        }
    }
}
