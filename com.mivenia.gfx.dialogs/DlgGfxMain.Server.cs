/*
 * Runs the graphics kernel's request server and the helpers its handlers use. A background loop
 * creates a Win32 mailslot and polls it for queued text requests. It takes each request's function
 * name from the text before the first '#', maps it to a function code and dispatches it to a
 * handler. The reply goes out on a second mailslot. A shutdown request saves the
 * suppressed-message settings and exits the application, unless keep-alive is configured. The
 * remaining methods open images into the shared _imageViewer, rebuild TIFFs whose codec reports a
 * missing tag, parse '#'-separated arguments, format dates and times, clean IPTC text, scale sizes
 * and merge TIFF and IPTC tags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Atalasoft.Imaging;
using Atalasoft.Imaging.Codec;
using Atalasoft.Imaging.Codec.Tiff;
using Atalasoft.Imaging.Metadata;
using Atalasoft.Imaging.WinControls;
using Microsoft.Win32.SafeHandles;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.gfx.main;


namespace com.mivenia.gfx.dialogs
{
    /// <summary>
    /// Renderengine zur Nutzung aller Anwendungen.
    /// Vereint den Serverloop und die GUI - Komponenten.
    /// </summary>
    public partial class DlgGfxMain : Form
    {
        #region Serverloop

        /// <summary>
        /// Handelt genau eine Anfrage ab.
        /// </summary>
        private void ServerTransaction()
        {
            using (LogManager.GetTracer(Logger))
            {
                // The mailslot is created once per call and serves every request until an
                // exception or a shutdown ends the method. The third argument, -1, is the Win32
                // value for a read that waits without a timeout.
                SafeFileHandle mh = External.CreateMailslot(_pipeName,
                                0,
                                -1,
                                IntPtr.Zero);

                try
                {
                    // Polling loop: each pass reads how many messages are queued, handles exactly
                    // that many, then sleeps for Sleep before looking again.
                    while (true)
                    {
                        // A failed CreateMailslot yields an invalid handle. The exception thrown
                        // here ends this call, and WorkerDoWork then tries to create the mailslot
                        // again.
                        if (mh.IsInvalid)
                        {
                            throw new Exception("ungültiger Mailslot");
                        }
                        if (mh.IsClosed)
                        {
                            throw new Exception("geschlossener Mailslot");
                        }

                        IntPtr nextSize;
                        IntPtr messageCount;
                        IntPtr lpMaximumMessageSize;
                        IntPtr readTimeout;
                        IntPtr messageCount2;
                
                        // This first query is used only for messageCount. The sizes are queried
                        // again per message below, because each message can have a different
                        // length.
                        Boolean infoRead = External.GetMailslotInfo(mh,
                                      out lpMaximumMessageSize,
                                      out nextSize,
                                      out messageCount,
                                      out readTimeout);

                        if (!infoRead)
                        {
                            throw new Exception("GetMailslotInfo nicht möglich");
                        }

                        // The count is read once per pass, so messages that arrive while this
                        // batch is handled wait for the next pass.
                        long messages = messageCount.ToInt32();
                        for (int i = 0; i < messages; i++)
                        {
                            // Refreshes nextSize, the byte length of the message at the head of
                            // the queue, which the read below needs as its buffer size.
                            infoRead = External.GetMailslotInfo(mh,
                                      out lpMaximumMessageSize,
                                      out nextSize,
                                      out messageCount2,
                                      out readTimeout);


                            if (!infoRead)
                            {
                                throw new Exception("GetMailslotInfo nicht möglich");
                            }

                            // A read gets up to eleven attempts, with a pause of Sleep between
                            // failed ones. A zero counter is treated as a failed read, and the
                            // exception ends the server call.
                            int waitCount = 10;
                            // bei Lesefehler bis zu 10 mal versuchen
                            string inStr;

                            while ((!MailSlotReadMessage(
                                    mh,
                                    nextSize.ToInt32(),
                                    out inStr)
                                ) &&
                                (waitCount > 0))
                            {
                                Thread.Sleep(Sleep);
                                --waitCount;
                            }
                            if (waitCount == 0)
                            {
                                throw new Exception("MailSlot_ReadMessage nicht möglich");
                            }


                            // The request is split into a function code and the argument text
                            // after the first '#'. ShowWorking shows the busy state for as long as
                            // the handler runs.
                            int request = ServerCall(inStr, out string args);
                            ShowWorking(true, request);
                            int funcCode = Answer(request, args, out string result);
                            // The IPC error code, returned by Answer for codes it has no case for,
                            // is answered with the plain text "Error" instead of the handler's
                            // reply.
                            if (funcCode == FunctionCodeIpcError)
                            {
                                result = "Error";
                            }

                            if (funcCode == FunctionCodeShutdown)
                            {
                                // Shutdown ends the kernel only when keep-alive is off. With
                                // keep-alive on, the request is logged and dropped without a
                                // reply.
                                if (!IsKeepAlive())
                                {
                                    Logger.Info("Beende den GFX Kernel planmäßig durch Beenden von mivenia.");
                                    // The handle is closed here because return skips the later
                                    // close. _appIsShutDown makes the finally block skip its own
                                    // close.
                                    External.CloseHandle(mh);
                                    string filenameSuppressedMessages = "";
                                    try
                                    {
                                        // A failure to write the suppressed-message file is
                                        // reported to the user but does not stop the shutdown.
                                        filenameSuppressedMessages = Io.GetFileNameInMiveniaDocuments(FileNameSuppressedMessages);
                                        if (System.IO.File.Exists(filenameSuppressedMessages))
                                        {
                                            // Eigenschaft mehrfach setzen. Im AnyCloud Verzeichnis ist die Datei möglicherweise auf read-only gesetzt!
                                            File.SetAttributes(filenameSuppressedMessages, FileAttributes.Normal);
                                        }
                                        // schreibe ausgeblendete Meldungen in Datei
                                        XMessageBox.StoreSuppressedMessages(filenameSuppressedMessages);
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(
                                            "Die Einstellungen der ausgeblendeten Meldungen konnten nicht gespeichert werden." + Environment.NewLine +
                                            "Beim Schreibzugriff auf die Datei " + filenameSuppressedMessages + Environment.NewLine +
                                            "kam es zu folgendem Fehler:" + Environment.NewLine +
                                             ex.Message + Environment.NewLine +
                                             Environment.NewLine +
                                             "Bitte stellen Sie den Zugriff auf diese Datei sicher und versuchen es erneut.",
                                             "Konfigurierbare Meldungen",
                                             MessageBoxButtons.OK,
                                             MessageBoxIcon.Asterisk);
                                    }
                                    // Releasing the viewer's image before Application.Exit lets
                                    // the process end without the viewer still holding it.
                                    _imageViewer.Image = null;
                                    // The question on closing is for the user; mivenia itself ends the kernel.
                                    Closing -= MiveniaGfxFormClosing;
                                    // Removing the FormClosing handler before Exit keeps the
                                    // user's close question from appearing for this programmatic
                                    // close.
                                    Application.Exit();
                                    // Set after Exit so that the reply below is skipped; a real
                                    // shutdown is never answered, and the loop ends.
                                    _appIsShutDown = true;
                                    return;
                                }
                                else
                                {
                                    // ShowWorking(false) is needed here because break skips the
                                    // call at the end of the message loop. The break also leaves
                                    // the rest of this batch for the next polling pass.
                                    ShowWorking(false);
                                    Logger.Info("GFX Kernel wird nicht beendet, da die Konfiguration KeepAlive eingeschaltet ist.");
                                    break;
                                }
                            }

                            // Wenn egal wie die letzte Antwort war, senden sofern nicht geschlossen wird
                            if (!_appIsShutDown)
                            {
                                // Every non-shutdown request is answered, whatever the handler
                                // returned. The write gets the same retry budget as the read.
                                waitCount = 10;
                                while ((!MailSlotWriteMessage(_pipeNameBack,
                                    result)) &&
                                   (waitCount > 0))
                                {
                                    Thread.Sleep(Sleep);
                                    --waitCount;
                                }
                                if (waitCount == 0)
                                {
                                    throw new Exception("MailslotWriteMessage nicht möglich");
                                }
                            }

                            ShowWorking(false);
                        }
                        // The pause between polling passes keeps the loop from spinning when the
                        // queue is empty, since GetMailslotInfo does not block.
                        Thread.Sleep(Sleep);
                    }
                }
                catch (Exception e)
                {
                    // All failures inside the loop end up here: invalid handle, info or read or
                    // write failures, and handler exceptions. Each is reported through
                    // DiagnoseError and ends this server call.
                    DiagnoseError("[Serverloop] " + e.Message);
                }
                finally
                {
                    // The handle is released on every exit because WorkerDoWork creates the
                    // mailslot again under the same name, and Win32 refuses a mailslot name that
                    // is still in use. A shutdown has closed it already.
                    if (!_appIsShutDown)
                    {
                        External.CloseHandle(mh);
                    }
                }
            }

        }

        /// <summary>
        /// Arbeitet als ein separater Thread in einer Endlosschleife.
        /// </summary>
        /// <param name="dummy"></param>
        /// <param name="e"></param>
        private void WorkerDoWork(Object dummy, DoWorkEventArgs e)
        {
            // Runs on the worker thread for the life of the process. No cancellation is checked,
            // and the loop has no exit.
            while (true)
            {
                // Each call serves requests until an error ends it. The mailslot is then created
                // anew after a pause of 100 milliseconds.
                ServerTransaction();
                // Each ServerTransaction returns only after an error or a shutdown. After an
                // error, the pause comes before the mailslot is created again.
                Thread.Sleep(100);
            }
        }

        #endregion

        #region Online Hilfe

        /// <summary>
        /// Opens the compiled help file mivenia.chm, which must sit next to the executing
        /// assembly's first module. The topic is passed through unchanged, and no parent window is
        /// given.
        /// </summary>
        public static void ShowOnlineHelp(string topic)
        {
            using (LogManager.GetTracer(Logger))
            {
                //  Pfad des GFX (mivenia.exe)
                string outPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
                // Plain concatenation with a backslash, which builds a Windows path.
                outPath += @"\mivenia.chm";              
                Help.ShowHelp(null, outPath, default(HelpNavigator), topic);
            }
        }

        #endregion

        #region Bildoperationen

        /// <summary>
        /// Lädt eine Bilddatei, skaliert das Bild. Informiert alle Komponenten,
        /// die am Bildinhalt interessiert sind.
        /// </summary>
        /// <param name="path"></param>
        private void OpenImage(string path)
        {
            // Opens the image in the shared viewer and records its path and decoded type for later
            // requests. Decoder exceptions get one repair attempt for corrupt TIFFs.
            using (LogManager.GetTracer(Logger))
            {
                // A missing file is reported as an exception to the caller, and nothing in the
                // state is changed.
                if (!File.Exists(path))
                {
                    throw new Exception("[OpenImage] Bild nicht gefunden: " + path);
                }

                Logger.Info("Opening Image: " + path);

                // Path and type are stored before the viewer opens the file, so they already name
                // the new file if opening fails.
                _currentImagePath = path;

                _currentImageType = RegisteredDecoders.GetImageInfo(path).ImageType;

                try
                {
                    _imageViewer.Open(path);
                }
                catch (ArgumentException argEx)
                {
                    // Only logs a hint for one known codec message. The exception is then passed
                    // on to the TIFF check below.
                    HandleTooManyColorChannels(path, argEx);
                    // When the TIFF repair does not apply or does not succeed, the original
                    // ArgumentException is rethrown with its stack intact.
                    if (!HandleTifTagMissing(path, argEx))
                    {
                        throw;
                    }
                }
                
                Logger.Info("Opened Image: " + path);

                // BestFit zoom and the label are set only after a successful open or repair.
                _imageViewer.AutoZoom = AutoZoomMode.BestFit;                
                SetLabel(path);
            }
        }

        /// <summary>
        /// Matches a codec message case-insensitively by lower-casing it. On a match it writes a
        /// log entry asking the user to convert the image to RGB. It never throws and never changes
        /// state.
        /// </summary>
        private static void HandleTooManyColorChannels(string path, Exception argEx)
        {
            var exceptionMessage = argEx.Message.ToLower();
            if (exceptionMessage.Contains("an unexpected parameter value was passed to a method or property"))
            {
                Logger.Error("Das Bild " + path + " kann nicht verarbeitet werden, bitte konvertieren Sie es zu RGB oder speichern Sie es als Sonderformat.");
            }
        }

        /// <summary>
        /// Returns true only if the message names both a missing tag and the TIFF codec, and the
        /// file was rebuilt and reopened. Any exception during the attempt is wrapped with the
        /// original ArgumentException as inner exception.
        /// </summary>
        private bool HandleTifTagMissing(string path, Exception argEx)
        {
            var exceptionMessage = argEx.Message.ToLower();
            if (exceptionMessage.Contains("tag missing") &&
                exceptionMessage.Contains("error in tiff codec"))
            {
                try
                {
                    Logger.Warn("Das TIF-Bild " + path + " ist korrupt (fehlendes TIF Tag): " 
                        + argEx.Message);                    
                    // The viewer's image is dropped before the file is copied and replaced.
                    _imageViewer.Image = null;
                    // The backup overwrites an earlier backup of the same name. It is deleted only
                    // after a successful repair, so a failed repair leaves the untouched original
                    // next to the file.
                    var backup = path + ".corrupted.original";
                    File.Copy(path, backup, true);
                    if (RepairTiffWithMissingTag(path))
                    {
                        File.Delete(backup);
                        _imageViewer.Open(path);
                        return true;
                    }
                    else
                    {
                        Logger.Warn("Das Bild " + path + " wurde nicht korrigiert, Original gesichert unter " + backup);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Beim Versuch, ein korruptes Bild zu korrigieren kam es zum Fehler: " + ex.Message, argEx);
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds a TIFF file in place. GDI+ decodes every page, and Atalasoft reads the file's
        /// structure. Its image directories are replaced by one new directory per decoded page, the
        /// result is written to a temp file, and the temp file then replaces the original. Returns
        /// false if the file is missing or any step throws, with the exception logged.
        /// </summary>
        private static bool RepairTiffWithMissingTag(string tifImageFileName)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (!File.Exists(tifImageFileName))
                {
                    Logger.Warn("TIF-Datei " + tifImageFileName + " konnte nicht korrigiert werden, da die Datei nicht existiert.");
                    return false;
                }

                try
                {
                    string outFile = Path.GetTempFileName();
                    // The pages are decoded fully into memory first, so the source file can be
                    // opened again below and later deleted.
                    IEnumerable<Image> imageControlPages = GetAllPages(tifImageFileName);

                    using (FileStream stream = new FileStream(tifImageFileName, FileMode.Open, FileAccess.Read, FileShare.Read)) 
                    {
                        stream.Position = 0;

                        var tifFileRead = new TiffFile();
                        tifFileRead.Read(stream);

                        // The old directories are cleared so the saved file holds only the
                        // re-encoded pages, in the order GDI+ returned them.
                        tifFileRead.Images.Clear();
                        foreach (var page in imageControlPages)
                        {
                            TiffDirectory tiffPage = new TiffDirectory(AtalaImage.FromBitmap((Bitmap)page));
                            tifFileRead.Images.Add(tiffPage);
                        }

                        // Writing to a temp file keeps the original intact until the new file has
                        // been written completely.
                        tifFileRead.Save(outFile); 
                    }
                    foreach (var page in imageControlPages)
                    {
                        page.Dispose();
                    }

                    // The original is deleted only after the temp file is saved and the streams
                    // are closed. Delete then Move swaps the file in.
                    File.Delete(tifImageFileName);
                    File.Move(outFile, tifImageFileName);
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Warn("Problem in RepairTiffWithMissingTag: " + ex.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Returns every page of a multi-page image as a separate Image. Each page is saved as TIFF
        /// into its own MemoryStream and loaded again from there, so the pages stay usable after
        /// the source bitmap is disposed. A file with one page yields a list of one.
        /// </summary>
        private static IEnumerable<Image> GetAllPages(string file)
        {
            using (LogManager.GetTracer(Logger))
            {
                var allPages = new List<Image>();

                // GDI+ keeps the file locked for as long as this bitmap is alive, so it is disposed
                // once the pages are copied.
                using (var bitmap = (Bitmap)Image.FromFile(file))
                {
                    int noOfPages = bitmap.GetFrameCount(FrameDimension.Page);

                    for (int i = 0; i < noOfPages; i++)
                    {
                        // SelectActiveFrame changes which page Save writes, so it must come before
                        // each Save.
                        bitmap.SelectActiveFrame(FrameDimension.Page, i);
                        // The stream is left open on purpose, because GDI+ needs the stream of an
                        // Image loaded from it for as long as that image lives.
                        MemoryStream byteStream = new MemoryStream();
                        bitmap.Save(byteStream, ImageFormat.Tiff);
                        allPages.Add(Image.FromStream(byteStream));
                    }
                }
                return allPages;
            }
        }

        /// <summary>
        /// Turns a tag value into display text. For arrays, at most the first eight elements are
        /// joined with ", ", and "..." is appended when more exist. For example, a ten-element
        /// array gives its first eight values followed by "...". For other data, the text after the
        /// first ':' and one more character is used.
        /// </summary>
        private static string GetExifDataString(TiffTag exif)
        {
            using (LogManager.GetTracer(Logger))
            {
                string tmp = "";
                if (exif.Data.GetType().IsArray)
                {
                    Array exifData = (Array)exif.Data;
                    int len = Convert.ToInt32(Math.Min(exifData.Length, 8));

                    for (int i = 0; i < len; i++)
                    {
                        tmp += exifData.GetValue(i).ToString();
                        // Trennzeichen hinzufügen, falls nicht letztes Element
                        if (i != len - 1)
                        {
                            tmp += ", ";
                        }
                    }

                    if (exifData.Length > 8)
                    {
                        tmp += "...";
                    }
                }
                else
                {
                    // entferne alles vor und inkl. erstem ':'
                    string s = exif.ToString();
                    // Expects tag text of the form "name: value". The +2 skips the colon and the
                    // space after it.
                    tmp = s.Substring(s.IndexOf(":", 0, StringComparison.Ordinal) + 2);
                }
                return tmp;
            }
        }

        #endregion

        #region Tastaturabfrage nach weiteren Argumenten

        /// <summary>
        /// Prüft, ob der String ein weiteres Argument enthält, also ein '#'.
        /// Ab Position idx+1 wird nämlich abgefragt, ob ein '#' vorhanden ist.
        /// Wird also aufgerufen, wenn Sichergestellt ist, dass ein Argument
        /// enthalten sein muß.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        private bool HasNextArg(string args, int idx)
        {
            // Looks only at the text after position idx. For example, args "640#480" with idx 0
            // checks "40#480" and returns true. The change to idx is local and does not reach the
            // caller.
            using (LogManager.GetTracer(Logger))
            {
                string nextArg = args.Substring(idx + 1);

                idx = nextArg.IndexOf('#');

                return idx != -1;
            }
        }

        /// <summary>
        /// Schneidet exakt ein Argument aus der Liste.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="idx"></param>
        /// <returns></returns>
        private string NextArg(string args, ref int idx)
        {
            // Returns the whole remainder after idx, not just one field. idx is set to the
            // position of the next '#' within that remainder, which is relative to the returned
            // string and not to args. For example, args "640#480" with idx -1 returns "640#480"
            // and sets idx to 3.
            using (LogManager.GetTracer(Logger))
            {
                string nextArg = args.Substring(idx + 1);

                idx = nextArg.IndexOf('#');

                // A missing '#' is reported and logged with the full argument string. The
                // remainder is still returned, and idx is left at -1.
                if (idx == -1)
                {
                    DiagnoseError("Argumente nicht in korrekter Form!");
                    Logger.Debug("Argumente: " + args);
                }

                return nextArg;
            }
        }

        #endregion

        #region Bibliotheksfunktionen die den Server steuern

        /// <summary>
        /// Schneidet den Funktionscode heraus und liefert den Code, der zureck gegeben werden muß.
        /// </summary>
        /// <param name="pszRequest"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static int ServerCall(string pszRequest, out string args)
        {
            // Splits a request of the form "name#args" at its first '#' and maps the name to a
            // function code. For example, a zoom request "<name>#800#600" yields the zoom code and
            // args "800#600".
            using (LogManager.GetTracer(Logger))
            {
                // byte *belegung liegt an der Codierung in IPC.CALL() Java_IPC.CALL()
                string input = pszRequest;
                int retCode = FunctionCodeUnknown; // Funktion im Zweifel unbekannt, daher immer die Antwort "codeIErr".
                args = "";

                int signedArgPos = input.IndexOf('#');

                // Without any '#' the request is unknown and args stays empty. Even a shutdown
                // request must therefore end in '#' to be recognised.
                if (signedArgPos == -1)
                {
                    return retCode;
                }

                string function = input.Substring(0, signedArgPos);
                //  zweiter parameter der funktion, als argument für call methode weitergeben (bis jetzt mögl. int,Object, string)
                args = input.Substring(signedArgPos + 1);

                // The name must match one of the ServerCall constants exactly, because a string
                // switch compares ordinally and case-sensitively.
                switch (function)
                {
                    case ServerCallZoom: //<fCode>#<width>#<height>

                        retCode = FunctionCodeZoom;
                        break;

                    case ServerCallGetImageAttributes: // fCode, <ohne Argumente> 

                        retCode = FunctionCodeGetImageAttributes;
                        break;

                    case ServerCallGetImageHasGPSData: // fCode, ohne Argumente

                        retCode = FunctionCodegetImageHasGPSData;
                        break;
                    case ServerCallTimeshiftExif: // fCode, ohne Argumente

                        retCode = FunctionCodetimeshiftExif;
                        break;

                    case ServerCallGetImageattributesAndZoom: //<fCode>#<width>#<height>

                        retCode = FunctionCodeGetimageattributesandzoom;
                        break;

                    case ServerCallRotate: //<fCode>#<type>

                        retCode = FunctionCodeRotate;
                        break;

                    case ServerCallAnnotate: //<fCode>#<text>#<FlexibleAnnotation>

                        retCode = FunctionCodeAnnotate;
                        break;

                    case ServerCallCvtTif: //<fCode>#srcName#desName#procList

                        retCode = FunctionCodeCvtTif;
                        break;

                    case ServerCallCvtRaw: //<fCode>#filename

                        retCode = FunctionCodeCvtRaw;
                        break;

                    case ServerCallIptc: //<fCode>#portion#data

                        retCode = FunctionCodeWriteIptc;
                        break;

                    case ServerCallShutdown: //<fCode>

                        retCode = FunctionCodeShutdown;
                        break;

                    case ServerCallGetExif: // funktionCode

                        retCode = FunctionCodeGetExifData;
                        break;

                    case ServerCallGetIptc:

                        retCode = FunctionCodeGetIptcData; //  funktionsCode
                        break;

                    // Unknown names are logged and passed on as FunctionCodeUnknown, so Answer
                    // decides the reply.
                    default:
                        Logger.Warn("Unbekannte Serverfunktion aufgerufen: " + function);
                        retCode = FunctionCodeUnknown;
                        break;
                }

                return retCode;
            }
        }

        /// <summary>
        /// die eigentliche anwendungskritische funktionalitäten der gfx (unterscheidung je nach aufgerufener function in der gfx.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="args"></param>
        /// <param name="reply"></param>
        /// <returns></returns>
        private int Answer(int request, string args, out string reply)
        {
            // Dispatches a function code to its handler. Each handler sets the reply text and
            // returns the code that the server loop examines.
            using (LogManager.GetTracer(Logger))
            {
                // The default reply stays in place for shutdown and for codes with no case below.
                reply = "Error: Generic!";

                // Runs before every request, including shutdown.
                CheckFastExif();

                switch (request)
                {
                    case FunctionCodeZoom: return DoZoom(args, out reply);
                    case FunctionCodeGetImageAttributes: return DoGetImageAttributes(args, out reply);
                    case FunctionCodegetImageHasGPSData: return DoGetImageHasGPSData(args, out reply);
                    case FunctionCodetimeshiftExif: return DoTimeshiftExif(args, out reply);
                    case FunctionCodeGetimageattributesandzoom: return DoGetImageAttribsAndZoom(args, out reply);
                    case FunctionCodeRotate: return DoRotate(args, out reply);
                    case FunctionCodeCvtTif: return DoConvertTif(args, out reply);
                    case FunctionCodeCvtRaw: return DoConvertRaw(args, out reply);
                    case FunctionCodeAnnotate: return DoAnnotate(args, out reply);
                    case FunctionCodeWriteIptc: return DoWriteIptc(args, out reply);
                    case FunctionCodeGetExifData: return DoGetExifData(args, out reply);
                    case FunctionCodeGetIptcData: return DoGetIptcData(args, out reply);
                    // Shutdown needs no work here; the server loop acts on it, and the reply
                    // keeps the "Error: Generic!" default.
                    case FunctionCodeShutdown: return FunctionCodeShutdown;
                }

                // Codes without a case get the IPC error code, which the server loop answers with
                // "Error".
                return FunctionCodeIpcError;
            }
        }

        #endregion

        #region Allgemeine Helfer

        /// <summary>
        /// Baut ein Datum im String der Form dd.mm.yyyy zusammen.
        /// </summary>
        /// <param name="d"></param>
        /// <returns>string der dd.mm.yyyy (auch mit führenden Nullen) enthält</returns>
        private static string ConvertDate(DateTime d)
        {
            // Pads day and month to two digits, but not the year. For example, day 7 and month 3
            // give "07.03." followed by the unpadded year. InvariantCulture keeps the digits the
            // same under any system culture.
            using (LogManager.GetTracer(Logger))
            {
                string day = d.Day.ToString(CultureInfo.InvariantCulture);
                string month = d.Month.ToString(CultureInfo.InvariantCulture);
                string year = d.Year.ToString(CultureInfo.InvariantCulture);

                if (day.Length == 1)
                {
                    day = "0" + day;
                }

                if (month.Length == 1)
                {
                    month = "0" + month;
                }

                return day + "." + month + "." + year;
            }
        }


        /// <summary>
        ///  Baut eine Zeit im String der Form hh:mm:ss zusammen
        /// </summary>
        /// <param name="d"></param>        
        /// <returns>string der hh:mm:ss (auch mit führenden Nullen) enthält</returns>
        private static string ConvertTime(DateTime d)
        {
            // Pads hour, minute and second to two digits each, on the 24-hour clock. For example,
            // 9:05:07 gives "09:05:07".
            using (LogManager.GetTracer(Logger))
            {
                string hour = d.Hour.ToString(CultureInfo.InvariantCulture);
                string min = d.Minute.ToString(CultureInfo.InvariantCulture);
                string sec = d.Second.ToString(CultureInfo.InvariantCulture);

                if (hour.Length == 1)
                {
                    hour = "0" + hour;
                }

                if (min.Length == 1)
                {
                    min = "0" + min;
                }

                if (sec.Length == 1)
                {
                    sec = "0" + sec;
                }
                return hour + ":" + min + ":" + sec;
            }
        }


        /// <summary>
        /// Berechnet den größten gemeinsamen Teiler zweier Zahlen
        /// nach dem Euklid'schen Algorithmus.
        /// </summary>
        /// <param name="a">Zahl 1</param>
        /// <param name="b">Zahl 2</param>
        /// <returns>ggT</returns>
        private static int GgT(int a, int b)
        {
            // Euclid by repeated subtraction, which expects two positive numbers. For example,
            // (12, 18) gives (12, 6), then (6, 6), and returns 6.
            using (LogManager.GetTracer(Logger))
            {
                while (a != b)
                {
                    if (a > b)
                    {
                        a -= b;
                    }
                    else
                    {
                        b -= a;
                    }
                }
                return a;
            }
        }

        /// <summary>
        /// Encodes the text with the source encoding, converts the bytes to the destination
        /// encoding and decodes them again. Characters the destination cannot represent get that
        /// encoding's replacement. Null or empty input returns "" and is still logged.
        /// </summary>
        private static string ConvertCodePage(string stringForConversion, Encoding codepageSource, Encoding codepageDestination)
        {
            using (LogManager.GetTracer(Logger))
            {
                var stringConverted = "";

                if (!string.IsNullOrEmpty(stringForConversion))
                {
                    var buffer1 = codepageSource.GetBytes(stringForConversion);
                    var buffer2 = Encoding.Convert(codepageSource, codepageDestination, buffer1);
                    stringConverted = codepageDestination.GetString(buffer2);
                }

                Logger.Debug("Konvertierte Zeichenkette '" + stringForConversion
                    + "' [" + codepageSource.EncodingName
                    + "] -> '" + stringConverted
                    + "' [" + codepageDestination.EncodingName + "]");

                return stringConverted;
            }
        }

        /// <summary>
        /// Wandelt alle in Mac verwendeten Zeichen in für das Textfeld für Info und IPTC
        /// verwertbare Zeichen um. Hier werden zu Unix-Systemen verschiedene Dateiformate
        /// verwendet. so wird µ als Ã verwendet, das ich nicht darstellen kann.       
        /// </summary>
        /// <param name="stringFromMac"></param>        
        private static string ConvertStringFromMac(string stringFromMac)
        {
            // Replaces fixed character sequences one after another, each across the whole string.
            // The order of the calls decides the result, because a later replacement sees the
            // output of the earlier ones.
            using (LogManager.GetTracer(Logger))
            {
                stringFromMac = stringFromMac.Replace("Ã„", "Ä");
                stringFromMac = stringFromMac.Replace("Ã¤", "ä");

                stringFromMac = stringFromMac.Replace("Ã–", "Ö");
                stringFromMac = stringFromMac.Replace("Ã¶", "ö");

                stringFromMac = stringFromMac.Replace("Ãü", "ß");
                stringFromMac = stringFromMac.Replace("ÃŸ", "ß");

                stringFromMac = stringFromMac.Replace("š", "ö");
                stringFromMac = stringFromMac.Replace("†", "Ü");
                stringFromMac = stringFromMac.Replace("Ÿ", "ü");
                stringFromMac = stringFromMac.Replace("Š", "ä");
                stringFromMac = stringFromMac.Replace("§", "ß");

                stringFromMac = stringFromMac.Replace("Ãœ", "Ü");
                stringFromMac = stringFromMac.Replace("Ã¼", "ü");
                stringFromMac = stringFromMac.Replace("ÃŸ", "ß");


                stringFromMac = stringFromMac.Replace("uÌˆ", "ü");
                stringFromMac = stringFromMac.Replace("UÌˆ", "Ü");
                stringFromMac = stringFromMac.Replace("aÌˆ", "ä");
                stringFromMac = stringFromMac.Replace("AÌˆ", "Ä");
                stringFromMac = stringFromMac.Replace("oÌˆ", "ö");
                stringFromMac = stringFromMac.Replace("OÌˆ", "Ö");



                // Removing this character at this point also changes what the two replacements
                // after it can still match.
                stringFromMac = stringFromMac.Replace("Â", "");
                stringFromMac = stringFromMac.Replace("Â©", "©");
                stringFromMac = stringFromMac.Replace("Â®", "®");
                return stringFromMac;
            }
        }



        /// <summary>
        /// maxLen muss hier angegeben werden, da zusätzliche Zeichen
        ///  mit abgeschnitten werden und somit schon geprüft werden muss, wenn der String converiert
        ///  wird und nicht erst, wenn er geschrieben wird.
        /// </summary>
        /// <param name="read"></param>
        /// <param name="maxLen"> </param>
        /// <returns></returns>
        private static string CleanString(string read, int maxLen)
        {
            // Prepares IPTC text for a '#'-separated reply. The steps run in a fixed order: escape
            // check, optional code-page conversion, cut to maxLen, removal of special characters,
            // sequence fix-up, optional whitelist, and whitespace collapse. Because the cut
            // happens before later removals and trims, the result can be shorter than maxLen.
            using (LogManager.GetTracer(Logger))
            {
                string stringForConversion = read;

                // This exact escape text as a whole value is treated as a misused section-1 IPTC
                // tag and replaced by an empty string.
                if (stringForConversion.Equals("\x1B%G"))
                {
                    Logger.Warn("Ein IPTC-Tag der Section 1 wurde falsch verwendet.");
                    stringForConversion = "";
                }

                if (_convertCodeNecessary)
                {
                    stringForConversion = ConvertCodePage(stringForConversion, _codepageSource, _codepageDestination);
                }

                if (stringForConversion.Length > maxLen)
                {
                    // The cut is followed by a Trim, so a space at the cut point does not survive.
                    stringForConversion = stringForConversion.Remove(maxLen).Trim();
                }

                // '#' is removed because it separates fields in server replies, and a value
                // containing it would shift every later field.
                stringForConversion = stringForConversion.Replace("#", string.Empty);
                stringForConversion = stringForConversion.Replace("'", "-");
                stringForConversion = stringForConversion.Replace("\"", "-");
                stringForConversion = stringForConversion.Replace("^", "-");
                stringForConversion = stringForConversion.Replace("~", "-");


                stringForConversion = ConvertStringFromMac(stringForConversion);
                if (!_convertCodeNecessary)
                {
                    // Without code-page conversion, every character outside the allowed set
                    // becomes a space, including letters beyond the listed umlauts and ß. With
                    // conversion on, the converted characters are kept.
                    stringForConversion = Regex.Replace(stringForConversion, @"[^a-zA-Z0-9@©\(\)\+\-\.,\&äÄüÜöÖß\[\]]", " ");
                }
                // Collapses runs of two or more whitespace characters into one space, after the
                // replacements above may have created them.
                stringForConversion = Regex.Replace(stringForConversion, @"\s\s+", " ");
                stringForConversion = stringForConversion.Trim();

                // Compares lengths only, so a change that keeps the length is not logged.
                if (read.Length != stringForConversion.Length)
                {
                    Logger.Info("Bereinige Zeichenfolge von '" + read + "' nach '" + stringForConversion + "'");
                }

                return stringForConversion;
            }
        }

        #endregion
        /// <summary>
        /// Löscht Doppel-Backslashes außer im Bereich des Anfangs des Strings, der ansonsten kein UNC wäre.
        /// </summary>
        /// <param name="strIn"></param>
        private static string UncRemoveDoubleSlashes(string strIn)
        {
            // Collapses every doubled backslash, then restores the UNC prefix. For example, the
            // text \\server\\share first becomes \server\share, then gets its leading backslash
            // back as \\server\share. Expects a non-empty string, since result[0] is read.
            using (LogManager.GetTracer(Logger))
            {
                var result = strIn.Replace(@"\\", @"\");

                // restore leading slashes
                if (result[0].Equals('\\'))
                {
                    result = @"\" + result;
                }

                return result;
            }
        }

        /// <summary>
        /// Read-only pass-through to the shared network availability object. Each read asks it
        /// again instead of caching.
        /// </summary>
        private bool IsOnline
        {
            get
            {
                using (LogManager.GetTracer(Logger))
                {
                    return _networkConnectionAvailability.IsOnline;
                }
            }
        }


        #region Helper

        /// <summary>
        /// berechnet zur gegebenen Wunsch-Größe und optional einer
        /// Ausgangsgröße die neue Größe, die der Scaler erwartet.
        /// </summary>
        /// <param name="newX"></param>
        /// <param name="newY"></param>
        /// <param name="curX"></param>
        /// <param name="curY"></param>
        /// <returns></returns>
        private static Size Resample(int newX, int newY, int curX, int curY)
        {
            // Computes a target size that keeps the current aspect ratio. Values are truncated to
            // int. Either new value may be 0 to mean "derive from the other", but not both.
            using (LogManager.GetTracer(Logger))
            {
                if (newX == 0 && newY == 0)
                {
                    throw new Exception("Neue Breite und Höhe sind 0");
                }

                if (curX == 0)
                {
                    throw new Exception("Aktuelle Breite ist 0");
                }

                if (curY == 0)
                {
                    throw new Exception("Aktuelle Höhe ist 0");
                }

                // Width to height ratio of the current size. For example, 4000x3000 gives 1.333.
                double scaleXY = (double)curX / curY;

                // Only the height is given. For example, with ratio 1.333 and newY 300, the result
                // is 400x300.
                if (newX == 0)
                {
                    return new Size((int)(newY * scaleXY), newY);
                }

                if (newY == 0)
                {
                    return new Size(newX, (int)(newX / scaleXY));
                }

                // Test 1
                double height = newX / scaleXY;
                double width = height * scaleXY;

                if (height <= newY && width <= newX)
                {
                    return new Size((int)width, (int)height);
                }

                // Test 2
                width = newY * scaleXY;
                height = width / scaleXY;

                return new Size((int)width, (int)height);
            }
        }

        /// <summary>
        /// gibt zu einem gegebenen Tag das tag in der gegebenen collection zurueck
        /// </summary>
        /// <param name="id"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private static TiffTag GetTagWithId(int id, IEnumerable col)
        {
            // Returns the first tag with the given ID, or null if none has it. Every element of
            // col is cast to TiffTag, so any other element type throws InvalidCastException.
            using (LogManager.GetTracer(Logger))
            {
                return (from TiffTag tiffTag in col where tiffTag.ID == id select tiffTag)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// mische folgende Tags in die bestehende Sammlung:
        /// - Lösche existierendes Tag mit der selben ID
        /// - Füge es am Ende der Sammlung an
        /// </summary>
        /// <param name="tag"></param>
        /// <param name="col"></param>
        private static void MergeTagInto(TiffTag tag, TiffTagCollection col)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Only the first tag with the same ID is removed. A tag that is the same object as
                // the one being added is not removed.
                TiffTag t = GetTagWithId(tag.ID, col);

                if (t != null && t != tag)
                {
                    col.Remove(t);
                }

                // The new tag always goes at the end of the collection, so a merge moves a
                // replaced tag's position to the end.
                col.Add(tag);
            }
        }


        /// <summary>
        ///  Schreibt einen Iptcdatensatz in eine Iptcliste.
        /// </summary>
        /// <param name="iptc"></param>
        /// <param name="section"></param>
        /// <param name="id"></param>
        /// <param name="index"></param>
        /// <param name="data"></param>
        private static void AddIptc(ref IptcCollection iptc, int section, int id, int index, string data)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Values are stored trimmed, and empty or whitespace-only data adds no tag at all.
                string str = data.Trim();
                if (str.Length > 0)
                {
                    iptc.Add(new IptcTag(section, id, index, str));
                }
            }
        }

        #endregion
    }
}
