using System;
using System.Diagnostics;
using System.IO;
using Xunit;

// the tests share the console, the database and the registry
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace com.mivenia.tests
{
    /// <summary>
    /// Small clips made with ffmpeg in a fresh folder of their own.
    /// </summary>
    public static class Clips
    {
        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "mivenia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// A test picture at the given rate; with sound a sine tone as a second stream.
        /// </summary>
        public static string Make(string folder, string name, string rate = "25", double seconds = 2, bool sound = false)
        {
            var file = Path.Combine(folder, name);
            var audio = sound ? " -f lavfi -i sine=frequency=440 -shortest" : string.Empty;
            Run("-y -v error -f lavfi -i testsrc=size=160x120:rate=" + rate + audio + " -t " + seconds + " \"" + file + "\"");
            return file;
        }

        public static void Run(string arguments)
        {
            using (var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", arguments) { UseShellExecute = false }))
            {
                ffmpeg.WaitForExit();
                if (ffmpeg.ExitCode != 0) throw new InvalidOperationException("ffmpeg " + arguments);
            }
        }
    }
}
