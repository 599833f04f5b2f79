/*
 * Runs the dialog's image operations, each driven by a '#'-separated argument string: zooming or
 * resampling, rotating, reading image attributes and checking for GPS data. Each Do* handler
 * parses its fields, loads the source with OpenImage into the shared _imageViewer and, to change
 * an image, calls TransformImage. TransformImage applies an optional command and saves through an
 * encoder that GetEncoder picks from _currentImageType, carrying the source's JPEG markers and
 * EXIF over without the maker note. After a rotation, RotateExifData reopens the saved file to
 * rewrite its EXIF and IPTC. A missing separator returns FunctionCodeIpcError; failures inside the
 * handlers' try blocks go to DiagnoseError and the reply text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;
using com.mivenia.metadata;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.ColorManagement;
using Atalasoft.Imaging.ImageProcessing;
using Atalasoft.Imaging.ImageProcessing.Channels;
using Atalasoft.Imaging.ImageProcessing.Transforms;
using Atalasoft.Imaging.Metadata;

namespace com.mivenia.gfx.dialogs
{
	/// <summary>
	/// Zusammenfassende Beschreibung für DlgGfxMain.
	/// </summary>
	public partial class DlgGfxMain : System.Windows.Forms.Form
	{
        /// <summary>
        /// EXIF tag ID compared against each tag's ID; tags with this ID are left out whenever EXIF
        /// is copied into a new JPEG, both in TransformImage and in RotateExifData.
        /// </summary>
        private const int ExifTagMakerNote = 37500;

        /// <summary>
        /// Reads IPTC record 1 dataset IptcCodedCharacterSet as an escape sequence and sets
        /// the static conversion fields; any unknown sequence, missing tag or exception leaves
        /// _convertCodeNecessary false.
        /// </summary>
        private static void DetermineIptcCodePage(IptcCollection iptcTags) {
            using (LogManager.GetTracer(Logger)) {
                try {
                    var tag = iptcTags.LookupTag(1, IptcCodedCharacterSet, 0);
                    if (tag != null) {
                        // The flag and destination are set before the switch and only the default
                        // branch takes the flag back, so a recognised sequence leaves
                        // _codepageSource as the source encoding and Encoding.Default as the
                        // target.
                        _convertCodeNecessary = true;
                        _codepageDestination = Encoding.Default;
                        switch (tag.Data) {
                            case "\u001B%G":
                                _codepageSource = Encoding.GetEncoding(65001); //UTF-8)
                                Logger.Info("Codepage UTF-8");
                                break;
                            case "\u001B%s":
                                _codepageSource = Encoding.GetEncoding(10000);
                                Logger.Info("Codepage Macroman");
                                break;
                            case "\u001B(B":
                                _codepageSource = Encoding.GetEncoding(20127);
                                Logger.Info("Codepage US-ASCII");
                                break;
                            // These four escape variants all map to the same code page, as do the
                            // four in the next group.
                            case "\u001B,A":
                            case "\u001B.A":
                            case "\u001B-A":
                            case "\u001B/A":
                                _codepageSource = Encoding.GetEncoding(28591);
                                Logger.Info("Codepage ISO-8859-1");
                                break;
                            case "\u001B,b":
                            case "\u001B-b":
                            case "\u001B.b":
                            case "\u001B/b":
                                _codepageSource = Encoding.GetEncoding(28605);
                                Logger.Info("Codepage ISO-8859-15");
                                break;
                            default:
                                Logger.Warn("Keine Codepageinformation zu Steuerzeichen '" + tag.Data +
                                            "' gefunden.");
                                _convertCodeNecessary = false;
                                break;
                        }
                    }
                    else {
                        Logger.Info("Keine spezielle Codepageinformation hinterlegt");
                        _convertCodeNecessary = false;
                    }
                }
                catch (Exception e) {
                    _convertCodeNecessary = false;
                    Logger.Warn("Konnte Encoding nicht laden: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Rewrites the metadata of an already saved file in place. It reloads the file into the
        /// viewer, copies the file's EXIF (minus the maker note and, when the rotation matches it,
        /// the orientation tag) and IPTC into a fresh JPEG encoder, and saves the viewer image back
        /// over the same path. Only JPEG files are written; for other types, or when EXIF cannot be
        /// read, nothing is saved.
        /// </summary>
        private void RotateExifData(string imageFile, double angle) {
            ExifCollection exifCollection = null;
            IptcCollection iptcCollection = null;
            using (LogManager.GetTracer(Logger)) {
                // Turned off so that OpenImage and the later Save finish before the next step
                // runs.
                _imageViewer.Asynchronous = false;
                OpenImage(imageFile);

                // A failure in either parser is only logged; when the EXIF parse fails,
                // exifCollection stays null and nothing is saved.
                try {
                    ExifParser parser = new ExifParser();
                    exifCollection = parser.ParseFromImage(imageFile);

                    IptcParser iptcParser = new IptcParser();
                    iptcCollection = iptcParser.ParseFromImage(imageFile);
                }
                catch (Exception e) {
                    Logger.Info("Ergebnis des Versuchs Exif / IPTC Daten zu lesen: " + e.Message);
                }

                if (exifCollection != null) {
                    try {
                        // Cleared so that a read-only file can be overwritten; if this fails the
                        // method returns without saving.
                        File.SetAttributes(imageFile, FileAttributes.Normal);
                    }
                    catch (Exception e) {
                        Logger.Error("Konnte den Schreibschutz der Datei " + imageFile + " nicht entfernen: " +
                                     e.Message);
                        return;
                    }

                    // For JPEG this is the quality-100 encoder from GetEncoder, so the pixels are
                    // encoded once more on save.
                    ImageEncoder enc = GetEncoder(_currentImageType);

                    if (_currentImageType == ImageType.Jpeg) {
                        var jpegEncoder = (JpegEncoder)enc;
                        // A new, empty marker collection: the file's other markers are not carried
                        // over, only the rebuilt EXIF block added below.
                        jpegEncoder.AppMarkers = new JpegMarkerCollection();
                        bool removeOrientation = false;
                        var oTag = exifCollection.LookupTag(ExifTagID.Orientation, ExifTagIfd.PrimaryIfd);
                        if (oTag != null) {
                            var data = GetExifDataString(oTag);

                            Logger.Debug("Orientation gefunden: " + data);

                            // Orientation is dropped only when the rotation just applied matches
                            // the stored value: 'Left Bottom' with -90 degrees or 'Right Top' with
                            // 90 degrees, compared within Epsilon. E.g. angle 90 with 'Left
                            // Bottom' keeps the tag.
                            if (data.Equals("Left Bottom")) {
                                if (Math.Abs(angle - -90.0) < Epsilon) {
                                    removeOrientation = true;

                                    Logger.Debug("Orientation wird entfernt (LB)");
                                }
                            }
                            else if (data.Equals("Right Top")) {
                                if (Math.Abs(angle - 90.0) < Epsilon) {
                                    removeOrientation = true;

                                    Logger.Debug("Orientation wird entfernt (RT)");
                                }
                            }
                        }

                        var collection = new ExifCollection();
                        foreach (ExifTag exifTag in exifCollection) {
                            if (exifTag.ID != ExifTagMakerNote) {
                                // Compared by reference, so only the exact tag object that
                                // LookupTag returned is skipped.
                                if (!removeOrientation || (object)exifTag != oTag) {
                                    collection.Add(exifTag);
                                }
                            }
                        }

                        try {
                            // IPTC is passed on unchanged; it is null when its parse failed while
                            // the EXIF parse succeeded.
                            jpegEncoder.IptcTags = iptcCollection;

                            // If serialising throws, the catch only logs and the save below still
                            // runs, without an EXIF marker; a null buffer likewise adds none.
                            byte[] buffer = collection.ToByteArray();
                            if (buffer != null) {
                                jpegEncoder.AppMarkers.Add(new JpegMarker(JpegMarkerTypes.Application1Exif, buffer));
                            }
                        }
                        catch (Exception) {
                            Logger.Info("Exifcollection wurden nicht übertragen...");
                        }

                        // Saves the viewer image, which is the file just reopened, back over its
                        // own path.
                        _imageViewer.Save(imageFile, jpegEncoder);

                        Logger.Info("Datei wurde nach Rotieren der EXIF Daten erfolgreich geschrieben: " + imageFile);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the image type to a new encoder instance, with JPEG at default settings for any
        /// unlisted type. Each call builds a fresh encoder, so callers can set its AppMarkers or
        /// IptcTags without touching other saves.
        /// </summary>
        private static ImageEncoder GetEncoder(ImageType t) {
            ImageEncoder ienc;
            using (LogManager.GetTracer(Logger)) {
                switch (t) {
                    case ImageType.Jpeg:
                        Logger.Debug("verwende JpegEncoder(100)");
                        // The JPEG case asks for quality 100; the default case uses the
                        // parameterless constructor.
                        ienc = new JpegEncoder(100);
                        break;
                    case ImageType.Png:
                        Logger.Debug("verwende PngEncoder");
                        ienc = new PngEncoder();
                        break;
                    case ImageType.Tiff:
                        Logger.Debug("verwende TiffEncoder");
                        ienc = new TiffEncoder();
                        break;
                    case ImageType.Pcx:
                        Logger.Debug("verwende PcxEncoder");
                        ienc = new PcxEncoder();
                        break;
                    case ImageType.Tga:
                        Logger.Debug("verwende TgaEncoder");
                        ienc = new TgaEncoder();
                        break;
                    case ImageType.Bmp:
                        Logger.Debug("verwende BmpEncoder");
                        ienc = new BmpEncoder();
                        break;
                    case ImageType.Wmf:
                        Logger.Debug("verwende WmfEncoder");
                        ienc = new WmfEncoder();
                        break;
                    case ImageType.Emf:
                        Logger.Debug("verwende EmfEncoder");
                        ienc = new EmfEncoder();
                        break;
                    case ImageType.Psd:
                        Logger.Debug("verwende PsdEncoder");
                        ienc = new PsdEncoder();
                        break;
                    case ImageType.Wbmp:
                        Logger.Debug("verwende WbmpEncoder");
                        ienc = new WbmpEncoder();
                        break;
                    case ImageType.Gif:
                        Logger.Debug("verwende GifEncoder");
                        ienc = new GifEncoder();
                        break;
                    case ImageType.Tla:
                        Logger.Debug("verwende TlaEncoder");
                        ienc = new TlaEncoder();
                        break;
                    default:
                        Logger.Debug("verwende JpegEncoder");
                        ienc = new JpegEncoder();
                        break;
                }

                Assert.AssertNotNull(ienc, "Encoder darf nicht null sein");
            }

            return ienc;
        }

        /// <summary>
        /// Applies cmd to the viewer image, or nothing when it is null, and saves the result to
        /// fileNameOut with the encoder for _currentImageType. Exceptions are logged and rethrown
        /// to the caller after any temp file is deleted; a failed final copy is rethrown as a new
        /// exception carrying the original message.
        /// </summary>
        private void TransformImage(string fileNameOut, ImageCommand cmd) {
            using (LogManager.GetTracer(Logger)) {
                SetLabel(_currentImagePath);
                bool tempWriteFile = false;
                bool colorSpaceChanged = false;

                // opFile keeps the requested target, since fileNameOut may be swapped for a temp
                // path below.
                string opFile = fileNameOut;

                try {
                    // Three cases go through a temp file: an empty target, the source path itself,
                    // or any file that already exists. E.g. with the target equal to the source,
                    // the result is written to a temp file and copied over the source at the end,
                    // so the source stays unchanged until the save has succeeded.
                    if (fileNameOut.Length == 0 || _currentImagePath == fileNameOut ||
                        File.Exists(fileNameOut)) {
                        // Batch: sonderlocke
                        // Neu angelegte Dateien existieren ebenfalls und müssen ausgeschlossen werden.
                        fileNameOut = Path.GetTempFileName();
                        tempWriteFile = true;

                        Logger.Info("Bildbearbeitung der Datei: " + _currentImagePath);
                    }
                    else {
                        Logger.Info("Bildbearbeitung der Datei: " + _currentImagePath + " nach " + fileNameOut);
                    }

                    _imageViewer.Asynchronous = false;

                    // Parsed from the source file on disk, not from the viewer, so it holds the
                    // metadata from before cmd; null when parsing fails.
                    ExifCollection exifCollection = GetExifCollection();

                    // null => no change necessary, just save
                    if (cmd != null) {
                        // Before resampling, a CMYK image (by colour profile or by pixel format)
                        // is converted to 32-bit BGR and its profile removed; colorSpaceChanged
                        // then keeps the source markers and EXIF from being attached below.
                        if (cmd is ResampleCommand) {
                            ColorProfile thumbprofile = _imageViewer.Image.ColorProfile;
                            if ((thumbprofile != null && thumbprofile.ColorSpace == ColorSpace.Cmyk) ||
                                _imageViewer.Image.PixelFormat == PixelFormat.Pixel32bppCmyk) {
                                _imageViewer.Image = _imageViewer.Image.GetChangedPixelFormat(PixelFormat.Pixel32bppBgr);
                                _imageViewer.Image.ColorProfile = null;
                                colorSpaceChanged = true;

                                Logger.Info("CMYK Farbprofil im Thumbnail ersetzt mit RGB");
                            }
                        }
                        _imageViewer.ApplyCommand(cmd);

                        Logger.Info("Kommando: " + cmd + " wurde erfolgreich ausgeführt.");
                    }

                    ImageEncoder enc = GetEncoder(_currentImageType);
                    JpegEncoder jpegEnc = null;
                    Assert.AssertNotNull(enc, "Der Encoder darf nicht null sein");

                    // add exif judgment to check whether the encoder is a JpegEncoder
                    if (exifCollection != null) {
                        // Only a JPEG target takes over metadata; other types are saved without it
                        // even when EXIF exists.
                        if (_currentImageType == ImageType.Jpeg) {
                            jpegEnc = (JpegEncoder)enc;

                            // Markers are read from the source file. Only the first APP1 Exif
                            // marker is removed, and the loop stops right after the removal
                            // instead of enumerating the changed collection further; the rebuilt
                            // EXIF block is appended in its place below.
                            JpegMarkerCollection markers = new JpegMarkerCollection(_currentImagePath);
                            foreach (JpegMarker marker in markers) {
                                if (marker.Type == JpegMarkerTypes.Application1Exif) // APP1
                                {
                                    markers.Remove(marker);
                                    break;
                                }
                            }

                            // After a colour-space change the encoder's AppMarkers are not set, so
                            // neither the source markers nor EXIF are written.
                            if (!colorSpaceChanged) {
                                jpegEnc.AppMarkers = markers;

                                ExifCollection newCollection = new ExifCollection();

                                foreach (ExifTag exifTag in exifCollection) {
                                    if (exifTag.ID != ExifTagMakerNote) {
                                        newCollection.Add(exifTag);
                                    }
                                }

                                try {
                                    byte[] buffer = newCollection.ToByteArray();
                                    if (buffer != null) {
                                        jpegEnc.AppMarkers.Add(new JpegMarker(JpegMarkerTypes.Application1Exif, buffer));
                                    }
                                }
                                catch (Exception) {
                                    Logger.Info("Exifcollecttion wurde nicht übertragen.");
                                }
                            }
                        }
                    }
                    else if (_currentImageType == ImageType.Jpeg) {
                        jpegEnc = (JpegEncoder)enc;
                    }

                    // A JPEG save needs 8-bit grayscale, 24-bit BGR or 32-bit BGRA; any other
                    // format is converted to 32-bit BGRA and its alpha flattened onto white. The
                    // intermediate and the flattened copy are disposed here, while the viewer's
                    // own image never is.
                    if (jpegEnc != null) {
                        bool toBeFreed = false;
                        AtalaImage baked;
                        if (!_imageViewer.Image.PixelFormat.Equals(PixelFormat.Pixel8bppGrayscale) &&
                            !_imageViewer.Image.PixelFormat.Equals(PixelFormat.Pixel24bppBgr) &&
                            !_imageViewer.Image.PixelFormat.Equals(PixelFormat.Pixel32bppBgra)) {
                            toBeFreed = true;
                            baked = _imageViewer.Image.GetChangedPixelFormat(PixelFormat.Pixel32bppBgra);

                            var cmd1 = new FlattenAlphaCommand(Color.White);
                            var flattened = cmd1.Apply(baked).Image;
                            baked.Dispose();
                            baked = flattened;
                        }
                        else {
                            baked = _imageViewer.Image;
                        }

                        // Saved from the image itself rather than through the viewer, so the
                        // flattened copy is what gets written.
                        baked.Save(fileNameOut, jpegEnc, null);

                        if (toBeFreed) {
                            baked.Dispose();
                        }
                    }
                    else {
                        // Types other than JPEG are saved by the viewer with the encoder's default
                        // settings.
                        _imageViewer.Save(fileNameOut, enc);
                    }

                    Logger.Info("Ergebnis der Grafikoperation erfolgreich gespeichert.");
                }
                catch (Exception e) {
                    Logger.Error("Problem bei der grafischen Operation : " + e.Message);
                    // The caller reports the failure; the temp file goes.
                    if (tempWriteFile) {
                        File.Delete(fileNameOut);
                    }
                    throw;
                }

                if (tempWriteFile) {
                    // Batch: sonderlocke
                    try {
                        // The target's attributes are reset first so a read-only target can be
                        // replaced; it is overwritten by the copy, not deleted before it.
                        File.SetAttributes(opFile, FileAttributes.Normal);
                        File.Copy(fileNameOut, opFile, true);
                        File.Delete(fileNameOut);
                    }
                    catch (Exception e) {
                        // The temp file is deleted on a best-effort basis; a failure here is only
                        // logged so that the replacement error below is what reaches the caller.
                        try {
                            File.Delete(fileNameOut);
                        }
                        catch (Exception ex) {
                            Logger.Warn("Die temp. Datei " + fileNameOut + " konnte nicht gelöscht werden: " + ex.Message);
                        }
                        throw new Exception("Die gewünschte Grafik-Operation konnte nicht durchgeführt werden: " +
                                            e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Parses EXIF from the file at _currentImagePath. Any parser exception is logged and
        /// yields null, which callers treat as no EXIF.
        /// </summary>
        private ExifCollection GetExifCollection() {
            ExifCollection exifCollection = null;
            using (LogManager.GetTracer(Logger)) {
                try {
                    ExifParser parser = new ExifParser();
                    exifCollection = parser.ParseFromImage(_currentImagePath);

                    Logger.Info("In '" + _currentImagePath + "' wurden Exif-Daten gefunden");
                }
                catch (Exception e) {
                    Logger.Info("In '" + _currentImagePath + "' wurden keine Exif Daten gefunden: " + e.Message);
                }
            }

            return exifCollection;
        }

        /// <summary>
        /// Handles 'source#target#x#y#' (e.g. 'a.png#b.png#300#200#'; the '#' after y is required).
        /// It loads the source, may switch the output type by UseFileFormat, then either only sets
        /// the resolution (UseDPI) or resamples via Resample(x, y, width, height), and saves
        /// through TransformImage. In DPI mode y is unused and x serves as both horizontal and
        /// vertical resolution.
        /// </summary>
        private int DoZoom(string args, out string reply) {
            using (LogManager.GetTracer(Logger)) {
                // reply starts as the error text and is replaced only on success, so every failure
                // path answers with it.
                reply = "ERROR# - Fehler beim Zoomen. Details finden Sie in der Diagnose des Gfx-Kernels.";

                // Each field ends at a '#'. A missing separator anywhere returns
                // FunctionCodeIpcError, but only the first one is also sent to DiagnoseError.
                int next = args.IndexOf('#');
                if (next == -1) {
                    DiagnoseError("[Zoom] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                string fileNameSource = UncRemoveDoubleSlashes(args.Substring(0, next));
                Logger.Info("Zoome Datei " + fileNameSource);
                args = NextArg(args, ref next);

                if (next == -1) {
                    return FunctionCodeIpcError;
                }
                string fileNameOut = UncRemoveDoubleSlashes(args.Substring(0, next));
                Logger.Info("Zieldatei " + fileNameOut);
                args = NextArg(args, ref next);

                if (next == -1) {
                    return FunctionCodeIpcError;
                }
                string xStr = args.Substring(0, next);
                Logger.Info("X " + xStr);
                args = NextArg(args, ref next);

                if (next == -1) {
                    return FunctionCodeIpcError;
                }
                string yStr = args.Substring(0, next);
                Logger.Info("Y " + yStr);

                try {
                    // A non-numeric x or y throws into the catch below and leaves the error reply.
                    int x = int.Parse(xStr);
                    int y = int.Parse(yStr);

                    // A 'jpg' or 'tif' value forces that output type and extension. E.g. target
                    // 'out\b.png' with 'jpg' becomes 'out\b.jpg' with _currentImageType set to
                    // Jpeg; a target already ending in '.JPG', or with no extension, is left as it
                    // is.
                    string format = UseFileFormat;
                    OpenImage(fileNameSource);

                    if (!string.IsNullOrEmpty(format)) {
                        string dir = Path.GetDirectoryName(fileNameOut);
                        string fileName = Path.GetFileNameWithoutExtension(fileNameOut);
                        string fileExt = Path.GetExtension(fileNameOut);

                        // GetDirectoryName can return null; an empty directory makes Path.Combine
                        // return just the new file name.
                        if (string.IsNullOrEmpty(dir)) {
                            dir = "";
                        }

                        if (format == "jpg") {
                            if (!string.IsNullOrEmpty(fileExt) && fileExt.ToLower() != ".jpg") {
                                _currentImageType = ImageType.Jpeg;
                                Logger.Info("Image conversion from " + fileExt + " to JPG");
                                fileNameOut = Path.Combine(dir, fileName + ".jpg");
                            }
                        }

                        if (format == "tif") {
                            if (!string.IsNullOrEmpty(fileExt) && fileExt.ToLower() != ".tif") {
                                _currentImageType = ImageType.Tiff;
                                Logger.Info("Image conversion from " + fileExt + " to TIF");
                                fileNameOut = Path.Combine(dir, fileName + ".tif");
                            }
                        }
                    }

                    // DPI mode changes only the resolution metadata, so TransformImage is called
                    // with a null command and just saves.
                    if (UseDPI) {
                        try {
                            _imageViewer.Image.Resolution = new Dpi(x, x, ResolutionUnit.Inch);

                            Logger.Info("Image sampling to " + x + " DPI");

                            TransformImage(fileNameOut, null);
                        }
                        catch (Exception e) {
                            Logger.Error("Sampling to " + x + " DPI Problem: " + e.Message);
                            throw;
                        }
                    }
                    else {
                        TransformImage(fileNameOut,
                            new ResampleCommand(Resample(x, y, _imageViewer.Image.Width, _imageViewer.Image.Height)));
                    }

                    reply = "Zoom done";
                }
                catch (Exception e) {
                    DiagnoseError("[Zoom] Datei: " + fileNameSource + " Meldung: " + e.Message);
                }
            }

            // Returns 0 whether or not the zoom succeeded; the caller reads the outcome from
            // reply.
            return 0;
        }

        /// <summary>
        /// Handles 'source#target#angle#': rotates the source into the target through
        /// TransformImage, then rewrites the target's EXIF and IPTC with RotateExifData. As in
        /// DoZoom, reply holds the error text until both steps succeed.
        /// </summary>
        private int DoRotate(string args, out string reply) {
            using (LogManager.GetTracer(Logger)) {
                reply = "ERROR# - Fehler beim Rotieren. Details finden Sie in der Diagnose des Gfx-Kernels.";

                int next = args.IndexOf('#');
                if (next == -1) {
                    DiagnoseError("[Rotate] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }
                string fileNameSource = UncRemoveDoubleSlashes(args.Substring(0, next));
                Logger.Info("Rotiere Datei " + fileNameSource);
                args = NextArg(args, ref next);

                if (next == -1) {
                    return FunctionCodeIpcError;
                }

                string fileNameOut = UncRemoveDoubleSlashes(args.Substring(0, next));
                Logger.Info("Ziel-Datei " + fileNameOut);

                args = NextArg(args, ref next);

                if (next == -1) {
                    return FunctionCodeIpcError;
                }

                // Commas become dots, so "90,5" and "90.5" both parse in any culture.
                string angleStr = args.Substring(0, next).Replace(',', '.');

                Logger.Info("Winkel " + angleStr);

                // Invariant culture makes the dot the decimal separator, e.g. '-90,0' becomes
                // '-90.0' and parses to -90.
                var angle = double.Parse(angleStr, CultureInfo.InvariantCulture);

                try {
                    OpenImage(fileNameSource);

                    // The target has to be saved first because RotateExifData reopens fileNameOut,
                    // which also replaces the image the viewer holds.
                    TransformImage(fileNameOut, new RotateCommand(angle));

                    // EXIF is rewritten on the rotated file after it is saved.
                    RotateExifData(fileNameOut, angle);

                    reply = "FunctionCodeRotate done.";
                } catch (Exception e) {
                    DiagnoseError("[Rotate] Datei: " + fileNameSource + " Meldung: " + e.Message);
                    reply = "ERROR# - Fehler beim Rotieren. Details finden Sie in der Diagnose des Gfx-Kernels.";
                }
            }
            return 0;
        }

        /// <summary>
        /// Answers 'width#height#gps#colours#' for the file named before the first '#'. E.g. a
        /// 640x480 image with 256 colours and GPS data yields '640#480#1#256#'; with _fastExif set
        /// the GPS field is '?'. A file that OpenImage cannot load still gets a reply, with width,
        /// height and colours all 0.
        /// </summary>
        private int DoGetImageAttributes(string args, out string reply) {
            using (LogManager.GetTracer(Logger)) {
                reply = "ERROR# - Fehler beim Ermitteln der Bilddaten. Details finden Sie in der Diagnose des Gfx-Kernels.";

                int next = args.IndexOf('#');
                if (next == -1) {
                    DiagnoseError("[GetImageAttributes] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                string file = UncRemoveDoubleSlashes(args.Substring(0, next));
                Logger.Info("Ermitteln der Bilddaten aus Datei " + file);

                try {
                    bool isGfx = true;
                    int x = 0, y = 0, col = 0;

                    try {
                        OpenImage(file);
                    }
                    catch (Exception)
                    {
                        isGfx = false;
                        Logger.Info("Kein Bild");
                    }

                    if (isGfx)
                    {
                        x = _imageViewer.Image.Width;
                        y = _imageViewer.Image.Height;
                        try
                        {
                            // If CountColors throws (logged as the CMYK case), the count is set to
                            // 9999 instead of failing the whole request.
                            col = (int)_imageViewer.Image.CountColors();
                        }
                        catch (Exception e)
                        {
                            col = 9999;
                            Logger.Info("Anzahl Farben bei CMYK auf 9999 gesetzt ( " + e.Message + ")");
                        }
                    }

                    string gpsData = "?";
                    if (!_fastExif) {
                        ExifAnalyzer analyzer = new ExifAnalyzer(file);
                        int gpsDataInt = analyzer.HasGpsData ? 1 : 0;
                        gpsData = gpsDataInt.ToString(CultureInfo.InvariantCulture);

                        Logger.Info("Bildinformationen zu " + file + " x: " + x + " y: " + y + " Farben: " + col + " GPSDaten: " + gpsDataInt);
                    }
                    else {
                        Logger.Info("Bildinformationen zu " + file + " x: " + x + " y: " + y + " Farben: " + col + " GPSDaten: nicht ermittelt.");
                    }

                    reply = x.ToString(CultureInfo.InvariantCulture) + "#" + y.ToString(CultureInfo.InvariantCulture) +
                            "#" + gpsData + "#" + col.ToString(CultureInfo.InvariantCulture) + "#";
                }
                catch (Exception e) {
                    DiagnoseError("[GetImageAttributes] Datei: " + file + " Meldung: " + e.Message);
                }
            }
            return 0;
        }

        /// <summary>
        /// Answers '1#' or '0#' depending on whether ExifAnalyzer finds GPS data in the file named
        /// before the first '#'. The file is not opened in the viewer here, and on an exception the
        /// preset error reply is returned.
        /// </summary>
        private int DoGetImageHasGPSData(string args, out string reply) {
            using (LogManager.GetTracer(Logger)) {
                reply = "ERROR# - Fehler beim Ermitteln der Bilddaten. Details finden Sie in der Diagnose des Gfx-Kernels.";

                int next = args.IndexOf('#');
                if (next == -1) {
                    DiagnoseError("[GetImageHasGPSData] Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                    return FunctionCodeIpcError;
                }

                string file = UncRemoveDoubleSlashes(args.Substring(0, next));
                Logger.Info("Ermitteln der Bilddaten aus Datei " + file);

                try {
                    ExifAnalyzer analyzer = new ExifAnalyzer(file);

                    int gpsData = analyzer.HasGpsData ? 1 : 0;

                    Logger.Info("Bildinformationen zu " + file + " GPSDaten: " + gpsData);

                    reply = gpsData.ToString(CultureInfo.InvariantCulture) + "#";
                }
                catch (Exception e) {
                    DiagnoseError("[GetImageHasGPSData] Datei: " + file + " Meldung: " + e.Message);
                }
            }
            return 0;
        }
    }
}
