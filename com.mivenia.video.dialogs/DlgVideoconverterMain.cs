/*
 * Previews one video frame by frame and starts edit jobs on it: split, trim, rotate, scene images
 * and web conversion. It can also run unattended from a command-line option string. One
 * VideoConverter drives the preview and navigation; a second runs the long jobs and reports back
 * through events, which are re-posted onto the UI thread and end in FinishConformToMode. The mode
 * read from Options (Standard, Grep, Edit) decides which buttons are usable and whether a run ends
 * with an exit code and a .err or .ok file next to the video. Constructors must finish, including
 * Options, before Load, because FormMainLoad reads the mode and ends by calling DoAutoProcessing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.transfer.tools;

namespace com.mivenia.video.dialogs
{
	public partial class DlgVideoconverterMain : Form
	{
		/// <summary>
		/// Class-wide logger; nearly every method opens a tracer scope on it through a using block.
		/// </summary>
		private static readonly ILog Logger = LogManager.GetLogger(typeof (DlgVideoconverterMain));

		/// <summary>
		/// Holds the last value passed to EnableButtonsForOperations: false while no video is ready
		/// or a job is running. Drag and drop and FormMainClosing both read it.
		/// </summary>
		private bool _operationsAllowed;
		/// <summary>
		/// Runs the long jobs. FormMainLoad hooks its events, and their handlers re-enable the UI
		/// and finish the run.
		/// </summary>
		private VideoConverter _videoConverterOperations = new VideoConverter();
		/// <summary>
		/// Holds the previewed video for decoding, navigation, snapshots and the silent grep jobs.
		/// It is closed before a rotation and reopened with ReOpen after jobs that end by splitting
		/// or aborting.
		/// </summary>
		private VideoConverter _videoConverter = new VideoConverter();
		/// <summary>
		/// Folder picked in the save-image dialog. SaveCurrentImage reuses it without asking again
		/// while _imageSaved is true.
		/// </summary>
		private string _currentSaveAsDirectory;

		/// <summary>
		/// Re-entry guard. While TrackBarScrolled runs, it makes DrawCurrentFrame leave the slider
		/// where the user put it instead of recomputing the slider position.
		/// </summary>
		private bool _changingCurrentPosition;
		/// <summary>
		/// Slider value after the last frame draw. TrackBarScrolled compares against it to skip an
		/// unchanged value and to pick single-step decoding for a difference of one.
		/// </summary>
		private int _lastTrackbarPosition;
		/// <summary>
		/// Position of the shown frame, copied from the preview converter in DrawCurrentFrame. It
		/// is the cut point for split and for single-sided trims, and the bound checked by
		/// EnablePreviousFirstAndTrim.
		/// </summary>
		private long _currentPositionInMicroseconds;
		/// <summary>
		/// Start point in µs for start-and-end trimming. 0 means not yet set, so a point at exactly
		/// 0 µs counts as missing.
		/// </summary>
		private long _startTrimPositionInMicroseconds;
		/// <summary>
		/// End point in µs for start-and-end trimming. Trim and ResetCutOperations put it back to 0
		/// together with the start point.
		/// </summary>
		private long _endTrimPositionInMicroseconds;

		/// <summary>
		/// Path of the open video, empty or null when none is open. CloseVideo uses this to skip
		/// its work, and the .err and .ok names are derived from it.
		/// </summary>
		private string _currentVideoFileName;
		/// <summary>
		/// File passed on the command line. Only the constructors with a file argument set it; the
		/// parameterless one leaves it null.
		/// </summary>
		private readonly string _fileGiven;

		/// <summary>
		/// Drives the pair of online and offline icons in the status bar.
		/// </summary>
		private readonly NetworkConnectionAvailability _networkConnectionAvailability = new NetworkConnectionAvailability();
		/// <summary>
		/// Private navigation log path, set in FormMainLoad and exposed read-only through Logpath.
		/// </summary>
		private static string _logpath;

		/// <summary>
		/// Init sets this to Standard, and only the Options setter changes it afterwards.
		/// </summary>
		private ApplicationMode _applicationMode;
		/// <summary>
		/// True when the grep options contain the silent marker. In that case no message boxes are
		/// shown, jobs run on the preview converter, and DoAutoProcessing closes the window at
		/// once.
		/// </summary>
		private bool _silentGrep;
		/// <summary>
		/// Grep rotation in degrees: -90 or 90, or 0 for none.
		/// </summary>
		private int _rotate;
		/// <summary>
		/// Grep scene-change threshold parsed from the options; 0 disables detection.
		/// </summary>
		private int _threshold;
		/// <summary>
		/// Set by GrepModeConvert4Web whenever the options contain the web-conversion marker.
		/// </summary>
		private bool _convert4Web;
		/// <summary>
		/// Preset for the web conversion. It keeps "medium" when none of the listed preset names
		/// occurs in the options.
		/// </summary>
		private string _convert4WebOption = "medium";
		/// <summary>
		/// Number of scene images for grep explode; 0 means no explode, including when the value
		/// fails to parse.
		/// </summary>
		private int _numParts;
		/// <summary>
		/// Raw option string. SetOptionsForGrepMode and its helpers search it with Contains, so
		/// markers may appear anywhere and in any order.
		/// </summary>
		private string _options;
		/// <summary>
		/// In grep mode, records whether a thumbnail or job result exists, which FormMainClosing
		/// turns into an exit code. In other modes it decides whether SaveCurrentImage asks for a
		/// folder again.
		/// </summary>
		private bool _imageSaved;

		/// <summary>
		/// The presets are checked in this order with Contains, so a longer name is found before a
		/// shorter one it contains. For example "veryfast" is tested before "fast", and "slower"
		/// and "veryslow" before "slow".
		/// </summary>
		private readonly string[] _convert4WebOptions = new[]
													   {
														   "ultrafast", "superfast", "veryfast", "faster", "fast", "veryslow",
														   "slower", "slow"
													   };

		/// <summary>
		/// File name inside the mivenia documents folder where XMessageBox keeps the hidden
		/// messages between runs. FormMainLoad loads it and FormMainClosing stores it.
		/// </summary>
		private const string FileNameSuppressedMessages = "elbeLioSuppressedMessages";

		/// <summary>
		/// Standard is fully interactive with drag and drop. Grep runs one job described by the
		/// options. Edit is interactive, but like Grep it ends after a job with an exit code and a
		/// result file.
		/// </summary>
		private enum ApplicationMode
		{
			Standard,
			Grep,
			Edit
		}

		/// <summary>
		/// Severity for ShowProgramMessage; Error adds logging at error level.
		/// </summary>
		private enum InfoEntry
		{
			Info,
			Error
		}

		/// <summary>
		/// Interactive start without a file. DoAutoProcessing later passes the null _fileGiven to
		/// OpenVideo, which leaves the preview empty.
		/// </summary>
		public DlgVideoconverterMain()
		{
			using (LogManager.GetTracer(Logger))
			{
				Logger.Info(DialogConstans.StartOhneArgumente);
				Init();
			}
		}

		/// <summary>
		/// Start with a file. _fileGiven is assigned after Init, which is enough because nothing
		/// reads it before Load.
		/// </summary>
		public DlgVideoconverterMain(String file)
		{
			using (LogManager.GetTracer(Logger))
			{
				Logger.InfoFormat(DialogConstans.StartMitDatei, file);
				Init();
				_fileGiven = file;
			}
		}

		/// <summary>
		/// Options is assigned after Init because Init resets the mode to Standard. The reverse
		/// order would discard the mode parsed from the options.
		/// </summary>
		public DlgVideoconverterMain(String file, String options)
		{
			using (LogManager.GetTracer(Logger))
			{
				Logger.InfoFormat(DialogConstans.StartMitDateiUndOptionen, file, options);
				Init();
				_fileGiven = file;
				Options = options;
			}
		}

		/// <summary>
		/// Shared constructor body. It builds the controls, hooks the form and slider events and
		/// XMessageBox link clicks, and reads the autorotate flag from the registry, defaulting to
		/// false. VideoConverter.IgnoreAutorotate is static, so the flag applies to both
		/// converters.
		/// </summary>
		private void Init()
		{
			using (LogManager.GetTracer(Logger))
			{
				InitializeComponent();
				Load += FormMainLoad;
				Closing += FormMainClosing;
				_trackBar.MouseUp += TrackBarMouseUp;
				_trackBar.ValueChanged += TrackBarValueChanged;
				_trackBar.SelectionChanged += TrackBarSelectionChanged;
				XMessageBox.LinkClicked += XMessageBoxLinkClicked;
				_applicationMode = ApplicationMode.Standard;
				VideoConverter.IgnoreAutorotate =
					RegistryAccessor.HKCUReadBool(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyIgnoreAutorotate, false);
			}
		}

		/// <summary>
		/// Runs when the window closes, unless FinishConformToMode or the web conversion has
		/// already unhooked it. It first stores the hidden messages and then sets the exit code and
		/// error files for non-standard modes.
		/// </summary>
		private void FormMainClosing(object sender, CancelEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var fileSuppressedMessage = "";
				try
				{
					fileSuppressedMessage = Io.GetFileNameInMiveniaDocuments(FileNameSuppressedMessages);
					// The file attributes are reset to Normal before storing, which clears a
					// read-only flag that would block writing.
					if (File.Exists(fileSuppressedMessage))
					{
						File.SetAttributes(fileSuppressedMessage, FileAttributes.Normal);
					}

					XMessageBox.StoreSuppressedMessages(fileSuppressedMessage);
				}
				catch (Exception exception)
				{
					// A storing failure only informs the user; the rest of the closing work still
					// runs.
					MessageBox.Show(string.Format("Die Einstellungen der ausgeblendeten Meldungen konnten nicht gespeichert werden.{0}Beim Schreibzugriff auf die Datei {1}{0}kam es zu folgendem Fehler:{0}{2}{0}{0}Bitte stellen Sie den Zugriff auf diese Datei sicher und versuchen es erneut.", Environment.NewLine, fileSuppressedMessage, exception.Message), "Konfigurierbare Meldungen", MessageBoxButtons.OK, MessageBoxIcon.Information);
				   
				}


				// The checks below run in sequence, and a later one can overwrite the exit code
				// and .err file written by an earlier one.
				if (_operationsAllowed == false && _applicationMode != ApplicationMode.Standard)
				{
					SaveErrorFile(DialogConstans.AbbruchDurchDenBenutzer);
					Environment.ExitCode = 1;
				}
             
				if (_applicationMode == ApplicationMode.Grep && _imageSaved == false)
				{
					SaveErrorFile(DialogConstans.KonnteThumbnailNichtErzeugen);
					Environment.ExitCode = 1;
				}

				// A grep run that produced its image gets a .ok file with the scene list and exit
				// code 0.
				if (_applicationMode == ApplicationMode.Grep && _imageSaved)
				{
					ClearErrorFile(true);
					Environment.ExitCode = 0;
				}

				// A non-silent grep or edit run closed here counts as an abort by the user. Normal
				// job completion unhooks this handler in FinishConformToMode and so never gets
				// here.
				if (_silentGrep == false && _applicationMode != ApplicationMode.Standard)
				{
					SaveErrorFile(DialogConstans.AbbruchDurchDenBenutzer);
					Environment.ExitCode = 1;
				}

			}
		}

		/// <summary>
		/// Runs when the number of hidden messages changes. At 0 the status button is hidden.
		/// Otherwise the tooltip uses the singular for 1 and the plural for more, for example 3
		/// gives "3 ausgeblendete Meldungen verwalten".
		/// </summary>
		private void XMessageBoxCountChanged(int count)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (count == 0)
				{
					toolbarButtonMessagebox.Visible = false;
					return;
				}
				toolbarButtonMessagebox.Visible = true;
				if (count == 1)
				{
					toolbarButtonMessagebox.ToolTipText = String.Format("{0} ausgeblendete Meldung verwalten", count);
				}
				else
				{
					toolbarButtonMessagebox.ToolTipText = String.Format("{0} ausgeblendete Meldungen verwalten", count);
				}
			}
		}

		/// <summary>
		/// Load-time setup. Handlers are hooked and the status icons initialised before
		/// DoAutoProcessing runs last, because that call may open a video, start a job or close the
		/// window.
		/// </summary>
		private void FormMainLoad(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				XMessageBox.CountChanged += XMessageBoxCountChanged;
				XMessageBox.LoadSuppressedMessages(Io.GetFileNameInMiveniaDocuments(FileNameSuppressedMessages));
				// Failure is the default exit code. Only explicit success paths set 0, so a run
				// that stops early reports 1.
				Environment.ExitCode = 1;
				AllowDrop = true;
				DragEnter += FormMainDragEnter;
				DragDrop += FormMainDragDrop;
				KeyPreview = true;
				KeyDown += FormMainKeyDown;
				_networkConnectionAvailability.OnlineStateChangedEvent += NetworkConnectionAvailabilityOnlineStateChangedEvent;
				LogManager.TraceEnabledChanged += LogManagerTraceEnabledChanged;
				LogManager.HealthChanged += LogManagerOnHealthChanged;
				tsStateOK.Visible = true;
				tsStateError.Visible = false;
				tsStateWarning.Visible = false;
				_logpath = LogManager.GetPrivateLogfile("elbeLioNavigation.log");

				// These completion events are the only way a started job gives control back: each
				// handler re-enables the buttons and calls FinishConformToMode.
				_videoConverterOperations.FilmSplittedEvent += VideoConverterOperationsVideoSplittedEvent;
				_videoConverterOperations.ConversionStepEvent += VideoConverterOperationsConversionStepEvent;
				_videoConverterOperations.FilmConvertedEvent += VideoConverterOperationsVideoConvertedEvent;
				_videoConverterOperations.FilmExplodedEvent += VideoConverterOperationsVideoExplodedEvent;
				_videoConverterOperations.AbortedEvent += VideoConverterOperationsAbortedEvent;
				_videoConverterOperations.FilmSceneChangeDetectedEvent += VideoConverterOperationsVideoSceneChangeDetectedEvent;

				_trackBar.Enabled = false;
				_statusBar.ShowItemToolTips = true;
				tsNetworkConnected.Visible = IsOnline;
				tsNetworkDisconnected.Visible = !IsOnline;
				LogManager.CheckLogfiles();

				// All editing and navigation starts disabled. GetVideo enables it once a first
				// frame has been decoded.
				EnableButtonsForOperations(false, false);
				ApplyToolTips();
				ShowAppMode();
				DoAutoProcessing();
			}
		}


		/// <summary>
		/// Signature matching LogManagerOnHealthChanged, used for the BeginInvoke round trip to the
		/// UI thread.
		/// </summary>
		private delegate void OnHealthChangedDelegate(int countInformations, int countWarnings, int countErrors);

		/// <summary>
		/// The log health callback may arrive off the UI thread, so it re-posts itself through the
		/// slider's BeginInvoke and returns. At most one lamp shows: green with no warnings and no
		/// errors, yellow with warnings but no errors, red with any error. For example (5, 2, 0)
		/// shows yellow with "5 Infos, 2 Warnungen, keine Fehler".
		/// </summary>
		private void LogManagerOnHealthChanged(int countInformations, int countWarnings, int countErrors)
		{
			if (_trackBar.InvokeRequired)
			{
				_trackBar.BeginInvoke(new OnHealthChangedDelegate(LogManagerOnHealthChanged),
									  new object[] {countInformations, countWarnings, countErrors});
				return;
			}

			tsStateOK.Visible = (countWarnings == 0) && (countErrors == 0);
			tsStateOK.ToolTipText = countInformations + " Infos, keine Warnungen, keine Fehler";
			tsStateWarning.Visible = (countErrors == 0) && (countWarnings > 0);
			tsStateWarning.ToolTipText = String.Format("{0} Infos, {1} Warnungen, keine Fehler", countInformations,
													   countWarnings);
			tsStateError.Visible = countErrors > 0;
			tsStateError.ToolTipText = countErrors + " Fehler";
			tsStateError.ToolTipText = String.Format("{0} Infos, {1} Warnungen, {2} Fehler", countInformations,
													 countWarnings, countErrors);
		}


		/// <summary>
		/// Hides all three trace icons, then shows at most one. Error wins over warning, warning
		/// over plain tracing, and nothing is shown while tracing is off.
		/// </summary>
		private void LogManagerTraceEnabledChanged(bool isTraceEnabled, bool isTraceWarning, bool isTraceError)
		{
			using (LogManager.GetTracer(Logger))
			{
				tsDiagnoseError.Visible = false;
				tsDiagnoseWarning.Visible = false;
				tsDiagnose.Visible = false;
				if (isTraceEnabled == false) return;
				if (isTraceError)
				{
					tsDiagnoseError.Visible = true;
					return;
				}
				if (isTraceWarning)
				{
					tsDiagnoseWarning.Visible = true;
					return;
				}
				tsDiagnose.Visible = true;
			}
		}

		/// <summary>
		/// Shows exactly one of the two network icons, matching the new state.
		/// </summary>
		private void NetworkConnectionAvailabilityOnlineStateChangedEvent(bool bIsOnline)
		{
			using (LogManager.GetTracer(Logger))
			{
				tsNetworkConnected.Visible = bIsOnline;
				tsNetworkDisconnected.Visible = !bIsOnline;
			}
		}

		private bool IsOnline
		{
			get { return _networkConnectionAvailability.IsOnline; }
		}

		#region public / getters and setters

		/// <summary>
		/// Searches the option string with Contains and applies the markers in a fixed order, so a
		/// later match wins. The Edit marker overrides grepmode, and the Standard marker overrides
		/// both, while the grep settings already parsed stay set. A null or empty string stores the
		/// value and leaves the mode untouched.
		/// </summary>
		public String Options
		{
			get { return _options; }
			set
			{
				using (LogManager.GetTracer(Logger))
				{
					_options = value;
					if (string.IsNullOrEmpty(_options)) return;
					if (_options.Contains("grepmode"))
					{
						SetOptionsForGrepMode();
					}
					if (_options.Contains(DialogConstans.ModeEdit))
					{
						_applicationMode = ApplicationMode.Edit;
					}
					if (_options.Contains(DialogConstans.ModeStandard))
					{
						_applicationMode = ApplicationMode.Standard;
					}
				}
			}
		}

		/// <summary>
		/// Null until FormMainLoad has run.
		/// </summary>
		public static String Logpath
		{
			get { return _logpath; }
		}

		#endregion

		#region private methods

		/// <summary>
		/// Puts the status bar back to showing the mode: the mode, film and spacer labels become
		/// visible and the mode name is written. A mode outside the three enum values throws.
		/// </summary>
		private void ShowAppMode()
		{
			using (LogManager.GetTracer(Logger))
			{
				_sbMode.Visible = true;
				_sbFilm.Visible = true;
				_sbSpacer.Visible = true;
				switch (_applicationMode)
				{
					case ApplicationMode.Standard:
						_sbMode.Text = "Standard";
						break;
					case ApplicationMode.Grep:
						_sbMode.Text = "Grep";
						break;
					case ApplicationMode.Edit:
						_sbMode.Text = "Edit";
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		/// <summary>
		/// Dispatches on the mode after Load. Standard and Edit open the given file and delete
		/// stale result files; with no file the open fails and there is nothing to delete. Grep
		/// sets exit code 3 without a file and 2 when opening fails, and otherwise starts the job.
		/// </summary>
		private void DoAutoProcessing()
		{
			using (LogManager.GetTracer(Logger))
			{
				if ((_applicationMode == ApplicationMode.Standard) || (_applicationMode == ApplicationMode.Edit))
				{
					OpenVideo(_fileGiven);
					ClearErrorFile(false);
					return;
				}

				if (_applicationMode == ApplicationMode.Grep)
				{
					if (string.IsNullOrEmpty(_fileGiven))
					{
						Environment.ExitCode = 3;
					}
					else
					{
						if (OpenVideo(_fileGiven))
						{
							DoAutoProcessingGrepMode();
						}
						else
						{
							Environment.ExitCode = 2;
						}
					}

					// A silent grep closes at once, so FormMainClosing sets the final exit code
					// from _imageSaved. A non-silent one stays open until a job's completion event
					// calls FinishConformToMode.
					if (_silentGrep)
					{
						Close();
					}
				}
			}
		}

		/// <summary>
		/// Runs the grep job. The web conversion runs first when requested and closes the form.
		/// After that, at most one of rotate, explode, scene detection or a plain silent snapshot
		/// follows, in that priority, since SetOptionsForGrepMode sets at most one of the three
		/// values.
		/// </summary>
		private void DoAutoProcessingGrepMode()
		{
			ClearErrorFile(false);
			if (_convert4Web)
			{
				DoAutoProcessingGrepModeConvert4Web();
			}
			if (_rotate != 0)
			{
				DoAutoProcessingGrepModeRotate();
			}
			else if (_numParts > 0)
			{
				// Explode and scene detection mark the image as saved in advance, so
				// FormMainClosing does not report a missing thumbnail for them.
				_imageSaved = true;
				DoAutoProcessingGrepModeExplode();
			}
			else if (_threshold > 0)
			{
				_imageSaved = true;
				DoAutoProcessingGrepModeScenChangeDetection();
			}
			else if (_silentGrep && (_convert4Web == false))
			{
				// Plain silent grep: a snapshot of the first decoded frame. A non-null result from
				// SaveCurrentImageToFile counts as success.
				_imageSaved = _videoConverter.SaveCurrentImageToFile() != null;
			}
		}

		/// <summary>
		/// Silent mode explodes on the preview converter with no progress display. Otherwise the
		/// operations converter runs the job with the progress bar and cancel icon shown, and
		/// VideoConverterOperationsVideoExplodedEvent ends the run.
		/// </summary>
		private void DoAutoProcessingGrepModeExplode()
		{
			if (_silentGrep)
			{
				_videoConverter.ExplodeSilent(_numParts);
			}
			else
			{
				ShowProgramMessage(string.Empty, InfoEntry.Info);
				EnableButtonsForOperations(false, true);
				// ReSharper disable CSharpWarnings::CS0618
				_videoConverterOperations.VideoFile = _currentVideoFileName;
				// ReSharper restore CSharpWarnings::CS0618
				_videoConverterOperations.Explode(_numParts);
			}
		}

		/// <summary>
		/// Converts the given file to MP4 for the web, using the selected preset and the
		/// Apple-compatibility registry flag (default false). A non-empty result is treated as
		/// error text and written to the .err file; an empty one sets exit code 0.
		/// </summary>
		private void DoAutoProcessingGrepModeConvert4Web()
		{
			bool appleCompat = RegistryAccessor.HKCUReadBool(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyAppleCompatibility, false);
			var result = _videoConverterOperations.Convert2Mp4ForWeb(_fileGiven, _convert4WebOption,appleCompat);
			if (string.IsNullOrEmpty(result) == false)
			{
				SaveErrorFile(result);
    		}
			else
			{
				Environment.ExitCode = 0;
			}
			// Unhooked so that FormMainClosing neither overwrites the .err written above nor
			// changes the exit code. The suppressed-message store in FormMainClosing is skipped
			// as well.
			Closing -= FormMainClosing;
			Close();
		}

		/// <summary>
		/// Silent rotation calls RotateGrepMode directly. Otherwise the video is opened again,
		/// stale result files are removed, and the preview converter is closed before Rotate,
		/// because the conversion handler deletes the input file and moves the rotated file into
		/// its place.
		/// </summary>
		private void DoAutoProcessingGrepModeRotate()
		{
			if (_silentGrep)
			{
				// ReSharper disable CSharpWarnings::CS0618
				_videoConverterOperations.InputFile = _currentVideoFileName;
				// ReSharper restore CSharpWarnings::CS0618
				_videoConverterOperations.RotateGrepMode(_rotate);
			}
			else
			{
				OpenVideo(_fileGiven);
				ClearErrorFile(false);
				ShowProgramMessage(String.Empty, InfoEntry.Info);
				EnableButtonsForOperations(false, true);
				_videoConverter.Close();
				// ReSharper disable CSharpWarnings::CS0618
				_videoConverterOperations.InputFile = _currentVideoFileName;
				// ReSharper restore CSharpWarnings::CS0618
				_videoConverterOperations.Rotate(_rotate);
			}
		}

		/// <summary>
		/// Same split as explode: silent mode runs detection on the preview converter, otherwise
		/// the operations converter runs it with progress shown and its SceneChangeDetected event
		/// ends the run.
		/// </summary>
		private void DoAutoProcessingGrepModeScenChangeDetection()
		{
			if (_silentGrep)
			{
				_videoConverter.SceneChangeDetectionSilent(_threshold);
			}
			else
			{
				// ReSharper disable CSharpWarnings::CS0618
				_videoConverterOperations.VideoFile = _currentVideoFileName;
				// ReSharper restore CSharpWarnings::CS0618
				ShowProgramMessage(String.Empty, InfoEntry.Info);
				EnableButtonsForOperations(false, true);
				_videoConverterOperations.SceneChangeDetection(_threshold);
			}
		}

		/// <summary>
		/// Called by the Options setter whenever "grepmode" appears. The web conversion can combine
		/// with one further job. The remaining jobs exclude each other in the order rotate left,
		/// rotate right, explode, scene detection.
		/// </summary>
		private void SetOptionsForGrepMode()
		{
			_applicationMode = ApplicationMode.Grep;
			_silentGrep = _options.Contains(DialogConstans.OperationSilent);
			GrepModeConvert4Web();
			if (_options.Contains(DialogConstans.OperationRotateLeft))
			{
				_rotate = -90;
			}
			else if (_options.Contains(DialogConstans.OperationRotateRight))
			{
				_rotate = 90;
			}
			else if (_options.Contains(DialogConstans.OperationExplode))
			{
				_numParts = FindIntValueForParam(DialogConstans.OperationExplode);
			}
			else if (_options.Contains(DialogConstans.OperationSceneChangeDetection))
			{
				_threshold = FindIntValueForParam(DialogConstans.OperationSceneChangeDetection);
			}
		}

		/// <summary>
		/// Reads the integer after the first occurrence of paramName: the rest of the string is
		/// trimmed and cut at the next space. With options "grepmode P 12 silent" and paramName
		/// "P", the rest "12 silent" gives "12", so 12 is returned. Text that does not parse gives
		/// 0, because the TryParse result is ignored and value stays at its default.
		/// </summary>
		private int FindIntValueForParam(String paramName)
		{
			var valuestring = _options.Substring(_options.IndexOf(paramName, StringComparison.Ordinal) + paramName.Length).Trim();
			int value;
			int.TryParse(valuestring.IndexOf(" ", StringComparison.Ordinal) > 0 ? valuestring.Substring(0, valuestring.IndexOf(" ", StringComparison.Ordinal)) : valuestring,
						 out value);
			return value;
		}

		/// <summary>
		/// Sets the web flag and then picks the first preset from _convert4WebOptions that occurs
		/// anywhere in the options.
		/// </summary>
		private void GrepModeConvert4Web()
		{
			_convert4Web = _options.Contains(DialogConstans.OperationConvert4Web);
			if (_options.Contains(DialogConstans.OperationConvert4Web))
			{
				for (int i = 0; i < _convert4WebOptions.Length; i++)
				{
					if (_options.Contains(_convert4WebOptions[i]))
					{
						_convert4WebOption = _convert4WebOptions[i];
						break;
					}
				}
			}
		}

		/// <summary>
		/// Shows a message in the mode label and hides the film and spacer labels. An Error entry
		/// is first logged at error level. Any non-empty message, error or not, is then logged as
		/// info and becomes the label text. An empty message restores the mode display through
		/// ShowAppMode, which is how most handlers clear an earlier message.
		/// </summary>
		private void ShowProgramMessage(string msg, InfoEntry entry)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (entry == InfoEntry.Error)
				{
					Logger.Error(msg);
					_sbMode.Text = "Fehler: " + msg;
					_sbFilm.Visible = false;
					_sbSpacer.Visible = false;
				}
				if (string.IsNullOrEmpty(msg) == false)
				{
					Logger.Info(msg);
					_sbMode.Text = msg;
					_sbFilm.Visible = false;
					_sbSpacer.Visible = false;
				}
				else
				{
					ShowAppMode();
				}
			}
		}

		/// <summary>
		/// A single ToolTip instance holds all button texts. The keys named in parentheses are the
		/// ones handled in FormMainKeyDown.
		/// </summary>
		private void ApplyToolTips()
		{
			using (LogManager.GetTracer(Logger))
			{
				var tt = new ToolTip {ShowAlways = true};
				tt.SetToolTip(buttonFirstFrame, "An den Anfang des Filmes (Home)");
				tt.SetToolTip(buttonPreviousFrame, "Eine Position zurück (PgUp)");
				tt.SetToolTip(buttonNextFrame, "Eine Position weiter (PgDown)");

				tt.SetToolTip(buttonRun, "Film abspielen");
				tt.SetToolTip(buttonPause, "Stoppen");

				tt.SetToolTip(buttonLastFrame, "An das Ende des Filmes (End)");

				tt.SetToolTip(_btnSaveImage, "Aktuell angezeigtes Bild speichern (CTRL-S)");

				tt.SetToolTip(_btnTrimLeft, "Film trimmen (Anfang und/oder Ende abschneiden)");
				tt.SetToolTip(_btnExplode, "Szenenbilder erstellen");
				tt.SetToolTip(_btnSplit, "Film in 2 Teile aufteilen");

				tt.SetToolTip(_btnRotateLeft, "Film um 90 Grad gegen den Uhrzeigersinn drehen");
				tt.SetToolTip(_btnRotateRight, "Film um 90 Grad im Uhrzeigersinn drehen");
				tt.SetToolTip(btnAbout, "Hilfe zu elbeLio (F1)");
				tt.SetToolTip(btnInfo, "Metadaten zum Film");
				tt.SetToolTip(btnProperties, "Voreinstellungen einstellen");
			}
		}

		/// <summary>
		/// Works across the whole form because FormMainLoad sets KeyPreview. Escape closes the
		/// window and so runs FormMainClosing. The S key only saves together with Ctrl.
		/// </summary>
		private void FormMainKeyDown(object sender, KeyEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				switch (e.KeyCode)
				{
					case Keys.Escape:
						Close();
						break;
					case Keys.F1:
						ShowOnlineHelp("elbeLio.htm");
						break;

					case Keys.S:
						if (e.Control)
						{
							SaveCurrentImage();
						}
						break;
					case Keys.Prior: // PgUp key
						GotoPreviousFrame();
						break;
					case Keys.Next: // PgDwn key
						GotoNextFrame();
						break;
					case Keys.End: // End key
						GotoLastFrame();
						break;
					case Keys.Home: // Home key
						GotoFirstFrame();
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Rescales the slider to the frame count while keeping its relative position. Value 50 of
		/// 100 gives 0.5, so with 300 frames the new value is 150. Maximum is only replaced when
		/// CountFrames is above 0, and a Maximum of 0 keeps the ratio at 0.
		/// </summary>
		private void SetupTrackBar()
		{
			using (LogManager.GetTracer(Logger))
			{
				 var oldPercent = 0.0;
				var oldEnable = _trackBar.Enabled;
				// Disabled during the change; TrackBarScrolled ignores a disabled slider. The
				// previous state is restored at the end.
				_trackBar.Enabled = false;
				if (_trackBar.Maximum > 0)
				{
					oldPercent = (double) _trackBar.Value/_trackBar.Maximum;
				}
				if (_videoConverter.CountFrames > 0)
				{
					_trackBar.Maximum = _videoConverter.CountFrames;
				}

				_trackBar.Value = (int) Math.Round(_trackBar.Maximum*oldPercent);
				_trackBar.Enabled = oldEnable;
			}
		}

		// ReSharper disable MethodTooLong
		private bool OpenVideo(String fileName)
		{
			using (LogManager.GetTracer(Logger))
			{
				// Returns true once GetVideo returns without throwing. A name rejected by
				// IsValidVideoFile, or any exception from GetVideo, falls through to reset the
				// converter errors, close the video, clear the picture and return false. Message
				// boxes are skipped in silent grep mode.
				if (VideoConverter.IsValidVideoFile(fileName))
				{
					try
					{
						GetVideo(fileName);
						return true;
					}
					catch (ArgumentException argExc)
					{
						var txt = string.Format(DialogConstans.KonnteDateiNichtOeffnen, fileName, argExc.Message);
						Logger.Error(txt);
						if (_silentGrep == false)
						{
							XMessageBox.Show(this, txt, DialogConstans.FehlerBeimOeffnen, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					catch (FileNotFoundException fileNotFound)
					{
						var txt = string.Format(DialogConstans.KonnteDateiNichtOeffnen, fileName, fileNotFound.Message);
						Logger.Error(txt);
						if (_silentGrep == false)
						{
							XMessageBox.Show(this, txt, DialogConstans.FehlerBeimOeffnen, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
					catch (Exception ex)
					{
						var txt = string.Format(DialogConstans.KonnteDateiNichtOeffnen, fileName, ex.Message);
						Logger.Error(txt);
						if (_silentGrep == false)
						{
							XMessageBox.Show(this, txt, DialogConstans.FehlerBeimOeffnen, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
					}
				}
				_videoConverter.ResetErrors();
				CloseVideo();
				pictureBoxPreview.Image = null;
				return false;
			}
		}


		/// <summary>
		/// Toggles the navigation buttons together; the pause button is handled separately by
		/// RunVideo and ButtonPauseClick.
		/// </summary>
		private void EnableButtonsForNavigation(bool b)
		{
			using (LogManager.GetTracer(Logger))
			{
				buttonFirstFrame.Enabled = b;
				buttonLastFrame.Enabled = b;
				buttonNextFrame.Enabled = b;
				buttonRun.Enabled = b;
				buttonPreviousFrame.Enabled = b;
			}
		}

		/// <summary>
		/// Central enable switch. It records b in _operationsAllowed and shows the progress bar and
		/// cancel icon only while a job runs; otherwise it restores the mode text. Split, trim,
		/// explode and rotate need both b and a non-Grep mode, and Previous and First follow
		/// EnablePreviousFirstAndTrim.
		/// </summary>
		private void EnableButtonsForOperations(bool b, bool showProgress)
		{
			using (LogManager.GetTracer(Logger))
			{
				_operationsAllowed = b;
				_tsCancelThread.Visible =	_sbProgress.Visible = showProgress;
				if (showProgress == false)
				{
					ShowAppMode();
				}
				_btnSaveImage.Enabled = b;
				// The non-short-circuit & still gives true only when the mode is not Grep and b is
				// true.
				_btnSplit.Enabled = _btnTrimLeft.Enabled = _btnExplode.Enabled = ((_applicationMode != ApplicationMode.Grep) & b);
				EnablePreviousFirstAndTrim(b);
				_btnRotateRight.Enabled = ((_applicationMode != ApplicationMode.Grep) & b);
				_btnRotateLeft.Enabled = ((_applicationMode != ApplicationMode.Grep) & b);
				btnInfo.Enabled = b;
				buttonLastFrame.Enabled = b;
				buttonNextFrame.Enabled = b;
				buttonRun.Enabled = b;
				_trackBar.Enabled = b;
			}
		}

		/// <summary>
		/// Previous and First are enabled only when a file is loaded, the mode is not Grep, and the
		/// current position lies strictly after FirstFrame and before the duration.
		/// </summary>
		private void EnablePreviousFirstAndTrim(bool b)
		{
			using (LogManager.GetTracer(Logger))
			{
				var enablePrevious = false;
				if (b && _videoConverter.VideoFile.Length > 0)
				{
					enablePrevious = (_applicationMode != ApplicationMode.Grep) && _currentPositionInMicroseconds > _videoConverter.FirstFrame && _currentPositionInMicroseconds < _videoConverter.DurationInMicroSeconds;
				}
				buttonPreviousFrame.Enabled = buttonFirstFrame.Enabled = enablePrevious;
			}
		}

		/// <summary>
		/// Resets the UI to the no-video state without closing the converter. It returns at once
		/// when no file is open, so the call at the start of GetVideo does nothing on a first open.
		/// </summary>
		private void CloseVideo()
		{
			using (LogManager.GetTracer(Logger))
			{
				if (string.IsNullOrEmpty(_currentVideoFileName)) return;
				_currentVideoFileName = string.Empty;
				EnableButtonsForNavigation(false);
				EnableButtonsForOperations(false, false);
				_sbFilm.Text = string.Empty;
				_trackBar.Enabled = false;
				Text = "mivenia Video";
				ShowProgramMessage("", InfoEntry.Info);
			}

		}

		// ReSharper restore MethodTooLong
		private void GetVideo(string fileName)
		{
			// Loads a file into the preview converter. Reading the file or decoding may throw, and
			// those exceptions are handled by OpenVideo.
			using (LogManager.GetTracer(Logger))
			{
				CloseVideo();
				_videoConverter.VideoFile = fileName;
				_currentVideoFileName = fileName;
				// Duration divided by VideoTimeBase, truncated to int. If this gives 0, the raw
				// microsecond value is shown instead, for example "450000 Microsek".
				var sek = (int) (_videoConverter.DurationInMicroSeconds/_videoConverter.VideoTimeBase);

				string duration;
				if (sek == 0)
				{
					duration = _videoConverter.DurationInMicroSeconds + " Microsek";
				}
				else
				{
					duration = sek + " Sek";
				}

				_sbFilm.Text = Path.GetFileName(_currentVideoFileName) + " - " + duration;
				// This state is overwritten by EnableButtonsForOperations when the first frame
				// decodes.
				_trackBar.Enabled = _videoConverter.TrackingEnabled;

				// Only a decodable first frame enables the UI. Otherwise CloseVideo runs again,
				// now with a file name set so it does reset the UI, and the user is warned unless
				// in silent grep.
				if (_videoConverter.DecodeFirst())
				{
					_videoConverter.SetStartFrame();
					EnableButtonsForNavigation(true);
					EnableButtonsForOperations(true, false);
					DrawCurrentFrame();
					SetupTrackBar();
				}
				else
				{
					// ReSharper disable LocalizableElement
					var msg = string.Format(DialogConstans.DieVideoDateiIstBeschaedigt, _currentVideoFileName);
					// ReSharper restore LocalizableElement
					Logger.Error(msg);
					CloseVideo();
					pictureBoxPreview.Image = null;
					if (_silentGrep == false)
					{
						XMessageBox.Show(this, msg, "Fehler beim Öffnen", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
				}
			}
		}

		/// <summary>
		/// Writes errormsg to a .err file beside the video, replacing any earlier content; for
		/// example clip.mp4 gives clip.err. With no video open it only logs.
		/// </summary>
		public void SaveErrorFile(string errormsg)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (string.IsNullOrEmpty(_currentVideoFileName) == false)
				{
					// ReSharper disable AssignNullToNotNullAttribute
					using (TextWriter writer = new StreamWriter(Path.ChangeExtension(_currentVideoFileName, ".err")))
					{
						writer.Write(errormsg);
					}
					// ReSharper restore AssignNullToNotNullAttribute
				}
				else
				{
					Logger.Error("Kann kein Errorfile schreiben, _currentVideoFileName ist leer.");
				}
			}
		}

		/// <summary>
		/// Removes the .err file beside the video. With bFinish it then writes the .ok result file;
		/// without it, a leftover .ok is deleted. Any file failure is logged, shown in the status
		/// bar and rethrown to the caller. With no video open both names stay null or empty, so
		/// nothing is found to delete.
		/// </summary>
		private void ClearErrorFile(bool bFinish)
		{
			using (LogManager.GetTracer(Logger))
			{
				var errorFile = Path.ChangeExtension(_currentVideoFileName, ".err");
				var finishFile = Path.ChangeExtension(_currentVideoFileName, ".ok");

				if (File.Exists(errorFile))
				{
					try
					{
						File.Delete(errorFile);
					}
					catch (Exception)
					{
						// ReSharper disable LocalizableElement
						var fehler = string.Format(DialogConstans.KonnteDateiNichtLoeschen, "Errorfile", errorFile);
						// ReSharper restore LocalizableElement
						Logger.Error(fehler);
						ShowProgramMessage(fehler, InfoEntry.Error);
						throw;
					}
				}

				// The .ok file is created if missing and then overwritten with the scene list. The
				// list comes from the converter that ran the job: the preview converter for silent
				// grep, the operations converter otherwise.
				if (bFinish)
				{
					if (File.Exists(finishFile) == false)
					{
						try
						{
							File.Create(finishFile).Close();
						}
						catch (Exception)
						{
							// ReSharper disable LocalizableElement
							var fehler = "Konnte Finish " + finishFile + "nicht anlegen.";
							// ReSharper restore LocalizableElement
							Logger.Error(fehler);
							ShowProgramMessage(fehler, InfoEntry.Error);
							throw;
						}
					}
					// ReSharper disable AssignNullToNotNullAttribute
					using (TextWriter writer = new StreamWriter(finishFile))
					{
						if (_silentGrep)
						{
							WriteSceneInOkFile(writer, _videoConverter);
						}
						else
						{
							WriteSceneInOkFile(writer, _videoConverterOperations);
						}
					}
					// ReSharper restore AssignNullToNotNullAttribute
				}
				else
				{
					if (File.Exists(finishFile))
					{
						try
						{
							File.Delete(finishFile);
						}
						catch (Exception)
						{
							// ReSharper disable LocalizableElement
							var fehler = string.Format(DialogConstans.KonnteDateiNichtLoeschen, "Finish", finishFile);
							// ReSharper restore LocalizableElement
							Logger.Error(fehler);
							ShowProgramMessage(fehler, InfoEntry.Error);
							throw;
						}
					}
				}
			}
		}

		/// <summary>
		/// For a finished job, writes one line per scene entry. For a cancelled job it writes
		/// nothing and instead deletes each file named by the text before the first '|' of an
		/// entry; for example "C:\out\s1.jpg|..." deletes C:\out\s1.jpg.
		/// </summary>
		private void WriteSceneInOkFile(TextWriter writeStream, VideoConverter videoConverter)
		{
			if (videoConverter.WasCancelled == false)
			{
				foreach (string scene in videoConverter.Scenes)
				{
					writeStream.WriteLine(scene);
				}
			}
			else
			{
				foreach (var scene in videoConverter.Scenes)
				{
					var items = scene.Split(new[] { '|' });
					if (File.Exists(items[0]))
					{
						File.Delete(items[0]);
					}
				}
			}
		}

		/// <summary>
		/// Copies the decoder position and time text, moves the slider to match unless
		/// TrackBarScrolled is running, then shows the decoded image and repaints.
		/// </summary>
		private void DrawCurrentFrame()
		{
			using (LogManager.GetTracer(Logger))
			{
				_currentPositionInMicroseconds = _videoConverter.CurrentPositionInMicroSeconds;
				labelCurrentTime.Text = _videoConverter.CurrentPosition;

				if (
					(_changingCurrentPosition == false) && 
					(_videoConverter.DurationInMicroSeconds > 0))
				{
					_changingCurrentPosition = true;
					try
					{
						// Slider value in proportion to the position. With Maximum 300, position
						// 2,000,000 µs and duration 10,000,000 µs, this gives 300 × 2,000,000 /
						// 10,000,000 = 60. It is capped at Maximum.
						var pos = (int) Math.Round(_trackBar.Maximum*_currentPositionInMicroseconds/_videoConverter.DurationInMicroSeconds);
						if (pos > _trackBar.Maximum)
						{
							pos = _trackBar.Maximum;
						}
						_trackBar.Value = pos;
					}
					catch (Exception ex)
					{
						var fehler = "Problem bei DrawCurrentFrame: " + ex.Message;
						Logger.Error(fehler);
						ShowProgramMessage(fehler, InfoEntry.Error);
					}
					finally
					{
						// The slider value is recorded even after an exception, so the next scroll
						// compares against what is actually shown.
						_lastTrackbarPosition = _trackBar.Value;
						_changingCurrentPosition = false;
					}
				}

				pictureBoxPreview.Image = _videoConverter.CurrentVideoScreenshot;
				Refresh();
			}
		}

		/// <summary>
		/// Decoding happens only when the mouse is released. Value changes while dragging only
		/// update the time label.
		/// </summary>
		private void TrackBarMouseUp(object sender, MouseEventArgs e)
		{
			TrackBarScrolled();
		}

		/// <summary>
		/// Shows the time for the slider value during a drag without decoding anything.
		/// </summary>
		private void TrackBarValueChanged(object sender, EventArgs e)
		{
			labelCurrentTime.Text = _videoConverter.GetVideoPositionForTrackbarValue(_trackBar.Value, _trackBar.Maximum);
		}

		/// <summary>
		/// decode new set frame
		/// </summary>
		private void TrackBarScrolled()
		{
			// Decodes the frame for a new slider value. It does nothing when the slider is
			// disabled or unchanged. _changingCurrentPosition stays set until the finally block,
			// including after early returns, so DrawCurrentFrame does not move the slider back.
			using (LogManager.GetTracer(Logger))
			{
				if (_trackBar.Enabled == false) return;
				if (_lastTrackbarPosition == _trackBar.Value) return;
				using (Suspender.ShowSandTimerAndSuspend(this))
				{
					ShowProgramMessage(String.Empty, InfoEntry.Info);
					_changingCurrentPosition = true;
					try
					{
						// When the converter reports no video stream, only the position and label
						// are updated from the slider ratio, and nothing is decoded.
						if (_videoConverter.VideoStreamCount <= 0)
						{
							if ((_trackBar.Maximum > 0) && (_videoConverter.DurationInMicroSeconds > 0))
							{
								_currentPositionInMicroseconds =(long) Math.Round((double) _trackBar.Value/_trackBar.Maximum*_videoConverter.DurationInMicroSeconds);
							}
							else
							{
								_currentPositionInMicroseconds = 0;
							}
							labelCurrentTime.Text = _videoConverter.CurrentPosition;
						}
						else
						{
							// The cheapest decode is chosen: a one-step move uses DecodeNext or
							// DecodePrevious, 0 uses DecodeFirst, Maximum − 1 uses DecodeLast, and
							// any other value seeks.
							if (_trackBar.Value == _lastTrackbarPosition + 1)
							{
								if (_videoConverter.DecodeNext() == false) return;
							}
							else if (_trackBar.Value == _lastTrackbarPosition - 1)
							{
								if (_videoConverter.DecodePrevious() == false) return;
							}
							else if (_trackBar.Value == 0)
							{
								if (_videoConverter.DecodeFirst() == false) return;
							}
							else if (_trackBar.Value == _trackBar.Maximum - 1)
							{
								if (_videoConverter.DecodeLast() == false) return;
							}
							else
							{
								// The seek target is proportional to the slider. Value 150 of 300
								// with a duration of 10,000,000 µs gives 5,000,000 µs.
								long newPos = 0;
								if ((_trackBar.Maximum > 0) && (_videoConverter.DurationInMicroSeconds > 0))
								{
									newPos = (long) Math.Round((double) _trackBar.Value/_trackBar.Maximum*_videoConverter.DurationInMicroSeconds);
								}
								if (_videoConverter.DecodeFrame(newPos) == false)
								{
									return;
								}
							}
							// The frame is drawn only after a successful decode; a failed decode
							// returns and keeps the old picture.
							DrawCurrentFrame();
							EnablePreviousFirstAndTrim(true);
						}
					}
					catch (Exception ex)
					{
						var fehler = "Problem bei TrackBarScrolled: " + ex.Message;
						Logger.Error(fehler);
						ShowProgramMessage(fehler, InfoEntry.Error);
					}
					finally
					{
						_changingCurrentPosition = false;
					}
				}
			}
		}

		/// <summary>
		/// Decodes the first frame and redraws. A failed decode keeps the shown frame, and
		/// exceptions go to the log and the status bar. GotoNextFrame and GotoPreviousFrame follow
		/// the same pattern.
		/// </summary>
		private void GotoFirstFrame()
		{
			using (LogManager.GetTracer(Logger))
			{
				try
				{
					if (_videoConverter.DecodeFirst() == false) return;
					DrawCurrentFrame();
					EnablePreviousFirstAndTrim(true);
				}
				catch (Exception ex)
				{
					var fehler = "Problem bei GotoFirstFrame: " + ex.Message;
					Logger.Error(fehler);
					ShowProgramMessage(fehler, InfoEntry.Error);
				}
			}
		}

		private void GotoNextFrame()
		{
			using (LogManager.GetTracer(Logger))
			{
				try
				{
					if (_videoConverter.DecodeNext() == false) return;
					DrawCurrentFrame();
					EnablePreviousFirstAndTrim(true);
				}
				catch (Exception ex)
				{
					var fehler = "Problem bei GotoNextFrame: " + ex.Message;
					Logger.Error(fehler);
					ShowProgramMessage(fehler, InfoEntry.Error);
				}
			}
		}

		private void GotoPreviousFrame()
		{
			using (LogManager.GetTracer(Logger))
			{
				try
				{
					if (_videoConverter.DecodePrevious() == false) return;
					DrawCurrentFrame();
					// After stepping back, Next can be used again unless the mode is Grep or no
					// file is loaded.
					buttonNextFrame.Enabled = ((_applicationMode != ApplicationMode.Grep) && (_videoConverter.VideoFile.Length > 0));
					EnablePreviousFirstAndTrim(true);
				}
				catch (Exception ex)
				{
					var fehler = "Problem bei GotoPreviousFrame: " + ex.Message;
					Logger.Error(fehler);
					ShowProgramMessage(fehler, InfoEntry.Error);
				}
			}
		}

		/// <summary>
		/// Sets the slider to Maximum − 1 and lets TrackBarScrolled decode through its DecodeLast
		/// branch, then redraws. At the end Next is disabled, and Previous and First are enabled
		/// outside Grep mode.
		/// </summary>
		private void GotoLastFrame()
		{
			using (LogManager.GetTracer(Logger))
			{
				try
				{
					_trackBar.Value = _trackBar.Maximum - 1;
					TrackBarScrolled();
					DrawCurrentFrame();
					buttonNextFrame.Enabled = false;
					buttonPreviousFrame.Enabled = buttonFirstFrame.Enabled = ((_applicationMode != ApplicationMode.Grep) && (_videoConverter.VideoFile.Length > 0));
				}
				catch (Exception ex)
				{
					var fehler = "Problem bei GotoLastFrame: " + ex.Message;
					Logger.Error(fehler);
					ShowProgramMessage(fehler, InfoEntry.Error);
				}
			}
		}

		/// <summary>
		/// The about dialog receives the current online state.
		/// </summary>
		private void ShowHelp()
		{
			using (LogManager.GetTracer(Logger))
			{
				var about = new DlgAbout(IsOnline);
				about.ShowDialog();
			}
		}

		/// <summary>
		/// Opens the compiled help file at the given topic. The folder comes from the first module
		/// of the executing assembly.
		/// </summary>
		public static void ShowOnlineHelp(string topic)
		{
			using (LogManager.GetTracer(Logger))
			{
				var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
				// The help file is looked up after removing "elbeLio" from the program folder.
				// Example: "C:\mivenia\elbeLio" gives "C:\mivenia\mivenia.chm".
				if (path != null) path = path.Replace("elbeLio", string.Empty);
				if (path == null) return;
				string helpFilePath = Path.Combine(path, "mivenia.chm"); 
				Help.ShowHelp(null, helpFilePath, default(HelpNavigator), topic);
			}
		}

		#endregion

		# region Drag'n Drop

		/// <summary>
		/// Drag targets exist only in Standard mode. A copy is offered for a valid video while
		/// operations are allowed, or for any file when no video is open; in that case OpenVideo
		/// decides later whether the file can be used.
		/// </summary>
		private void FormMainDragEnter(object sender, DragEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (_applicationMode != ApplicationMode.Standard) return;
				if ((DragDropFileCheck(e) && _operationsAllowed) || string.IsNullOrEmpty(_currentVideoFileName))
				{
					e.Effect = DragDropEffects.Copy;
				}
			}
		}

		/// <summary>
		/// Accepts only a Copy-capable drag whose "FileName" data holds a string array and whose
		/// first entry passes IsValidVideoFile.
		/// </summary>
		private bool DragDropFileCheck(DragEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (_applicationMode != ApplicationMode.Standard) return false;
				if ((e.AllowedEffect & DragDropEffects.Copy) != DragDropEffects.Copy) return false;
				var items = e.Data.GetData("FileName") as Array;
				if (items == null) return false;
				if ((items.GetValue(0) is String) == false) return false;
				return VideoConverter.IsValidVideoFile((((string[]) items)[0]));
			}
		}

		/// <summary>
		/// Collects the FileDrop paths. It returns true only when at least one path was present,
		/// and lstFiles is always assigned, even on the early returns.
		/// </summary>
		private bool DragDropGetFiles(out List<String> lstFiles, DragEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				bool result = false;
				lstFiles = new List<String>();
				if (_applicationMode != ApplicationMode.Standard) return false;
				if ((e.AllowedEffect & DragDropEffects.Copy) != DragDropEffects.Copy) return false;
				var s = e.Data;
				if (s == null) return false;
				var nameArray = (String[]) s.GetData(DataFormats.FileDrop);
				if (nameArray == null) return false;
				foreach (string fileName in nameArray)
				{
					lstFiles.Add(fileName);
					result = true;
				}
				return result;
			}
		}

		/// <summary>
		/// Only the first dropped file is opened. A drop is ignored while a job runs with a video
		/// open.
		/// </summary>
		private void FormMainDragDrop(object sender, DragEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				List<String> lstFiles;
				if (DragDropGetFiles(out lstFiles, e))
				{
					if (_operationsAllowed || string.IsNullOrEmpty(_currentVideoFileName))
					{
						OpenVideo(lstFiles[0]);
					}
				}
			}
		}

		#endregion

		#region events


		/// <summary>
		/// Clears any status message before jumping; Previous does not.
		/// </summary>
		private void ButtonLastFrameClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ShowProgramMessage(String.Empty, InfoEntry.Info);
				GotoLastFrame();
			}
		}

		private void ButtonFirstFrameClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ShowProgramMessage(String.Empty, InfoEntry.Info);
				GotoFirstFrame();
			}
		}

		private void ButtonPreviousFrameClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				GotoPreviousFrame();
			}
		}

		/// <summary>
		/// Playback step, every 5 ms per the designer. The timer is paused while GotoNextFrame
		/// decodes so ticks do not pile up. Once the slider reaches Maximum − 1, or the timer was
		/// stopped meanwhile, playback ends: normal speed, back to the first frame, run button
		/// shown and slider enabled.
		/// </summary>
		private void AutoClickTimerTick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if ((_trackBar.Value < _trackBar.Maximum - 1) && _autoClickTimer.Enabled)
				{
					_autoClickTimer.Enabled = false;
					GotoNextFrame();

					_autoClickTimer.Enabled = true;
				}
				else
				{
					_autoClickTimer.Enabled = false;
					_videoConverter.FastPlayFactor = 1;
					GotoFirstFrame();

					buttonRun.Visible = true;
					_trackBar.Enabled = true;
				}
			}
		}

		private void ButtonNextFrameClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ShowProgramMessage(String.Empty, InfoEntry.Info);
				GotoNextFrame();
			}
		}

		/// <summary>
		/// Stops playback at the current frame and resets the fast-play factor to 1.
		/// </summary>
		private void ButtonPauseClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				_autoClickTimer.Enabled = false;
				_videoConverter.FastPlayFactor = 1;

				buttonRun.Visible = true;
				buttonPause.Visible = false;
				_trackBar.Enabled = true;
			}
		}

		/// <summary>
		/// Shows the metadata that the preview converter reports for the open film.
		/// </summary>
		private void BtnInfoClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var dlg = new DlgMetaData(_videoConverter.GetMetaDataInfo());
				dlg.ShowDialog();
			}
		}

		private void BtnAboutClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ShowProgramMessage(String.Empty, InfoEntry.Info);
				ShowHelp();
			}
		}

		private void BtnSaveClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				SaveCurrentImage();
			}
		}

		/// <summary>
		/// In Grep mode it saves to the converter's default target and finishes the run. The else
		/// branch runs for a saved image and whenever _silentGrep is set. Elsewhere a folder is
		/// asked for only while _imageSaved is false, so after one successful save the same folder
		/// is reused; cancelling the dialog leaves the folder null and saves nothing.
		/// </summary>
		private void SaveCurrentImage()
		{
			using (LogManager.GetTracer(Logger))
			{
				ShowProgramMessage(String.Empty, InfoEntry.Info);
				if (_applicationMode == ApplicationMode.Grep)
				{
					_imageSaved = _videoConverter.SaveCurrentImageToFile() != null;
					if (_imageSaved == false && _silentGrep == false)
					{
						XMessageBox.Show(this,
										 "Fehler beim Erstellen des Thumbnails: " + _videoConverter.ErrorMessage,
										 "mivenia Video", MessageBoxButtons.OK, MessageBoxIcon.Information);
					}
					else
					{
						FinishConformToMode(false, string.Empty);
					}
				}
				else
				{
					if (_imageSaved == false)
					{
						var messageBox = new FolderBrowserDialog {Description = "Zielverzeichnis wählen"};
						_currentSaveAsDirectory = messageBox.ShowDialog() == DialogResult.OK ? messageBox.SelectedPath : null;
					}
					if (string.IsNullOrEmpty(_currentSaveAsDirectory) == false)
					{
						var resultSavedImageAs = _videoConverter.SaveCurrentImageToFile(_currentSaveAsDirectory);

						_imageSaved = resultSavedImageAs != null;
						ShowProgramMessage("Thumbnail " + resultSavedImageAs + " wurde erstellt.", InfoEntry.Info);
					}
				}
			}
		}

		/// <summary>
		/// Handles the settings link in XMessageBox texts. Confirming the properties dialog aborts
		/// the shown message, and the callers' do/while loops on DialogResult.Abort then rebuild
		/// the text with the new settings.
		/// </summary>
		private void XMessageBoxLinkClicked(string address, XMessageBox.MessageBoxLinkClickedEventArgs eventArgs)
		{
			if (address == DialogConstans.EinstellungenLink)
			{
				var result = new DlgProperties().ShowDialog();
				eventArgs.AbortMessage = result == DialogResult.OK;
			}
		}

		/// <summary>
		/// Split needs a position strictly between FirstFrame and the end; otherwise it only
		/// explains why. In Standard mode the target folder is shown from the registry, defaulting
		/// to the personal folder.
		/// </summary>
		private void ButtonSplitClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if ((_currentPositionInMicroseconds <= _videoConverter.FirstFrame) ||
					(_currentPositionInMicroseconds >= _videoConverter.DurationInMicroSeconds))
				{
					XMessageBox.Show(this,
						"Die aktuelle Position im Film ist entweder ganz am Anfang oder am Ende." + Environment.NewLine +
						"Zum Zerteilen muss für die aktuelle Position der Schnittpunkt gewählt werden." + Environment.NewLine +
						Environment.NewLine +
						"Bitte wählen Sie mit dem Schieberegler unterhalb der Anzeige des Filmes die Position" +
						Environment.NewLine + "an der der Film zerteilt werden soll, und versuchen es bitte erneut.",
						"mivenia Video", MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				else
				{
					DialogResult dlgResult;
					if (_applicationMode == ApplicationMode.Standard)
					{
						// Repeats while the settings link aborted the box, so the folder is read
						// again after a change.
						do
						{
						    var pathSzenenbilder =  RegistryAccessor.HKCUReadString(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyMiveniaVerzeichnisSzenenBilder, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
							dlgResult = XMessageBox.Show(this,
								"Der Videofilm wird nun an der aktuellen Position in 2 Teile zerlegt." +
								Environment.NewLine + Environment.NewLine +
								"Die beiden neuen Teile werden in Kopie im Ordner: " + Environment.NewLine +
								XMessageBox.FileLink(pathSzenenbilder) + " abgespeichert." + Environment.NewLine +
								Environment.NewLine +
								"Der Ablageordner kann über die {Einstellungen} geändert werden." + Environment.NewLine +
								Environment.NewLine + "Möchten Sie mit dem Zerteilen fortfahren?",
								"Videofilm in zwei Teile zerlegen", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
								true);
						} while (dlgResult == DialogResult.Abort);
					}
					else
					{
						dlgResult = XMessageBox.Show(this,
							"Der Videofilm wird nun an der aktuellen Position in 2 Teile zerlegt." +
							Environment.NewLine + Environment.NewLine +
							"Möchten Sie mit dem Zerteilen fortfahren?",
							"Videofilm in zwei Teile zerlegen", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
							true);
					}

					// On Yes the split runs on the operations converter at the current position,
					// and VideoConverterOperationsVideoSplittedEvent ends it.
					if (dlgResult == DialogResult.Yes)
					{
						ShowProgramMessage(String.Empty, InfoEntry.Info);
						EnableButtonsForOperations(false, true);
						// ReSharper disable CSharpWarnings::CS0618
						_videoConverterOperations.VideoFile = _currentVideoFileName;
						// ReSharper restore CSharpWarnings::CS0618
						_videoConverterOperations.Split(_currentPositionInMicroseconds);
					}
				}
			}
		}

		/// <summary>
		/// Rotates clockwise after confirmation. The preview converter is closed first because on
		/// success the conversion handler deletes the original file and moves the rotated one into
		/// its name.
		/// </summary>
		private void BtnRotateRightClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var dlgResult = XMessageBox.Show(this,
					"Der Videofilm wird nun um 90 Grad (im Uhrzeigersinn) gedreht." + Environment.NewLine +
					Environment.NewLine +
					"Der gedrehte Film ersetzt den aktuellen und wird im " + Environment.NewLine + "Ordner " +
					XMessageBox.FileLink(Path.GetDirectoryName(_currentVideoFileName)) + " abgelegt." +
					Environment.NewLine + Environment.NewLine + "Möchten Sie mit dem Rotieren fortfahren?",
					"Videofilm rotieren", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true);

				if (dlgResult == DialogResult.Yes)
				{
					ShowProgramMessage(String.Empty, InfoEntry.Info);
					EnableButtonsForOperations(false, true);
					_videoConverter.Close();
					// ReSharper disable CSharpWarnings::CS0618
					_videoConverterOperations.InputFile = _currentVideoFileName;
					// ReSharper restore CSharpWarnings::CS0618
					_videoConverterOperations.Rotate(90);
				}
			}
		}

		/// <summary>
		/// Counter-clockwise counterpart of BtnRotateRightClick, passing -90.
		/// </summary>
		private void BtnRotateLeftClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var dlgResult = XMessageBox.Show(this,
					"Der Videofilm wird nun um -90 Grad (gegen den Uhrzeigersinn) gedreht." + Environment.NewLine +
					Environment.NewLine +
					"Der gedrehte Film ersetzt den aktuellen und wird im Ordner " + Environment.NewLine +
					XMessageBox.FileLink(Path.GetDirectoryName(_currentVideoFileName)) + " abgelegt." +
					Environment.NewLine + Environment.NewLine + "Möchten Sie mit dem Rotieren fortfahren?",
					"Videofilm rotieren", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true);

				if (dlgResult == DialogResult.Yes)
				{
					ShowProgramMessage(String.Empty, InfoEntry.Info);
					EnableButtonsForOperations(false, true);
					_videoConverter.Close();
					// ReSharper disable CSharpWarnings::CS0618
					_videoConverterOperations.InputFile = _currentVideoFileName;
					// ReSharper restore CSharpWarnings::CS0618
					_videoConverterOperations.Rotate(-90);
				}
			}
		}

		/// <summary>
		/// Creates scene images after confirmation. The registry decides between a fixed count of
		/// images (default 10) and scene-change detection with a percent threshold (default 50).
		/// The loop re-reads all values after the settings link was used.
		/// </summary>
		private void BtnExplodeClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				DialogResult dlgResult;
				string pathSzenenbilder;
				bool isExplode;
				int countExploded, threshold;
				string msg;

				do
				{
					pathSzenenbilder = RegistryAccessor.HKCUReadString(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyMiveniaVerzeichnisSzenenBilder, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
					isExplode = RegistryAccessor.HKCUReadBool(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyMiveniaShouldExplode, true);
					countExploded = RegistryAccessor.HKCUReadInt(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyMiveniaAnzahlSzenenBilder, 10);
					threshold = RegistryAccessor.HKCUReadInt(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyMiveniaSchwellwertSzenenWechelBilder, 50);
					// ReSharper disable MaximumChainedReferences
					msg = "Zum Videofilm werden nun Szenenbilder erstellt." + Environment.NewLine + Environment.NewLine +
						"Diese Bilder werden im Ordner " + XMessageBox.FileLink(pathSzenenbilder) + " abgelegt."
						+ Environment.NewLine;
					// ReSharper restore MaximumChainedReferences
					if (isExplode)
					{
						msg += "Es werden insgesamt " + countExploded + " Bilder erstellt." + Environment.NewLine + Environment.NewLine;
					}
					else
					{
						msg += "Es werden Szenenwechselbilder mit " + threshold + "% Schwellwert erstellt." + Environment.NewLine + Environment.NewLine;
					}

					msg += "Der Ablageordner und die Anzahl Szenenbilder kann über die  {Einstellungen} geändert werden." + Environment.NewLine + Environment.NewLine +
					"Möchten Sie mit der Erstellung der Szenenbilder fortfahren?";
					dlgResult = XMessageBox.Show(this, msg, "Szenenbilder erstellen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true);
				} while (dlgResult == DialogResult.Abort);

				if (dlgResult == DialogResult.Yes)
				{
					ShowProgramMessage(String.Empty, InfoEntry.Info);
					EnableButtonsForOperations(false, true);
					// ReSharper disable CSharpWarnings::CS0618
					_videoConverterOperations.VideoFile = _currentVideoFileName;
					// ReSharper restore CSharpWarnings::CS0618
					_videoConverterOperations.ExplodeDesPath = pathSzenenbilder;
					// The same completion handling follows both paths, through the Exploded and
					// SceneChangeDetected events.
					if (isExplode)
					{
						_videoConverterOperations.Explode(countExploded);
					}
					else
					{
						_videoConverterOperations.SceneChangeDetection(threshold);
					}
				}
			}
		}

		/// <summary>
		/// Only for Grep and Edit: sets the exit code, writes .err on error or .ok on success,
		/// unhooks FormMainClosing so it cannot overwrite that outcome, and exits the application.
		/// In Standard mode it does nothing.
		/// </summary>
		private void FinishConformToMode(bool errorOccured, string errormsg)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (_applicationMode == ApplicationMode.Grep || _applicationMode == ApplicationMode.Edit)
				{
					if (errorOccured)
					{
						Environment.ExitCode = 1;
						SaveErrorFile(errormsg);
					}
					else
					{
						Environment.ExitCode = 0;
						ClearErrorFile(true);
					}
					// Application.Exit raises no Closing event on Windows, but does under Mono.
					Closing -= FormMainClosing;
					Application.Exit();
				}
			}
		}

		/// <summary>
		/// Delegate used to re-post progress reports to the UI thread.
		/// </summary>
		public delegate void VcConversionStepDelegate(int total, int current);

		/// <summary>
		/// Progress report from the job thread. Maximum is set before Value, so for example total
		/// 200 and current 150 is accepted, even if the previous Maximum was smaller than 150.
		/// </summary>
		private void VideoConverterOperationsConversionStepEvent(int total, int current)
		{
			if (_trackBar.InvokeRequired)
			{
				_trackBar.BeginInvoke(new VcConversionStepDelegate(VideoConverterOperationsConversionStepEvent),
									  new object[] { total, current });
				return;
			}
			using (LogManager.GetTracer(Logger))
			{
				_sbProgress.Maximum = total;
				_sbProgress.Value = current;
			}
		}

		public delegate void VcFilmSplittedDelegate(string filenamePart1, string filenamePart2);

		/// <summary>
		/// Split finished. It re-enables the UI, reports the two part names or the error, finishes
		/// per mode, and reopens the preview converter.
		/// </summary>
		private void VideoConverterOperationsVideoSplittedEvent(string filenamePart1, string filenamePart2)
		{
			if (_trackBar.InvokeRequired)
			{
				_trackBar.BeginInvoke(new VcFilmSplittedDelegate(VideoConverterOperationsVideoSplittedEvent),
									  new object[] {filenamePart1, filenamePart2});
				return;
			}
			using (LogManager.GetTracer(Logger))
			{
				EnableButtonsForOperations(true, false);
				if (_videoConverterOperations.ErrorOccured)
				{
					ShowProgramMessage(_videoConverterOperations.ErrorMessage, InfoEntry.Error);
				}
				else
				{
					ShowProgramMessage("Film wurde geteilt in " + Path.GetFileName(filenamePart1) + " und " + Path.GetFileName(filenamePart2), InfoEntry.Info);
				}

				FinishConformToMode(_videoConverterOperations.ErrorOccured, _videoConverterOperations.ErrorMessage);
				_videoConverter.ReOpen();
			}
		}

		public delegate void VcFilmExplodedDelegate(string filename, List<string> explodedParts);

		/// <summary>
		/// Explode finished. It re-enables the UI, reports the count or the error, and resets the
		/// progress bar.
		/// </summary>
		private void VideoConverterOperationsVideoExplodedEvent(string filename, List<String> lstExploded)
		{
			if (_trackBar.InvokeRequired)
			{
				_trackBar.BeginInvoke(new VcFilmExplodedDelegate(VideoConverterOperationsVideoExplodedEvent),
									  new object[] { filename, lstExploded });
				return;
			}
			using (LogManager.GetTracer(Logger))
			{
				EnableButtonsForOperations(true, false);
				if (_videoConverterOperations.ErrorOccured)
				{
					ShowProgramMessage(_videoConverterOperations.ErrorMessage, InfoEntry.Error);
				}
				else
				{
					ShowProgramMessage("Zum Film " + Path.GetFileName(filename) + " wurden erfolgreich " + lstExploded.Count + " Szenenbilder erstellt.", InfoEntry.Info);
				}

				// In Standard mode a .ok file with the scene list is written here. Grep and Edit
				// get theirs from FinishConformToMode.
				if (_applicationMode != ApplicationMode.Grep && _applicationMode != ApplicationMode.Edit)
				{
					ClearErrorFile(true);
				}
				_sbProgress.Value = 0;
				FinishConformToMode(_videoConverterOperations.ErrorOccured, _videoConverterOperations.ErrorMessage);
			}
		}

		public delegate void VcFilmSceneChangeDetectedDelegate(string filename, List<string> explodedParts);

		/// <summary>
		/// Scene detection finished; handled exactly like the explode result.
		/// </summary>
		private void VideoConverterOperationsVideoSceneChangeDetectedEvent(string filename, List<String> lstExploded)
		{
			if (_trackBar.InvokeRequired)
			{
				_trackBar.BeginInvoke(new VcFilmSceneChangeDetectedDelegate(VideoConverterOperationsVideoSceneChangeDetectedEvent),
									  new object[] { filename, lstExploded });
				return;
			}
			using (LogManager.GetTracer(Logger))
			{
				EnableButtonsForOperations(true, false);
				if (_videoConverterOperations.ErrorOccured)
				{
					ShowProgramMessage(_videoConverterOperations.ErrorMessage, InfoEntry.Error);
				}
				else
				{
					ShowProgramMessage("Zum Film " + Path.GetFileName(filename) + " wurden erfolgreich " + lstExploded.Count + " Szenenbilder erstellt.", InfoEntry.Info);
				}

				if (_applicationMode != ApplicationMode.Grep && _applicationMode != ApplicationMode.Edit)
				{
					ClearErrorFile(true);
				}
				_sbProgress.Value = 0;
				FinishConformToMode(_videoConverterOperations.ErrorOccured, _videoConverterOperations.ErrorMessage);
			}
		}


		public delegate void VcFilmConvertedDelegate(string filename);

		/// <summary>
		/// Rotation or conversion finished. A cancel is reported as an abort without an operation.
		/// </summary>
		private void VideoConverterOperationsVideoConvertedEvent(string filmConverted)
		{
			if (_trackBar.InvokeRequired)
			{
				_trackBar.BeginInvoke(new VcFilmConvertedDelegate(VideoConverterOperationsVideoConvertedEvent),
									  new object[] { filmConverted });
				return;
			}
			using (LogManager.GetTracer(Logger))
			{
				EnableButtonsForOperations(true, false);
				if (_videoConverterOperations.WasCancelled)
				{
					ShowProgramMessage("Abbruch ohne Operation.", InfoEntry.Info);
				}
				else if (_videoConverterOperations.ErrorOccured)
				{
					ShowProgramMessage(_videoConverterOperations.ErrorMessage, InfoEntry.Error);
				}
				else
				{
					ShowProgramMessage("Film wurde konvertiert in Datei " + Path.GetFileName(filmConverted), InfoEntry.Info);
					// ReSharper disable CSharpWarnings::CS0618
					var originalfilename = _videoConverterOperations.InputFile;
					// ReSharper restore CSharpWarnings::CS0618 
					// bisherige Datei entsperren und löschen
					File.SetAttributes(originalfilename, FileAttributes.Normal);
					// Replaces the original in place: the original is unlocked and deleted, the
					// converted file is moved to the original name and set read-only.
					File.Delete(originalfilename);
					// konvertierte Datei in die Quelldatei überführen und schreibschützen.
					File.Move(filmConverted, originalfilename);
					// The video is then reopened from the original path so the preview shows the
					// new content.
					filmConverted = originalfilename;
					File.SetAttributes(originalfilename, FileAttributes.ReadOnly);

					//erstes Bild aus neuer Datei laden
					OpenVideo(filmConverted);
					if (_applicationMode == ApplicationMode.Grep)
					{
						_imageSaved = _videoConverter.SaveCurrentImageToFile() != null;
					}
				}
				FinishConformToMode(_videoConverterOperations.WasCancelled || _videoConverterOperations.ErrorOccured,
									_videoConverterOperations.WasCancelled ? "Abbruch ohne Operation." : _videoConverterOperations.ErrorMessage);
			}
		}

		public delegate void VcFilmAbortedDelegate(string errorMessage);

		/// <summary>
		/// Job aborted: it always finishes as an error with the given message and reopens the
		/// preview converter.
		/// </summary>
		private void VideoConverterOperationsAbortedEvent(string errorMessage)
		{
			if (_trackBar.InvokeRequired)
			{
				_trackBar.BeginInvoke(new VcFilmAbortedDelegate(VideoConverterOperationsAbortedEvent),
									  new object[] { errorMessage });
				return;
			}
			using (LogManager.GetTracer(Logger))
			{
				EnableButtonsForOperations(true, false);
				if (_videoConverterOperations.WasCancelled)
				{
					ShowProgramMessage("Abbruch ohne Operation.", InfoEntry.Info);
				}
				else
				{
					ShowProgramMessage(_videoConverterOperations.ErrorMessage, InfoEntry.Error);
				}
				_sbProgress.Value = 0;
				FinishConformToMode(true, errorMessage);
				_videoConverter.ReOpen();
			}
		}

		/// <summary>
		/// Modal diagnose dialog.
		/// </summary>
		private void ShowDiagnose()
		{
			using (LogManager.GetTracer(Logger))
			{
				var diagnose = new DlgDiagnose();
				diagnose.ShowDialog();
			}
		}
		
		/// <summary>
		/// Each of the six status icons opens the same diagnose dialog.
		/// </summary>
		private void TsDiagnoseErrorClick(object sender, EventArgs e)
		{
			ShowDiagnose();
		}

		private void TsDiagnoseWarningClick(object sender, EventArgs e)
		{
			ShowDiagnose();
		}

		private void TsDiagnoseClick(object sender, EventArgs e)
		{
			ShowDiagnose();
		}

		private void TsStateOkClick(object sender, EventArgs e)
		{
			ShowDiagnose();
		}

		private void TsStateWarningClick(object sender, EventArgs e)
		{
			ShowDiagnose();
		}

		private void TsStateErrorClick(object sender, EventArgs e)
		{
			ShowDiagnose();
		}

		/// <summary>
		/// Opens the manager for hidden XMessageBox messages.
		/// </summary>
		private void OnToolbarButtonMessageboxClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var messageBox = new XMessageBoxManager();
				messageBox.ShowDialog();
			}
		}

		/// <summary>
		/// Opens the play menu below the run button, or above it when it would extend past the
		/// primary screen's working area. With a screen Y of 900, the designer's menu height of 70
		/// and a working height of 940, 970 exceeds 940, so it opens above.
		/// </summary>
		private void ButtonRunClick(object sender, EventArgs e)
		{
			if (buttonRun.PointToScreen(new Point(buttonRun.Left, buttonRun.Bottom)).Y + contextMenuStrip1.Size.Height > Screen.PrimaryScreen.WorkingArea.Height)
			{
				contextMenuStrip1.Show(buttonRun, new Point(0, -contextMenuStrip1.Size.Height));
			}
			else
			{
				contextMenuStrip1.Show(buttonRun, new Point(0, buttonRun.Height));
			}
		}

		/// <summary>
		/// Starts timer-driven playback. The slider is disabled so a drag cannot compete with the
		/// timer's steps.
		/// </summary>
		private void RunVideo()
		{
			using (LogManager.GetTracer(Logger))
			{
				_autoClickTimer.Enabled = true;
				buttonRun.Visible = false;
				buttonPause.Visible = true;
				buttonPause.Enabled = true;
				_trackBar.Enabled = false;
			}
		}

		/// <summary>
		/// Opens the film in an external player taken from the registry key "Sonderformat_" plus
		/// the extension, trying lower case first, then upper case. For ".MP4" these are
		/// "Sonderformat_mp4" and "Sonderformat_MP4". The path is passed in quotes; without a
		/// matching existing program an error box is shown.
		/// </summary>
		private void AbspielenToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var ext = Path.GetExtension(_currentVideoFileName);
				if (string.IsNullOrEmpty(ext) == false)
				{
					ext = ext.Replace(".", "");
					ext = ext.ToLower();
					var path = RegistryAccessor.HKCUReadString(DialogConstans.PicdbRegistryKey, "Sonderformat_" + ext);
					if (string.IsNullOrEmpty(path) == false && File.Exists(path))
					{
						Process.Start(path, "\"" + _currentVideoFileName + "\"");
						return;
					}
					ext = ext.ToUpper();
					path = RegistryAccessor.HKCUReadString(DialogConstans.PicdbRegistryKey, "Sonderformat_" + ext);
					if (string.IsNullOrEmpty(path) == false && File.Exists(path))
					{
						Process.Start(path, "\"" + _currentVideoFileName + "\"");
						return;
					}
				}
				XMessageBox.Show(this,
								 "Fehler beim Abspielen des Videos: " + Environment.NewLine +
								 "Für das aktuelle Video wurde noch kein Sonderformat-Player definiert." +
								 Environment.NewLine + Environment.NewLine +
								 "Bitte korrigieren Sie die Einstellungen und versuchen es erneut.",
								 "mivenia Video", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Fast playback with a factor from the registry (default 4), confirmed per loop in case
		/// the settings were changed through the link.
		/// </summary>
		private void FastPlayToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				int faktor;
				DialogResult dlgResult;
				do
				{
					faktor = RegistryAccessor.HKCUReadInt(DialogConstans.PicdbRegistryKey, DialogConstans.RegKeyMiveniaSchnellvorlaufFaktor, 4);
					dlgResult = XMessageBox.Show(this,
												 "Der Videofilm wird jetzt schnell abgespielt." + Environment.NewLine +
												 Environment.NewLine + "Zum Abspielen wird der Faktor " + faktor +
												 " verwendet." + Environment.NewLine + Environment.NewLine +
												 // ReSharper disable MaximumChainedReferences
												 "Sie können den Faktot über die  {Einstellungen}  ändern." +
												 Environment.NewLine + Environment.NewLine +
												 "Möchten Sie mit der Erstellung fortfahren?", // ReSharper restore MaximumChainedReferences
												 "Schneller Vorlauf", MessageBoxButtons.YesNo,
												 MessageBoxIcon.Question, true);
				} while (dlgResult == DialogResult.Abort);

				if (dlgResult == DialogResult.Yes)
				{
					_videoConverter.FastPlayFactor = faktor;
					RunVideo();
				}
			}
		}

		/// <summary>
		/// Jumps to a percentage. 25 % of a Maximum of 300 gives a slider value of 75, and
		/// CurrentPts is set to 75/300 of the duration divided by VideoTimeBase. GotoPreviousFrame
		/// then decodes from that position and redraws.
		/// </summary>
		private void GoToSceneToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var selectScene = new DlgSelectScene();
				if (selectScene.ShowDialog() == DialogResult.OK)
				{
					_trackBar.Value = (int) ((selectScene.Percent/100.0)*_trackBar.Maximum);
					_videoConverter.CurrentPts = (float) ((double) _trackBar.Value/_trackBar.Maximum*_videoConverter.DurationInMicroSeconds /_videoConverter.VideoTimeBase);
					GotoPreviousFrame();
				}
			}
		}

		/// <summary>
		/// The trim menu opens directly below the trim button.
		/// </summary>
		private void BtnTrimClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				contextMenuStrip2.Show(_btnTrimLeft, new Point(0, _btnTrimLeft.Height));
			}
		}

		/// <summary>
		/// Which of the three trim menu items started the selection.
		/// </summary>
		private enum TrimOperation
		{
			CutStart,
			CutEnd,
			CutStartAndEnd,
		}

		/// <summary>
		/// Starts the trim job on the operations converter with progress shown. The single-sided
		/// trims pass the current position, with the flag true only for cutting the start; the
		/// two-sided trim passes both stored points and then clears them.
		/// </summary>
		private void Trim(TrimOperation operation)
		{
			using (LogManager.GetTracer(Logger))
			{
				using (LogManager.GetTracer(Logger))
				{
					ShowProgramMessage(String.Empty, InfoEntry.Info);
					EnableButtonsForOperations(false, true);

					// ReSharper disable CSharpWarnings::CS0618
					_videoConverterOperations.VideoFile = _currentVideoFileName;
					// ReSharper restore CSharpWarnings::CS0618

					if (operation == TrimOperation.CutStart)
					{
						_videoConverterOperations.Trim(_currentPositionInMicroseconds, true, 0);
					}

					if (operation == TrimOperation.CutEnd)
					{
						_videoConverterOperations.Trim(_currentPositionInMicroseconds, false, 0);
					}

					if (operation == TrimOperation.CutStartAndEnd)
					{
						_videoConverterOperations.Trim(_startTrimPositionInMicroseconds, false, _endTrimPositionInMicroseconds);
						_endTrimPositionInMicroseconds = _startTrimPositionInMicroseconds = 0;
					}
				}
			}
		}


		/// <summary>
		/// MoveModeMin marks the start, MoveModeMax the end, and MoveModeAutomatic both. The trim
		/// menu items set these modes, and MoveModeValue is plain navigation. In MoveModeAutomatic
		/// a trim value of 0 means "not yet set", so a point
		/// at exactly 0 µs counts as missing.
		/// </summary>
		private void TrackBarSelectionChanged(bool minimumWasChanged)
		{
			// In the single-handle modes the slider value follows the moved handle, and the
			// following mouse-up decodes that frame, which sets the position the cut uses. In
			// automatic mode each handle fills its trim point, and the cut is offered once both
			// are non-zero.
			switch (_trackBar.MoveMode)
			{
				case SelectionRangeSlider.MoveModeMin:
					_trackBar.Value = _trackBar.SelectedMinimum;
					schneidenToolStripMenuItem.Enabled = true;
					ShowProgramMessage("Bitte auf Schneiden klicken", InfoEntry.Info);
					break;
				case SelectionRangeSlider.MoveModeMax:
					_trackBar.Value = _trackBar.SelectedMaximum;
					schneidenToolStripMenuItem.Enabled = true;
					ShowProgramMessage("Bitte auf Schneiden klicken", InfoEntry.Info);
					break;
				case SelectionRangeSlider.MoveModeAutomatic:
					if (minimumWasChanged)
					{
						_trackBar.Value = _trackBar.SelectedMinimum;
						// Slider ratio converted to µs; 1.0 forces floating division. Value 75 of
						// 300 with a duration of 10,000,000 µs gives 2,500,000.
						_startTrimPositionInMicroseconds = (long)(1.0 * _trackBar.Value / _trackBar.Maximum * _videoConverter.DurationInMicroSeconds);
						if (_endTrimPositionInMicroseconds == 0)
						{
							ShowProgramMessage("Bitte noch hinten kürzen", InfoEntry.Info);
						}
					}
					else
					{
						_trackBar.Value = _trackBar.SelectedMaximum;
						_endTrimPositionInMicroseconds = (long)(1.0 * _trackBar.Value / _trackBar.Maximum * _videoConverter.DurationInMicroSeconds);
						if (_startTrimPositionInMicroseconds == 0)
						{
							ShowProgramMessage("Bitte noch vorne kürzen", InfoEntry.Info);
						}
					}
					if ((_startTrimPositionInMicroseconds != 0) && (_endTrimPositionInMicroseconds != 0))
					{
						schneidenToolStripMenuItem.Enabled = true;
						ShowProgramMessage("Bitte auf Schneiden klicken", InfoEntry.Info);
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Starts a start-trim selection. Like the other two trim items, it clears earlier
		/// selections, sets the slider mode, enables cancelling and keeps cutting disabled until a
		/// handle moves.
		/// </summary>
		private void AnfangAbschneidenToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ResetCutOperations();
				_trackBar.MoveMode = SelectionRangeSlider.MoveModeMin;
				abbrechenToolStripMenuItem.Enabled = true;
				schneidenToolStripMenuItem.Enabled = false;
			}
		}

		private void EndeAbschneidenToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ResetCutOperations();
				_trackBar.MoveMode = SelectionRangeSlider.MoveModeMax;
				abbrechenToolStripMenuItem.Enabled = true;
				schneidenToolStripMenuItem.Enabled = false;
			}
		}

		private void AnfangUndEndeAbschneidenToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ResetCutOperations();
				_trackBar.MoveMode = SelectionRangeSlider.MoveModeAutomatic;
				abbrechenToolStripMenuItem.Enabled = true;
				schneidenToolStripMenuItem.Enabled = false;
			}
		}

		/// <summary>
		/// Performs the chosen trim after checking bounds and asking for confirmation. Out-of-range
		/// positions are only logged.
		/// </summary>
		private void SchneidenToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				switch (_trackBar.MoveMode)
				{
					case SelectionRangeSlider.MoveModeValue:
						Logger.Error("Falscher Zustand Trackbar beim Schneiden");
						break;
					case SelectionRangeSlider.MoveModeMin:
						if (_currentPositionInMicroseconds > _videoConverter.FirstFrame)
						{
							var result = XMessageBox.Show(this,
								"Der Videofilm wird nun an der aktuellen Position vorne abgeschnitten." + Environment.NewLine +
								"Der hintere Teil wird behalten, der vordere rot markierte Teil verworfen." + Environment.NewLine + Environment.NewLine +
								"Möchten Sie mit dem Beschneiden fortfahren?",
								"Videofilm beschneiden", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true);
							// Answering No returns before ResetCutOperations, so the selection
							// remains for another attempt.
							if (result != DialogResult.Yes) return;
							Trim(TrimOperation.CutStart);
						}
						else
						{
							Logger.Error("Position zum Schneiden ist zu klein");
						}
						break;
					case SelectionRangeSlider.MoveModeMax:
						if (_currentPositionInMicroseconds < _videoConverter.DurationInMicroSeconds)
						{
							var result = XMessageBox.Show(this,
								"Der Videofilm wird nun an der aktuellen Position hinten abgeschnitten." + Environment.NewLine +
								"Der vordere Teil wird behalten, der hintere rot markierte Teil verworfen." + Environment.NewLine + Environment.NewLine +
								"Möchten Sie mit dem Beschneiden fortfahren?",
								"Videofilm beschneiden", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true);
							if (result != DialogResult.Yes) return;
							Trim(TrimOperation.CutEnd);
						}
						else
						{
							Logger.Error("Position zum Schneiden ist zu groß");
						}
						break;
					case SelectionRangeSlider.MoveModeAutomatic:
						if (_endTrimPositionInMicroseconds < _videoConverter.DurationInMicroSeconds &&
							_startTrimPositionInMicroseconds > _videoConverter.FirstFrame)
						{
							var result = XMessageBox.Show(this,
								"Der Videofilm wird nun an den beiden aktuellen Positionen abgeschnitten." + Environment.NewLine +
								"Der mittlere Teil wird behalten, der vordere und hintere rot markierte Teil verworfen." + Environment.NewLine + Environment.NewLine +
								"Möchten Sie mit dem Beschneiden fortfahren?",
								"Videofilm beschneiden", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true);
							if (result != DialogResult.Yes) return;
							Trim(TrimOperation.CutStartAndEnd);
						}
						else
						{
							Logger.Error("Position zum Schneiden ist zu groß oder zu kleín");
						}
						break;
					default:
						break;
				}
				// Reached after a trim was started or rejected; the slider returns to plain
				// navigation.
				ResetCutOperations();
			}
		}

		private void AbbrechenToolStripMenuItemClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				ResetCutOperations();
			}
		}

		/// <summary>
		/// Back to navigation: the slider leaves its selection mode, both menu items are disabled
		/// and both trim points are cleared.
		/// </summary>
		private void ResetCutOperations()
		{
			using (LogManager.GetTracer(Logger))
			{
				_trackBar.MoveMode = SelectionRangeSlider.MoveModeValue;
				_trackBar.ResetSelection();
				abbrechenToolStripMenuItem.Enabled = false;
				schneidenToolStripMenuItem.Enabled = false;
				_endTrimPositionInMicroseconds = _startTrimPositionInMicroseconds = 0;
			}
		}

		/// <summary>
		/// After confirmation it asks the operations converter to cancel. The result arrives
		/// through the Aborted or Converted event with WasCancelled set.
		/// </summary>
		private void TsCancelThreadClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var dlgResult = XMessageBox.Show(this,
					"Hiermit können Sie die laufende Verarbeitung abbrechen." + Environment.NewLine + Environment.NewLine +
					"Bisher erstellte Ergebnisse werden damit verworfen." + Environment.NewLine +
					"Möchten Sie die aktuelle Verabeitung abbrechen?",
					"Verarbeitung abbrechen", MessageBoxButtons.YesNo, MessageBoxIcon.Question, true);
				if (dlgResult == DialogResult.Yes)
				{
					_videoConverterOperations.CancelRunningThread();
				}
			}
		}

		/// <summary>
		/// Opens the preferences dialog; its result is not used here.
		/// </summary>
		private void btnProperties_Click(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var properties = new DlgProperties();
				properties.ShowDialog();
			}
		}
		#endregion
	}
}
