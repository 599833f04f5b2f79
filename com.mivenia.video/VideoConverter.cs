/*
 * Loads a video through NReco's FFProbe and FFMpegConverter, exposes its streams, duration and
 * single frames for stepping through it, and runs ffmpeg jobs on it: trim, a two-part split,
 * rotation, evenly spaced stills, scene change stills and web MP4 renditions. Loading through
 * VideoFile fills the stream counts, frame rate and duration in microseconds (VideoTimeBase per
 * second) that the navigation and job methods read, while the current frame position is kept in
 * seconds in CurrentPts. The public job starters store offsets, output names and step counters in
 * shared fields, then DoConvert starts one of four BackgroundWorkers, so they return before the
 * work is done. A job ends by raising its result event or, when ErrorOccured or WasCancelled is
 * set, by deleting what it wrote and raising AbortedEvent. A split runs as two worker passes, the
 * completion of the first starting the second, while the Silent and GrepMode variants work on the
 * caller's thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using NReco.VideoConverter;
using NReco.VideoInfo;
using System.Globalization;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;

namespace com.mivenia.video
{
    /** class to abstractly encapsulate the conversions on the videos.
     */
    public class VideoConverter
    {
        /// <summary>
        /// Static, so every instance and the static helpers log through the same logger; most
        /// methods open a tracer scope from it.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(VideoConverter));

        /// <summary>
        /// DoConvert uses this to pick the worker and stores it in
        /// _currentVideoConversionOperation. StopConversion maps Rotate and Trim to
        /// FilmConvertedEvent and Split to FilmSplittedEvent, and throws
        /// ArgumentOutOfRangeException for any other value. Explode and SceneChangeDetection report
        /// through their workers' completion handlers instead.
        /// </summary>
        private enum VideoConversionOperation
        {
            Rotate,
            Split,
            Trim,
            Explode,
            SceneChangeDetection
        }

        /// method to handle the abortion of operations
        public delegate void Aborted(string errorMessage);
        public delegate void VideoExploded(string filename, List<string> explodedFiles);
        public delegate void VideoSceneChangeDetected(string filename, List<string> explodedFiles);
        public delegate void VideoConverted(string filmConverted);
        public delegate void VideoSplitted(string filenamePart1, string filenamePart2);
        /// <summary>
        /// total and current are whole seconds of media when the progress comes from ffmpeg, and
        /// counts of saved stills when it comes from Explode.
        /// </summary>
        public delegate void ConversionStepProcessed(int total, int current);

        /// <summary>
        /// Split and Trim raise their result from inside the split worker's DoWork, so those
        /// handlers run on the worker thread. Rotate, Explode and scene detection raise theirs from
        /// RunWorkerCompleted, which BackgroundWorker posts to the context that called
        /// RunWorkerAsync.
        /// </summary>
        public event VideoSplitted FilmSplittedEvent;
        public event VideoConverted FilmConvertedEvent;
        /// <summary>
        /// The list handed to handlers is the converter's own _explodedFiles, which the next
        /// Explode or scene detection run clears and refills, so a handler has to copy it to keep
        /// it.
        /// </summary>
        public event VideoExploded FilmExplodedEvent;
        public event VideoSceneChangeDetected FilmSceneChangeDetectedEvent;
        /// <summary>
        /// Fed from the converter's ConvertProgress callback for ffmpeg jobs, but only while
        /// _explodeEventsOnly is false; during Explode only the per-still overload reaches it.
        /// </summary>
        public event ConversionStepProcessed ConversionStepEvent;
        /// <summary>
        /// Raised by the result methods in place of their result event when ErrorOccured or
        /// WasCancelled is set, carrying the current ErrorMessage.
        /// </summary>
        public event Aborted AbortedEvent;


        // Liste der Dateien, die explodiert werden. Hier werden die Namen und die Daten gespeichert
        private readonly List<string> _explodedFiles = new List<string>();
        // Nummer der aktuell behandelten Szene bei Szenenwechselerkennung
        private int _sceneChangeNumber = 1;
        // Liste von Zeitstempeln der gespeicherten Images
        private readonly Dictionary<String, double> _mapExplodedTimeStamps = new Dictionary<string, double>();
        /// <summary>
        /// There is one worker per job kind, and Trim and Split both run on _threadWorkerSplit.
        /// RunWorkerAsync on a worker that is still busy throws InvalidOperationException, so a job
        /// cannot start while another job on the same worker runs.
        /// </summary>
        private readonly BackgroundWorker _threadWorkerRotate = new BackgroundWorker();
        private readonly BackgroundWorker _threadWorkerSplit = new BackgroundWorker();
        private readonly BackgroundWorker _threadWorkerExplode = new BackgroundWorker();
        private readonly BackgroundWorker _threadWorkerSceneChangeDetection = new BackgroundWorker();

        // der aktuelle zeitzaehler muss hiermit multipliziert werden um in sekunden anzuzeigen
        public readonly int VideoTimeBase = 1000000;
        // Enthaelt den aktuellen Filter string fuer ffmpeg, damit das Video in die richtige Richtung gedreht wird
        private string _rotateFilter;

        /// <summary>
        /// The one converter used by every job and frame grab here. Its ConvertProgress drives
        /// ConversionStepEvent, and scene detection hangs its log handler on LogReceived.
        /// CancelRunningThread calls Abort on it, and the jobs treat an FFMpegException with
        /// ErrorCode -1 as that abort.
        /// </summary>
        private readonly FFMpegConverter _videoConverter = new FFMpegConverter();
        /// <summary>
        /// Probes a file for its stream list and duration each time VideoFile is set and in
        /// RotateGrepMode.
        /// </summary>
        private readonly FFProbe _videoInfo = new FFProbe();

        // Pfadstrings für Konvertierung im Hintergrundthread
        private string _currentVideoFileName;
        /// <summary>
        /// Holds the path that Close cleared, so ReOpen can load it again; stays empty until Close
        /// runs.
        /// </summary>
        private string _currentVideoFileNameForReOpen;
        /// <summary>
        /// Together with _currentStepConversion this counts the ffmpeg passes of one job.
        /// StartConversion asserts current &lt; max and counts a pass, and StopConversion finishes
        /// the job once current reaches max. Explode reuses both as the number of stills to take
        /// and taken.
        /// </summary>
        private int _maxStepConversion;
        private int _currentStepConversion;
        /// <summary>
        /// Selects the pass the split worker runs: -1 is the single trim pass, 0 the first split
        /// part and 1 the second.
        /// </summary>
        private int _currentStepSplit;
        /// <summary>
        /// Read by StopConversion, and so by EndError, to decide which result event a finished or
        /// failed job raises.
        /// </summary>
        private VideoConversionOperation _currentVideoConversionOperation;
        /// <summary>
        /// Output paths of the two split parts, "&lt;name&gt;-2&lt;ext&gt;" and
        /// "&lt;name&gt;-1&lt;ext&gt;" beside the input, set by Split.
        /// </summary>
        private String _splitOutputFileName2;
        private String _splitOutputFileName1;
        /// <summary>
        /// Output of Trim and Rotate, "&lt;name&gt;-1&lt;ext&gt;" beside the input. InputFile and
        /// Trim set it, and Rotate reads it as either of them left it.
        /// </summary>
        private String _convertOutputFileName;
        // Hilfsvariable fuer SplitVideo
        private long _usTrimStart;
        /// <summary>
        /// Offset and length of the trim pass in microseconds, set by Trim.
        /// </summary>
        private long _usTrimLength;
        /// <summary>
        /// Start of part 2 and the lengths of both split parts, in microseconds, set by Split.
        /// </summary>
        private long _usSplitStartPart2;
        private long _usSplitLengthPart1;
        private long _usSplitLengthPart2;
        /// <summary>
        /// Duration of the loaded file in microseconds: FFProbe's duration in seconds times
        /// VideoTimeBase. It is 0 until a file is loaded.
        /// </summary>
        private double _durationInMicroSeconds;
        // Datemanetei des Videos, b.z.w den Quelldatei bei Rotiert, Split, Trim
        private String _pathInputFile;
        /// <summary>
        /// Attribute view of the loaded file. GetStreamsInfo fills FirstVideoIndex and
        /// FirstAudioIndex only while they hold -1, so each new file needs a fresh instance before
        /// that call.
        /// </summary>
        private MediaAttributes _mediaInfo;
        // Fortschritt wird nur ueber die Explode-Schritte gemeldet
        private bool _explodeEventsOnly;

        //Parameter, falls einen bestimmte Anzahl Szenen generiert sollten. Sonst 24 
        public int NumParts;
        /// <summary>
        /// Scene score limit as a percentage. SceneChangeDetection checks that it lies from 1 to 99
        /// and divides it by 100, so 30 becomes gt(scene,0.3).
        /// </summary>
        public int Threshold;
        // Position des Frames in die aktuelle Video Datei
        public float CurrentPts;
        // der Speicher ort, von welchen die Explodeteile gleich abspeicher werden
        public String ExplodeDesPath;
        /// <summary>
        /// Static, so setting it changes frame grabs for every instance. When true, each grab first
        /// probes the file for rotate metadata and, if a tag is found, extracts the frame with
        /// -noautorotate.
        /// </summary>
        public static bool IgnoreAutorotate { get; set; }
        /// <summary>
        /// Counts of streams whose codec type is video or audio, set on load; other stream kinds
        /// are not counted. A zero VideoStreamCount makes the decode methods return false and
        /// VideoBitRate return "0".
        /// </summary>
        public int VideoStreamCount;
        public int AudioStreamCount;
        /// <summary>
        /// Frames per second of the first video stream. One frame step is 1 / FrameRate seconds,
        /// e.g. 0.04 s at 25 fps. Only a file with a video stream updates it.
        /// </summary>
        public float FrameRate;
        // Enthaelt den aktuellen Screenshot im Speicher
        public System.Drawing.Image CurrentVideoScreenshot;
        /// <summary>
        /// Marker that the showinfo filter writes before each selected frame's time in seconds;
        /// both the log handler and FindPtsTime search for it.
        /// </summary>
        const string PtsTime = "pts_time:";


        // Filter um einem Szenenwechsel zu erkennen
        // siehe http://superuser.com/questions/639081/how-to-concatenate-two-videos-with-ffmpeg
        // und http://ffmpeg.org/ffmpeg-filters.html#select_002c-aselect
        private String _filePathSceneChange;
        /// <summary>
        /// Number of frame intervals DecodeNext jumps; at 25 fps a factor of 2 moves 0.08 s per
        /// call. DecodePrevious ignores it.
        /// </summary>
        public int FastPlayFactor = 1;

        // indicates if splitting operation was cancelled by the user
        public bool WasCancelled { get; private set; }

        /// <summary>
        /// IsValidVideoFile removes the semicolons and splits on '*', giving an empty first entry
        /// followed by ".avi", ".mov" and so on. The entries must stay lowercase because the
        /// extension is lowercased before the comparison.
        /// </summary>
        private const string VideoExtensions = "*.avi;*.mov;*.rm10;*.m1v;*.mp2;*.svcd;*.flv;*.mp4;*.rm20;*.m2v;*.m4v;*.mp3;*.dvd;*.ipod;*.ogg;*.swf;*.aac;*.wav;*.3gp;*.mkv;*.psp;*.wmv;*.ac3;*.wma;*.mpg;*.mts";

        //extra arguments for rotating. -preset ultrafast is needed to rotate short film
        // -c:a copy: seems to needed, reson unknown
        private const string RotateCustomOutputArgs = " -preset ultrafast -c:a copy ";

        /// <summary>
        /// Wires each worker's DoWork and RunWorkerCompleted and lets them be cancelled. The
        /// workers report no progress themselves, since ffmpeg progress comes through
        /// ConvertProgress instead. No file is loaded here, so VideoFile or InputFile must be set
        /// before any member that checks for an open file.
        /// </summary>
        public VideoConverter()
        {
            using (LogManager.GetTracer(Logger))
            {
                ErrorOccured = false;
                ErrorMessage = string.Empty;
                _currentVideoFileName = string.Empty;
                _currentVideoFileNameForReOpen = string.Empty;
                // thread used for rotate
                _threadWorkerRotate.DoWork += ThreadWorkerRotateDoWork;
                _threadWorkerRotate.WorkerSupportsCancellation = true;
                _threadWorkerRotate.WorkerReportsProgress = false;
                _threadWorkerRotate.RunWorkerCompleted += ThreadWorkerRotateRunWorkerCompleted;
                // thread used for split
                _threadWorkerSplit.DoWork += ThreadWorkerSplitDoWork;
                _threadWorkerSplit.WorkerSupportsCancellation = true;
                _threadWorkerSplit.WorkerReportsProgress = false;
                _threadWorkerSplit.RunWorkerCompleted += ThreadWorkerSplitRunWorkerCompleted;
                _threadWorkerExplode.DoWork += ThreadWorkerExplodeDoWork;
                _threadWorkerExplode.WorkerSupportsCancellation = true;
                _threadWorkerExplode.WorkerReportsProgress = false;
                _threadWorkerExplode.RunWorkerCompleted += ThreadWorkerExplodeRunWorkerCompleted;
                _threadWorkerSceneChangeDetection.DoWork += ThreadWorkerSceneChangeDetectionDoWork;
                _threadWorkerSceneChangeDetection.WorkerSupportsCancellation = true;
                _threadWorkerSceneChangeDetection.WorkerReportsProgress = false;
                _threadWorkerSceneChangeDetection.RunWorkerCompleted += ThreadWorkerSceneChangeDetectionRunWorkerCompleted;
                _videoConverter.ConvertProgress += OnConversionStepProcessed;
                _durationInMicroSeconds = 0;
            }
        }

        /// <summary>
        /// Reloads the input through VideoFile so the stream data and bit rate match the file being
        /// rotated, then runs one ffmpeg pass. RotateWithoutAuto records failure in ErrorOccured or
        /// WasCancelled instead of throwing, and the completion handler turns those flags into the
        /// result or abort event.
        /// </summary>
        private void ThreadWorkerRotateDoWork(object sender, DoWorkEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                ErrorOccured = false;
                VideoFile = _pathInputFile;
                _maxStepConversion = 1;
                _currentStepConversion = 0;
                RotateWithoutAuto(VideoBitRate);
            }
        }

        /// <summary>
        /// Reloads the input and takes the stills. Explode records any error, and the completion
        /// handler then raises the result or the abort.
        /// </summary>
        private void ThreadWorkerExplodeDoWork(object sender, DoWorkEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                ErrorOccured = false;
                VideoFile = _pathInputFile;
                Explode();
            }
        }

        /// <summary>
        /// Reloads only when the loaded path differs from the input path, e.g. after Close emptied
        /// it, which spares a second probe in the usual case.
        /// </summary>
        private void ThreadWorkerSceneChangeDetectionDoWork(object sender, DoWorkEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                ErrorOccured = false;
                if (!VideoFile.Equals(_pathInputFile))
                    VideoFile = _pathInputFile;
                SceneChangeDetection();
            }
        }

        /// <summary>
        /// Runs one pass per start, chosen by _currentStepSplit. The step counters are reset to 0
        /// of 1 each time, so StartConversion's check passes on both split runs even though Split
        /// set the maximum to 2. StopConversion then finishes the job on the trim pass and on part
        /// 2.
        /// </summary>
        private void ThreadWorkerSplitDoWork(object sender, DoWorkEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // After a cancelled first part the completion handler still starts the second run,
                // which ends here because WasCancelled stays set.
                if (WasCancelled || _threadWorkerSplit.CancellationPending)
                    return;
                ErrorOccured = false;
                VideoFile = _pathInputFile;
                _maxStepConversion = 1;
                _currentStepConversion = 0;
                // Nothing changes _currentStepSplit during DoWork, so at most one of the three
                // passes runs per start.
                if (_currentStepSplit == -1)
                    SplitVideo(_usTrimStart, _usTrimLength, _currentVideoFileName, _convertOutputFileName);
                if (WasCancelled || _threadWorkerSplit.CancellationPending)
                    return;
                if (_currentStepSplit == 0)
                    SplitVideo(0, _usSplitLengthPart1, _currentVideoFileName, _splitOutputFileName1);
                if (WasCancelled || _threadWorkerSplit.CancellationPending)
                    return;
                if (_currentStepSplit == 1)
                    SplitVideo(_usSplitStartPart2, _usSplitLengthPart2, _currentVideoFileName, _splitOutputFileName2);
            }
        }

        /// <summary>
        /// Runs after DoWork returns; OnVideoExploded checks the flags Explode set and chooses
        /// between the result and the abort path.
        /// </summary>
        private void ThreadWorkerExplodeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                OnVideoExploded(_currentVideoFileName, _explodedFiles);
            }
        }

        /// <summary>
        /// Runs after the scene detection DoWork and chooses between result and abort by the flags
        /// SceneChangeDetection set.
        /// </summary>
        private void ThreadWorkerSceneChangeDetectionRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                OnVideoSceneChangeDetected(_currentVideoFileName, _explodedFiles);
            }
        }

        /// <summary>
        /// For Rotate this handler, not StopConversion, ends the job, raising the result or the
        /// abort for the rotate output.
        /// </summary>
        private void ThreadWorkerRotateRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                OnVideoConverted(_convertOutputFileName);
            }
        }

        // nach dem ersten Teil des Splits wird der zweite Teil gestartet
        private void ThreadWorkerSplitRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Part 2 is started only after part 1's worker pass has completed, because a
                // BackgroundWorker cannot be restarted while it is still busy, and only when part 1
                // succeeded.
                if (_currentStepSplit == 0 && !ErrorOccured)
                {
                    // Part 2 reports the finished split itself through StopConversion, and this
                    // handler raises no event.
                    _currentStepSplit = 1;
                    SplitVideo();
                }
            }
        }

        /// reacts on raising of the border hand event
        private void OnAborted(String errorMessage)
        {
            // Callers pass the current ErrorMessage, which a cancel leaves unchanged.
            using (LogManager.GetTracer(Logger))
            {
                if (AbortedEvent != null)
                {
                    AbortedEvent(errorMessage);
                }
            }
        }

        /// <summary>
        /// On failure or cancel it deletes every file still listed in _explodedFiles, the field
        /// rather than the parameter, then raises AbortedEvent. On success it checks that the
        /// source video exists before handlers get the list.
        /// </summary>
        private void OnVideoExploded(String filename, List<string> explodedFiles)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (ErrorOccured || WasCancelled)
                {
                    for (int i = 0; i < _explodedFiles.Count; i++)
                    {
                        if (File.Exists(_explodedFiles[i]))
                            File.Delete(_explodedFiles[i]);
                    }
                    OnAborted(ErrorMessage);
                }
                else if (FilmExplodedEvent != null)
                {
                    Assert.AssertFileExists(filename);
                    FilmExplodedEvent(filename, explodedFiles);
                }
            }
        }

        /// <summary>
        /// Follows the same rule for scene stills: on failure the stills ffmpeg already wrote and
        /// the log handler listed are removed.
        /// </summary>
        private void OnVideoSceneChangeDetected(String filename, List<string> explodedFiles)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (ErrorOccured || WasCancelled)
                {
                    for (int i = 0; i < _explodedFiles.Count; i++)
                    {
                        if (File.Exists(_explodedFiles[i]))
                            File.Delete(_explodedFiles[i]);
                    }
                    OnAborted(ErrorMessage);
                }
                else if (FilmSceneChangeDetectedEvent != null)
                {
                    Assert.AssertFileExists(filename);
                    FilmSceneChangeDetectedEvent(filename, explodedFiles);
                }
            }
        }

        /// <summary>
        /// AbortedEvent is raised before the partial output is deleted, so its handlers run while
        /// the file still exists. The deletion uses _convertOutputFileName, whatever filename was
        /// passed.
        /// </summary>
        private void OnVideoConverted(String filename)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (ErrorOccured || WasCancelled)
                {
                    // bei Abbruch die angefangene Datei loeschen
                    OnAborted(ErrorMessage);
                    if (File.Exists(_convertOutputFileName))
                        File.Delete(_convertOutputFileName);
                }
                else if (FilmConvertedEvent != null)
                {
                    Assert.AssertNotNullOrEmpty(filename, "filename");
                    Assert.AssertFileExists(filename);
                    FilmConvertedEvent(filename);
                }
            }
        }

        /// <summary>
        /// On failure or cancel both part paths are removed, so a finished part 1 is discarded when
        /// part 2 fails.
        /// </summary>
        private void OnVideoSplitted(String filenamePart1, String filenamePart2)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (ErrorOccured || WasCancelled)
                {
                    // bei Abbruch die angefangene Datei loeschen
                    OnAborted(ErrorMessage);
                    if (File.Exists(filenamePart1))
                        File.Delete(filenamePart1);
                    if (File.Exists(filenamePart2))
                        File.Delete(filenamePart2);
                }
                else if (FilmSplittedEvent != null)
                {
                    Assert.AssertNotNullOrEmpty(filenamePart1, "filenamePart1");
                    Assert.AssertFileExists(filenamePart1);
                    Assert.AssertNotNullOrEmpty(filenamePart2, "filenamePart2");
                    Assert.AssertFileExists(filenamePart2);
                    FilmSplittedEvent(filenamePart1, filenamePart2);
                }
            }
        }

        /// <summary>
        /// Reports ffmpeg progress in seconds, rounded by Convert.ToInt32, which rounds halves to
        /// even: 12.5 s gives 12 and 13.5 s gives 14. It stays muted while _explodeEventsOnly is
        /// set, so during Explode the event only sees still counts.
        /// </summary>
        private void OnConversionStepProcessed(object sender, ConvertProgressEventArgs args)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (ConversionStepEvent != null && _explodeEventsOnly == false)
                {
                    ConversionStepEvent(Convert.ToInt32(args.TotalDuration.TotalSeconds), Convert.ToInt32(args.Processed.TotalSeconds));
                }
            }
        }

        /// <summary>
        /// Only Explode uses this overload, and only while _explodeEventsOnly is set, so the two
        /// overloads never feed the event at the same time.
        /// </summary>
        private void OnConversionStepProcessed(int total, int current)
        {
            using (LogManager.GetTracer(Logger))
            {
                // an progress bar melden nur wenn nur diese einschaltet wird
                if (ConversionStepEvent != null && _explodeEventsOnly == true)
                {
                    ConversionStepEvent(total, current);
                }
            }
        }

        // Track der Zeitstempel bei der Szenenwechselerkennung
        private void OnSceneChangeDetectionLogReceived(object sender, FFMpegLogEventArgs args)
        {
            // Each log line with the marker is paired with the next number of the -scd%05d.jpg
            // pattern, so the third such line records "<base>-scd00003.jpg" with its time. This
            // relies on ffmpeg writing one file per logged frame, in the same order.
            if (args.Data.Contains(PtsTime))
            {
                var filename = _filePathSceneChange + _sceneChangeNumber.ToString("00000") + ".jpg";
                _explodedFiles.Add(filename);
                _mapExplodedTimeStamps[filename] = FindPtsTime(args.Data);
                _sceneChangeNumber++;
            }
        }

        /// <summary>
        /// Yields one "path|value" string per recorded still. The value is the frame time in
        /// seconds after scene detection, e.g. "clip-scd00002.jpg|4.004", or the percent position
        /// after an Explode without ExplodeDesPath.
        /// </summary>
        public IEnumerable<String> Scenes
        {
            get
            {
                foreach (var key in _mapExplodedTimeStamps.Keys)
                {
                    yield return key + "|" + _mapExplodedTimeStamps[key];
                }
            }
        }

        public String VideoFile
        {
            get { return _currentVideoFileName; }
            set
            {
                using (LogManager.GetTracer(Logger))
                {
                    Logger.Info("Lade Video: " + value);
                    // Cleared first, so a missing file leaves no file open. If the file exists but
                    // probing fails, both name fields already hold the new path when the
                    // ArgumentException is thrown.
                    _currentVideoFileName = string.Empty;
                    if (string.IsNullOrEmpty(value) || !File.Exists(value))
                    {
                        Logger.Error("Videodatei exsitiert nicht: " + value);
                        throw new FileNotFoundException("Videodatei exsitiert nicht: " + value);
                    }
                    try
                    {
                        _currentVideoFileName = value;
                        _pathInputFile = value;
                        var info = _videoInfo.GetMediaInfo(value);
                        // Must be built before GetStreamsInfo, which writes the first stream
                        // indexes into it.
                        _mediaInfo = new MediaAttributes(value);
                        GetStreamsInfo(info);
                    }
                    catch (Exception ex)
                    {
                        String msg = string.Format("Problem mit Videodatei {0}: {1}", value, ex.Message);
                        Logger.Error(msg);
                        // Only the message is carried over; the original exception is not
                        // attached.
                        throw new ArgumentException(msg);
                    }
                }
            }
        }

        public String InputFile
        {
            get { return _pathInputFile; }
            set
            {
                using (LogManager.GetTracer(Logger))
                {
                    // Sets the paths without probing, so stream counts and duration stay those of
                    // the last loaded file. It also derives the output that Rotate uses:
                    // "clip.mov" in "D:\v" gives "D:\v\clip-1.mov".
                    _currentVideoFileName = value;
                    _pathInputFile = value;
                    var directory = Path.GetDirectoryName(_currentVideoFileName) ?? ".\\\\";
                    _convertOutputFileName = Path.Combine(directory, Path.GetFileNameWithoutExtension(_currentVideoFileName) + "-1" + Path.GetExtension(_currentVideoFileName));
                }
            }
        }

        public String VideoBitRate
        {
            get
            {
                using (LogManager.GetTracer(Logger))
                {
                    Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                    // The attribute may be empty for a stream that names no bit rate, and
                    // BitRateArgument then adds no -b:v.
                    return VideoStreamCount > 0 ? _mediaInfo.GetAttributeValueFromFirstVideoStream("bit_rate") : "0";
                }
            }
        }

        public String CurrentPosition
        {
            get
            {
                using (LogManager.GetTracer(Logger))
                {
                    Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                    // For example, CurrentPts 83.5 gives 83,500,000 µs and "00:01:23:500".
                    return PositionToString(CurrentPositionInMicroSeconds);
                }
            }
        }

        public Double DurationInMicroSeconds
        {
            get
            {
                using (LogManager.GetTracer(Logger))
                {
                    Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                    return _durationInMicroSeconds;
                }
            }
        }

        /// <summary>
        /// Set by EndError and by the catch blocks of the jobs. Cleared by StartConversion, by
        /// ResetErrors and at the start of each worker and Silent run.
        /// </summary>
        public bool ErrorOccured { get; private set; }

        public String ErrorMessage { get; private set; }

        /// <summary>
        /// Whole seconds times the floored frame rate, computed by CalculateFrames.
        /// </summary>
        public int CountFrames { get; private set; }

        /// <summary>
        /// True only when the loaded file has a video stream and a positive duration.
        /// </summary>
        public bool TrackingEnabled { get; private set; }

        // position des aktuellen Frames in Mikrosekunden
        public long CurrentPositionInMicroSeconds
        {
            get
            {
                using (LogManager.GetTracer(Logger))
                {
                    Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                    // Converts seconds to microseconds through float, so it carries float
                    // precision: at 300 s the float step is about 30 µs.
                    return (long)(CurrentPts * VideoTimeBase);
                }
            }
        }

        // startet die Konvertierung
        private void StartConversion()
        {
            // Counts one ffmpeg pass and clears the error state, so a failure from an earlier pass
            // or job does not send this one down the abort path.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                Assert.AssertTrue(_currentStepConversion < _maxStepConversion, "Der aktuelle Verarbeitungsschritt ist bereits groesser oder gleich des maximalen Schrittes");
                _currentStepConversion++;
                ErrorOccured = false;
                ErrorMessage = string.Empty;
            }
        }

        // nach Konvertierung alles abschliessen
        private void StopConversion(bool cancel)
        {
            // With cancel, or once every pass counted by StartConversion is done, raises the
            // operation's result event. That event takes the abort path when ErrorOccured or
            // WasCancelled is set. Otherwise it calls DoConvert to start the next pass.
            using (LogManager.GetTracer(Logger))
            {
                if (_currentStepConversion >= _maxStepConversion || cancel)
                {
                    switch (_currentVideoConversionOperation)
                    {
                        case VideoConversionOperation.Rotate:
                            OnVideoConverted(_convertOutputFileName);
                            break;
                        case VideoConversionOperation.Split:
                            OnVideoSplitted(_splitOutputFileName1, _splitOutputFileName2);
                            break;
                        case VideoConversionOperation.Trim:
                            OnVideoConverted(_convertOutputFileName);
                            break;
                        default:
                            Logger.Error("Unbekannte Operation: " + _currentVideoConversionOperation);
                            throw new ArgumentOutOfRangeException();
                    }
                }
                else
                    DoConvert(_currentVideoConversionOperation);
            }
        }

        // liefert die zeit des pts_time-Wertes in der bei Szenenwechselerkennung gesetzten Zeile
        // als double
        private double FindPtsTime(string text)
        {
            // Offset just past "pts_time:". In "n:2 pts:120120 pts_time:4.004 pos:5120" the text
            // after it is "4.004 pos:5120".
            var pipeOffset = text.IndexOf(PtsTime, StringComparison.Ordinal) + PtsTime.Length;

            // Startposition der ersten Markierung
            string token = text.Substring(pipeOffset).Trim();

            // Cuts at the first space, so "4.004 pos:5120" gives "4.004"; a value at the end of
            // the line is used whole.
            string subtoken = token.IndexOf(" ", StringComparison.Ordinal) > 0 ? token.Substring(0, token.IndexOf(" ", StringComparison.Ordinal)) : token;
            double value;
            // en-US keeps '.' as the decimal separator whatever the machine culture. When parsing
            // fails, TryParse leaves 0, which is returned.
            Double.TryParse(subtoken, NumberStyles.Any, CultureInfo.GetCultureInfo("en-US"), out value);
            return value;
        }

        // berechnet die Anzahl der Frames im Film
        private void CalculateFrames(List<MediaInfo.StreamInfo> videoStreams)
        {
            // For example, 10,000,000 µs at 29.97 fps gives 10 s × 29 = 290 frames, since flooring
            // the rate drops its fraction. Only the first video stream is used.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");

                // && stops before videoStreams[0] when there is no video stream.
                if (VideoStreamCount > 0 && videoStreams[0].FrameRate > 0)
                {
                    if (DurationInMicroSeconds > 0)
                    {
                        CountFrames = (int)(DurationInMicroSeconds / VideoTimeBase * Math.Floor(videoStreams[0].FrameRate));
                    }
                }
                else
                {
                    CountFrames = 0;
                }
                Logger.Info("Anzahl Frames: " + CountFrames);
            }
        }

        // wandelt Position in Mikrosekunden in Stringrepraesentation (hh:MM:ss:mmm) 
        private String PositionToString(long position)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Uses integer division throughout. For example, 3,723,456,000 µs is 3723 s plus
                // 456,000 µs and gives "01:02:03:456". Hours are not wrapped at 24.
                return String.Format("{0:D2}:{1:D2}:{2:D2}:{3:D3}", (position / VideoTimeBase / 60 / 60), (position / VideoTimeBase / 60) % 60, (position / VideoTimeBase) % 60, (position % VideoTimeBase * 1000 / VideoTimeBase));
            }
        }

        public String GetVideoPositionForTrackbarValue(int value, int maxvalue)
        {
            // Maps the trackbar value to a share of the duration; 50 of 200 on an 8 s video gives
            // 2,000,000 µs and "00:00:02:000".
            var positionInMicroSeconds = (long)Math.Round(1.0 * value / maxvalue * DurationInMicroSeconds);
            return PositionToString(positionInMicroSeconds);
        }

        // Called to end the thread because of errors
        private void EndError(String errorMessage)
        {
            // StopConversion(true) raises the current operation's event, which sees ErrorOccured,
            // deletes partial outputs and raises AbortedEvent with this message. Called from the
            // checks in Split, Trim or Rotate, this happens on the caller's thread before anything
            // starts.
            using (LogManager.GetTracer(Logger))
            {
                Logger.Error(errorMessage);
                ErrorOccured = true;
                ErrorMessage = errorMessage;
                StopConversion(true);
            }
        }

        // Konvertiert im Hintergrundthread nach entsprechendem Workflow des Operation einer Klasse
        // der letzte Schritt ist immer Rename der temp Datei in die Ziel Datei
        private void DoConvert(VideoConversionOperation operation)
        {
            // Clears WasCancelled from the previous job and stores the operation for
            // StopConversion. Rotate, Explode and scene detection only start their worker, while
            // Trim and Split first choose the split pass.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                WasCancelled = false;
                _currentVideoConversionOperation = operation;
                // For Split this is 0, since Split resets the counter, so the first run does part
                // 1.
                var dummySplitOffset = _currentStepConversion;
                Logger.Info("Operation: " + operation);
                switch (operation)
                {
                    case VideoConversionOperation.Trim:
                        _currentStepSplit = -1;
                        SplitVideo();
                        break;
                    case VideoConversionOperation.Rotate:
                        RotateVideo();
                        break;
                    case VideoConversionOperation.Split:
                        _currentStepSplit = dummySplitOffset;
                        SplitVideo();
                        break;
                    case VideoConversionOperation.Explode:
                        ExplodeVideo();
                        break;
                    case VideoConversionOperation.SceneChangeDetection:
                        VideoSceneChangeDetection();
                        break;
                    default:
                        Logger.Error("Unbekannte Operation: " + operation);
                        throw new ArgumentOutOfRangeException("Unbekannte Operation: " + operation);
                }
            }
        }

        /// <summary>
        /// Sets WasCancelled and asks each busy worker to stop. For rotate and split the running
        /// ffmpeg conversion is also aborted, while Explode notices the flag between stills. Of the
        /// DoWork methods, only the split worker reads CancellationPending.
        /// </summary>
        public void CancelRunningThread()
        {
            using (LogManager.GetTracer(Logger))
            {
                if (_threadWorkerRotate.IsBusy)
                {
                    WasCancelled = true;
                    _threadWorkerRotate.CancelAsync();
                    _videoConverter.Abort();
                }
                if (_threadWorkerExplode.IsBusy)
                {
                    WasCancelled = true;
                    _threadWorkerExplode.CancelAsync();
                }
                if (_threadWorkerSplit.IsBusy)
                {
                    WasCancelled = true;
                    _threadWorkerSplit.CancelAsync();
                    _videoConverter.Abort();
                }
            }
        }

        private void SplitVideo(long start, long length, String inputFileName, string outputFileName)
        {
            using (LogManager.GetTracer(Logger))
            {
                try
                {
                    // Converts microseconds to seconds as text with '.' decimals; start 90,000,000
                    // and length 30,500,000 give "-ss 90 -t 30.5".
                    var theLength = (((float)length) / VideoTimeBase).ToString(CultureInfo.GetCultureInfo("en-US"));
                    var theStart = (((float)start) / VideoTimeBase).ToString(CultureInfo.GetCultureInfo("en-US"));
                    Logger.Info(String.Format("Split Video Start:{0}, Laenge:{1}, Quelldatei:{2}, Zieldatei{3}", theStart, theLength, inputFileName, outputFileName));
                    StartConversion();
                    var settings = new ConvertSettings();
                    // Above 600,000,000 µs (ten minutes) of output, the ultrafast preset is used
                    // and no bit rate is passed. Shorter cuts keep the source video bit rate.
                    if (length > 60 * 10 * VideoTimeBase) // preset ultrafast for film longer then 10 min
                        settings.CustomOutputArgs = String.Format(" -ss {0} -t {1}  -preset ultrafast", theStart, theLength);
                    else
                        settings.CustomOutputArgs = String.Format(" -ss {0} -t {1} {2}", theStart, theLength, BitRateArgument(VideoBitRate));
                    // Stops ffmpeg from turning frames by their rotate tag, so the cut keeps the
                    // stored orientation.
                    settings.CustomInputArgs = " -noautorotate";
                    _videoConverter.ConvertMedia(inputFileName, null, outputFileName, null, settings);
                    // Only the trim pass and part 2 finish the job; after part 1 the completion
                    // handler starts part 2.
                    if (_currentStepSplit == -1 || _currentStepSplit == 1)
                        StopConversion(false);
                }
                catch (FFMpegException ex)
                {
                    // ErrorCode -1 is how this code recognises an aborted conversion, and it is
                    // handled as a cancel.
                    if (ex.ErrorCode == -1)
                    {
                        WasCancelled = true;
                        StopConversion(true);
                    }
                    else
                    {
                        EndError("SplitVideo " + _currentVideoFileName + " schlug fehl: " + ex.Message);
                    }
                }
                catch (Exception ex)
                {
                    // An exception after CancelRunningThread set WasCancelled also counts as a
                    // cancel, not as an error.
                    if (WasCancelled)
                        StopConversion(true);
                    else
                    {
                        Logger.Error("SplitVideo Fehler: " + ex.Message);
                        EndError(ex.Message);
                    }
                }
            }
        }

        private void RotateVideo()
        {
            using (LogManager.GetTracer(Logger))
            {
                // RunWorkerAsync returns at once and throws if this worker is still busy; the same
                // holds for the three starters below.
                _threadWorkerRotate.RunWorkerAsync();
            }
        }

        private void ExplodeVideo()
        {
            using (LogManager.GetTracer(Logger))
            {
                _threadWorkerExplode.RunWorkerAsync();
            }
        }

        private void VideoSceneChangeDetection()
        {
            using (LogManager.GetTracer(Logger))
            {
                _threadWorkerSceneChangeDetection.RunWorkerAsync();
            }
        }

        private void SplitVideo()
        {
            using (LogManager.GetTracer(Logger))
            {
                _threadWorkerSplit.RunWorkerAsync();
            }
        }

        // Laedt die das Vorschaufenster des Films
        // frameTime in Sekunden: Zeitstempel ab wo geladen wird
        public bool GetVideoThumbnailAt(float frameTime)
        {
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                if (VideoStreamCount <= 0)
                    return false;
                // Image.FromStream needs its stream open for the image's lifetime, so this stream
                // is not disposed.
                var outStream = new MemoryStream();
                try
                {
                    TryGetVideoThumnail(frameTime, outStream);
                    //wenn wir im letzten Frame sind, bekommen wir einen Fehler.
                    //Das hier wird in der Privatmethode probiert
                    //holt das Bild aus dem schwarzen Schleier raus.
                    CurrentPts = frameTime;
                    // An empty stream means nothing was decoded. The time then steps back one
                    // frame interval until a frame comes out: at 25 fps, 10.0 s, then 9.96 s, then
                    // 9.92 s. CurrentPts keeps the requested time, not the one that worked.
                    while (outStream.Length == 0)
                    {
                        Logger.Info("Kann den Frame bei " + frameTime + " nicht holen. Versuche anstattdessen den vorherigen zu holen.");
                        //um vor oder hinter ein Frame weiterzukommen, muss man eine Frame-Rate abziehen 
                        frameTime = frameTime - 1 / FrameRate;
                        TryGetVideoThumnail(frameTime, outStream);
                    }
                    CurrentVideoScreenshot = Image.FromStream(outStream);
                    return true;
                }
                catch (Exception ex)
                {
                    // Failures are expected while a cancel runs, so the warning is skipped then.
                    if (!WasCancelled)
                        Logger.Warn("Fehler bei GetVideoThumbnail: " + ex.Message);
                    return false;
                }
            }
        }

        // Holt das Frame nach der aktuellen Anzeigeposition
        public bool DecodeNext()
        {
            // Advances CurrentPts by FastPlayFactor frame intervals before checking the end. Past
            // the end it returns false and leaves CurrentPts beyond the duration.
            using (LogManager.GetTracer(Logger))
            {
                if (VideoStreamCount <= 0)
                {
                    Logger.Warn("Fehler bei DecodeNext");
                    return false;
                }
                // um ein Frame weiterzukommen, muss man eine Frame-Rate anrechen
                CurrentPts = CurrentPts + 1 / FrameRate * FastPlayFactor;
                if (CurrentPts > DurationInMicroSeconds / VideoTimeBase)
                    // over the end
                    return false;
                return GetVideoThumbnailAt(CurrentPts);
            }
        }

        public bool DecodeFirst()
        {
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                // mindeste Position = 0
                if (GetVideoThumbnailAt(0f))
                    return true;
                Logger.Warn("Fehler bei DecodeFirst");
                return false;
            }
        }

        public bool DecodeLast()
        {
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                // Requests the duration itself; GetVideoThumbnailAt backs off frame by frame to
                // the last frame that decodes.
                var cpos = (float)(DurationInMicroSeconds / VideoTimeBase);
                if (GetVideoThumbnailAt(cpos))
                    return true;
                Logger.Warn("Fehler bei DecodeLast");
                return false;
            }
        }

        public void ResetErrors()
        {
            using (LogManager.GetTracer(Logger))
            {
                // Clears only the error state; WasCancelled stays set until the next DoConvert or
                // Silent run.
                ErrorOccured = false;
                ErrorMessage = string.Empty;
            }
        }

        // holt das Frame vor der aktuellen Anzeigeposition
        public bool DecodePrevious()
        {
            // Steps back one frame interval. A position below 0 falls back to DecodeFirst. A
            // position still within the last frame interval returns false: at 25 fps on a 10 s
            // video, anything above 9.96 s.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                if (VideoStreamCount <= 0)
                {
                    Logger.Warn("Fehler bei DecodePrevious");
                    return false;
                }
                // um ein Frame weiterzukommen, muss man eine Frame-Rate anrechen
                CurrentPts = CurrentPts - 1 / FrameRate;
                if (CurrentPositionInMicroSeconds < 0)
                    return DecodeFirst();
                // before the first
                if (CurrentPts > DurationInMicroSeconds / VideoTimeBase - (1 / FrameRate))
                    // over the end
                    return false;
                return GetVideoThumbnailAt(CurrentPts);
            }
        }

        public bool DecodeFrame(long desirePts)
        {
            // desirePts is in microseconds and is clamped to FirstFrame below and the duration
            // above. For example, 12,000,000 on a 10 s video becomes 10,000,000 and is grabbed at
            // 10.0 s.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertTrue(desirePts >= 0, "ungueltige Position (<0)");
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                Logger.Info("Navigiere zu Position: " + desirePts);
                Logger.Debug("Aktuelle Position : " + CurrentPositionInMicroSeconds);
                Logger.Debug("Max Position : " + DurationInMicroSeconds);
                if (desirePts <= FirstFrame)
                    desirePts = FirstFrame;
                if (desirePts > DurationInMicroSeconds)
                    desirePts = (long)DurationInMicroSeconds;
                // Here false means nothing new was decoded, not an error; the current screenshot
                // already shows that position.
                if (desirePts == CurrentPositionInMicroSeconds)
                    // position already decoded -> skip                    
                    return false;
                return GetVideoThumbnailAt(desirePts / (float)VideoTimeBase);
            }
        }

        // Ausgabe vom Metadaten-Information als Text
        public string GetMetaDataInfo()
        {
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                return _mediaInfo.GetMetadata();
            }
        }

        // Startet das Splitten des Videos um ein Einzelmoment des Videos
        // splitPosition ist die UI-Position
        public void Split(long splitPosition)
        {
            // splitPosition, in microseconds, must lie strictly inside the video. Outside that
            // range the job aborts through EndError without starting.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                if (splitPosition >= _durationInMicroSeconds || splitPosition <= 0)
                {
                    EndError(string.Format("Position zum Zerteilen {0} passt nicht zum Aufteilen des Films mit der Länge {1}", splitPosition, _durationInMicroSeconds));
                    return;
                }
                var directory = Path.GetDirectoryName(_currentVideoFileName) ?? ".\\\\";
                _splitOutputFileName2 = Path.Combine(directory, Path.GetFileNameWithoutExtension(_currentVideoFileName) + "-2" + Path.GetExtension(_currentVideoFileName));
                _splitOutputFileName1 = Path.Combine(directory, Path.GetFileNameWithoutExtension(_currentVideoFileName) + "-1" + Path.GetExtension(_currentVideoFileName));

                // For example, a 60 s video split at 20,000,000 µs gives part 1 from 0 to 20 s and
                // part 2 from 20 s with a length of 40,000,000 µs.
                _usSplitStartPart2 = splitPosition;
                _usSplitLengthPart1 = _usSplitStartPart2;
                _usSplitLengthPart2 = (long)DurationInMicroSeconds - _usSplitStartPart2;
                _maxStepConversion = 2;
                _currentStepConversion = 0;
                DoConvert(VideoConversionOperation.Split);
            }
        }

        // startet den Trimm-Vorgang durch ffmpeg
        // trimPosition ist die position in microsekunden, also nicht die UI-Position
        // dabei ist trimLeft = true bedeutet, dass das Material links der Position weggeschnitten wird, ansonsten rechts
        public void Trim(long trimPosition, bool trimLeft, long trimEnd = 0)
        {
            // trimPosition must lie strictly inside the video; trimEnd is not checked against the
            // duration.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                if (trimPosition >= _durationInMicroSeconds || trimPosition <= 0)
                {
                    EndError(string.Format("Position {0} passt nicht zum Trimmen des Films mit der Länge {1}", trimPosition, _durationInMicroSeconds));
                    return;
                }
                var directory = Path.GetDirectoryName(_currentVideoFileName) ?? ".\\\\";
                // Trim muss in die temporaere Datei schreiben, welche umbenannt wird.
                _convertOutputFileName = Path.Combine(directory, Path.GetFileNameWithoutExtension(_currentVideoFileName) + "-1" + Path.GetExtension(_currentVideoFileName));

                // Three cases, shown for a 60 s video with trimPosition 15,000,000. With trimEnd
                // 45,000,000, the range 15 s to 45 s is kept. With trimLeft, 15 s to 60 s is kept.
                // Otherwise, 0 to 15 s is kept.
                if (trimEnd > 0)
                {
                    _usTrimStart = trimPosition;
                    _usTrimLength = (trimEnd - trimPosition);
                }
                else
                    if (trimLeft)
                    {
                        _usTrimStart = trimPosition;
                        _usTrimLength = (long)DurationInMicroSeconds - trimPosition;
                    }
                    else
                    {
                        _usTrimStart = 0;
                        _usTrimLength = trimPosition;
                    }

                _maxStepConversion = 1;
                _currentStepConversion = 0;
                DoConvert(VideoConversionOperation.Trim);
            }
        }

        // Startet den Vorgang des Drehens bei -90,90, 180
        public void Rotate(int angle)
        {
            // Only -90, 90 and 180 get through CreateRotateFilterParam. Any other angle inside the
            // range check throws NotSupportedException to the caller before any work starts. The
            // output goes to _convertOutputFileName, which InputFile or an earlier Trim must have
            // set.
            using (LogManager.GetTracer(Logger))
            {
                if (angle >= 360 || angle <= -360)
                {
                    EndError(string.Format("Rotationswinkel {0} ist ungueltig.", angle));
                    return;
                }
                _rotateFilter = CreateRotateFilterParam(angle);
                DoConvert(VideoConversionOperation.Rotate);
            }
        }

        // Startet den Vorgang des Explodieren einer Anzahl von semantisch gewichtigen Frames aus einem Video
        public void Explode(int numParts)
        {
            // Starts the worker and returns at once; the stills and their list arrive through
            // FilmExplodedEvent or AbortedEvent.
            using (LogManager.GetTracer(Logger))
            {
                NumParts = numParts;
                DoConvert(VideoConversionOperation.Explode);
            }
        }

        // Startet den Vorgang zum Erkennen der Szenenwechsel
        public void SceneChangeDetection(int threshold)
        {
            // Starts the worker and returns at once; the stills arrive through
            // FilmSceneChangeDetectedEvent and their times through Scenes.
            using (LogManager.GetTracer(Logger))
            {
                Threshold = threshold;
                DoConvert(VideoConversionOperation.SceneChangeDetection);
            }
        }

        public void ExplodeSilent(int numParts)
        {
            using (LogManager.GetTracer(Logger))
            {
                // a cancel or error of an earlier operation is not this one's
                WasCancelled = false;
                ErrorOccured = false;
                NumParts = numParts;
                // Runs on the caller's thread, so ConversionStepEvent and the final event are
                // raised there, and the call returns only after the stills are saved or the run
                // failed.
                Explode();
                OnVideoExploded(_currentVideoFileName, _explodedFiles);
            }
        }

        public void SceneChangeDetectionSilent(int threshold)
        {
            using (LogManager.GetTracer(Logger))
            {
                WasCancelled = false;
                ErrorOccured = false;
                Threshold = threshold;
                // Runs synchronously, and the result or abort event follows on the caller's thread
                // once ffmpeg has finished.
                SceneChangeDetection();
                OnVideoSceneChangeDetected(_currentVideoFileName, _explodedFiles);
            }
        }

        // Startet den Vorgang des Drehens bei -90,90, 180
        public void RotateGrepMode(int angle)
        {
            // Rotates synchronously. It reloads the stream data from the input path, reads the bit
            // rate directly and skips Rotate's angle range check. It ends with Close, so members
            // that check for an open file fail until ReOpen or a new VideoFile.
            using (LogManager.GetTracer(Logger))
            {
                ErrorOccured = false;

                _rotateFilter = CreateRotateFilterParam(angle);

                var info = _videoInfo.GetMediaInfo(_pathInputFile);

                _mediaInfo = new MediaAttributes(_pathInputFile);
                GetStreamsInfo(info);

                var bitRate = _mediaInfo.GetAttributeValueFromFirstVideoStream("bit_rate");
                RotateWithoutAuto(bitRate);
                Close();
                // Raised after Close, so handlers find no file open; the path is the output that
                // InputFile or Trim derived.
                OnVideoConverted(_convertOutputFileName);
            }
        }

        // den aktuellen Stream bzw. Videodatei benntzende Pfidstrings schliessen
        public void Close()
        {
            // Keeps the path for ReOpen and empties the current name, which every member that
            // checks for an open file then rejects.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                _currentVideoFileNameForReOpen = _currentVideoFileName;
                _currentVideoFileName = string.Empty;
            }
        }

        // das aktuelle Video reloaden
        public void ReOpen()
        {
            using (LogManager.GetTracer(Logger))
            {
                // Reloads through VideoFile, which probes the file again and throws if it is gone.
                if (!String.IsNullOrEmpty(_currentVideoFileNameForReOpen))
                    VideoFile = _currentVideoFileNameForReOpen;
            }
        }

        // Startframe
        public void SetStartFrame()
        {
            using (LogManager.GetTracer(Logger))
            {
                // start_pts of the first video stream, or -1 when it is missing or not an integer.
                // FirstFrame is 0 until this runs.
                FirstFrame = ParseInt(_mediaInfo.GetAttributeValueFromFirstVideoStream("start_pts"));
            }
        }

        // startframe des Films
        public long FirstFrame { get; private set; }

        public String SaveCurrentImageToFile()
        {
            using (LogManager.GetTracer(Logger))
            {
                // The still goes beside the video with the extension swapped, so "clip.mp4" gives
                // "clip.jpg". During Explode the name is already "...-scene-N.jpg" and is kept.
                var image = Path.ChangeExtension(_currentVideoFileName, ".jpg");
                // wenn kein Bilde da, kein fehler geben. also kein ValidateAbsolutpath hierfuer
                if (File.Exists(image))
                {
                    // An older still that cannot be deleted, e.g. because it is still locked,
                    // makes the method return null without saving.
                    try
                    {
                        //try loeschen, falls gibt beim Speichern ein Fehler, falls die Datei noch gelockt ist.
                        File.Delete(image);
                    }
                    catch (Exception)
                    {
                        String message = "Konnte den existierenden Thumbnail " + image + " nicht überschreiben.";
                        Logger.Error(message);
                        return null;
                    }
                }
                if (CurrentVideoScreenshot != null)
                {
                    // The using disposes CurrentVideoScreenshot after saving, so the field then
                    // holds a disposed Image, and a new frame must be grabbed before the next
                    // save.
                    using (var result = CurrentVideoScreenshot)
                        result.Save(image);
                    return image;
                }
                return null;
            }
        }

        public String SaveCurrentImageToFile(string destinationPath)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Picks the first free "<name>-<n>.jpg" in destinationPath, counting from n = 1,
                // so with clip-1.jpg present it writes clip-2.jpg. During Explode the name is
                // "clip-scene-3", giving "clip-scene-3-1.jpg". This assumes a screenshot has been
                // grabbed.
                int suffix = 1;
                var image = Path.Combine(destinationPath, Path.GetFileNameWithoutExtension(_currentVideoFileName) + "-" + suffix + ".jpg");
                while (File.Exists(image))
                {
                    suffix++;
                    image = Path.Combine(destinationPath, Path.GetFileNameWithoutExtension(_currentVideoFileName) + "-" + suffix + ".jpg");
                }
                // Unlike the overload above, this one does not dispose the screenshot.
                CurrentVideoScreenshot.Save(image);
                return image;
            }
        }

        public static bool IsValidVideoFile(string filename)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Checks existence, a non-empty extension and membership in VideoExtensions after
                // lowercasing. "Film.MP4" passes as ".mp4", and "notes.txt" fails.
                if (string.IsNullOrEmpty(filename))
                    return false;
                // pruefe ob der Datei existiert
                if (!File.Exists(filename))
                    return false;
                var extension = Path.GetExtension(filename);
                if (string.IsNullOrEmpty(extension))
                    return false;
                //jetzt sind wir sicher, dass die Datei existiert und extension gibt
                extension = extension.ToLower();
                var extensions = VideoExtensions.Replace(";", string.Empty).Split('*');
                foreach (var t in extensions)
                {
                    if (extension == t)
                        return true;
                }
                return false;
            }
        }

        public string Convert2Mp4ForWeb(string inputFile, string presetOption, bool appleCompatibility = false)
        {
            // Checks inputFile before the tracer scope opens.
            Assert.AssertNotNull(inputFile, "inputFile kann nicht null sein");

            using (LogManager.GetTracer(Logger))
            {
                try
                {
                    //datei berechnen in den inputFile folder
                    string directory = Path.GetDirectoryName(inputFile) ?? ".\\\\";
                    // These settings are reused for all three passes, so each of them gets
                    // -noautorotate.
                    var settings = new ConvertSettings
                    {
                        CustomInputArgs = "-noautorotate ",
                    };
                    //name der convertiertern Datei http://ffmpeg.org/ffmpeg-formats.html#mp4
                    string filenameOriginalSize = Path.Combine(directory, Path.GetFileNameWithoutExtension(inputFile) + "_ori.mp4");

                    //wenn nur die Metadaten zu aendern sind ist convertieren zu teuer
                    if (Path.GetExtension(inputFile).ToLower() == ".mp4")
                    {
                        // MP4 input only has its streams copied. faststart moves the index to the
                        // front of the file so playback can begin while the file is still
                        // downloading.
                        settings.CustomOutputArgs = "-codec copy -movflags faststart";
                    }
                    else
                    {
                        // Other inputs are re-encoded with the given preset. yuv420p, added when
                        // appleCompatibility is set, is the pixel format most players accept.
                        settings.CustomOutputArgs = "-preset " + presetOption + " -movflags faststart";

                        if (appleCompatibility)
                        {
                            settings.CustomOutputArgs = settings.CustomOutputArgs + " -pix_fmt yuv420p ";
                        }
                    }
                    //convertiere wirklich
                    _videoConverter.ConvertMedia(inputFile, null, filenameOriginalSize, "mp4", settings);
                    // For example, "D:\v\clip.avi" yields clip_ori.mp4, clip_640.mp4 and
                    // clip_320.mp4 in "D:\v".
                    string filenameSize640 = Path.Combine(directory, Path.GetFileNameWithoutExtension(inputFile) + "_640.mp4");
                    // Scales to fit inside 640x480 while keeping the aspect ratio, so 1920x1080
                    // becomes 640x360.
                    settings.CustomOutputArgs = "-vf scale=w=640:h=480:force_original_aspect_ratio=decrease ";
                    try
                    {
                        _videoConverter.ConvertMedia(filenameOriginalSize, "mp4", filenameSize640, "mp4", settings);
                    }
                    catch (Exception)
                    {
                        // wenn wir schon quadratisch oder hochformat sind, haengt das hier. In diesem Fall kopieren wir einfach
                        File.Copy(filenameOriginalSize, filenameSize640, true);
                        // After this copy, the 320 pass reads the full-size file, whose content is
                        // the same.
                        filenameSize640 = filenameOriginalSize;
                    }
                   
                    string filenameSize320 = Path.Combine(directory, Path.GetFileNameWithoutExtension(inputFile) + "_320.mp4");
                    // The 320 rendition is made from the 640 one, or from the full-size file after
                    // the fallback above.
                    settings.CustomOutputArgs = "-vf scale=w=320:h=240:force_original_aspect_ratio=decrease";
                    try
                    {
                        _videoConverter.ConvertMedia(filenameSize640, "mp4", filenameSize320, "mp4", settings);
                    }
                    catch (Exception)
                    {
                        // wenn wir schon quadratisch oder hochformat sind, haengt das hier. In diesem Fall kopieren wir einfach
                        File.Copy(filenameSize640, filenameSize320, true);
                    }
                    // An empty string means success. A failure outside the two scaling passes
                    // returns its message instead of throwing.
                    return String.Empty;
                }
                catch (Exception e)
                {
                    return e.Message;
                }
            }
        }

        // Szenenwechselerkennung
        // Siehe zu dieser Methode http://superuser.com/questions/639081/how-to-concatenate-two-videos-with-ffmpeg
        // und http://ffmpeg.org/ffmpeg-filters.html#select_002c-aselect 
        // Bei der Auswertung wird ein Schlüssel-Kenn-Wert generiert format:timestamp|value, der Threshold ist sehr wichtig, 
        // weil das Beispiel auf 10 gesetzt ist. z.b scene_threshold
        private void SceneChangeDetection()
        {
            // Output goes to ExplodeDesPath when set, otherwise beside the video. ffmpeg writes
            // one JPEG per frame whose scene score exceeds Threshold / 100, while the log handler
            // records each file name with its time.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                // Threshold is a percentage from 1 to 99 of the scene score.
                Assert.AssertTrue(Threshold > 0 && Threshold < 100, "Threshold muss zwischen 1 und 99 sein");
                _currentStepConversion = 0;
                try
                {
                    String destinationFolder;
                    if (String.IsNullOrEmpty(ExplodeDesPath))
                        destinationFolder = Path.GetDirectoryName(_currentVideoFileName);
                    else
                        destinationFolder = ExplodeDesPath;
                    // Removing before adding keeps exactly one log handler across repeated runs.
                    _videoConverter.LogReceived -= OnSceneChangeDetectionLogReceived;
                    _videoConverter.LogReceived += OnSceneChangeDetectionLogReceived;

                    var fileName = Path.GetFileNameWithoutExtension(_currentVideoFileName);
                    // A null folder leaves just the file name, so the stills land in the working
                    // directory.
                    var filePathBase = destinationFolder != null ? Path.Combine(destinationFolder, fileName) : fileName;
                    _filePathSceneChange = filePathBase + "-scd";
                    // ffmpeg numbers the stills of each run from 1 again.
                    _sceneChangeNumber = 1;
                    // Clearing here ties the list and the times to this run only;
                    // OnVideoSceneChangeDetected hands out this same list.
                    _explodedFiles.Clear();
                    _mapExplodedTimeStamps.Clear();
                    // Threshold is a percentage: 5 gives a scene score limit of 0.05.
                    var outputSettings = " -filter:v \"select='gt(scene," + (Threshold / 100.0).ToString(CultureInfo.InvariantCulture) + ")',showinfo\" -vsync 0 ";
                    // -vsync 0 passes the selected frames through without duplicating or dropping
                    // any, so the file numbers follow the logged frames. Threshold 30 gives the
                    // filter select='gt(scene,0.3)',showinfo.
                    _videoConverter.ConvertMedia(_currentVideoFileName, null, _filePathSceneChange + "%05d.jpg", null, new ConvertSettings
                    {
                        CustomOutputArgs = outputSettings
                    });

                }
                catch (FFMpegException ex)
                {
                    // Errors are recorded, not thrown; the completion handler or the Silent caller
                    // turns them into AbortedEvent.
                    if (ex.ErrorCode == -1)
                    {
                        WasCancelled = true;
                    }
                    else
                    {
                        ErrorOccured = true;
                        string err = "SceneChangeDetection " + _currentVideoFileName + " schlug fehl: " + ex.Message;
                        ErrorMessage = err;
                        Logger.Error(err);
                    }

                }
                catch (Exception ex)
                {

                    ErrorOccured = true;
                    String err = "SceneChangeDetection " + _currentVideoFileName + " schlug fehl: " + ex.Message;
                    ErrorMessage = err;
                    Logger.Error(err);
                }
            }
        }

        private void Explode()
        {
            // Takes NumParts stills spaced evenly from the start. A 10 s video with NumParts 4
            // gives stills at 0, 2.5, 5 and 7.5 s, and none at the very end.
            using (LogManager.GetTracer(Logger))
            {
                Assert.AssertNotNullOrEmpty(_currentVideoFileName, "Keine Datei geoeffnet");
                Assert.AssertTrue(NumParts > 0, "NumParts kann nicht <= 0 sein");

                _maxStepConversion = NumParts;
                _currentStepConversion = 0;
                // Switches ConversionStepEvent to still counts until the finally block runs.
                _explodeEventsOnly = true;
                _explodedFiles.Clear();
                _mapExplodedTimeStamps.Clear();
                // SaveExplodeThumnail renames _currentVideoFileName for each still. The real path
                // is kept here and restored in finally, also after a cancel or an exception.
                var temporaryVideoFile = _currentVideoFileName;
                try
                {
                    // der Parameter vom UI NumParteile sind die viele Teile, die explodiert werden soll. 
                    var durationDividedByPartsNum = DurationInMicroSeconds / NumParts;
                    for (int i = NumParts; i > 0; i--)
                    {
                        //  day Zeit eines gedrehten Frames in microsekunde berechnen
                        var frameTimeInMicroSeconds = DurationInMicroSeconds - durationDividedByPartsNum * i;

                        // Percent position of the still, with the fraction rounded to six
                        // decimals; NumParts 3 and i 2 give 0.333333 × 100, about 33.3333.
                        var percentageValue = Math.Round(1.0 * (NumParts - i) / NumParts, 6) * 100;

                        GetVideoThumbnailAt((float)(frameTimeInMicroSeconds / VideoTimeBase));

                        // A cancel ends the loop after the current grab. The stills saved so far
                        // stay listed, and the completion handler deletes them.
                        if (WasCancelled)
                        {
                            return;
                        }
                        // i counts down, so the file index NumParts - i + 1 counts up, with 1 for
                        // the still at 0 s.
                        SaveExplodeThumnail(i, percentageValue, temporaryVideoFile);
                        _currentStepConversion++;
                        // Reports after each saved still: 1 of 4, then 2 of 4, and so on.
                        OnConversionStepProcessed(NumParts, _currentStepConversion);
                    }
                }
                catch (Exception ex)
                {
                    ErrorOccured = true;
                    String err = "Explode " + _currentVideoFileName + " schlug fehl: " + ex.Message;
                    ErrorMessage = err;
                    Logger.Error(err);
                }
                finally
                {
                    _currentVideoFileName = temporaryVideoFile;
                    _explodeEventsOnly = false;
                }
            }
        }

        /// <summary>
        /// Temporarily points _currentVideoFileName at
        /// "&lt;dir&gt;\&lt;name&gt;-scene-&lt;k&gt;.jpg", so the save methods build their paths
        /// from it, then restores fileName. For example, "D:\v\clip.mp4" with NumParts 4 and index
        /// 4 gives "D:\v\clip-scene-1.jpg".
        /// </summary>
        private void SaveExplodeThumnail(int index, double percentageValue, string fileName)
        {
            var directory = Path.GetDirectoryName(_currentVideoFileName) ?? ".\\\\";
            _currentVideoFileName = Path.Combine(directory, Path.GetFileNameWithoutExtension(_currentVideoFileName) + "-scene-" + (NumParts - index + 1) + ".jpg");
            if (String.IsNullOrEmpty(ExplodeDesPath))
            {
                // Only this branch records a time, so Scenes stays empty when ExplodeDesPath is
                // set.
                _mapExplodedTimeStamps[_currentVideoFileName] = percentageValue;
                SaveCurrentImageToFile();
                _explodedFiles.Add(_currentVideoFileName);
            }
            else
            {
                // Here the path comes from the numbered-name overload, which does not dispose the
                // screenshot.
                var filename = SaveCurrentImageToFile(ExplodeDesPath);
                _explodedFiles.Add(filename);
            }
            _currentVideoFileName = fileName;
        }

        private void RotateWithoutAuto(String bitRate)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Probes the input, so that -noautorotate is passed only when a rotate tag was
                // found.
                var rotate = GetRotateMetadata(_pathInputFile);

                // For angle 90 and bit rate "800000" this gives -vf "transpose=1" followed by
                // -preset ultrafast -c:a copy -b:v 800000.
                var cmd = string.Format(" -vf \"{0}\" {1}{2}", _rotateFilter, RotateCustomOutputArgs, BitRateArgument(bitRate));

                ConvertSettings settings = new ConvertSettings()
                {
                    CustomOutputArgs = cmd
                };

                if (rotate != null)
                    settings.CustomInputArgs = " -noautorotate ";

                try
                {
                    _videoConverter.ConvertMedia(_pathInputFile, null, _convertOutputFileName, null, settings);
                }
                catch (FFMpegException ex)
                {
                    // An abort from CancelRunningThread sets WasCancelled, and other failures are
                    // recorded. In both cases OnVideoConverted then deletes the output.
                    if (ex.ErrorCode == -1)
                    {
                        WasCancelled = true;
                    }
                    else
                    {
                        ErrorOccured = true;
                        string err = "RotateWithoutAuto " + _currentVideoFileName + " schlug fehl: " + ex.Message;
                        ErrorMessage = err;
                        Logger.Error(err);
                    }

                }
                catch (Exception ex)
                {
                    ErrorOccured = true;
                    string err = "RotateWithoutAuto " + _currentVideoFileName + " schlug fehl: " + ex.Message;
                    ErrorMessage = err;
                    Logger.Error(err);
                }
            }
        }

        /// <summary>
        /// transpose=1 turns the frame 90° clockwise and transpose=2 turns it 90° counterclockwise,
        /// so 180 is two counterclockwise turns. Any other angle, 270 or -180 included, throws
        /// NotSupportedException.
        /// </summary>
        private string CreateRotateFilterParam(int angle)
        {
            using (LogManager.GetTracer(Logger))
            {
                var res = "transpose=";
                switch (angle)
                {
                    case -90:
                        res += "2";
                        break;
                    case 90:
                        res = res + "1";
                        break;
                    case 180:
                        res = res + "2,transpose=2";
                        break;
                    default:
                        throw new NotSupportedException();
                }
                return res;
            }
        }
        //Test ob FFMpeg neue rotate Feature hat. https://github.com/FFmpeg/FFmpeg/commit/351f613c4a19444af12863cb524fd8db6c5c6730
        // wenn unbekannte Param "-noautorotate'  übergeben wird, dann bricht FFMpeg den COnvert von Anfang ab. 
        // Hier wird der Parameter gecheckt, ob es überhaupt Exisitiert. 
        private static int? GetRotateMetadata(String fileName)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Uses its own converter, so its log handler never sees the shared converter's
                // jobs; only the log output of this run is read.
                var ffMpeg = new FFMpegConverter();

                int? rotate = null;
                // Matches a metadata line such as "    rotate          : 90". Multiline lets ^ and
                // $ anchor at each line, and only digits are captured, so a negative tag does not
                // match.
                var rotateMetadataRegex = new Regex(@"^\s+rotate\s+[:]\s+(?<rotate>[0-9]+)\s*$", RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);
                ffMpeg.LogReceived += (sender, args) =>
                {
                    var m = rotateMetadataRegex.Match(args.Data);

                    if (m.Success)
                    {
                        var value = m.Groups["rotate"].Value;
                        // Each matching line overwrites the value, so the last tag logged wins;
                        // null means no tag was found.
                        rotate = Convert.ToInt32(value);

                    }
                };
                // Exceptions from this probe are not caught here.
                ffMpeg.ConvertMedia(fileName, null, "-", "mjpeg", new ConvertSettings()
                {
                    VideoFrameRate = 1,
                    MaxDuration = 0
                });

                return rotate;
            }

        }

        // Versucht ein Thumbnail in der position frametime im video.
        // Da die Funktion _videoConverter.GetVideoThumbnail(_currentVideoFileName, outStream, frameTime); fehlerhaft ist, wird hier 
        // eine eigene version gebastelt. Siehe hierzu ticket https://code.google.com/p/nreco/issues/detail?id=130
        private void TryGetVideoThumnail(float frameTime, MemoryStream outStream)
        {
            //NREco has to get the video thumbnail by calling FFMpeg's auto rotate option.
            //But ffmpeg actually doesn't have this feature implemented. So unless it's implemented in ffmpeg,
            //we need do this manually.
            if (IgnoreAutorotate)
            {
                // Runs a separate probe for every grab while IgnoreAutorotate is set.
                var res = GetRotateMetadata(_currentVideoFileName);
                if (res != null)
                {
                    ConvertSettings settings = new ConvertSettings()
                    {
                        VideoFrameRate = 1,
                        VideoFrameCount = 1,
                        Seek = frameTime,
                        CustomInputArgs = " -noautorotate "
                    };

                    // Seeks to frameTime seconds and writes one MJPEG frame without applying the
                    // rotate tag.
                    _videoConverter.ConvertMedia(_currentVideoFileName, null, outStream, "mjpeg", settings);
                }

            }

            // Runs in every case and writes into the same stream, after any frame from the branch
            // above.
            _videoConverter.GetVideoThumbnail(_currentVideoFileName, outStream, frameTime);
        }

        // fuellt die Medaten in das private Dictionary _info mit Streaminfos
        private void GetStreamsInfo(MediaInfo videoInfo)
        {
            // Sorts streams by CodecType and skips other kinds such as subtitles. The duration is
            // stored before CalculateFrames, which reads it; for example, 12.34 s becomes
            // 12,340,000 µs.
            using (LogManager.GetTracer(Logger))
            {
                // hier wird ueberpueft, wie viele audio / video-Streams es im Video gibt
                var videoStreams = new List<MediaInfo.StreamInfo>();
                var audioStreams = new List<MediaInfo.StreamInfo>();
                foreach (var stream in videoInfo.Streams)
                {
                    switch (stream.CodecType)
                    {
                        case "video":
                            // Only the first stream of each kind sets the index; later streams
                            // leave it unchanged.
                            if (_mediaInfo.FirstVideoIndex == -1)
                            {
                                _mediaInfo.FirstVideoIndex = Convert.ToInt32(stream.Index);
                            }
                            videoStreams.Add(stream);
                            break;
                        case "audio":
                            if (_mediaInfo.FirstAudioIndex == -1)
                            {
                                _mediaInfo.FirstAudioIndex = Convert.ToInt32(stream.Index);
                            }
                            audioStreams.Add(stream);
                            break;
                    }
                }
                VideoStreamCount = videoStreams.Count;
                AudioStreamCount = audioStreams.Count;

                // die erste Dauer
                _durationInMicroSeconds = videoInfo.Duration.TotalSeconds * VideoTimeBase;
                CalculateFrames(videoStreams);

                TrackingEnabled = _durationInMicroSeconds > 0 && VideoStreamCount > 0;
                if (videoStreams.Count > 0)
                {
                    Logger.Info("Videoformat: " + videoStreams[0].CodecName);
                    Logger.Info("Videoformat (lang): " + videoStreams[0].CodecLongName);
                    // Taken from the first video stream only; without one, FrameRate keeps the
                    // previous file's value.
                    FrameRate = videoStreams[0].FrameRate;
                }
            }
        }

        // " -b:v <rate>", or nothing for a stream that names no bit rate (MKV, WebM)
        private static string BitRateArgument(string bitRate)
        {
            // "1500000" gives " -b:v 1500000", and an empty value gives nothing. The leading space
            // keeps the option apart from the arguments before it.
            return String.IsNullOrEmpty(bitRate) ? String.Empty : " -b:v " + bitRate;
        }

        // Den Int-Wert aus einen string lesen
        private static int ParseInt(string s)
        {
            // Returns -1 for null, empty or non-integer text, so "0" gives 0 and "n/a" gives -1.
            using (LogManager.GetTracer(Logger))
            {
                int value;
                if (!String.IsNullOrEmpty(s))
                {
                    if (int.TryParse(s, out value))
                        return value;
                }
                return -1;
            }
        }
    }
}
