using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace com.mivenia.metadata
{
    /// <summary>
    /// One tag of a picture: its group (EXIF, IPTC, XMP, File, ...), name and value as text.
    /// </summary>
    public class ExifTagItem
    {
        public string Group { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// All tags of a picture, read by exiftool; IPTC text without a declared character set is read
    /// in the character set chosen.
    /// </summary>
    public class ExifAnalyzer : IEnumerable<ExifTagItem>
    {
        /// <summary>
        /// These names are passed as they stand to exiftool's "-charset iptc=" option. The stored
        /// choice is an index into this array, and the default index 1 selects "Latin".
        /// </summary>
        private static readonly string[] Sets = { "UTF8", "Latin", "Latin2", "Cyrillic", "Greek", "Turkish", "Hebrew", "Arabic", "Baltic", "Vietnam", "Thai", "MacRoman" };
        /// <summary>
        /// This setting is static, so it is shared by all analyzers. It only affects analyzers
        /// constructed after SetCharacterSet.
        /// </summary>
        private static int s_characterSet = 1;
        /// <summary>
        /// Matches one line of "exiftool -G -s" output. For example, "[File] FileSize : 12 kB"
        /// gives group "File", name "FileSize" and value "12 kB". Lines that do not match, such as
        /// blank lines, are dropped.
        /// </summary>
        private static readonly Regex Line = new Regex(@"^\[(?<group>[^\]]+)\]\s+(?<name>\S+)\s*: (?<value>.*)$");
        private readonly string _file;
        private readonly List<ExifTagItem> _tags = new List<ExifTagItem>();

        /// <summary>
        /// Runs exiftool once, so all tags are read here. If exiftool exits with a code other than
        /// 0, the constructor throws InvalidOperationException.
        /// </summary>
        public ExifAnalyzer(string file)
        {
            _file = file;
            // -G prints the group in brackets, -s prints short tag names, and -a keeps tags that
            // occur more than once. -c %.6f prints coordinates as decimal degrees with six places.
            // The quotes keep a path with spaces as one argument.
            foreach (string line in ExifTool("-G -s -a -c %.6f -charset iptc=" + Sets[s_characterSet] + " \"" + file + "\"").Split('\n'))
            {
                // exiftool output may end lines with "\r\n", and the regex anchors at "$" before
                // the trailing "\r" only if it is trimmed.
                Match match = Line.Match(line.TrimEnd('\r'));
                if (match.Success)
                    _tags.Add(new ExifTagItem { Group = match.Groups["group"].Value, Name = match.Groups["name"].Value, Value = match.Groups["value"].Value });
            }
        }

        public static IEnumerable<string> CharacterSets { get { return Sets; } }
        public static int CurrentCharacterSetIndex { get { return s_characterSet; } }

        public static void SetCharacterSet(string characterSet)
        {
            int index = Array.IndexOf(Sets, characterSet);
            // A name not in the list leaves the current choice unchanged.
            if (index >= 0) s_characterSet = index;
        }

        public bool HasExifData { get { return _tags.Any(t => t.Group == "EXIF"); } }
        public bool HasGpsData { get { return GetTagByNameIgnoreCase("GPSLatitude") != null; } }
        public string DateTimeOriginal { get { return GetTagByNameIgnoreCase("DateTimeOriginal"); } }
        public string GPSLatitudeAsString { get; private set; }
        public string GPSLongitudeAsString { get; private set; }
        public string GPSAltitudeAsString { get; private set; }
        public string GPSImgDirectionAsString { get; private set; }

        public string GetTagByNameIgnoreCase(string name)
        {
            // The first tag of that name wins. Because -a keeps duplicates from several groups,
            // this is the one exiftool printed first.
            ExifTagItem tag = _tags.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
            return tag == null ? null : tag.Value;
        }

        public string GetTagByNameAndSectionIgnoreCase(string name, string section)
        {
            ExifTagItem tag = _tags.FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)
                                                        && string.Equals(t.Group, section, StringComparison.OrdinalIgnoreCase));
            return tag == null ? null : tag.Value;
        }

        /// <summary>
        /// Latitude and longitude in signed decimal degrees, the altitude in metres and the
        /// direction in degrees; false without a position.
        /// </summary>
        public bool GetGPSData()
        {
            // Only GPSLatitude is checked. When false is returned, the four GPS properties keep
            // the values from an earlier call.
            if (!HasGpsData) return false;
            GPSLatitudeAsString = Degrees(GetTagByNameIgnoreCase("GPSLatitude"), GetTagByNameIgnoreCase("GPSLatitudeRef"));
            GPSLongitudeAsString = Degrees(GetTagByNameIgnoreCase("GPSLongitude"), GetTagByNameIgnoreCase("GPSLongitudeRef"));
            GPSAltitudeAsString = Number(GetTagByNameIgnoreCase("GPSAltitude"), GetTagByNameIgnoreCase("GPSAltitudeRef"));
            GPSImgDirectionAsString = Number(GetTagByNameIgnoreCase("GPSImgDirection"), null);
            return true;
        }

        private static string Degrees(string value, string reference)
        {
            // Only the text before the first space is kept. A reference starting with "S" or "W"
            // makes the value negative.
            string number = value.Split(' ')[0];
            return reference != null && (reference.StartsWith("S") || reference.StartsWith("W")) ? "-" + number : number;
        }

        private static string Number(string value, string reference)
        {
            // A missing tag gives an empty string, not null.
            if (value == null) return "";
            string number = value.Split(' ')[0];
            // For example, altitude "12.5 m" with reference "Below Sea Level" gives "-12.5".
            return reference != null && reference.StartsWith("Below") ? "-" + number : number;
        }

        /// <summary>
        /// Shifts the dates and times of the picture in its file by the amounts given; negative
        /// amounts shift back, the others forward.
        /// </summary>
        public void TimeShift(int years, int months, int days, int hours, int minutes, int seconds)
        {
            int[] amounts = { years, months, days, hours, minutes, seconds };
            // exiftool takes one direction for a whole shift, so the two directions are two shifts
            foreach (int sign in new[] { 1, -1 }.Where(sign => amounts.Any(a => a * sign > 0)))
            {
                // Each direction only gets the amounts that point that way. For example, days 1
                // and hours -2 give "0:0:1 0:0:0" with "+=", then "0:0:0 2:0:0" with "-=". If
                // every amount is zero, exiftool is not run.
                string shift = string.Format(CultureInfo.InvariantCulture, "{0}:{1}:{2} {3}:{4}:{5}", amounts.Select(a => Math.Max(a * sign, 0)).Cast<object>().ToArray());
                // -overwrite_original replaces the file without keeping a backup copy. AllDates
                // covers DateTimeOriginal, CreateDate and ModifyDate.
                ExifTool("-overwrite_original \"-AllDates" + (sign > 0 ? "+=" : "-=") + shift + "\" \"" + _file + "\"");
            }
        }

        private static string ExifTool(string arguments)
        {
            // Only the program name is given, so exiftool must be found on the PATH. Output is
            // decoded as UTF-8 to match the -charset handling.
            var start = new ProcessStartInfo("exiftool", arguments)
            {
                UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, StandardOutputEncoding = Encoding.UTF8
            };
            using (Process exiftool = Process.Start(start))
            {
                string output = exiftool.StandardOutput.ReadToEnd();
                string error = exiftool.StandardError.ReadToEnd();
                exiftool.WaitForExit();
                // Any exit code other than 0 becomes an exception carrying exiftool's error text.
                if (exiftool.ExitCode != 0) throw new InvalidOperationException("exiftool: " + error.Trim());
                return output;
            }
        }

        public IEnumerator<ExifTagItem> GetEnumerator() { return _tags.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
