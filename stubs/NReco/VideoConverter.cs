// Replacement for the NReco.VideoConverter package, which is not served: the members the video
// code calls, running Debian's ffmpeg.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using NReco.VideoInfo;

namespace NReco.VideoConverter
{
    public class ConvertSettings
    {
        public string CustomInputArgs { get; set; }
        public string CustomOutputArgs { get; set; }
        public float? Seek { get; set; }
        public float? MaxDuration { get; set; }
        public int? VideoFrameRate { get; set; }
        public int? VideoFrameCount { get; set; }
    }

    public class ConvertProgressEventArgs : EventArgs
    {
        public ConvertProgressEventArgs(TimeSpan processed, TimeSpan totalDuration)
        {
            Processed = processed;
            TotalDuration = totalDuration;
        }

        public TimeSpan TotalDuration { get; private set; }
        public TimeSpan Processed { get; private set; }
    }

    public class FFMpegLogEventArgs : EventArgs
    {
        public FFMpegLogEventArgs(string data)
        {
            Data = data;
        }

        public string Data { get; private set; }
    }

    public class FFMpegException : Exception
    {
        public FFMpegException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// ffmpeg's exit code, or -1 when the conversion was aborted.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    public class FFMpegConverter
    {
        private static readonly Regex DurationRegex = new Regex(@"Duration:\s*(\d+:\d+:\d+(\.\d+)?)");
        private static readonly Regex TimeRegex = new Regex(@"time=\s*(\d+:\d+:\d+(\.\d+)?)");

        private Process _process;
        private bool _aborted;

        public event EventHandler<ConvertProgressEventArgs> ConvertProgress;
        public event EventHandler<FFMpegLogEventArgs> LogReceived;

        public void ConvertMedia(string inputFile, string inputFormat, string outputFile, string outputFormat, ConvertSettings settings)
        {
            Convert(inputFile, inputFormat, outputFile == "-" ? "-" : FFMpegProcess.Quote(outputFile), null, outputFormat, settings);
        }

        public void ConvertMedia(string inputFile, string inputFormat, Stream outputStream, string outputFormat, ConvertSettings settings)
        {
            Convert(inputFile, inputFormat, "-", outputStream, outputFormat, settings);
        }

        /// <summary>
        /// Writes one JPEG frame taken at frameTime seconds (the first frame without one).
        /// </summary>
        public void GetVideoThumbnail(string inputFile, Stream outputJpegStream, float? frameTime)
        {
            ConvertMedia(inputFile, null, outputJpegStream, "mjpeg", new ConvertSettings { Seek = frameTime, VideoFrameCount = 1 });
        }

        /// <summary>
        /// Stops the running conversion; it then throws FFMpegException with ErrorCode -1.
        /// </summary>
        public void Abort()
        {
            _aborted = true;
            var process = _process;
            try
            {
                if (process != null && !process.HasExited) process.Kill();
            }
            catch (InvalidOperationException)
            {
                // it has just ended by itself
            }
        }

        private void Convert(string inputFile, string inputFormat, string output, Stream outputStream, string outputFormat, ConvertSettings settings)
        {
            settings = settings ?? new ConvertSettings();
            var args = new StringBuilder("-y -nostdin");
            if (settings.Seek.HasValue) args.Append(" -ss " + Number(settings.Seek.Value));
            if (inputFormat != null) args.Append(" -f " + inputFormat);
            args.Append(" " + settings.CustomInputArgs + " -i " + FFMpegProcess.Quote(inputFile));
            if (settings.MaxDuration.HasValue) args.Append(" -t " + Number(settings.MaxDuration.Value));
            if (settings.VideoFrameRate.HasValue) args.Append(" -r " + settings.VideoFrameRate.Value);
            if (settings.VideoFrameCount.HasValue) args.Append(" -vframes " + settings.VideoFrameCount.Value);
            args.Append(" " + settings.CustomOutputArgs);
            if (outputFormat != null) args.Append(" -f " + outputFormat);
            args.Append(" " + output);

            var total = TimeSpan.Zero;
            if (settings.MaxDuration.HasValue) total = TimeSpan.FromSeconds(settings.MaxDuration.Value);
            _aborted = false;
            // This stub runs whatever "ffmpeg" the system path resolves to, unlike NReco, which by
            // default extracts its own bundled ffmpeg binary next to the application and runs
            // that.
            var result = FFMpegProcess.Run("ffmpeg", args.ToString(), outputStream, line =>
            {
                var logReceived = LogReceived;
                if (logReceived != null) logReceived(this, new FFMpegLogEventArgs(line));
                var duration = DurationRegex.Match(line);
                if (duration.Success && total == TimeSpan.Zero) total = Time(duration);
                var time = TimeRegex.Match(line);
                var progress = ConvertProgress;
                if (time.Success && progress != null) progress(this, new ConvertProgressEventArgs(Time(time), total));
            }, process => _process = process);
            _process = null;
            if (_aborted) throw new FFMpegException(-1, "Abbruch");
            if (result.ExitCode != 0) throw new FFMpegException(result.ExitCode, result.Message);
        }

        private static string Number(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static TimeSpan Time(Match match)
        {
            return TimeSpan.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
        }
    }
}
