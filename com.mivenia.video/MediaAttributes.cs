/*
 * Reads a media file's properties once, through NReco's FFProbe in the constructor, and answers
 * later queries by running XPath against the ffprobe XML result it keeps. Each value comes either
 * from the format element or from the stream element whose index attribute matches a given number.
 * Fixed tables pair ffprobe attribute names with display labels. GetMetadata turns them into a
 * padded, readable report with General, Video and Audio sections, while GetMetadataForDB maps a
 * subset of those labels to column-style names and emits name#value lines. Stream lookups use
 * FirstVideoIndex and FirstAudioIndex, which start at -1 and are set by callers.
 */
namespace com.mivenia.video {
  using com.mivenia.framework.common.logging;
  using NReco.VideoInfo;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Text;
  using System.Xml.XPath;

  public class MediaAttributes {
    private readonly MediaInfo _videoInfo;

    private static readonly ILog Logger = LogManager.GetLogger(typeof(MediaAttributes));
    /// <summary>
    /// Report and DB lines both cut values longer than 70 characters to this length, and report
    /// labels are padded to LengthLeftPart (40) so the colons line up.
    /// </summary>
    private const int LengthRightPart = 70;
    private const int LengthLeftPart = 40;
    public string FormatLongName;
    /// <summary>
    /// Each key is an attribute of the ffprobe format element; each value is the label printed in
    /// the report and also the key looked up in the DB name maps.
    /// </summary>
    private readonly Dictionary<string, string> _videoFormatAttr = new Dictionary<string, string>()
      {
        {"filename", "File Name"},
        {"format_name", "Format Name"},
        {"format_long_name", "Format/Info"},
        {"duration", "Duration"},
        {"size", "File Size (Bytes)"},
      };

    private readonly Dictionary<string, string> _videoStreamAttr = new Dictionary<string, string>()
      {
        {"codec_name", "Format"},
        {"codec_long_name", "Format/Info"},
        {"codec_time_base", "Codec Time Base"},
        {"width", "Width"},
        {"height", "Height"},
        {"sample_aspect_ratio", "Sample Aspect Ratio"},
        {"display_aspect_ratio", "Display Aspect Ratio"},
        {"avg_frame_rate", "Avg Frame Rate"},
        {"duration", "Duration"},
        {"bit_rate", "Bit Rate"},
        {"nb_frames", "Frame Count"},
      };

    /// <summary>
    /// Keyed by display label, not by ffprobe attribute, so a stream attribute reaches the DB
    /// output only if its label from _videoStreamAttr appears here; stream Duration is not listed,
    /// so the DB duration comes only from the format element.
    /// </summary>
    private static Dictionary<string, string> _mapVideoAttributeNamesForDB = new Dictionary<string, string>()
      {
        {"Format", "VideoFormat"}, 
        {"Width", "Width"}, 
        {"Height", "Height"}, 
        {"Display Aspect Ratio", "AspectRatio"}, 
        {"Frame Count", "FrameCount"}
      };

    private readonly Dictionary<string, string> _audioStreamAttr = new Dictionary<string, string>()
      {
        {"codec_name", "Format"},
        {"codec_long_name", "Format/Info"},
        {"codec_time_base", "Codec Time Base"},
        {"codec_tag_string", "Codec Tag String"},
        {"codec_tag", "Codec Tag"},
        {"sample_rate", "Sample Rate"},
        {"channels", "Channel(s)"},
        {"channel_layout", "Channel Layout"},
        {"duration", "Duration"},
        {"bit_rate", "Bit Rate"},
        {"max_bit_rate", "Max Bit Rate"},
        {"nb_frames", "Frame Count"},
      };

    private readonly Dictionary<string, string> _mapAudioAttributeNamesForDB = new Dictionary<string, string>()
      {
        {"Format", "AudioFormat"}, 
        {"Sample Rate", "SampleRate"}, 
        {"Channel(s)", "ChannelCount"}, 
        {"Channel Layout", "ChannelLayout"}
      };

    private readonly Dictionary<string, string> _mapGeneralAttributeNamesForDB = new Dictionary<string, string>()
      {
        {"Duration", "Duration"}, 
      };

    /// <summary>
    /// Stream index attributes to query; while one is -1, the matching first-stream getter returns
    /// an empty string without querying.
    /// </summary>
    public int FirstVideoIndex = -1;
    public int FirstAudioIndex = -1;

    /// <summary>
    /// Runs ffprobe at once, so if probing throws, construction fails with an ArgumentException
    /// carrying the file name and the original message, and no instance exists without a result.
    /// </summary>
    public MediaAttributes(string fileName) {
      using (LogManager.GetTracer(Logger)) {
        try {
          var ffProbe = new FFProbe();
          _videoInfo = ffProbe.GetMediaInfo(fileName);
          FormatLongName = _videoInfo.FormatLongName;
        } catch (Exception e) {
          string logMessage = String.Format("Problem mit Videodatei {0}: {1}", fileName, e.Message);
            Logger.Warn(logMessage);
            throw new ArgumentException(logMessage);
        }
      }
    }

    /// <summary>
    /// Selects the first node matching the XPath expression and reads one attribute from it with an
    /// empty namespace. A missing node gives an empty string, and GetAttribute also returns an
    /// empty string for an absent attribute, so callers never get null.
    /// </summary>
    public string GetAttributeValue(string singleNode, string attrName) {
      using (LogManager.GetTracer(Logger)) {
        XPathNavigator selectSingleNode = _videoInfo.Result.CreateNavigator().SelectSingleNode(singleNode);
        var value = String.Empty;
        if (selectSingleNode != null) {
          value = selectSingleNode.GetAttribute(attrName, String.Empty);
        }
        return value;
      }
    }

    public string GetAttributeValueFromFirstVideoStream(string attrName) {
      using (LogManager.GetTracer(Logger)) {
      return FirstVideoIndex > -1
        ? GetAttributeValue("//ffprobe/streams/stream[@index='" + FirstVideoIndex + "']", attrName)
        : string.Empty;
      }
    }

    public string GetAttributeValueFromFirstAudioStream(string attrName) {
      using (LogManager.GetTracer(Logger)) {
      return FirstAudioIndex > -1
        ? GetAttributeValue("//ffprobe/streams/stream[@index='" + FirstAudioIndex + "']", attrName)
        : string.Empty;
      }
    }

    public string GetFormatAttributeValue(string attrName) {
      using (LogManager.GetTracer(Logger)) {
        return GetAttributeValue("//ffprobe/format", attrName);
      }
    }

    /// <summary>
    /// The stream indexes are passed on unchecked, so with an index of -1 the Video or Audio
    /// section still lists every label, with empty values unless some stream carries that index.
    /// </summary>
    public string GetMetadata() {
      using (LogManager.GetTracer(Logger)) {
        StringBuilder sb = new StringBuilder();
        sb.Append("General" + Environment.NewLine);
        sb.Append(GetGeneralAttributes());
        sb.Append(Environment.NewLine);
        sb.Append("Video" + Environment.NewLine);
        sb.Append(GetStreamAttributes(_videoStreamAttr, FirstVideoIndex));
        sb.Append(Environment.NewLine);
        sb.Append("Audio" + Environment.NewLine);
        sb.Append(GetStreamAttributes(_audioStreamAttr, FirstAudioIndex));
        return sb.ToString();
      }
    }

    /// <summary>
    /// No headings or padding here: each line is name#value, with the general lines first, then the
    /// video lines, then the audio lines.
    /// </summary>
    public string GetMetadataForDB() {
      return GetGeneralAttributesForDB()
           + GetStreamAttributesForDB(_videoStreamAttr, FirstVideoIndex, true)
           + GetStreamAttributesForDB(_audioStreamAttr, FirstAudioIndex, false);
    }

    private string GetGeneralAttributes() {
      using (LogManager.GetTracer(Logger)) {
        var toReturn = string.Empty;
        foreach (var attr in _videoFormatAttr) {
          toReturn += FormatAttrLine(attr.Value, GetFormatAttributeValue(attr.Key));
        }
        // This line is added only when the format has a creation_time tag.
        var creationTime = _videoInfo.FormatTags.FirstOrDefault(tag => tag.Key == "creation_time");
        // FirstOrDefault yields a default pair whose Value is null when no tag matches, and this
        // check relies on that.
        toReturn += creationTime.Value != null ? FormatAttrLine("Creation Time", creationTime.Value) : String.Empty;
        return toReturn;
      }
    }

    private string GetStreamAttributes(Dictionary<string, string> items, int index) {
      using (LogManager.GetTracer(Logger)) {
        var toReturn = string.Empty;
        foreach (var item in items) {
          toReturn += FormatAttrLine(item.Value, GetAttributeValue("//ffprobe/streams/stream[@index='" + index + "']", item.Key));
        }
        return toReturn;
      }
    }

    /// <summary>
    /// Example: name "Width" and value "1920" give "Width" followed by 35 spaces, then ": 1920" and
    /// a newline.
    /// </summary>
    private string FormatAttrLine(string name, string val) {
      using (LogManager.GetTracer(Logger)) {
        return (String.Empty +
          name.PadRight(LengthLeftPart) + ": " + 
          (val.Length > LengthRightPart ? val.Substring(0, LengthRightPart) : val))
          + Environment.NewLine;
      }
    }

    private string GetGeneralAttributesForDB() {
      var toReturn = string.Empty;
      foreach (var attr in _videoFormatAttr) {
        // Only the Duration label is mapped, so this yields a single Duration line taken from the
        // format element.
        if (_mapGeneralAttributeNamesForDB.ContainsKey(attr.Value.Trim())) {
          toReturn += FormatAttrLineForDB(_mapGeneralAttributeNamesForDB[attr.Value.Trim()], 
            GetFormatAttributeValue(attr.Key));
        }
      }
      return toReturn;
    }

    /// <summary>
    /// isVideo picks which name map applies, and items must be the matching stream table, because
    /// labels such as Format occur in both the video and the audio table.
    /// </summary>
    private string GetStreamAttributesForDB(Dictionary<string, string> items, int index, bool isVideo) {
      var toReturn = string.Empty;
      foreach (var item in items) {
        if (isVideo) {
          if (_mapVideoAttributeNamesForDB.ContainsKey(item.Value.Trim())) {
            toReturn += FormatAttrLineForDB(_mapVideoAttributeNamesForDB[item.Value.Trim()],
              GetAttributeValue("//ffprobe/streams/stream[@index='" + index + "']", item.Key));
          }
        } else {
          if (_mapAudioAttributeNamesForDB.ContainsKey(item.Value.Trim())) {
            toReturn += FormatAttrLineForDB(_mapAudioAttributeNamesForDB[item.Value.Trim()],
              GetAttributeValue("//ffprobe/streams/stream[@index='" + index + "']", item.Key));
          }
        }
      }
      return toReturn;
    }

    /// <summary>
    /// Example: ("Width", "1920") becomes "Width#1920" plus a newline; values keep the same
    /// 70-character limit as the report.
    /// </summary>
    private string FormatAttrLineForDB(string name, string val) {
      return (String.Empty + 
        name.Trim() + "#" + 
        (val.Length > LengthRightPart ? val.Substring(0, LengthRightPart) : val))
        + Environment.NewLine;
    }
  }
}
