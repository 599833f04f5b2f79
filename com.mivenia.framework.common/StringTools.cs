/*
 * Static string helpers: a structural e-mail check, a date-and-time text for filters, a filename
 * cleaner, a chain of character replacements, a format call that never throws, and a tolerant
 * text-to-date conversion. All nine methods run their body inside a disposable tracer from
 * LogManager.GetTracer, built on one shared static Logger. The replacement helpers build on each
 * other: EntferneUmlauteUndSonderzeichenUndNewlines calls EntferneUmlaute and then
 * EntferneSonderzeichen, and each step writes its own info entry. UmwandelnZuDatum first tries the
 * framework parser with de-DE and then en-US, and only then splits the text by hand, returning
 * null instead of throwing.
 */
using System;
using System.Globalization;
using com.mivenia.framework.common.logging;

namespace com.mivenia.framework.common
{
    /// <summary>
    /// Holds only static members; nothing in it keeps per-call state apart from the shared Logger.
    /// </summary>
    public class StringTools
    {
        /// <summary>
        /// Created once when the type is initialised and shared by every method for tracing,
        /// warnings and info entries.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof (StringTools));

        /// <summary>
        /// Returns true only when each nested test passes. Every failing test writes exactly one
        /// warning and falls through to the final false. Null or empty input returns false without
        /// any warning.
        /// </summary>
        public static bool CheckEmailAddress(string address)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (!string.IsNullOrEmpty(address))
                {
                    if (address.Contains("@"))
                    {
                        // After the Contains check the split yields at least two elements, so
                        // index 1 always exists. Both the local part and the domain part must be
                        // non-empty, so an address that starts or ends with '@' is rejected here.
                        var adrsplit = address.Split('@');
                        if ((adrsplit[0].Length > 0) && (adrsplit[1].Length > 0))
                        {
                            var domain = adrsplit[1];
                            if (domain.Contains("."))
                            {
                                // Only the first label and the last label are tested. The first
                                // must be non-empty and the last must have at least 2 characters,
                                // so a domain such as ".de" fails on its empty first label. Labels
                                // in between are not examined.
                                var domsplit = domain.Split('.');
                                var topLevel = domsplit[domsplit.Length - 1];
                                if ((domsplit[0].Length > 0) && (topLevel.Length > 1))
                                {
                                    // Allows a top level domain of up to 4 characters, although the
                                    // warning text mentions 3.
                                    if (topLevel.Length <= 4)
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        Logger.Warn("Emailaddress check failed: top level domain length needs to be <=3");
                                    }
                                }
                                else
                                {
                                    Logger.Warn("Emailaddress check failed: domain is wrong");
                                }

                            }
                            else
                            {
                                Logger.Warn("Emailaddress check failed: address does not conatain '.'");
                            }
                        }
                        else
                        {
                            Logger.Warn("Emailaddress check failed: '@' at wrong position");
                        }
                    }
                    else
                    {
                        Logger.Warn("Emailaddress check failed: address does not contain '@'");
                    }
                }

                // Shared exit for all failing branches and for null or empty input.
                return false;
            }
        }

        /// <summary>
        /// Hours and minutes are not zero-padded, so 9:05 renders as "9:5"; the date part follows
        /// the current culture.
        /// </summary>
        public static string ToFilterDateTimeString(DateTime dt)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Hour is on the 24-hour clock, so 2:07 pm renders as "14:7" after the culture's
                // short date.
                return dt.ToShortDateString() + " " + dt.Hour + ":" + dt.Minute;
            }
        }

        /// <summary>
        /// Each character that is a problem in paths is replaced by '_'. The dot goes too, so the
        /// extension must be added after the call.
        /// </summary>
        public static string UmwandlungFuerDateisystem(string filename)
        {
            // filename must not be null, because Replace is called on it with no check.
            using (LogManager.GetTracer(Logger))
            {
                // Each Replace returns a new string. The collapse of "__" must stay last, because
                // the earlier steps create the underscores. Trace: "a - b" becomes "a_-_b", then
                // "a___b", and the single collapse pass leaves "a__b".
                var result = filename.Replace(' ', '_');
                result = result.Replace('!', '_');
                result = result.Replace(':', '_');
                result = result.Replace('\\', '_');
                result = result.Replace('/', '_');
                result = result.Replace('?', '_');
                result = result.Replace('~', '_');
                result = result.Replace('+', '_');
                result = result.Replace('>', '_');
                result = result.Replace('<', '_');
                result = result.Replace('|', '_');
                result = result.Replace('.', '_');
                result = result.Replace('-', '_');
                result = result.Replace("\"", "_");
                result = result.Replace("\r", "_");
                result = result.Replace("\n", "_");
                result = result.Replace('´', '_');
                result = result.Replace('`', '_');
                result = result.Replace('\'', '_');
                // A single pass only: "___" becomes "__", so longer runs of underscores can
                // remain.
                result = result.Replace("__", "_");
                // One info entry per call, with the input and the converted name.
                Logger.InfoFormat("Filename {0} was converted to {1}", filename, result);
                return result;
            }
        }

        /// <summary>
        /// Steps run in a fixed order: newline sequence, then EntferneUmlaute, then
        /// EntferneSonderzeichen. Each of the two nested calls logs on its own, so one call writes
        /// three info entries. Null input yields "" and is still logged.
        /// </summary>
        public static string EntferneUmlauteUndSonderzeichenUndNewlines(string msg)
        {
            using (LogManager.GetTracer(Logger))
            {
                var result = "";
                if (msg != null)
                {
                    // Only the Environment.NewLine sequence becomes a literal backslash-n; a lone
                    // "\n" or "\r" passes through unchanged.
                    result = msg.Replace(Environment.NewLine, "\\n");
                    result = EntferneUmlaute(result);
                    result = EntferneSonderzeichen(result);
                }
                Logger.InfoFormat("String {0} was converted to {1}", msg, result);
                return result;
            }
        }

        /// <summary>
        /// Same chain as above without the umlaut step, so ä and the others pass through unchanged
        /// while ß still becomes "ss".
        /// </summary>
        public static string EntferneSonderzeichenUndNewlines(string msg)
        {
            using (LogManager.GetTracer(Logger))
            {
                var result = "";
                if (msg != null)
                {
                    result = msg.Replace(Environment.NewLine, "\\n");
                    result = EntferneSonderzeichen(result);
                }
                Logger.InfoFormat("String {0} was converted to {1}", msg, result);
                return result;
            }
        }

        /// <summary>
        /// Null gives an empty string, never null. Only ä, Ä, ö, Ö, ü and Ü are rewritten here; ß
        /// is handled by EntferneSonderzeichen.
        /// </summary>
        public static string EntferneUmlaute(string msg)
        {
            using (LogManager.GetTracer(Logger))
            {
                var result = "";
                if (msg != null)
                {
                    // Non-breaking spaces are removed entirely, not turned into ordinary spaces.
                    result = msg.Replace("\u00A0", "");
                    result = result.Replace("\u00A0", "");
                    // Trace: "Größe" becomes "Groeße" here, and only after EntferneSonderzeichen
                    // does it become "Groesse".
                    result = result.Replace("ä", "ae");
                    result = result.Replace("Ä", "Ae");
                    result = result.Replace("ö", "oe");
                    result = result.Replace("Ö", "Oe");
                    result = result.Replace("Ü", "Ue");
                    result = result.Replace("ü", "ue");
                }
                Logger.InfoFormat("String {0} was converted to {1}", msg, result);
                return result;
            }
        }

        /// <summary>
        /// Removes non-breaking spaces and turns ß into "ss"; every other character passes through,
        /// and null gives "".
        /// </summary>
        public static string EntferneSonderzeichen(string msg)
        {
            using (LogManager.GetTracer(Logger))
            {
                var result = "";
                if (msg != null)
                {
                    result = msg.Replace("\u00A0", "");
                    result = result.Replace("\u00A0", "");
                    result = result.Replace("ß", "ss");
                }
                Logger.InfoFormat("String {0} was converted to {1}", msg, result);
                return result;
            }
        }

        /// <summary>
        /// Never throws: an empty format or a format exception becomes an error text in the result,
        /// so callers must not treat the result as valid output.
        /// </summary>
        public static string formatArguments(string format, params object[] parameters)
        {
            using (LogManager.GetTracer(Logger))
            {
                string result;
                // A null format and an empty format both produce the same error text.
                if (String.IsNullOrEmpty(format))
                {
                    result = "Error: formatArguments(string format, params object[] parameters): --> format is null or empty!";
                }
                else
                {
                    try
                    {
                        // String.Format throws a FormatException, for example when "{1}" is used
                        // with only one argument; the catch below turns its message into the
                        // returned text.
                        result = String.Format(format, parameters);
                    }
                    catch (Exception e)
                    {
                        result = "Error: formatArguments(string format, params object[] parameters): --> throws " + e.Message;
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Expects at least 10 date characters, optionally followed by one separator and an
        /// 8-character time starting at index 11, as in "31.12.2004 13:45:00".
        /// </summary>
        public static DateTime? UmwandelnZuDatum(string datumAlsStringIn)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Stays at DateTime.MinValue unless a conversion path assigns it; the range check
                // at the end treats that value as failure.
                var result = DateTime.MinValue;

                if (!string.IsNullOrEmpty(datumAlsStringIn))
                {
                    // Anything shorter than the 10-character date part is rejected at once with a
                    // warning.
                    if (datumAlsStringIn.Length < 10)
                    {
                        Logger.Warn("Das angegebene Datum ist nicht korrekt (weniger als 10 Zeigen): " + datumAlsStringIn);
                        return null;
                    }

                    //Datumsteil
                    var strDate = datumAlsStringIn.Substring(0, 10);

                    //Zeitteil
                    var strTime = "00:00:00";
                    // Tells the manual fallback whether a time was cut from the input; when false,
                    // hour, minute and second stay 0.
                    var boolFoundTime = false;
                    // Shorter inputs get time 00:00:00; any characters between positions 10 and 18
                    // are ignored.
                    if (datumAlsStringIn.Length >= 19)
                    {
                        // The character at index 10 is skipped without being checked. Trace:
                        // "2004-03-15T08:30:00" gives the date "2004-03-15" and the time
                        // "08:30:00", and the 'T' is ignored.
                        strTime = datumAlsStringIn.Substring(11, 8);
                        boolFoundTime = true;
                    }

                    var boolConvertedDateSuccessful = false;

                    //Wenn ein Datum vorhanden ist, aber kein Zeitteil, dann muss der Zeitteil wieder angehängt werden.

                    #region Probiere zuerst mit Deutschem Zeitformat direkt zu konvertieren

                    try
                    {
                        // German order is tried first, so "01/02/2004" reads as 1 Feb; en-US is
                        // the fallback only if that throws.
                        var provider = new CultureInfo("de-DE", true).DateTimeFormat;
                        // The text handed to the parser always contains a time, "00:00:00" by
                        // default. A FormatException from an unparseable text is caught below and
                        // leads to the en-US try.
                        result = Convert.ToDateTime(strDate + " " + strTime, provider);
                        boolConvertedDateSuccessful = true;
                    }
                    catch (Exception)
                    {
                        Logger.Debug("Es konnte nicht mit de-DE konvertiert werden: " + strDate);

                        try
                        {
                            // Reached only when the de-DE parse threw. If this also throws,
                            // boolConvertedDateSuccessful stays false and the manual split below
                            // runs.
                            var provider = new CultureInfo("en-US", true).DateTimeFormat;
                            result = Convert.ToDateTime(strDate + " " + strTime, provider);
                            boolConvertedDateSuccessful = true;
                        }
                        catch (Exception)
                        {
                            Logger.Debug("Es konnte nicht mit en-US konvertiert werden: " + strDate);
                        }
                    }

                    #endregion Probiere zuerst mit Deutschem Zeitformat direkt zu konvertieren

                    // Manual fallback: the date is split on the first separator found, in order
                    // ':', '/', '.', '-', ' '.
                    if (!boolConvertedDateSuccessful)
                    {
                        #region find time delimiter

                        // The first separator found in the fixed order wins. A date text that also
                        // holds another separator kind then splits into a different number of
                        // parts and fails the three-part test.
                        char delSplitDate;
                        if (strDate.Contains(":"))
                        {
                            delSplitDate = ':';
                            Logger.Debug("Verwende : als Trennzeichen im Datum " + strDate);
                        }
                        else
                        {
                            if (strDate.Contains("/"))
                            {
                                delSplitDate = '/';
                                Logger.Debug("Verwende / als Trennzeichen im Datum " + strDate);
                            }
                            else
                            {
                                if (strDate.Contains("."))
                                {
                                    delSplitDate = '.';
                                    Logger.Debug("Verwende . als Trennzeichen im Datum " + strDate);
                                }
                                else
                                {
                                    if (strDate.Contains("-"))
                                    {
                                        delSplitDate = '-';
                                        Logger.Debug("Verwende - als Trennzeichen im Datum " + strDate);
                                    }
                                    else
                                    {
                                        if (strDate.Contains(" "))
                                        {
                                            delSplitDate = ' ';
                                            Logger.Debug("Verwende ' ' als Trennzeichen im Datum " + strDate);
                                        }
                                        else
                                        {
                                            Logger.Warn("Es wurde kein passendes Trennzeichen gefunden im Datum " + strDate);
                                            // Without any known separator the date cannot be
                                            // split, so the method gives up with null.
                                            return null;
                                        }
                                    }
                                }
                            }
                        }

                        #endregion find time delimiter

                        var strDateParts = strDate.Split(delSplitDate);
                        // Exactly three parts are needed for year, month and day; any other count
                        // returns null.
                        if (strDateParts.Length != 3)
                        {
                            Logger.Warn("Es wurden keine 3 Teile (Jahr,Monat,Tag) im Datum gefunden " + strDate);
                            return null;
                        }
                        else
                        {
                            var hour = 0;
                            var min = 0;
                            var sec = 0;

                            #region find time in time string

                            if (boolFoundTime)
                            {
                                // Starts as ':' only so the variable is assigned. The time
                                // separator is then chosen in the order ':', '.', '-'. If none is
                                // present, only a warning is written and the time stays 00:00:00
                                // while the date is still parsed.
                                var delSplitTime = ':';
                                var boolFoundDelTime = false;
                                if (strTime.Contains(":"))
                                {
                                    delSplitTime = ':';
                                    Logger.Debug("Verwende : als Trennzeichen in der Uhrzeit " + strTime);
                                    boolFoundDelTime = true;
                                }
                                else
                                {
                                    if (strTime.Contains("."))
                                    {
                                        delSplitTime = '.';
                                        Logger.Debug("Verwende . als Trennzeichen in der Uhrzeit " + strTime);
                                        boolFoundDelTime = true;
                                    }
                                    else
                                    {
                                        if (strTime.Contains("-"))
                                        {
                                            delSplitTime = '-';
                                            Logger.Debug("Verwende - als Trennzeichen in der Uhrzeit " + strTime);
                                            boolFoundDelTime = true;
                                        }
                                        else
                                        {
                                            Logger.Warn("Es wurde kein passendes Trennzeichen gefunden in der Uhrzeit " + strTime);
                                        }
                                    }
                                }

                                if (boolFoundDelTime)
                                {
                                    var strTimeStrings = strTime.Split(delSplitTime);
                                    // A wrong number of time parts is not fatal: a warning is
                                    // written and hour, minute and second stay 0.
                                    if (strTimeStrings.Length != 3)
                                    {
                                        Logger.Warn("Es wurden keine 3 Teile (Stunde:Minute:Sekunde) in der Uhrzeit gefunden " + strTime);
                                    }
                                    else
                                    {
                                        // A time of other characters than digits is no time; hours,
                                        // minutes or seconds out of range are set to 0 with a
                                        // warning, not rejected.
                                        if (!Int32.TryParse(strTimeStrings[0], out hour) || !Int32.TryParse(strTimeStrings[1], out min) || !Int32.TryParse(strTimeStrings[2], out sec))
                                        {
                                            Logger.Warn("Die Uhrzeit besteht nicht aus Zahlen " + strTime);
                                            return null;
                                        }

                                        // Each field is reset on its own, so "25:10:00" becomes
                                        // 00:10:00 and "10:75:30" becomes 10:00:30.
                                        if ((hour < 0) || (hour > 23))
                                        {
                                            Logger.Warn("Falsche Angabe der Stunde in der Uhrzeit gefunden " + strTime);
                                            hour = 0;
                                        }

                                        if ((min < 0) || (min > 59))
                                        {
                                            Logger.Warn("Falsche Angabe der Minute in der Uhrzeit gefunden " + strTime);
                                            min = 0;
                                        }

                                        if ((sec < 0) || (sec > 59))
                                        {
                                            Logger.Warn("Falsche Angabe der Sekunde in der Uhrzeit gefunden " + strTime);
                                            sec = 0;
                                        }
                                    }
                                }
                            }

                            #endregion find time in time string

                            // A 4-digit first part means year-month-day, otherwise day-month-year;
                            // parts that are no numbers and impossible dates such as 31.02. are no
                            // date.
                            try
                            {
                                // Trace: "2004.03.15" splits into "2004", "03", "15" and is read
                                // year first; "15.03.2004" has a 2-character first part and is
                                // read day first. Int32.Parse and the DateTime constructor throw
                                // on bad parts, and the catch below turns that into null.
                                if (strDateParts[0].Length == 4)
                                {
                                    var year = Int32.Parse(strDateParts[0]);
                                    var month = Int32.Parse(strDateParts[1]);
                                    var date = Int32.Parse(strDateParts[2]);
                                    // Combines the parsed date with the hour, minute and second
                                    // found or defaulted above.
                                    result = new DateTime(year, month, date, hour, min, sec);
                                }
                                else
                                {
                                    var year = Int32.Parse(strDateParts[2]);
                                    var month = Int32.Parse(strDateParts[1]);
                                    var date = Int32.Parse(strDateParts[0]);
                                    result = new DateTime(year, month, date, hour, min, sec);
                                }
                            }
                            catch (Exception exception)
                            {
                                Logger.Warn("Konnte die Zeichenfolge '" + datumAlsStringIn + "' nicht in ein Datum umwandeln: " + exception.Message);
                                return null;
                            }
                        }
                    }

                    // DateTime.MinValue is the "no result" marker, so a true 1 Jan 0001 is also
                    // rejected.
                    if (result <= DateTime.MinValue || result >= DateTime.MaxValue)
                    {
                        Logger.Warn("Konnte die Zeichenfolge '" + datumAlsStringIn + "' nicht in ein Datum umwandeln.");
                        return null;
                    }

                    return result;
                }

                // Reached only for null or empty input, which returns null after a warning.
                Logger.Warn("Konnte die Zeichenfolge '" + datumAlsStringIn + "' nicht in ein Datum umwandeln.");

                return null;
            }
        }
    }
}
