/*
 * Runs the main window of a graphics kernel process that takes requests over Windows mailslots.
 * The constructor builds an inbound slot name and a reply slot name from the name it is given,
 * registers Atalasoft decoders and wires the form events. FormLoad starts the background worker
 * only after the status bar and the charset list are set up. ShowWorking, SetLabel and
 * DiagnoseError can be called from any thread because they marshal to the UI thread with
 * BeginInvoke on the status bar. MailSlotReadMessage reads one fixed-size message from an open
 * slot, and MailSlotWriteMessage sends a reply to a named slot.
 */
namespace com.mivenia.gfx.dialogs
{
	using System;
	using System.ComponentModel;
	using System.IO;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;
	using com.mivenia.framework.common;
	using com.mivenia.framework.common.logging;
	using com.mivenia.framework.common.ui.XMessageBox;
	using com.mivenia.metadata;
	using Microsoft.Win32;

	using Atalasoft.Imaging.Codec;

	/// <summary>
	/// Ein Formular mit allen Funktionen:
	/// 1) Zoom
	/// 2) Konvertierung
	/// 3) Annotieren
	/// 4) Drehen
	/// </summary>
	public partial class DlgGfxMain : Form
	{
		// CallTypes
		private const string PropertyAccessor = "{F29F85E0-4FF9-1068-AB91-08002B27B3D9} ";
		/// <summary>
		/// Request names carried in mailslot messages; each names one kernel operation such as
		/// zoom, rotate, annotate, TIF/RAW conversion, IPTC writing or shutdown.
		/// </summary>
		private const string ServerCallZoom = "zoom";
		private const string ServerCallGetImageAttributes = "getImageAttributes";
		private const string ServerCallGetImageHasGPSData = "getImageHasGPSData";
		private const string ServerCallTimeshiftExif = "timeshiftExif";
		private const string ServerCallGetImageattributesAndZoom = "getImageAttribsAndzoom";
		private const string ServerCallRotate = "rotate";
		private const string ServerCallAnnotate = "annotate";
		private const string ServerCallCvtTif = "convertTIF";
		private const string ServerCallCvtRaw = "convertRAW";
		private const string ServerCallIptc = "writeIPTC";
		private const string ServerCallGetExif = "getEXIFData";
		private const string ServerCallGetIptc = "getIPTCData";
		private const string ServerCallShutdown = "shutdown";

		// FunctionCodes
		private const int FunctionCodeZoom = 0;
		/// <summary>
		/// Numeric request codes. ShowWorking switches on them to pick the status text, so a new
		/// code needs a case there or it is shown as "---".
		/// </summary>
		private const int FunctionCodeGetImageAttributes = 1;
		private const int FunctionCodeGetimageattributesandzoom = 2;
		private const int FunctionCodeRotate = 3;
		private const int FunctionCodeShutdown = 4;
		private const int FunctionCodeUnknown = 5;
		private const int FunctionCodeAnnotate = 6;
		private const int FunctionCodeCvtTif = 7;
		private const int FunctionCodeWriteIptc = 8;
		private const int FunctionCodeGetExifData = 9;
		private const int FunctionCodeCvtRaw = 10;
		private const int FunctionCodeGetIptcData = 11;
		/// <summary>
		/// Codes 12 and 13 were added after the unknown code 5, so codes are not ordered by
		/// feature. Match them by value, never by position.
		/// </summary>
		private const int FunctionCodegetImageHasGPSData = 12;
		private const int FunctionCodetimeshiftExif = 13;
		/// <summary>
		/// Has no case in ShowWorking, so it shows the "---" label, just like FunctionCodeUnknown
		/// and the -1 passed by the one-argument overload.
		/// </summary>
		private const int FunctionCodeIpcError = 99;

		/// <summary>
		/// Subkey under HKEY_CURRENT_USER read by CheckFastExif, IsKeepAlive, UseDPI and
		/// UseFileFormat. Each of them opens it again on every call, so registry changes take
		/// effect on the next read without a restart.
		/// </summary>
		private const string MiveniaRegistryKey = "Software\\VB and VBA Program Settings\\PictureDB\\picdb";
		/// <summary>
		/// If this string value is anything other than "Ja" (any case), fast EXIF mode is switched
		/// on. If the value or the key is missing, or the value is not a string, fast mode stays
		/// off.
		/// </summary>
		private const string MiveniaFastExifSetting = "GeoDatenPruefen";
		private const string MiveniaKeepAliveSetting = "KeepAlive";
		private const string MiveniaZoomFileFormat = "skalformat";
		/// <summary>
		/// Only the string "ja" (any case) selects DPI scaling. Anything else, including a missing
		/// or non-string value, selects pixels.
		/// </summary>
		private const string MiveniaZoomDPI = "skal_dpi";

		private const string FileNameSuppressedMessages = "miveniaGFXSuppressedMessages";

		/// <summary>
		/// Largest reply, counted in characters of the .NET string, that MailSlotWriteMessage will
		/// send. Longer messages are refused, not split.
		/// </summary>
		private const int MaxMsgSize = 5000;
		/// <summary>
		/// Full paths longer than this many characters are shortened in the status bar by SetLabel.
		/// </summary>
		private const int MaxShownPathLength = 25;
		private const int Sleep = 1;
		private const double Epsilon = 0.001;
		/// <summary>
		/// Prefix of the Win32 local mailslot namespace. Both the inbound name and the reply name
		/// start with it.
		/// </summary>
		private const string Slot = "\\\\.\\mailslot\\";
		private const string ErrorDetails = "Details finden Sie in der Diagnose des Gfx-Kernels.";

		// IPTC
		private const int IptcObjectName = 5;
		/// <summary>
		/// IPTC dataset numbers of the application record. The gaps follow the dataset numbering,
		/// so the values are not a sequence and must not be renumbered.
		/// </summary>
		private const int IptcEditState = 7;
		private const int IptcPriority = 10;
		private const int IptcCategory = 15;
		private const int IptcSupplementalCategories = 20;
		private const int IptcFixtureIdentifier = 22;
		private const int IptcKeyword = 25;
		private const int IptcDateReleased = 30;
		private const int IptcTimeReleased = 35;
		private const int IptcSpecialInstructions = 40;
		private const int IptcRefrenceService = 45;
		private const int IptcRefrenceDate = 47;
		private const int IptcRefrenceNumber = 50;
		private const int IptcDateCreated = 55;
		private const int IptcTimeCreated = 60;
		private const int IptcProgramCreated = 65;
		private const int IptcProgramversionCreated = 70;
		private const int IptcObjectCycle = 75;
		private const int IptcByline = 80;
		private const int IptcBylineTitle = 85;
		private const int IptcCity = 90;
		private const int IptcState = 95;
		private const int IptcCountryCode = 100;
		private const int IptcCountry = 101;
		private const int IptcOriginalTransmissionReference = 103;
		private const int IptcHeadline = 105;
		private const int IptcCredits = 110;
		private const int IptcSource = 115;
		private const int IptcCopyrightNotice = 116;
		private const int IptcCaption = 120;
		private const int IptcLocalCaption = 121;
		private const int IptcCaptionWriter = 122;
		/// <summary>
		/// Dataset of the IPTC IIM envelope record that names the character set.
		/// </summary>
		private const int IptcCodedCharacterSet = 90;

		/// <summary>
		/// Static, so the charset conversion state is shared by every instance of the form and not
		/// only by this window.
		/// </summary>
		private static bool _convertCodeNecessary;
		private static Encoding _codepageSource;
		private static Encoding _codepageDestination;
		/// <summary>
		/// Single background worker whose DoWork is WorkerDoWork. Cancellation is turned off in the
		/// constructor, and FormLoad starts it once.
		/// </summary>
		private readonly BackgroundWorker _workerThread = new BackgroundWorker();

		private bool _fastExif;
		/// <summary>
		/// Full mailslot paths built in the constructor and fixed for the form's lifetime.
		/// _pipeNameBack is the inbound name with a "BACK\" segment inserted.
		/// </summary>
		private readonly string _pipeName;
		private readonly string _pipeNameBack;
		/// <summary>
		/// The metadata dialog that is open, or null. ShowWorking closes it and clears it whenever
		/// a new request starts.
		/// </summary>
		private DlgMetaData _dlgMetadata;
		private string _fileInfoAuthor;
		private string _fileInfoTitle;
		private string _fileInfoComment;
		private string _fileInfoKeywords;
		private string _fileInfoCategories;
		private string _fileInfoSubject;
		/// <summary>
		/// When set, DiagnoseError only logs and no longer brings the hidden window back.
		/// </summary>
		private bool _appIsShutDown;

		private readonly NetworkConnectionAvailability _networkConnectionAvailability = new NetworkConnectionAvailability();

		private Atalasoft.Imaging.Codec.ImageType _currentImageType;
		private string _currentImagePath;

		private IContainer components;
		private PictureBox btnAbout;
		private Atalasoft.Imaging.WinControls.WorkspaceViewer _imageViewer;
		private PictureBox btnMinimize;
		private PictureBox imgWorking;
		private StatusStrip _statusBar;
		private ToolStripStatusLabel tsSpacer;
		private ToolStripStatusLabel toolStripStatusLabel1;
		private ToolStripStatusLabel tsDiagnose;
		private ToolStripStatusLabel tsDiagnoseWarning;
		private ToolStripStatusLabel tsDiagnoseError;
		private ToolStripStatusLabel tsNetworkDisconnected;
		private ToolStripStatusLabel tsNetworkConnected;
		private ToolStripStatusLabel tsCurrentFile;
		private ToolStripStatusLabel tsStateOK;
		private ToolStripStatusLabel tsStateWarning;
		private ToolStripStatusLabel tsStateError;
		private ToolStripStatusLabel tsSpacer2;
		private PictureBox btnSpeed;
		private PictureBox btnNoSpeed;
		private PictureBox btnShowMetadata;
		private Label _lblCurrentAction;
		private Label txtCharset;
		private ComboBox comboCharset;
		private ToolStripStatusLabel toolbarButtonMessagebox;
		private ToolStripStatusLabel _tsSpacer4;
		private ToolStripStatusLabel tsPipe;

		/// <summary>
		/// Kunden-Formular
		/// </summary>
		/// <param name="pipeName">der Name des Pipe</param>
		public DlgGfxMain(string pipeName)
		{
			// The order matters: InitializeComponent must create the controls before ApplyToolTips
			// and the handler wiring use them. CheckFastExif runs last, after the logger has
			// recorded the version.
			using (LogManager.GetTracer(Logger))
			{
				//
				// Required for Windows Form Designer support
				//
				this.InitializeComponent();
				this.ApplyToolTips();

				this.KeyPreview = true;
				// KeyPreview lets the form see F1 before the focused control does, so help opens
				// from anywhere in the window.
				this.KeyDown += MiveniaGfxFormKeyDown;
				this.Load += this.FormLoad;
				this.Closing += this.MiveniaGfxFormClosing;

				// RAW and JPEG Decoders are to be used in favor of the built in
				RegisteredDecoders.Decoders.Insert(0, new RawDecoder());
				RegisteredDecoders.Decoders.Insert(0, new JpegDecoder());

				this._workerThread.DoWork += this.WorkerDoWork;
				this._workerThread.WorkerSupportsCancellation = false;
				// With pipeName "abc" this gives \\.\mailslot\abc for _pipeName and
				// \\.\mailslot\BACK\abc for _pipeNameBack.
				this._pipeName = Slot + pipeName;
				this._pipeNameBack = Slot + "BACK\\" + pipeName;
				// The viewer works synchronously, so an image set on it is loaded before the call
				// returns.
				this._imageViewer.Asynchronous = false;

				string gfxKernelVersion = "Gfx Kernel Version " + Assembly.GetExecutingAssembly().GetName().Version;
				// Until SetLabel shows the first file path, the file field holds the kernel
				// version, and the pipe name sits in the tooltip of the "GFX Client" label.
				this.tsCurrentFile.Text = gfxKernelVersion;
				this.tsPipe.Text = "GFX Client";
				this.tsPipe.ToolTipText = pipeName;

				Logger.Info("Starting GFX Kernel " + gfxKernelVersion);

				this.CheckFastExif();
			}
		}

		/// <summary>
		/// Look into the registry for the geodatenprüfenvalue
		/// </summary>
		private void CheckFastExif()
		{
			using (LogManager.GetTracer(Logger))
			{
				// Any failure is only logged as a warning, and SetFastExif is then never called.
				// The fast-EXIF state keeps whatever value it had before.
				try
				{
					string gfxSetting;

					using (var keyParent = Registry.CurrentUser.OpenSubKey(MiveniaRegistryKey, true))
					{
						if (keyParent != null)
						{
							gfxSetting = keyParent.GetValue(MiveniaFastExifSetting) as string;
							// Note the negation: a value of "Ja" means geodata is read, so fast
							// mode is off. Any other string, for example "Nein", switches fast
							// mode on.
							if (gfxSetting != null && (!gfxSetting.Equals("Ja", StringComparison.CurrentCultureIgnoreCase)))
							{
								this.SetFastExif(true);
								Logger.Info("Schnelles EXIF Daten lesen ist eingeschaltet, es werden keine GEO Daten ermittelt!");
							}
							else
							{
								this.SetFastExif(false);
								Logger.Info("Schnelles EXIF Daten lesen ist ausgeschaltet, Geodaten werden eingelesen");
							}
						}
						else
						{
							this.SetFastExif(false);
							Logger.Info("Schnelles EXIF Daten lesen ist ausgeschaltet, Geodaten werden eingelesen");
						}
					}
				}
				catch (Exception e)
				{
					Logger.Warn($"Failed to read registry setting for {MiveniaFastExifSetting} : " + e.Message);
				}
			}
		}

        /// <summary>
        /// Is keep alive.
        /// </summary>
        /// <returns></returns>
        private static bool IsKeepAlive()
		{
			// Starts as false, so a missing key, a missing value, a non-string value or a registry
			// exception all mean keep-alive is off. Only "Ja" in any case returns true.
			var isKeepAlive = false;

			using (LogManager.GetTracer(Logger))
			{
				try
				{
					using (var keyParent = Registry.CurrentUser.OpenSubKey(MiveniaRegistryKey, true))
					{
						if (keyParent != null)
						{
							var gfxKeepAlive = keyParent.GetValue(MiveniaKeepAliveSetting) as string;
							if (gfxKeepAlive != null && (gfxKeepAlive.Equals("Ja", StringComparison.CurrentCultureIgnoreCase)))
							{
								Logger.Info("mivenia Keep Alive ist eingeschaltet!");
								isKeepAlive = true;
							}
							else
							{
								Logger.Info("mivenia Keep Alive ist ausgeschaltet!");
							}
						}
						else
						{
							Logger.Info("mivenia Keep Alive ist ausgeschaltet!");
						}
					}
				}
				catch (Exception e)
				{
					Logger.Warn($"Failed to read registry setting for {MiveniaKeepAliveSetting} : " + e.Message);
				}
			}

			return  isKeepAlive;
		}

        /// <summary>
        /// Use DPI.
        /// </summary>
        private static bool UseDPI
		{
            get
            {
                // The getter reads the registry on every access and logs the result each time, so
                // callers should read it once per operation.
                var isDPI = false;

                using (LogManager.GetTracer(Logger))
                {
                    try
                    {
                        using (var keyParent = Registry.CurrentUser.OpenSubKey(MiveniaRegistryKey, true))
                        {
                            if (keyParent != null)
                            {
                                var gfxZoomDPI = keyParent.GetValue(MiveniaZoomDPI) as string;
                                if (gfxZoomDPI != null && (gfxZoomDPI.Equals("ja", StringComparison.CurrentCultureIgnoreCase)))
                                {
                                    Logger.Info("Sklaierungsformat ist DPI");
                                    isDPI = true;
                                }
                                else
                                {
                                    Logger.Info("Sklaierungsformat ist Pixel");
                                }
                            }
                            else
                            {
                                Logger.Info("Sklaierungsformat ist Pixel");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Warn($"Failed to read registry setting for {MiveniaZoomDPI} : " + e.Message);
                    }
                }

                return isDPI;
            }
		}

		/// <summary>
		/// Use File Format.
		/// </summary>
		private static string UseFileFormat
		{
			get
			{
				// Starts as the empty string, so the Trim and ToLower at the end are safe even
				// when the key is missing or reading it fails.
				var gfxZoomFileFormat = "";
				using (LogManager.GetTracer(Logger))
				{
					try
					{
						using (var keyParent = Registry.CurrentUser.OpenSubKey(MiveniaRegistryKey, true))
						{
							if (keyParent != null)
							{
								// A value that is not a string makes the cast throw. The catch
								// below logs it and the property returns "".
								gfxZoomFileFormat = (string)keyParent.GetValue(MiveniaZoomFileFormat, "");
								Logger.Info("Sklaierungsfileformat ist " + gfxZoomFileFormat);
							}
							else
							{
								Logger.Info("Kein Sklaierungsfileformat angegeben");
							}
						}
					}
					catch (Exception e)
					{
						Logger.Warn($"Failed to read registry setting for {MiveniaZoomFileFormat} : " + e.Message);
					}
				}
				// The value is normalised, so " TIF " in the registry comes back as "tif".
				return gfxZoomFileFormat.Trim().ToLower();
			}
		}

		/// <summary>
		/// Currents the image path.
		/// </summary>
		public string CurrentImagePath => this._currentImagePath;

		/// <summary>
		/// Dlgs the gfx main form key down.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs" /> instance containing the event data.</param>
		private static void MiveniaGfxFormKeyDown(object sender, KeyEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				// F1 opens the help page for this window; all other keys pass through untouched.
				if (e.KeyCode == Keys.F1)
				{
					ShowOnlineHelp("gfx.htm");
				}
			}
		}

		/// <summary>
		/// Dlgs the gfx main form closing.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs" /> instance containing the event data.</param>
		private void MiveniaGfxFormClosing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				// Closing is always cancelled, whatever the answer, so the user can never end the
				// kernel from its window. Yes only hides it. No and Cancel leave it as it is.
				if (XMessageBox.Show(this,
												"Der gfx-Kernel kann nur von mivenia geschlossen werden." + Environment.NewLine + Environment.NewLine + "Möchten Sie das Fenster für den aktuellen Programmlauf minimieren?",
												"Gfx-Kernel minimieren",
												MessageBoxButtons.YesNoCancel,
												MessageBoxIcon.Asterisk,
												true,
												"hauptmas.htm#Meldungen") == DialogResult.Yes)
				{
					Logger.Info("GFX Window wurde für die laufende Session minimiert");
					this.Hide();
				}
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Xes the message box count changed.
		/// </summary>
		/// <param name="count">The count.</param>
		private void XMessageBoxCountChanged(int count)
		{
			// With count 0 the status-bar entry is hidden. With 1 it reads "1 ausgeblendete
			// Meldung verwalten". With 3 it reads "3 ausgeblendete Meldungen verwalten".
			using (LogManager.GetTracer(Logger))
			{
				if (count == 0)
				{
					this.toolbarButtonMessagebox.Visible = false;
				}
				else
				{
					this.toolbarButtonMessagebox.Visible = true;
					if (count == 1)
					{
						this.toolbarButtonMessagebox.ToolTipText = count + " ausgeblendete Meldung verwalten";
                    }
					else
					{
						this.toolbarButtonMessagebox.ToolTipText = count + " ausgeblendete Meldungen verwalten";
                    }
				}
			}
		}

		/// <summary>
		/// Forms the load.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void FormLoad(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				// The handler is subscribed before the suppressed messages are loaded, so a count
				// change raised while loading already reaches the status bar.
				XMessageBox.CountChanged += this.XMessageBoxCountChanged;
				XMessageBox.LoadSuppressedMessages(Io.GetFileNameInMiveniaDocuments(FileNameSuppressedMessages));

				this._networkConnectionAvailability.OnlineStateChangedEvent += this.NetworkConnectionAvailability_OnlineStateChangedEvent;

				LogManager.TraceEnabledChanged += this.LogManagerTraceEnabledChanged;
				LogManager.HealthChanged += this.LogManagerOnHealthChanged;

				this._statusBar.ShowItemToolTips = true;

				// The starting network icons come from the current online state. After that,
				// NetworkConnectionAvailability_OnlineStateChangedEvent keeps them up to date.
				this.tsNetworkConnected.Visible = this.IsOnline;
				this.tsNetworkDisconnected.Visible = !this.IsOnline;
				this.tsStateOK.Visible = true;
				this.tsStateError.Visible = false;
				this.tsStateWarning.Visible = false;

				LogManager.CheckLogfiles();

				// The combo lists the charsets in ExifAnalyzer's order, so SelectedIndex can take
				// ExifAnalyzer.CurrentCharacterSetIndex directly. Both must keep the same order.
				foreach (string characterSet in ExifAnalyzer.CharacterSets)
				{
					this.comboCharset.Items.Add(characterSet);
				}

				this.comboCharset.SelectedIndex = ExifAnalyzer.CurrentCharacterSetIndex;
				// Started last, so the worker only begins handling requests once every status-bar
				// element and handler above is ready.
				this._workerThread.RunWorkerAsync();
			}
		}

		/// <summary>
		/// Logs the manager on health changed.
		/// </summary>
		/// <param name="countInformations">The count informations.</param>
		/// <param name="countWarnings">The count warnings.</param>
		/// <param name="countErrors">The count errors.</param>
		private void LogManagerOnHealthChanged(int countInformations, int countWarnings, int countErrors)
		{
			// Exactly one of the three state icons is visible. With 5 infos, 2 warnings and 0
			// errors only the warning icon shows, with the tooltip "5 Infos, 2 Warnungen, keine
			// Fehler". One error or more always wins over warnings.
			this.tsStateOK.Visible = countWarnings == 0 && countErrors == 0;
			// Each tooltip is rebuilt on every change, hidden icons included, so whichever icon
			// shows next already has current numbers.
			this.tsStateOK.ToolTipText = countInformations + " Infos, keine Warnungen, keine Fehler";

			this.tsStateWarning.Visible = countErrors == 0 && countWarnings > 0;
			this.tsStateWarning.ToolTipText = countInformations + " Infos, " + countWarnings + " Warnungen, keine Fehler";

			this.tsStateError.Visible = countErrors > 0;
			this.tsStateError.ToolTipText = countInformations + " Infos, " + countWarnings + " Warnungen, " + countErrors + " Fehler";
		}

		/// <summary>
		/// Networks the connection availability_ online state changed event.
		/// </summary>
		/// <param name="isOnline">The is online.</param>
		private void NetworkConnectionAvailability_OnlineStateChangedEvent(bool isOnline)
		{
			using (LogManager.GetTracer(Logger))
			{
				// The two network icons always take opposite visibility, so exactly one of them is
				// shown.
				this.tsNetworkConnected.Visible = isOnline;
				this.tsNetworkDisconnected.Visible = !isOnline;

				Logger.Info("Änderung in der Netzverbindung " + (isOnline ? "verbunden" : "nicht verbunden"));
			}
		}

		/// <summary>
		/// Logs the manager trace enabled changed.
		/// </summary>
		/// <param name="isTraceEnabled">if set to <c>true</c> [is trace enabled].</param>
		/// <param name="isTraceWarning">if set to <c>true</c> [is trace warning].</param>
		/// <param name="isTraceError">if set to <c>true</c> [is trace error].</param>
		private void LogManagerTraceEnabledChanged(bool isTraceEnabled, bool isTraceWarning, bool isTraceError)
		{
			using (LogManager.GetTracer(Logger))
			{
				// All three icons are reset first, so at most one shows afterwards. Error beats
				// warning, warning beats the plain diagnose icon, and with tracing off none is
				// shown.
				this.tsDiagnoseError.Visible = false;
				this.tsDiagnoseWarning.Visible = false;
				this.tsDiagnose.Visible = false;

				if (isTraceEnabled)
				{
					if (isTraceError)
					{
						this.tsDiagnoseError.Visible = true;
					}
					else if (isTraceWarning)
					{
						this.tsDiagnoseWarning.Visible = true;
					}
					else
					{
						this.tsDiagnose.Visible = true; // isTraceDebug
					}
				}
			}
		}

		/// <summary>
		/// Applies the tool tips.
		/// </summary>
		private void ApplyToolTips()
		{
			using (LogManager.GetTracer(Logger))
			{
				// Eigene Tool Tips, für das dynamische Verändern!
				var xToolTip = new ToolTip { ShowAlways = true };

				xToolTip.SetToolTip(this.btnAbout, "Informationen und Diagnose zum GFX Kernel");
				xToolTip.SetToolTip(this.btnMinimize, "Minimiert den GFX-Kernel bis zum nächsten Start von mivenia");
				xToolTip.SetToolTip(this.btnNoSpeed, "Bei Metatdatenanalyse Bilder anzeigen");
				xToolTip.SetToolTip(this.btnSpeed, "Metadatenanalyse beschleunigen");
				xToolTip.SetToolTip(this.btnShowMetadata, "Metadaten zum aktuellen Bild anzeigen");
				xToolTip.SetToolTip(this.txtCharset, "Zeichensatz zum Einlesen von Metadaten einstellen");
			}
		}

		/// <summary>
		/// Handles the Click event of the AboutMenu control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void BtnAboutClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				// The dialog is disposed as soon as it closes. It gets the online state as it was
				// when it opened.
				using (var dlgAbout = new DlgAbout(this.IsOnline))
				{
					dlgAbout.ShowDialog();
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the MinimizeMenu control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
		private void BtnMinimizeClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				Logger.Info("GFX Window wurde für die laufende Session minimiert");
				// Hides the window without ending the process. DiagnoseError can show it again
				// when an error is logged.
				this.Hide();
			}
		}

		#region Diagnose und Fehler

		/// <summary>
		/// Diagnoses the error.
		/// </summary>
		/// <param name="text">The text.</param>
		private void DiagnoseError(string text)
		{
			// The error is always logged. The window is only brought back into view while the
			// kernel has not been shut down.
			Logger.Error(text);

			if (!this._appIsShutDown)
			{
				this.ShowGfx();
			}
		}

		/// <summary>
		/// Shows the GFX.
		/// </summary>
		private void ShowGfx()
		{
			// The status bar serves as the thread-affinity check for the whole form. BeginInvoke
			// queues the call, so Show runs later on the UI thread and not before this method
			// returns.
			if (this._statusBar.InvokeRequired)
			{
				this._statusBar.BeginInvoke(new ShowDelegate(this.ShowGfx));
			}
			else
			{
				this.Show();
			}
		}

		/// <summary>
		/// Shows the working.
		/// </summary>
		/// <param name="work">if set to <c>true</c> [work].</param>
		private void ShowWorking(bool work)
		{
			// -1 matches no request code, so while work is true the label shows "---".
			ShowWorking(work, -1);
		}

		/// <summary>
		/// Shows the working.
		/// </summary>
		/// <param name="work">if set to <c>true</c> [work].</param>
		/// <param name="request">The request.</param>
		private void ShowWorking(bool work, int request)
		{
			try
			{
				// The arguments are boxed into an object array and the same overload runs again on
				// the UI thread. The call returns at once, before the UI has changed.
				if (this._statusBar.InvokeRequired)
				{
					this._statusBar.BeginInvoke(new SetShowWorkingDelegate(this.ShowWorking), new object[] { work, request });
				}
				else
				{
					this.imgWorking.Visible = work;
					if (work)
					{
						switch (request)
						{
							case FunctionCodeZoom:
								this._lblCurrentAction.Text = "Zoom";
								break;
							case FunctionCodeGetImageAttributes:
								this._lblCurrentAction.Text = "Lese Bildinformationen";
								break;
							case FunctionCodegetImageHasGPSData:
								this._lblCurrentAction.Text = "Prüfe GPS Daten";
								break;
							case FunctionCodetimeshiftExif:
								this._lblCurrentAction.Text = "Korrigiere EXIF-Daten";
								break;
							case FunctionCodeGetimageattributesandzoom:
								this._lblCurrentAction.Text = "Lese Bildinformationen / Zoom";
								break;
							case FunctionCodeRotate:
								this._lblCurrentAction.Text = "Drehe Bild";
								break;
							case FunctionCodeCvtTif:
								this._lblCurrentAction.Text = "Konvertiere TIF";
								break;
							case FunctionCodeCvtRaw:
								this._lblCurrentAction.Text = "Konvertiere RAW";
								break;
							case FunctionCodeAnnotate:
								this._lblCurrentAction.Text = "Annotiere Bild";
								break;
							case FunctionCodeWriteIptc:
								this._lblCurrentAction.Text = "Schreibe IPTC Daten";
								break;
							case FunctionCodeGetExifData:
								this._lblCurrentAction.Text = "Ermittle EXIF Daten";
								break;
							case FunctionCodeGetIptcData:
								this._lblCurrentAction.Text = "Ermittle IPTC Daten";
								break;
							case FunctionCodeShutdown:
								this._lblCurrentAction.Text = "Shutdown";
								break;
							default:
								this._lblCurrentAction.Text = "---";
								break;
						}
					}
					else
					{
						this._lblCurrentAction.Text = "";
					}

					// Starting a request closes any open metadata dialog and re-enables its
					// button, so the dialog never shows data of an image that is about to change.
					if (work)
					{
						if (this._dlgMetadata != null)
						{
							this._dlgMetadata.Close();
							this._dlgMetadata = null;
							this.btnShowMetadata.Enabled = true;
						}
					}

					// The metadata button is offered only while idle and only when the viewer
					// holds an image.
					this.btnShowMetadata.Visible = !work && this._imageViewer != null && this._imageViewer.Image != null;
				}
			}
			catch (Exception e)
			{
				Logger.Warn("Problem bei der Anzeige des Arbeitsstatus: " + e.Message);
			}
		}

		/// <summary>
		/// Sets the label.
		/// </summary>
		/// <param name="text">The text.</param>
		private void SetLabel(string text)
		{
			if (this._statusBar.InvokeRequired)
			{
				this._statusBar.BeginInvoke(new SetTextDelegate(this.SetLabel), new object[] { text });
				// The queued call repeats the whole method on the UI thread, so nothing below may
				// run on the calling thread.
				return; // it's async ...
			}

			var directory = Path.GetDirectoryName(text);
			if (string.IsNullOrEmpty(directory))
			{
				// A bare file name has no directory, so the shortened form falls back to a "c:\"
				// prefix.
				directory = "c:\\";
			}
			var shortpath = Path.GetFileName(text);

			var tooltip = text;
			// A longer path is shown as the first three characters of its directory plus the
			// file name. For example, C:\Bilder\Urlaub\Sommer\img_0001.jpg
			// (36 characters) becomes C:\...\img_0001.jpg. The full path always goes into the
			// tooltip.
			if (text.Length > MaxShownPathLength)
			{
				// In this method "tooltip" holds the text that is displayed, and the full path
				// goes into ToolTipText. Paths of 25 characters or fewer are shown unchanged.
				tooltip = directory.Substring(0, 3) + "...\\" + shortpath;
			}

			this.tsCurrentFile.Text = tooltip;
			this.tsCurrentFile.ToolTipText = text;
		}

        /// <summary>
        /// Reads the message.
        /// </summary>
        /// <param name="slotHandle">The slot handle.</param>
        /// <param name="nSize">Size of the n.</param>
        /// <param name="msgRead">The MSG read.</param>
        /// <returns></returns>
        private bool MailSlotReadMessage(SafeHandle slotHandle, int nSize, out string msgRead)
		{
			using (LogManager.GetTracer(Logger))
			{
				// Returns true when a full message was read, and false only when the stream cannot
				// be read. Every other failure is logged through DiagnoseError and then rethrown
				// to the caller.
				var retval = false;
				msgRead = "";

				try
				{
					// Validate the Handles!
					if (slotHandle.IsInvalid)
					{
						throw (new Exception("Problem in MailSlotReadMessage: ungültiger Mailslot"));
					}

					if (slotHandle.IsClosed)
					{
						throw (new Exception("Problem in MailSlotReadMessage: geschlossener Mailslot"));
					}

					// ownsHandle is false, so disposing the FileStream leaves the caller's slot
					// handle open for the next read. The caller keeps ownership and must close it.
					var safeFileHandle = new Microsoft.Win32.SafeHandles.SafeFileHandle(slotHandle.DangerousGetHandle(), false);
					using (var stream = new FileStream(safeFileHandle, FileAccess.Read))
					{
						// The reader decodes with the system ANSI code page unless a byte order
						// mark says otherwise. nSize is also used as its buffer size.
						using (var reader = new StreamReader(stream, Encoding.Default, true, nSize))
						{
							if (stream.CanRead)
							{
								// A message must fill exactly nSize characters. If fewer arrive,
								// the unread part of the buffer stays '\0', msgRead still receives
								// it, and the exception below is raised.
								char[] byteBuffer = new char[nSize];
								int bytesRead = reader.Read(byteBuffer, 0, nSize);
								msgRead = new string(byteBuffer);

								if (bytesRead != nSize)
								{
									throw (new Exception("Anzahl gelesen " + bytesRead.ToString(System.Globalization.CultureInfo.InvariantCulture) + " != " + nSize.ToString(System.Globalization.CultureInfo.InvariantCulture) + " sollten gelesen werden!"));
								}

								retval = true;
							}
						}
					}
				}
				catch (Exception exception)
				{
					this.DiagnoseError("[MailSlot_ReadMessage] " + exception.Message);
					throw;
				}

				return retval;
			}
		}

		/// <summary>
		/// Writes a message to given pipe ( the Client )
		/// </summary>
		/// <returns>true on success</returns>
		private static bool MailSlotWriteMessage(string pipeName, string message)
		{
			using (LogManager.GetTracer(Logger))
			{
				var retval = false;
				try
				{
					// Length is the number of .NET characters, not of the encoded bytes; for
					// example, 5001 characters are refused before the slot is opened.
					if (message.Length > MaxMsgSize)
					{
						throw (new Exception("Message too long: " + message.Length.ToString(System.Globalization.CultureInfo.InvariantCulture) + " Bytes"));
					}

					// The reply slot is opened again by name for every message, so a client that
					// created its slot after this form started can still be reached.
					var handle = gfx.main.External.CreateFile(pipeName, 2u, 1u, 0u, 3u, 128u, 0);
					var safeFileHandle = new Microsoft.Win32.SafeHandles.SafeFileHandle(handle.DangerousGetHandle(), false);
					using (var stream = new FileStream(safeFileHandle, FileAccess.Write))
					{
						if (handle.IsInvalid)
						{
							throw (new Exception("slot is invalid: " + pipeName + " Nachricht " + message));
						}

						if (safeFileHandle.IsInvalid)
						{
							throw (new Exception("SafeFileHandle is invalid: " + pipeName + " Nachricht " + message));
						}

						if (handle.IsClosed)
						{
							throw (new Exception("slot is closed: " + pipeName + " Nachricht " + message));
						}

						if (safeFileHandle.IsClosed)
						{
							throw (new Exception("SafeFileHandle is closed: " + pipeName + " Nachricht " + message));
						}

						if (stream.CanWrite)
						{
							// The text is encoded with the system ANSI code page, which matches
							// how MailSlotReadMessage decodes incoming messages. Flush sends it as
							// one write.
							using (var writer = new StreamWriter(stream, Encoding.Default))
							{
								writer.Write(message);
								writer.Flush();
								retval = true;
							}
						}
					}
				}
				catch (Exception exception)
				{
					// Every failure, including a message that is too long, is logged only as a
					// warning together with the full message text. No exception leaves this
					// method, and false tells the caller nothing was sent.
					var error = "[MailSlot_WriteMessage] Error " + exception.Message + " Args: " + message + " - Retrying ...";
					Logger.Warn(error);
				}

				return retval;
			}
		}

		#endregion
	}
}
