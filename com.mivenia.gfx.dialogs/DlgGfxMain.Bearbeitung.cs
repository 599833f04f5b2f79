/*
 * Handles '#'-delimited command strings for image jobs on the dialog: shifting EXIF timestamps,
 * reading image size and color count while writing a resampled copy, transferring IPTC fields,
 * stamping text onto an image, and converting RAW or TIF files to JPEG. Each Do method takes
 * fields off the front of args one at a time with NextArg and returns FunctionCodeIpcError as soon
 * as a required field is missing. Otherwise it returns 0 and carries the outcome in reply. reply
 * starts as an "ERROR#" message and is only replaced with "OK#" or result data after the work
 * succeeds, so exceptions inside the work block end up as that preset text plus a DiagnoseError
 * entry. The image methods share _imageViewer and _currentImageType: OpenImage loads the source
 * there, and the later transform or save steps read that same state.
 */
using System;
using System.IO;
using System.Drawing;
using System.Globalization;
using com.mivenia.framework.common.logging;
using ResampleCommand = Atalasoft.Imaging.ImageProcessing.ResampleCommand;
using ExifReader = com.mivenia.metadata.ExifAnalyzer;
using Atalasoft.Imaging.Drawing;

namespace com.mivenia.gfx.dialogs
{

    /// <summary>
    /// Zusammenfassung für gfx dialog.
    /// </summary>
    public partial class DlgGfxMain : System.Windows.Forms.Form
        {

		#region KopfDaten

		/// <summary>
		/// Parses "source#year#month#day#hour#minute#second#" and hands the six integers to the
		/// EXIF reader's TimeShift on the source file. The log lines use "+=", so the values are
		/// offsets rather than a new timestamp. Every field, the last one included, must be
		/// followed by '#', because each field is cut with Substring(0, delimiterPos) up to the
		/// next delimiter. For example, "C:\\img.jpg#0#0#1#0#0#0#" passes a one-day offset. The
		/// return value is FunctionCodeIpcError for malformed arguments and 0 in every other case,
		/// even when the shift itself fails.
		/// </summary>
		private int DoTimeshiftExif(string args, out string reply)
		{
		    int retVal;

		    using (LogManager.GetTracer(Logger))
		    {
		        // Preset error reply: it survives unless the try block below reaches its final
		        // assignment, so the caller sees ERROR# for any exception thrown there.
		        reply = "ERROR# - Fehler beim Korrigieren der EXIF Daten. Details finden Sie in der Diagnose des Gfx-Kernels.";

		        // The first '#' separates the source path. A string without any '#' is rejected
		        // and logged in full at debug level to help diagnose the caller's format.
		        int delimiterPos = args.IndexOf('#');
		        if (delimiterPos == -1)
		        {
		            DiagnoseError("[TimeShiftExif] Argumente nicht in korrekter Form!");
		            Logger.Debug("Argumente: " + args);
		            return FunctionCodeIpcError;
		        }

		        // The path goes through UncRemoveDoubleSlashes before use. The same treatment is
		        // applied to every file path in these methods, but never to text or numeric
		        // fields.
		        String source = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));

                Logger.Info("Ermitteln der Bilddaten aus Datei " + source);

		        // From here on, the code relies on NextArg returning the remaining string with
		        // delimiterPos set to the '#' that ends the next field, or -1 when no further
		        // delimiter exists.
		        args = NextArg(args, ref delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        string sYear = args.Substring(0, delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        Logger.Info("Jahr += " + sYear);

		        // int.Parse runs outside the try block, so a non-numeric field such as "x" throws
		        // FormatException to the caller instead of producing the preset ERROR reply.
		        int year = int.Parse(sYear);

		        args = NextArg(args, ref delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        string sMonth = args.Substring(0, delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        Logger.Info("Monat += " + sMonth);

		        int month = int.Parse(sMonth);


		        args = NextArg(args, ref delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        string sDay = args.Substring(0, delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        Logger.Info("Tag += " + sDay);

		        int day = int.Parse(sDay);
		        args = NextArg(args, ref delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        string sHour = args.Substring(0, delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        Logger.Info("Stunde += " + sHour);

		        int hour = int.Parse(sHour);
		        args = NextArg(args, ref delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        string sMinute = args.Substring(0, delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        Logger.Info("Minute += " + sMinute);

		        int minute = int.Parse(sMinute);
		        args = NextArg(args, ref delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        string sSecond = args.Substring(0, delimiterPos);
		        if (delimiterPos == -1)
		        {
		            return FunctionCodeIpcError;
		        }

		        Logger.Info("Sekunde += " + sSecond);

		        int second = int.Parse(sSecond);
		        try
		        {
		            // Only the EXIF reader construction and the shift are guarded. A missing or
		            // unreadable file is reported through DiagnoseError, and reply keeps the
		            // preset error text.
		            ExifReader exifReader = new ExifReader(source);

		            exifReader.TimeShift(year, month, day, hour, minute, second);

                    Logger.Info("TimeShiftExif zu " + source + ": " + year + "." + month + "." + day + " " + hour + ":" + minute + ":" + second);

		            reply = "OK#";
		        }
		        catch (Exception e)
		        {
		            DiagnoseError("[TimeShiftExif] Datei: " + source + " Meldung: " + e.Message);
		        }
		        // Reached on both success and a caught failure; the caller has to inspect reply,
		        // not the return code, to tell the two apart.
		        retVal = 0;
		    }

		    return retVal;
		}
        

		/// <summary>
		/// Parses "source#dest#cols#", opens the source in the shared viewer, and records its
		/// width, height and color count before writing a resampled copy to dest. On success the
		/// reply is "width#height#colors#", formatted with the invariant culture. For example, a
		/// 4000x3000 image with 256 colors gives "4000#3000#256#". The dimensions are read before
		/// TransformImage, so they describe the original image, not the resampled copy.
		/// </summary>
		private int DoGetImageAttribsAndZoom(string args, out string reply) {
            int retVal;

            using (LogManager.GetTracer(Logger)) {
                reply = "ERROR# - Fehler beim Zoomen / EXIF-Daten Ermitteln. Details finden Sie in der Diagnose des Gfx-Kernels.";

                int delimiterPos = args.IndexOf('#');
                if (delimiterPos == -1) {
                    DiagnoseError("[GetImageAttributesAndZoom] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                // Source and destination are separate paths, so the original file is only read
                // here.
                String source = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));
                Logger.Info("GetImageAttributesAndZoom / EXIF-Daten Ermitteln aus Datei " + source);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                String dest = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));
                Logger.Info("GetImageAttributesAndZoom / EXIF-Daten Ermitteln in Datei " + dest);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                // cols is kept as text here and only parsed inside the try block. A non-numeric
                // value therefore ends in the preset ERROR reply rather than an exception.
                String sCols = args.Substring(0, delimiterPos);
                Logger.Info("Spalten " + sCols);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                try {
                    // OpenImage must run first; the width, height and color count below all come
                    // from the image it leaves in _imageViewer.
                    OpenImage(source);
                    int imageWidth = _imageViewer.Image.Width;
                    int imageHeight = _imageViewer.Image.Height;
                    int totalNumColors;
                    try {
                        // If CountColors throws, the color count falls back to the sentinel 9999
                        // instead of failing the whole request. The log text attributes this case
                        // to CMYK images.
                        totalNumColors = (int)_imageViewer.Image.CountColors();
                    }
                    catch (Exception e) {
                        totalNumColors = 9999;
                        Logger.Info("Anzahl Farben bei CMYK auf 9999 gesetzt ( " + e.Message + ")");
                    }
                    int cols = int.Parse(sCols);

                    // Workaroung:  Konvertieren des Bildes in Farbe vor dem Skalieren, Bug-#7388 
                    if (_currentImageType == Atalasoft.Imaging.Codec.ImageType.Tiff ||
                        _currentImageType == Atalasoft.Imaging.Codec.ImageType.Bmp) {
                        _currentImageType = Atalasoft.Imaging.Codec.ImageType.Jpeg;
                    }

                    // cols is passed as the single size argument of Atalasoft's ResampleCommand.
                    TransformImage(dest, new ResampleCommand(cols));

                    // The reply is built only after TransformImage returns, so a failed resample
                    // or save leaves the preset error text even though the dimensions were already
                    // known.
                    reply = imageWidth.ToString(System.Globalization.CultureInfo.InvariantCulture) + '#' + imageHeight.ToString(System.Globalization.CultureInfo.InvariantCulture) + '#' + totalNumColors.ToString(System.Globalization.CultureInfo.InvariantCulture) + '#';
                }
                catch (Exception e) {
                    DiagnoseError("[GetImageAttributesAndZoom] Datei: " + source + " Meldung: " + e.Message);
                }
                retVal = 0;
            }

            return retVal;
        }

		/// <summary>
		/// Parses a source path, a destination path and eighteen IPTC text fields, in a fixed
		/// order, from a '#'-delimited string and passes them to TransferIptcData. The field order
		/// in args must match the argument order of that call exactly, because the fields are taken
		/// purely by position. A trailing '#' is required after the final urgency field. Text
		/// fields are passed as they appear, without trimming or path cleanup. A field that is
		/// empty between two delimiters ("##") becomes an empty string rather than an error.
		/// </summary>
		private int DoWriteIptc(string args, out string reply)
        {
            int retVal;

            using (LogManager.GetTracer(Logger)) {
                reply = "ERROR# - Fehler beim Schreiben von IPTC-Daten.Details finden Sie in der Diagnose des Gfx-Kernels.";
            
                int delimiterPos = args.IndexOf('#');
                if (delimiterPos == -1)
                {
                    DiagnoseError("[WriteIPTC] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                String source = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));

                Logger.Info("Schreiben von IPTC-Daten aus Datei " + source);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String dest = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));

                Logger.Info("Schreiben von IPTC-Daten in Datei " + dest);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                // From here on, each field is taken as raw text, so a value that itself contains
                // '#' would shift every later field by one position.
                String caption = args.Substring(0, delimiterPos);

				Logger.Info("Objektbeschreibung: " + caption);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String author = args.Substring(0, delimiterPos);

				Logger.Info("Autor: " + author);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String headline = args.Substring(0, delimiterPos);

				Logger.Info("Ueberschrift: " + headline);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String annotation = args.Substring(0, delimiterPos);

				Logger.Info("Hinweise: " + annotation);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String keywords = args.Substring(0, delimiterPos);

				Logger.Info("Schlagworte: " + keywords);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String category = args.Substring(0, delimiterPos);

				Logger.Info("Kategorien: " + category);

                args = NextArg(args, ref delimiterPos);

                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }
                String credit = args.Substring(0, delimiterPos);

				Logger.Info("Autorname: " + credit);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String title = args.Substring(0, delimiterPos);
				
				Logger.Info("Titel: " + title);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String copyrightNotice = args.Substring(0, delimiterPos);

				Logger.Info("Rechte: " + copyrightNotice);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String imageSource = args.Substring(0, delimiterPos);

				Logger.Info("Quelle: " + imageSource);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String objectName = args.Substring(0, delimiterPos);

				Logger.Info("Objektname: " + objectName);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String dateCreated = args.Substring(0, delimiterPos);

				Logger.Info("Erstellungsdatum: " + dateCreated);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String city = args.Substring(0, delimiterPos);

				Logger.Info("Orte: " + city);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }
                String state = args.Substring(0, delimiterPos);
				Logger.Info("Staat: " + state);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String country = args.Substring(0, delimiterPos);
				Logger.Info("Land: " + country);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }
				
                String provNumberJobTicket = args.Substring(0, delimiterPos);

				Logger.Info("AuftraggeberCode: " + provNumberJobTicket);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String copyrightVermerk = args.Substring(0, delimiterPos);

                Logger.Info("CopyrightVermerk: " + copyrightVermerk);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String urgency = args.Substring(0, delimiterPos);

                Logger.Info("Dringlichkeit: " + urgency);


                try {
                    // This is the only guarded step. Any exception from the transfer is logged
                    // through DiagnoseError, and reply keeps the preset error text.
                    TransferIptcData(
                        source,
                        dest,
                        caption,
                        author,
                        headline,
                        annotation,
                        keywords,
                        category,
                        credit,
                        title,
                        copyrightNotice,
                        imageSource,
                        objectName,
                        dateCreated,
                        city,
                        state,
                        country,
                        provNumberJobTicket,
                        copyrightVermerk,
                        urgency
                    );

                   reply = "OK#";
                } catch (Exception e) {
                    DiagnoseError("[WriteIPTC] Datei: " + source + "Meldung: " + e.Message);
                }
                retVal = 0;
            }
            return retVal;
        }
            
        /// <summary>
        /// Parses "source#dest#text#fontfile#fontsize#x#y#red#green#blue#back#gravity#" and draws
        /// text onto the source image, then saves it to dest. The font is loaded from the file path
        /// in the fonttype field. Its size is computed as a percentage of the largest point size at
        /// which the text still fits the image width. Placement comes either from x/y percentages
        /// or from a 3x3 gravity grid.
        /// </summary>
        private int DoAnnotate(string args, out string reply) {
            int retVal;

            using (LogManager.GetTracer(Logger)) {
                reply = "ERROR# - Fehler beim Signieren.Details finden Sie in der Diagnose des Gfx-Kernels.";

                int delimiterPos = args.IndexOf('#');
                if (delimiterPos == -1) {
                    DiagnoseError("[FunctionCodeAnnotate] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                String source = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));

                Logger.Info("Signiere Datei " + source);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                String dest = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));

                Logger.Info("Zieldatei " + dest);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                String text = args.Substring(0, delimiterPos);
                Logger.Info("Text " + text);
                
                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String fonttype = args.Substring(0, delimiterPos);

                Logger.Info("Font " + fonttype);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String fontsize = args.Substring(0, delimiterPos);

                Logger.Info("Größe " + fontsize);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String paramX = args.Substring(0, delimiterPos);
                	
				Logger.Info("X " + paramX);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1)
                {
                    return FunctionCodeIpcError;
                }

                String paramY = args.Substring(0, delimiterPos);
				
				Logger.Info("Y " + paramY);
				
                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                String paramRed = args.Substring(0, delimiterPos);
                
				Logger.Info("Red " + paramRed);
				
                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                String paramGreen = args.Substring(0, delimiterPos);
                
				Logger.Info("Green " + paramGreen);
				
                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                String paramBlue = args.Substring(0, delimiterPos);
                
				Logger.Info("Blue " + paramBlue);
				
                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }
                
                String back = args.Substring(0, delimiterPos);

                Logger.Info("Back " + back);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }
                
                String gravity = args.Substring(0, delimiterPos);
                
				Logger.Info("Gravity " + gravity);
                
                NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                try {                    
                    OpenImage(source);
                    Canvas canvas = new Canvas(_imageViewer.Image);
                    TextParameters parameters = new TextParameters();
                    
                    // Each color field is multiplied by 255, so 0 and 1 give channel values 0 and
                    // 255. Any larger value exceeds 255, Color.FromArgb throws, and the catch
                    // block reports the failure.
                    parameters.Color = Color.FromArgb(Convert.ToInt32(paramRed)*255, Convert.ToInt32(paramGreen)*255, Convert.ToInt32(paramBlue)*255);
                    // gravity selects a cell of a 3x3 grid numbered row by row from 1 at the top
                    // left. The default branch covers 9 and any other number. For example, with a
                    // 900x600 image, distX is 300 and distY is 200, and gravity 6 gives (600,
                    // 200).
                    int wahl = Convert.ToInt32(gravity);
                    int distX = _imageViewer.Image.Width / 3;
                    int distY = _imageViewer.Image.Height / 3;
                    Point position = new Point();
                   
                    switch (wahl) {
                        case 1:
                            position.X = 0;
                            position.Y = 0;
                            break;
                        case 2:
                            position.X = 1 * distX;
                            position.Y = 0;
                            break;
                        case 3:
                            position.X = 2 * distX;
                            position.Y = 0;
                            break;
                        case 4:
                            position.X = 0;
                            position.Y = 1 * distY;
                            break;
                        case 5:
                            position.X = 1 * distX;
                            position.Y = 1 * distY;
                            break;
                        case 6:
                            position.X = 2 * distX;
                            position.Y = 1 * distY;
                            break;
                        case 7:
                            position.X = 0;
                            position.Y = 2 * distY;
                            break;
                        case 8:
                            position.X = 1 * distX;
                            position.Y = 2 * distY;
                            break;
                        default:
                            position.X = 2 * distX;
                            position.Y = 2 * distY;
                            break;
                    }
                    parameters.Position = new Point(0, 2 * distY);
                    System.Drawing.Text.PrivateFontCollection pfcoll = new System.Drawing.Text.PrivateFontCollection();
                    // The font file is loaded into a private collection, and only its first family
                    // is used below. A file that cannot be loaded throws and is reported by the
                    // catch block.
                    pfcoll.AddFontFile(fonttype);
                    parameters.Text = text;
                    // Starting at 5 points, the loop raises the size by one until the measured
                    // width reaches the image width. iP then holds the first size at which the
                    // text is as wide as the picture or wider. If the text is already too wide at
                    // 5 points, iP stays 5.
                    int iP = 5;
                    bool DieGrosseGefunden = false;

                    while (DieGrosseGefunden == false) {
                        parameters.Font.Dispose();
                        parameters.Font = new Font(pfcoll.Families[0], iP);
                        SizeF textsize = Canvas.CalculateTextSize(parameters.Text, parameters.Font); //size in pixels.
                        // a text without width, such as an empty one, cannot grow to the picture's width
                        if (textsize.Width > 0 && textsize.Width < _imageViewer.Image.Width) {
                            iP = iP + 1;
                        } else {
                            DieGrosseGefunden = true;
                        }
                    }

                    int fs = Convert.ToInt32(fontsize);
                   
                    // fontsize is a percentage of that full-width size. For example, with iP = 80
                    // and fs = 25, proz is 20.0, so a 20-point font is used. The cast truncates,
                    // so a result below 1 gives size 0, the Font constructor rejects it, and the
                    // catch block reports the error.
                    double proz = (iP / 100.0) * fs;
                    int prozi = (int)proz;
                    parameters.Position = new Point(position.X, position.Y);
                    parameters.Font.Dispose();
                    parameters.Font = new Font(pfcoll.Families[0], prozi);
                    
                    // The text is measured again with the final font, because the alignment below
                    // subtracts this size from the image dimensions.
                    SizeF size = Canvas.CalculateTextSize(parameters.Text, parameters.Font); //size in pixels.
                    
					// bug 9020, OnSignText soll mit  ParamX-Parametern laufen, das in bisherige ParamX/Y Logik eingebunden werden muss.
					
                    int posX = Convert.ToInt32(paramX);
                    int posY = Convert.ToInt32(paramY);

                    // Mit den Pos-Parametern?
                    if (posX > 0 || posY > 0) {
                        // Positive x/y values are percentages of the image size and replace the
                        // gravity placement completely. For example, posX 10 on a 900-pixel-wide
                        // image gives X = 90. Integer division truncates. Only when both values
                        // are 0 or less does the gravity logic apply.
                        int iWidthX = _imageViewer.Image.Width * posX / 100;
                        int iHeightY = _imageViewer.Image.Height * posY / 100;
                        parameters.Position = new Point(iWidthX, iHeightY);
                    }
                    else {
						
                        // The four checks refine the grid cell using the measured text size, and
                        // each keeps the coordinate it does not set. Bottom-row cells align the
                        // text's bottom with the image bottom, centre-column cells centre it
                        // horizontally, middle-row cells centre it vertically, and right-column
                        // cells align its right edge with the image. For example, on a 900x600
                        // image with 300x40 text, gravity 9 gives (600, 560) and gravity 5 gives
                        // (300, 280).
                        if (wahl == 7 || wahl == 8 || wahl == 9) {
                            int positionX = parameters.Position.X;
                            int positionY = _imageViewer.Image.Height - Convert.ToInt32(size.Height);
                            parameters.Position = new Point(positionX, positionY);
                        }
                        if (wahl == 2 || wahl == 5 || wahl == 8) {
                            int positionMittelX = Convert.ToInt32(((_imageViewer.Image.Width) - size.Width) / 2);
                            int positionY = parameters.Position.Y;
                            parameters.Position = new Point(positionMittelX, positionY);
                        }

                        if (wahl == 4 || wahl == 5 || wahl == 6) {
                            int positionX = parameters.Position.X;
                            int positionY = Convert.ToInt32(((_imageViewer.Image.Height) - size.Height) / 2);
                            parameters.Position = new Point(positionX, positionY);
                        }
					
                        if (wahl == 3 || wahl == 6 || wahl == 9) {
                            int positionX = Convert.ToInt32((_imageViewer.Image.Width) - size.Width);
                            int positionY = parameters.Position.Y;
                            parameters.Position = new Point(positionX, positionY);
					
                        }
                    }
                    canvas.SmoothingLevel = TextParameters.SmoothingLevel;//draw text antialiased
                    canvas.FontQuality = TextParameters.FontQuality;//use this wile measuring text size
                    
                    TextFormat fmt = parameters.GetTextFormat();
                    // back selects the fill behind the text: 1 gives white, 2 gives black, and any
                    // other number gives a transparent background.
                    int background = Convert.ToInt32(back);
                    Color paramback;
                    switch (background) {
                    case 1:
                        paramback = Color.White;
                        break;
                    case 2:
                        paramback = Color.Black;
                        break;
                    default:
                        paramback = Color.Transparent;
                        break;
                    }

                    canvas.DrawText(parameters.Text, parameters.Position, parameters.Font, new SolidFill(parameters.Color), new SolidFill(paramback), fmt);
                    // The font and font collection are disposed only on the success path; an
                    // exception before this point skips both calls.
                    parameters.Font.Dispose();
                    pfcoll.Dispose();
                    // Any attributes on an existing destination, such as read-only, are reset to
                    // Normal first, so that Save can overwrite the file.
                    if (File.Exists(dest)) File.SetAttributes(dest, FileAttributes.Normal);
                    // The encoder comes from _currentImageType as OpenImage left it, so the output
                    // keeps the source's image type regardless of dest's extension.
                    _imageViewer.Save(dest, GetEncoder(_currentImageType));
                    reply = "OK#";
                }
                catch (Exception e) {
                    DiagnoseError("[Annotate] Datei: " + source + " Meldung: " + e.Message);
                    reply = "ERROR# - Fehler beim Signieren.Details finden Sie in der Diagnose des Gfx-Kernels."; 
                }
                retVal = 0;
            }
            return retVal;
        }
        
        /// <summary>
        /// TIF conversion has no separate logic; it uses the RAW path with the same argument format
        /// under an extra tracer scope.
        /// </summary>
        private int DoConvertTif(string args, out string reply) {
            using(LogManager.GetTracer(Logger)) {
                return DoConvertRaw(args, out reply);
            }            
        }
        /// <summary>
        /// Parses "source#destdir#" with an optional "cols#rows#factor#" tail and writes a JPEG
        /// named after the source into destdir. For example, source "\\\\srv\\img\\a.cr2" with
        /// destdir "D:\\out" yields "D:\\out\\a__.jpg". A factor of 0, which is also the default
        /// when the tail is absent, passes no resample command. Any other factor resamples to the
        /// size that Resample derives from cols, rows and the opened image's dimensions.
        /// </summary>
        private int DoConvertRaw(string args, out string reply) {
            int retVal;

            using (LogManager.GetTracer(Logger)) {
                reply = "ERROR# - Fehler beim Konvertieren einer RAW- oder TIF-Datei. Details finden Sie in der Diagnose des Gfx-Kernels.";

                int delimiterPos = args.IndexOf('#');
                if (delimiterPos == -1) {
                    DiagnoseError("[ConvertRAW] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                String source = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));

                Logger.Info("Konvertieren der RAW- oder TIF-Datei nach JPG " + source);

                args = NextArg(args, ref delimiterPos);
                if (delimiterPos == -1) {
                    return FunctionCodeIpcError;
                }

                String dest = UncRemoveDoubleSlashes(args.Substring(0, delimiterPos));
                var destFileDir = dest;
                // The second field is treated as a directory. The output name is always the
                // source's base name plus "__.jpg", so converting two sources with the same base
                // name into one directory reuses the same file.
                dest = Path.Combine(destFileDir, Path.GetFileNameWithoutExtension(source) + "__.jpg");

                Logger.Debug("Erstelle Zwischendatei: " + dest);

                string sCol = "0";
                string sRow = "0";
                string sprfactor = "0";
                // The three size fields are optional. They are only read when HasNextArg reports
                // more input, and their "0" defaults keep resampling off.
                if (HasNextArg(args, delimiterPos)) {
                    args = NextArg(args, ref delimiterPos);
                    // Once the tail has started, rows and factor become mandatory, and a missing
                    // one is treated as a malformed request.
                    if (delimiterPos != -1) {
                        sCol = args.Substring(0, delimiterPos);
                        Logger.Info("X " + sCol);

                        args = NextArg(args, ref delimiterPos);
                        if (delimiterPos == -1) {
                            return FunctionCodeIpcError;
                        }

                        sRow = args.Substring(0, delimiterPos);
                        Logger.Info("Y " + sRow);

                        args = NextArg(args, ref delimiterPos);
                        if (delimiterPos == -1) {
                            return FunctionCodeIpcError;
                        }

                        sprfactor = args.Substring(0, delimiterPos);
                        Logger.Info("Skalierung " + sprfactor);
                    }

                }
                // A leftover file from an earlier run is deleted first. If deletion fails, this is
                // only logged and the conversion still goes ahead.
                if (File.Exists(dest)) {
                    try {
                        Logger.Debug("Zwischendatei existiert schon und wird gelöscht.");
                        File.Delete(dest);
                    }
                    catch (Exception _Exception) {
                        Logger.Error("Konnte Zwischendatei " + dest + " nicht löschen: " + _Exception.Message);
                    }
                }

                try {
                    // Parsing happens inside the try block, so non-numeric size fields end in the
                    // preset ERROR reply instead of throwing to the caller.
                    int iCols = int.Parse(sCol);
                    int iRow = int.Parse(sRow);
                    int prfactor = int.Parse(sprfactor);
                    OpenImage(source);

                    // The type is forced to JPEG after opening, so the output is JPEG whatever the
                    // source format was.
                    _currentImageType = Atalasoft.Imaging.Codec.ImageType.Jpeg;

                    TransformImage(dest, prfactor != 0 ? new ResampleCommand(Resample(iCols, iRow, _imageViewer.Image.Width, _imageViewer.Image.Height)) : null);
                    reply = "OK#";
                }
                catch (Exception e) {
                    DiagnoseError("[ConvertRAW] Datei: " + source + " Meldung: " + e.Message);
                }
                
                retVal = 0;
            }            
            
            return retVal;
        }

        #region Helpers

        /// <summary>
        /// Shortens a numeric or fractional string for display, and returns "" for null or empty
        /// input. The steps run in order: drop a trailing ".0" or ",0", drop each listed suffix,
        /// turn an "a/b" string into a reduced fraction or a two-place decimal, strip ".0" and "/1"
        /// again, and cut the result to maxLength characters. For example, "1/3.5" fails the
        /// integer parse, takes the decimal path, 1 / 3.5 rounds to 0.29, and the result is "0.29".
        /// </summary>
        private static string KuerzeBruch(string bruch, int maxLength = 10, params string[] lstSufficesToRemove) {
            using (LogManager.GetTracer(Logger)) {
                string retVal = string.IsNullOrEmpty(bruch) ? "" : bruch;

                if (retVal.EndsWith(".0") || retVal.EndsWith(",0")) {
                    retVal = retVal.Substring(0, retVal.Length - 2).Trim();
                }

                // Suffixes are checked in the order given, each at most once, and the string is
                // trimmed after every removal. Omitting the params argument leaves this loop
                // empty.
                foreach (string s in lstSufficesToRemove) {
                    if (retVal.EndsWith(s)) {
                        retVal = retVal.Substring(0, retVal.Length - s.Length).Trim();
                    }
                }

                if (retVal.Contains("/")) {
                    string[] parts = retVal.Split('/');
                    // Only strings with exactly one '/' are converted; something like "1/2/3"
                    // passes through unchanged apart from the trimming steps.
                    if (parts.Length == 2) {
                        int n, d;
                        // Kein "Kürzen" bei denormalisierten Bruechen taetigen
                        if (int.TryParse(parts[0], out n) && int.TryParse(parts[1], out d)) {
                            // Integer fractions with a zero or negative part are left exactly as
                            // they are. Only positive parts are divided by the value GgT returns
                            // for the pair.
                            if (n > 0 && d > 0) {
                                int gcd = GgT(n, d);
                                int nenner_norm = d / gcd;
                                int zaehler_norm = n / gcd;
                                retVal = zaehler_norm.ToString(System.Globalization.CultureInfo.InvariantCulture) + "/" + nenner_norm.ToString(CultureInfo.InvariantCulture);    
                                // This threshold is the literal 10, not maxLength. A reduced
                                // fraction longer than ten characters is replaced by its quotient
                                // rounded to two decimals, formatted with the invariant culture.
                                if (retVal.Length > 10) {
                                    try {
                                        double result = Math.Round((double)zaehler_norm / nenner_norm, 2);
                                        retVal = result.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                        if (retVal.Contains(",")) {
                                            retVal = retVal.Replace(',', '.');
                                        }
                                    }
                                    catch (Exception ex) {
                                        Logger.Warn("Problem beim Kürzen von " + bruch + " :" + ex.Message);
                                        retVal = "";
                                    }
                                }
                            }
                        }
                        else {
                            // Die eigentlichen Brüche bearbeiten
                            try {
                                // This path is used when either part is not an integer, such as
                                // "28/10.5". Both parts are parsed with the invariant culture, so
                                // '.' is the decimal separator. A part that cannot be parsed leads
                                // to a warning and an empty result.
                                double zaehler = double.Parse(parts[0], CultureInfo.InvariantCulture);
                                double nenner = double.Parse(parts[1], CultureInfo.InvariantCulture);

                                double result = Math.Round(zaehler / nenner, 2);

                                retVal = result.ToString(CultureInfo.InvariantCulture);
                                if (retVal.Contains(",")) {
                                    retVal = retVal.Replace(',', '.');
                                }
                            }
                            catch (Exception ex) {
                                Logger.Warn("Problem beim Kürzen des Bruches: " + bruch + " :" + ex.Message);
                                retVal = "";
                            }
                        }
                    }
                }

                if (retVal.EndsWith(".0") || retVal.EndsWith(",0")) {
                    retVal = retVal.Substring(0, retVal.Length - 2).Trim();
                }

                // A fraction whose denominator ends up as 1, such as "5/1", is shown as the whole
                // number "5".
                if (retVal.EndsWith("/1")) {
                    retVal = retVal.Substring(0, retVal.Length - 2).Trim();
                }

                // The final cut is a plain truncation without rounding, and it applies to any
                // input longer than maxLength, fractional or not.
                if (retVal.Length > maxLength) {
                    retVal = retVal.Substring(0, maxLength);
                    Logger.Warn("Exifelement '" + bruch + "' wird gekürzt auf " + maxLength + " Zeichen gekürzt zu " + retVal);
                }

                return retVal;
            }
        }


        #endregion Helpers
    }

    #endregion
}
