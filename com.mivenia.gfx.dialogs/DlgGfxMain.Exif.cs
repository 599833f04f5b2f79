/*
 * Reads camera metadata from an image file and turns it into a '#'-separated reply. There are two
 * ways to do it: a fast one that uses the Atalasoft EXIF parser and fills the geodata fields with
 * fixed placeholders, and a full one that uses ExifAnalyzer and also reads GPS values.
 * DoGetExifData picks the way from the shared _fastExif flag. SetFastExif sets that flag from the
 * two speed buttons, swaps which button is visible and writes the choice to the current user's
 * registry. The rest of the file opens a modal diagnosis dialog from the status-bar items, lists
 * the current image's metadata tags in a separate dialog, swaps the charset combo with its text
 * box and disposes designer components.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using com.mivenia.framework.common.logging;
using com.mivenia.metadata;

namespace com.mivenia.gfx.dialogs {

    public partial class DlgGfxMain : Form {

        #region EXIF MANIPULATION WIN FORMAT

        /// <summary>
        /// Returns true only when the parser yields a tag collection, with reply set to the
        /// 18-field '#' layout. A null collection or any caught exception returns false.
        /// DoGetExifData treats false as a cue to run the full analysis.
        /// </summary>
        private static bool FastGetExifData(string strFileIn, out string reply) {

            // The tracer is disposed when this block exits, including through the return inside
            // it.
            using (LogManager.GetTracer(Logger))
            {
                // Set first so that every false return, from a null collection or from a caught
                // exception, hands back this text.
                reply = "ERROR# - Fehler beim Ermitteln der EXIF-Daten. Details finden Sie in der Diagnose des Gfx-Kernels.";
                Logger.Info("Ermittle EXIF Daten (ohne Geodaten) aus Datei " + strFileIn);

                try {
                    // Variablen belegen
                    string komma ;
                    // Flash "NEIN", colour "JA" and orientation "0" stand whenever their tag is
                    // not found. The other fields stay empty and produce an empty field in the
                    // reply.
                    string strHersteller = "";
                    string strModell = "";
                    string strBlitz = "NEIN";
                    string strFarbe = "JA";
                    string strFokus = "";
                    string strBlende = "";
                    string strBelichtung = "";
                    string strBrennweite = "";
                    string strIso = "";
                    string strDatum = "";//txt_Datum
                    string strUhr = "";//txt_Uhr
                    string strorientierung = "0";

                    // Each LookupTag below names both the tag and the IFD. Make, model and
                    // orientation are looked up in the primary IFD; flash, colour space and the
                    // exposure values are looked up in the EXIF IFD.
                    Atalasoft.Imaging.Metadata.ExifParser tExifParser = new Atalasoft.Imaging.Metadata.ExifParser();
                    Atalasoft.Imaging.Metadata.ExifCollection tExifColl = tExifParser.ParseFromImage(strFileIn);
                    // A null collection skips all parsing and falls through to the final return
                    // false, leaving reply at the error text.
                    if (tExifColl != null) {
                        Logger.Info("Exifdaten im Bild vorhanden.");

                        //Die Hersteller des Aufnahmegerätes ermitteln
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagMake = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifMake, Atalasoft.Imaging.Metadata.ExifTagIfd.PrimaryIfd);
                        // When LookupTag returns null, the field keeps its default.
                        if (tExifTagMake != null) {
                            strHersteller = GetExifDataString(tExifTagMake);


                            // Sonderbehandlung des Fuji S3 Pro
                            if (strHersteller.Contains("\0")) {
                                // Cuts the text at the first NUL so that padding after it is
                                // dropped. For "ABC\0\0", IndexOf gives 3 and Substring(0, 3)
                                // keeps "ABC".
                                int i = strHersteller.IndexOf("\0", StringComparison.Ordinal);
                                strHersteller = strHersteller.Substring(0, i);
                            }

                            // The make is capped at 31 characters and the model at 41. A
                            // 45-character make keeps its first 31 characters, and the warning
                            // logs the full value before the cut.
                            if (strHersteller.Length > 31) {
                                Logger.Warn("Originalmarke: '" + strHersteller + "' wird gekürzt auf 31 Zeichen.");
                                strHersteller = strHersteller.Substring(0, 31);
                            }
                            Logger.Info("Marke: " + strHersteller);
                        }

                        //Das Model des Aufnahmegerätes ermitteln
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagModel = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifModel, Atalasoft.Imaging.Metadata.ExifTagIfd.PrimaryIfd);
                        if (tExifTagModel != null) {
                            strModell = GetExifDataString(tExifTagModel);

                            // Sonderbehandlung des Fuji S3 Pro (S3ProUniversal)
                            if (strModell.Contains("\0")) {
                                // Same NUL cut as for the make, applied to the model text.
                                int i = strModell.IndexOf("\0", StringComparison.Ordinal);
                                strModell = strModell.Substring(0, i);
                            }

                            if (strModell.Length > 41) {
                                Logger.Warn("Originalmodell: '" + strModell + "' wird gekürzt auf 41 Zeichen.");
                                strModell = strModell.Substring(0, 41);
                            }
                            Logger.Info("Modell: " + strModell);
                        }

                        //Die Flash Einstellung des Aufnahmegerätes ermitteln
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagBlitz = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifFlash, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        if (tExifTagBlitz != null) {
                            string strBlitzText = GetExifDataString(tExifTagBlitz);
                            // ToLower runs before both checks, so "Flash did not fire" or "No
                            // Flash" gives "NEIN". Any other text, such as "Fired", gives "JA".
                            strBlitz = strBlitzText.ToLower().Contains("did not") || strBlitzText.ToLower().Contains("no flash") ? "NEIN" : "JA";
                            Logger.Info("Blitz: " + strBlitz);
                        }

                        //Die Colorspace Einstellung ermitteln
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagColorspace = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifColorSpace, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        if (tExifTagColorspace != null) {
                            string strFarbeText = GetExifDataString(tExifTagColorspace);
                            // Only the exact text "sRGB" gives "JA". The full path in
                            // DoGetExifData accepts any value containing "RGB".
                            strFarbe = strFarbeText == "sRGB" ? "JA" : "NEIN";
                            Logger.Info("Farbe: " + strFarbe);
                        }

                        //Subject Distance
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagDistance = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifSubjectDistance, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        if (tExifTagDistance != null) {
                            // Subject distance, aperture and exposure time go through KuerzeBruch
                            // with only the text. Focal length also passes 10 and "mm".
                            strFokus = KuerzeBruch(GetExifDataString(tExifTagDistance));
                            Logger.Info("Fokus: " + strFokus);
                        }

                        //F-Number
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagFNumber = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifFNumber, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        if (tExifTagFNumber != null) {
                            strBlende = KuerzeBruch(GetExifDataString(tExifTagFNumber));
                            Logger.Info("Blende: " + strBlende);
                        }

                        //ExposureTime
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagExposureTime = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifExposureTime, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        if (tExifTagExposureTime != null) {
                            strBelichtung = KuerzeBruch(GetExifDataString(tExifTagExposureTime));
                            Logger.Info("Belichtungszeit: " + strBelichtung);
                        }

                        //Focal Length
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagFocalLength = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifFocalLength, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        if (tExifTagFocalLength != null) {
                            strBrennweite = KuerzeBruch(GetExifDataString(tExifTagFocalLength), 10, "mm");
                            Logger.Info("Brennweite: " + strBrennweite);
                        }

                        //ISO Einstellung ermitteln
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagIso = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifISOSpeedRatings, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        if (tExifTagIso != null) {
                            // ISO is passed on as the parser's text, without conversion.
                            strIso = GetExifDataString(tExifTagIso);
                            Logger.Info("ISO: " + strIso);
                        }

                        //Orientierung
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagOrientation = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.Orientation, Atalasoft.Imaging.Metadata.ExifTagIfd.PrimaryIfd);
                        if (tExifTagOrientation != null) {
                            strorientierung = GetExifDataString(tExifTagOrientation);
                            // Only three texts map to a letter: "Left Bottom" to "L", "Right Top"
                            // to "R" and "Rotate 180" to "F". The check below turns every other
                            // value into "0", so "Top Left" ends as "0".
                            if (strorientierung.Equals("Left Bottom")) strorientierung = "L";
                            if (strorientierung.Equals("Right Top")) strorientierung = "R";
                            if (strorientierung.Equals("Rotate 180")) strorientierung = "F";
                            if (!strorientierung.Equals("L") && !strorientierung.Equals("R") && !strorientierung.Equals("F"))
                                strorientierung = "0";
                            Logger.Info("Orientierung: " + strorientierung);
                        }

                        //Bilddatum und Uhrzeit ermitteln
                        Atalasoft.Imaging.Metadata.ExifTag tExifTagDateTime = tExifColl.LookupTag(Atalasoft.Imaging.Metadata.ExifTagID.ExifDateTimeOriginal, Atalasoft.Imaging.Metadata.ExifTagIfd.ExifIfd);
                        // Date and time are filled only when DateTimeOriginal is found. Without
                        // the tag both stay empty, and this path has no file-time fallback for
                        // that case.
                        if (tExifTagDateTime != null) {
                            // The inner try keeps a bad date from failing the whole call. Its
                            // catch empties date and time, and the reply is still built and
                            // returned as success.
                            try {
                                string strExifDatum = GetExifDataString(tExifTagDateTime);
                                DateTime? t = mivenia.framework.common.StringTools.UmwandelnZuDatum(strExifDatum);
                                // A null from UmwandelnZuDatum means the tag text could not be
                                // read as a date, so the file's last write time is used instead.
                                if (t == null) {
                                    // Fallback. If we don't have a western format date (i.e. from Exif), use the
                                    // file system date/time information
                                    DateTime fileDate = System.IO.File.GetLastWriteTime(strFileIn);
                                    // The strict bounds exclude DateTime.MinValue and
                                    // DateTime.MaxValue, so such a time gives empty date and time
                                    // fields rather than an extreme value.
                                    if (fileDate > DateTime.MinValue && fileDate < DateTime.MaxValue) {
                                        strDatum = ConvertDate(fileDate);
                                        strUhr = ConvertTime(fileDate);
                                    } else {
                                        strDatum = "";
                                        strUhr = "";
                                    }
                                } else {
                                    strDatum = ConvertDate(t.Value);
                                    strUhr = ConvertTime(t.Value);
                                }
                                Logger.Info("Bilddatum: " + strDatum + " - Uhrzeit: " + strUhr);
                            } catch (Exception ex) {
                                Logger.Warn("Problem bei der Ermittlung des Bilddatums und Uhrzeit aus den EXIF Daten: " + ex.Message);
                                strDatum = "";
                                strUhr = "";
                            }
                        }

                        // Field order: make, model, flash, colour, focus, aperture, exposure,
                        // focal length, ISO, an empty field, orientation, date and time. Then come
                        // the placeholders "?" for the GPS flag, zero latitude and longitude, zero
                        // altitude and zero direction, and a trailing '#'. Splitting the reply on
                        // '#' gives 19 parts, the last one empty.
                        komma = strHersteller + "#" +
                                strModell + "#" + strBlitz + "#" + strFarbe + "#" + strFokus + "#" +
                                strBlende + "#" + strBelichtung + "#" + strBrennweite +
                                "#" + strIso + "##" + strorientierung + "#" + strDatum + "#" +
                                strUhr + "#?#0.000000#0.000000#0#0#";

                        // Only this branch sets reply to the data and returns true.
                        reply = komma;
                        return true;
                    }
                } catch (Exception ee) {
                    Logger.Warn("Problem in FastGetExifData: " + ee.Message);
                }

            }
            return false;
        }


        /// <summary>
        /// Answers a request whose args begin with the image path followed by '#'. Without a '#' it
        /// returns FunctionCodeIpcError. Every other path returns 0, with reply holding either the
        /// full field layout or the error text.
        /// </summary>
        private int DoGetExifData(string args, out string reply) {
            using (LogManager.GetTracer(Logger))
            {
                reply = "ERROR# - Fehler beim Ermitteln der EXIF-Daten. Details finden Sie in der Diagnose des Gfx-Kernels.";

                // Only the text before the first '#' is the file name. For "C:\img\a.jpg#1", sep
                // is 12 and the name is "C:\img\a.jpg". A path that itself contains '#' would be
                // cut at that character.
                int sep = args.IndexOf('#');
                if (sep == -1) {
                    DiagnoseError("[GetEXIFData] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                string fileName = UncRemoveDoubleSlashes(args.Substring(0, sep));
                Logger.Info("Ermittle EXIF Daten aus Datei " + fileName);

                try {
                    // Variablen belegen
                    if (!_fastExif) {
                        // In normal mode the image is opened first, and then the full analysis
                        // below runs.
                        OpenImage(fileName);
                    } else {
                        // Fast mode only sets the label and returns the parser reply when it
                        // succeeds. On failure, control falls through to the full analysis without
                        // OpenImage having run.
                        SetLabel(fileName);
                        if (FastGetExifData(fileName, out reply)) {
                            return 0;
                        }
                        Logger.Info("Schnelles EXIF Daten einlesen aus Datei " + fileName + " fehlgeschlagen. Retry... ");
                    }

                    // The defaults match the fast path, plus the GPS values. strGeodaten starts as
                    // "?" but is set to "1" or "0" in both branches below.
                    string strHersteller = "";
                    string strModell = "";
                    string strBlitz = "NEIN";
                    string strFarbe = "JA";
                    string strFokus = "";
                    string strBlende = "";
                    string strBelichtung = "";
                    string strBrennweite = "";
                    string strIso = "";
                    string strDatum = "";
                    string strUhr = "";
                    string strGeodaten = "?";
                    string strLatitude = "0.000000";
                    string strLongitude = "0.000000";
                    string strAltitude = "0";
                    string strBildRichtung = "0";
                    string strOrientierung2 = "0";

                    // HasExifData decides between reading tags and falling back to the file's last
                    // write time for date and time.
                    var exif = new ExifAnalyzer(fileName);

                    if (exif.HasExifData) {
                        strHersteller = exif.GetTagByNameIgnoreCase("Make");
                        if (!string.IsNullOrEmpty(strHersteller)) {
                            if (strHersteller.Length > 31) {
                                Logger.Warn("Originalmarke: '" + strHersteller + "' wird gekürzt auf 31 Zeichen.");
                                strHersteller = strHersteller.Substring(0, 31);
                            }
                            Logger.Info("Marke: " + strHersteller);
                        }

                        strModell = exif.GetTagByNameIgnoreCase("Model");
                        if (!string.IsNullOrEmpty(strModell)) {
                            if (strModell.Length > 41) {
                                Logger.Warn("Originalmodell: '" + strModell + "' wird gekürzt auf 41 Zeichen.");
                                strModell = strModell.Substring(0, 41);
                            }
                            Logger.Info("Modell: " + strModell);
                        }

                        string blitz = exif.GetTagByNameIgnoreCase("Flash");
                        if (!string.IsNullOrEmpty(blitz)) {
                            strBlitz = blitz.ToLower().Contains("did not") || blitz.ToLower().Contains("no flash") ? "NEIN" : "JA";
                            Logger.Info("Blitz: " + strBlitz);
                        }

                        string farbe = exif.GetTagByNameIgnoreCase("ColorSpace");
                        if (!string.IsNullOrEmpty(farbe)) {
                            // Any value containing "RGB", such as "sRGB", gives "JA". A value
                            // without it, such as "Uncalibrated", gives "NEIN".
                            strFarbe = farbe.Contains("RGB") ? "JA" : "NEIN";
                            Logger.Info("Farbe: " + strFarbe);
                        }

                        strFokus = exif.GetTagByNameIgnoreCase("SubjectDistance");
                        if (!string.IsNullOrEmpty(strFokus)) {
                            // Subject distance passes "m" as well as 10 and "mm", one argument
                            // more than the focal-length call below.
                            strFokus = KuerzeBruch(strFokus, 10, "mm", "m");
                            Logger.Info("Fokus: " + strFokus);
                        }

                        string fNumber = exif.GetTagByNameIgnoreCase("FNumber");
                        if (!string.IsNullOrEmpty(fNumber)) {
                            strBlende = KuerzeBruch(fNumber);
                            Logger.Info("Blende: " + strBlende);
                        }

                        strBelichtung = KuerzeBruch(exif.GetTagByNameIgnoreCase("ExposureTime"));
                        Logger.Info("Belichtungszeit: " + strBelichtung);

                        string focalLength = exif.GetTagByNameIgnoreCase("FocalLength");
                        if (!string.IsNullOrEmpty(focalLength)) {
                            strBrennweite = KuerzeBruch(focalLength, 10, "mm");
                            Logger.Info("Brennweite: " + strBrennweite);
                        }

                        strIso = exif.GetTagByNameIgnoreCase("ISO");
                        if (!string.IsNullOrEmpty(strIso)) {
                            Logger.Info("ISO: " + strIso);
                        }

                        // Unlike the fast path, the "0" default is overwritten by the lookup
                        // result before any check. An empty result therefore stays empty in the
                        // reply; only a non-empty value is mapped.
                        strOrientierung2 = exif.GetTagByNameIgnoreCase("Orientation");
                        if (!string.IsNullOrEmpty(strOrientierung2)) {
                            // Besides the fast path's three texts, "Rotate 270 CW" also maps to
                            // "L" and "Rotate 90 CW" to "R". Anything else ends as "0".
                            if (strOrientierung2.Equals("Left Bottom") ||
                                strOrientierung2.Equals("Rotate 270 CW")) strOrientierung2 = "L";
                            if (strOrientierung2.Equals("Right Top") ||
                                strOrientierung2.Equals("Rotate 90 CW")) strOrientierung2 = "R";
                            if (strOrientierung2.Equals("Rotate 180")) strOrientierung2 = "F";
                            if (!strOrientierung2.Equals("L") &&
                                !strOrientierung2.Equals("R") &&
                                !strOrientierung2.Equals("F"))
                                strOrientierung2 = "0";
                            Logger.Info("Orientierung: " + strOrientierung2);
                        }

                        // The date comes from the analyzer's DateTimeOriginal property rather than
                        // a tag lookup. An empty value leaves date and time empty, and the parse
                        // fallback below works as in the fast path.
                        string strExifDatum = exif.DateTimeOriginal;
                        if (!string.IsNullOrEmpty(strExifDatum)) {
                            try {
                                DateTime? t = mivenia.framework.common.StringTools.UmwandelnZuDatum(strExifDatum);
                                if (t == null) {
                                    // Fallback. If we don't have a western format date (i.e. from Exif), use the
                                    // file system date/time information
                                    DateTime fileDate = System.IO.File.GetLastWriteTime(fileName);
                                    if (fileDate > DateTime.MinValue && fileDate < DateTime.MaxValue) {
                                        strDatum = ConvertDate(fileDate);
                                        strUhr = ConvertTime(fileDate);
                                    } else {
                                        strDatum = "";
                                        strUhr = "";
                                    }
                                } else {
                                    strDatum = ConvertDate(t.Value);
                                    strUhr = ConvertTime(t.Value);
                                }
                                Logger.Info("Bilddatum: " + strDatum + " - Uhrzeit: " + strUhr);
                            } catch (Exception ex) {
                                Logger.Warn("Problem bei der Ermittlung des Bilddatums und Uhrzeit aus den EXIF Daten: " + ex.Message);
                                strDatum = "";
                                strUhr = "";
                            }
                        }

                        // HasGpsData only sets the flag. GetGPSData must return true before the
                        // four AsString properties are read; if it returns false, the flag stays
                        // "1" with the zero placeholders.
                        strGeodaten = exif.HasGpsData ? "1" : "0";
                        if (strGeodaten == "1") {
                            Logger.Info("GPSdaten:  vorhanden");
                            if (exif.GetGPSData()) {
                                strLatitude = exif.GPSLatitudeAsString;
                                strLongitude = exif.GPSLongitudeAsString;
                                strAltitude = exif.GPSAltitudeAsString;
                                strBildRichtung = exif.GPSImgDirectionAsString;
                            }
                        } else {
                            Logger.Info("GPSdaten:  nicht vorhanden");
                        }
                    } else {
                        // Without any EXIF data the GPS flag becomes "0", and the file's last
                        // write time supplies date and time.
                        Logger.Info("Keine Exifdaten vorhanden (weder im Bild noch in XMP).");
                        try {
                            strGeodaten = "0";
                            DateTime fileDate = System.IO.File.GetLastWriteTime(fileName);
                            if (fileDate > DateTime.MinValue && fileDate < DateTime.MaxValue) {
                                strDatum = ConvertDate(fileDate);
                                strUhr = ConvertTime(fileDate);
                            } else {
                                // Fallback 2. If we don't have an exif timestamp, use the
                                // file system date/time information
                                DateTime t = System.IO.File.GetLastWriteTime(fileName);
                                if (t > DateTime.MinValue &&
                                    t < DateTime.MaxValue) {
                                    strDatum = ConvertDate(t);
                                    strUhr = ConvertTime(t);
                                } else {
                                    strDatum = "";
                                    strUhr = "";
                                }
                            }
                            Logger.Info("Dateidatum: " + strDatum + " - Uhrzeit: " + strUhr);
                        } catch (Exception ex) {
                            // A failure while reading the file time empties date and time, but the
                            // reply is still built from the defaults.
                            Logger.Warn("Problem bei der Ermittlung des Dateidatums und Uhrzeit aus den Datei Attributen: " + ex.Message);
                            strDatum = "";
                            strUhr = "";
                        }
                    }

                    // Keep this layout in step with FastGetExifData. The "##" after ISO leaves the
                    // same empty field there, and callers read the fields by position.
                    reply =
                        strHersteller + "#" + strModell + "#" + strBlitz + "#" + strFarbe + "#" +
                        strFokus + "#" + strBlende + "#" + strBelichtung + "#" + strBrennweite + "#" +
                        strIso + "##" + strOrientierung2 + "#" +
                        strDatum + "#" + strUhr + "";
                    // The GPS fields follow the time. With no EXIF data the tail reads
                    // "#0#0.000000#0.000000#0#0#", one field for each fast-path placeholder.
                    reply = reply +
                            "#" + strGeodaten +
                            "#" + strLatitude +
                            "#" + strLongitude +
                            "#" + strAltitude +
                            "#" + strBildRichtung + "#";
                } catch (Exception e) {
                    // A caught exception is reported through DiagnoseError and the method still
                    // returns 0, with reply keeping the error text assigned at the start.
                    DiagnoseError("[GetEXIFData] Datei: " + fileName + " Meldung: " + e.Message);
                }

                return 0;
            }
        }

        #endregion
        #region EventHandler for DiagnoseWindow

        /// <summary>
        /// Opens the diagnosis dialog modally. ShowDialog blocks until the dialog closes, and the
        /// using block then disposes it, so each call creates a new instance.
        /// </summary>
        private static void ShowDiagnose() {
            using (LogManager.GetTracer(Logger))
            {
                using (DlgDiagnose dia = new DlgDiagnose())
                {
                    dia.ShowDialog();
                }
            }
        }

        /// <summary>
        /// All six status-bar handlers open the same dialog, whichever state item was clicked.
        /// </summary>
        private void TsDiagnoseClick(object sender, EventArgs e) {
            ShowDiagnose();
        }

        private void TsDiagnoseWarningClick(object sender, EventArgs e) {
            ShowDiagnose();
        }

        private void TsDiagnoseErrorClick(object sender, EventArgs e) {
            ShowDiagnose();
        }

        private void TsStateOkClick(object sender, EventArgs e) {
            ShowDiagnose();
        }

        private void TsStateWarningClick(object sender, EventArgs e) {
            ShowDiagnose();
        }

        private void TsStateErrorClick(object sender, EventArgs e) {
            ShowDiagnose();
        }

        #endregion

        #region SetSpeedTo... 

        private void SetFastExif(bool b) {

            using (LogManager.GetTracer(Logger))
            {
                // The mode holds at once, for the request that reads it; off the UI thread the
                // buttons and the registry follow through BeginInvoke on the status bar's thread.
                _fastExif = b;
                if (_statusBar.InvokeRequired) {
                    // BeginInvoke queues this same method on the status bar's thread and returns
                    // without waiting. The queued call sets the flag again and then goes on to the
                    // buttons and the registry.
                    _statusBar.BeginInvoke(new SetBoolDelegate(SetFastExif), b);
                    return;
                }

                // Exactly one of the two buttons is visible: btnSpeed while fast mode is off and
                // btnNoSpeed while it is on, so each click switches to the other mode.
                btnSpeed.Visible = !b;
                btnNoSpeed.Visible = b;

                // Registry-Einstellung update
                try {
                    // The subkey is opened writable. If it does not exist, OpenSubKey returns null
                    // and the value is not created here.
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(MiveniaRegistryKey, true)) {
                        if (key != null) {
                            // The stored text is inverted relative to the flag: fast mode writes
                            // "nein" and normal mode writes "ja".
                            key.SetValue(MiveniaFastExifSetting, b ? "nein" : "ja");
                        }else {
                            Logger.Error("Failed to write registry setting for GeoDatenPruefen");
                        } 
                    }
                } catch (Exception ee) {
                    Logger.Error("Failed to write registry setting for user name: " + ee.Message);

                }
            }
        }

        /// <summary>
        /// Turns fast mode on; the visible buttons then swap.
        /// </summary>
        private void BtnSpeedClick(object sender, EventArgs e) {

            using (LogManager.GetTracer(Logger))
            {
                SetFastExif(true);
            }
        }

        /// <summary>
        /// Turns fast mode off, which brings back the full analysis for later requests.
        /// </summary>
        private void BtnNoSpeedClick(object sender, EventArgs e) {
            using (LogManager.GetTracer(Logger))
            {
                SetFastExif(false);
            }
        }

        #endregion

        #region EventHandler for DetailWindow

        /// <summary>
        /// Shows the metadata button again. BtnShowMetadataClick hides it after opening the dialog.
        /// </summary>
        public void EnableMeta() {
            using (LogManager.GetTracer(Logger))
            {
                btnShowMetadata.Visible = true;
            }
        }

        private void BtnShowMetadataClick(object sender, EventArgs e) {
            using (LogManager.GetTracer(Logger))
            {
                // Reads every tag of the image whose path is held in _currentImagePath.
                ExifAnalyzer a = new ExifAnalyzer(_currentImagePath);
                var metadata = new List<string>();
                foreach (ExifTagItem tag in a) {
                    // Tags whose group is "ExifTool", in any letter case, are left out. Each other
                    // tag becomes one "Group#Name#Value" line for the dialog.
                    if (!tag.Group.Equals("ExifTool", StringComparison.OrdinalIgnoreCase))
                        metadata.Add(tag.Group + "#" + tag.Name + "#" + tag.Value);
                }
                // The dialog is shown modelessly and kept in _dlgMetadata, with this form passed
                // to its constructor.
                _dlgMetadata = new DlgMetaData(this, metadata.ToArray());
                _dlgMetadata.Show();
                btnShowMetadata.Visible = false;
            }
        }

        #endregion

        #region Handle Charset Selection of Tags
        private void ComboCharsetSelectedIndexChanged(object sender, EventArgs e) {
            using (LogManager.GetTracer(Logger))
            {
                // The selected name is passed to ExifAnalyzer's static SetCharacterSet. The combo
                // is then swapped for the text box, which shows the same name.
                ExifAnalyzer.SetCharacterSet(comboCharset.Text);
                txtCharset.Text = comboCharset.Text;
                comboCharset.Visible = false;
                txtCharset.Visible = true;
            }
        }

        /// <summary>
        /// Reverses the swap so that another charset can be chosen from the combo.
        /// </summary>
        private void TxtCharsetClick(object sender, EventArgs e) {
            txtCharset.Visible = false;
            comboCharset.Visible = true;
        }
        #endregion

        private void OnToolbarButtonMessageboxClick(object sender, EventArgs e) {
            using (LogManager.GetTracer(Logger))
            {
                com.mivenia.framework.common.ui.XMessageBox.XMessageBoxManager manager = new com.mivenia.framework.common.ui.XMessageBox.XMessageBoxManager();

                manager.ShowDialog();
            }
        }

        /// <summary>
        /// designer components are disposed only when disposing is true, meaning an explicit
        /// Dispose rather than a finalizer; the base Form then releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
