// Replacement for the NReco.VideoInfo package, which is not served: the members the video code
// calls, reading Debian's ffprobe (-print_format xml -show_format -show_streams).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.XPath;

namespace NReco.VideoInfo
{
    public class FFProbe
    {
        public MediaInfo GetMediaInfo(string inputFile)
        {
            var output = new MemoryStream();
            var error = FFMpegProcess.Run("ffprobe",
                "-v error -print_format xml -show_format -show_streams " + FFMpegProcess.Quote(inputFile), output, null);
            if (error.ExitCode != 0)
            {
                throw new Exception(error.Message);
            }
            output.Position = 0;
            return new MediaInfo(new XPathDocument(output));
        }
    }

    public class MediaInfo
    {
        public MediaInfo(XPathDocument result)
        {
            Result = result;
            var navigator = result.CreateNavigator();
            var format = navigator.SelectSingleNode("/ffprobe/format");
            FormatLongName = format == null ? null : format.GetAttribute("format_long_name", string.Empty);
            Duration = TimeSpan.FromSeconds(ParseFloat(format == null ? null : format.GetAttribute("duration", string.Empty)));
            FormatTags = navigator.Select("/ffprobe/format/tag").Cast<XPathNavigator>()
                .Select(t => new KeyValuePair<string, string>(t.GetAttribute("key", string.Empty), t.GetAttribute("value", string.Empty)))
                .ToArray();
            Streams = navigator.Select("/ffprobe/streams/stream").Cast<XPathNavigator>()
                .Select(s => new StreamInfo
                {
                    Index = s.GetAttribute("index", string.Empty),
                    CodecType = s.GetAttribute("codec_type", string.Empty),
                    CodecName = s.GetAttribute("codec_name", string.Empty),
                    CodecLongName = s.GetAttribute("codec_long_name", string.Empty),
                    FrameRate = ParseRate(s.GetAttribute("r_frame_rate", string.Empty))
                })
                .ToArray();
        }

        public XPathDocument Result { get; private set; }
        public TimeSpan Duration { get; private set; }
        public string FormatLongName { get; private set; }
        public KeyValuePair<string, string>[] FormatTags { get; private set; }
        public StreamInfo[] Streams { get; private set; }

        /// <summary>
        /// A rate such as "30000/1001"; 0 when it is missing or its divisor is 0.
        /// </summary>
        private static float ParseRate(string rate)
        {
            var parts = (rate ?? string.Empty).Split('/');
            var divisor = parts.Length == 2 ? ParseFloat(parts[1]) : 1;
            return divisor == 0 ? 0 : (float)(ParseFloat(parts[0]) / divisor);
        }

        private static double ParseFloat(string value)
        {
            double result;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public class StreamInfo
        {
            public string Index { get; set; }
            public string CodecType { get; set; }
            public string CodecName { get; set; }
            public string CodecLongName { get; set; }
            public float FrameRate { get; set; }
        }
    }
}
