/*
 * Holds the state of the database check in the main window and the background work around it. The
 * constructor wires five BackgroundWorker instances to their handlers, loads the stored picture
 * folders into lstPathes and starts a count of their files. GetFilesInFileSystem scans each
 * picture folder with its raw and special subfolders into shared maps and lists keyed by object
 * key, and FillLists and UpdateTabs show them. Workers touch controls only through ImFenster and
 * ImFensterGelesen, which run the action on the window's thread. Folders marked with
 * ToDeleteMarker stay in the list until ThreadOptimizeDoWork has moved their objects out and the
 * completion handler finds them empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using com.mivenia.administration.core;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;

namespace com.mivenia.administration.dbcheck.dialogs
{
    /// <summary>
    /// The state of the check, its start, the scan of the picture folders, the lists it shows and
    /// the workers that count, balance and search.
    /// </summary>
    public partial class DlgMain
    {
        /// <summary>
        /// The logger behind the tracers that the constructor, the handlers and the longer methods
        /// open around their bodies.
        /// </summary>
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DlgMain));

        /// <summary>The subfolder of a picture folder that holds the RAW files and their extra files.</summary>
        private const string MiveniaDatabaseFolderNameRaw = "raw";
        /// <summary>
        /// The subfolder of a picture folder that holds the special files; the scan marks each file
        /// found there as SavedObjectType.Special.
        /// </summary>
        private const string MiveniaDatabaseFolderNameSpecial = "special";
        /// <summary>Marks a picture folder in the list whose objects go to the other folders.</summary>
        private const string ToDeleteMarker = "--> ";
        /// <summary>
        /// Object counts taken over from DiskInspector: this one for FAT32, the next one, a long,
        /// for NTFS.
        /// </summary>
        private const int MaxCountObjects = DiskInspector.AnzahlDateienFat32;
        private const long MaxCountObjectsNtfs = DiskInspector.AnzahlDateienNtfs;

        /// <summary>
        /// Every worker can be cancelled: its DoWork handler polls CancellationPending through
        /// CheckUserCancelation(sender, e). This one runs the check itself.
        /// </summary>
        private readonly BackgroundWorker _threadCheck = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// Runs ThreadCountDoWork; RefreshFolderView never starts it twice but queues a repeat
        /// through _zaehlungWiederholen.
        /// </summary>
        private readonly BackgroundWorker _threadCount = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// Runs ThreadMoveDoWork and ThreadMoveRunWorkerCompleted.
        /// </summary>
        private readonly BackgroundWorker _threadMove = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// Runs ThreadOptimizeDoWork, whose completion handler drops emptied folders from the list.
        /// </summary>
        private readonly BackgroundWorker _threadOptimize = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// Started by BtnFehlendeDateienSuchenClick after a search path has been chosen.
        /// </summary>
        private readonly BackgroundWorker _threadAlternatePath = new BackgroundWorker { WorkerSupportsCancellation = true };
        /// <summary>
        /// Backs IsOnline.
        /// </summary>
        private readonly NetworkConnectionAvailability _networkConnectionAvailability = new NetworkConnectionAvailability();

        /// <summary>
        /// Set when the user cancels and reset by ShowProgress at the start of each operation; the
        /// parameterless CheckUserCancelation reads it.
        /// </summary>
        private bool _verarbeitungAbgebrochen;
        private bool _fehlerAufgetreten;
        private bool _warnungenAufgetreten;
        private bool _resultsAvailable;
        /// <summary>
        /// True when the chosen search path holds several paths joined by ';'.
        /// </summary>
        private bool _backupAnalysis;
        /// <summary>
        /// Set in the constructor when DiskInspector reports "NTFS" as the summed-up format of all
        /// picture folders.
        /// </summary>
        private bool _allFilesystemsAreNtfs;
        /// <summary>
        /// Set once an optimization has stored the changed folder list.
        /// </summary>
        private bool _dbDirectoriesChanged;
        private bool _chkThumbnailsOnly;
        private bool _chkThumbnailsOnlyBackup;
        private bool _transferModeCopyFiles;
        private bool _showVorschauDoppelte = true;
        private bool _showVorschauUeberfluessige = true;
        /// <summary>
        /// Set when a count is asked for while one runs; the completion handler clears it and
        /// starts one more count with the list as it is then.
        /// </summary>
        private bool _zaehlungWiederholen;

        /// <summary>
        /// Both this and _alternatePathes start as the path chosen in DlgEnterBildverzeichnis; the
        /// plural one may hold several paths separated by ';'.
        /// </summary>
        private string _alternatePath;
        private string _alternatePathes;
        private string _destinationPathForCopyOrMove;
        private string _currentSelectedDuplikat;
        private string _currentSelectedUeberfluessige;

        /// <summary>
        /// Entries of lstPathes at the last RefreshFolderView, folders marked for removal included.
        /// </summary>
        private int _anzahlBildverzeichnisse;
        private int _anzahlFehlendeRawBilder;
        private int _anzahlFehlendeSpezialDateien;
        private int _anzahlMarkierteBilder;
        /// <summary>
        /// Sum of the picture column of the last count: root files whose names don't start with
        /// 't'.
        /// </summary>
        private int _anzahlObjekte;

        private long _bytesAvailableForCopyOrMove;
        private long _bytesToMove;
        private long _bytesTotalForCopyOrMove;

        private readonly List<string> _correctedFiles = new List<string>();
        private readonly List<string> _lstDeletedDbDirectories = new List<string>();
        private readonly List<string> _lstNewDbDirectories = new List<string>();
        private readonly List<string> _lstFilesInDatabase = new List<string>();
        /// <summary>
        /// Full paths of every file in a picture folder and its raw and special subfolders, plus
        /// each other subfolder of a picture folder.
        /// </summary>
        private readonly List<string> _lstFilesInFilesSystem = new List<string>();
        /// <summary>
        /// Thumbnails, RAW and special files whose picture lies in another picture folder.
        /// </summary>
        private readonly List<string> _lstFilesInWrongFolder = new List<string>();
        private readonly List<string> _lstMissingImages = new List<string>();
        /// <summary>
        /// Keys of _mapPathDoppelte in the order they were first found twice.
        /// </summary>
        private readonly List<string> _lstPathImagesDoppelte = new List<string>();
        private readonly List<string> _lstRawBilderInDatabase = new List<string>();
        private readonly List<string> _lstRawZusatzFilesInDatabase = new List<string>();
        private readonly List<string> _lstSpezialDateienInDatabase = new List<string>();
        private readonly List<string> _lstUnknownFiles = new List<string>();

        /// <summary>A picture by its key (B&lt;id&gt;), a RAW or special file by its name: the file's path.</summary>
        private readonly Dictionary<string, string> _mapPathImages = new Dictionary<string, string>();
        /// <summary>A thumbnail by its key (tB&lt;id&gt;): the file's path.</summary>
        private readonly Dictionary<string, string> _mapPathThumbs = new Dictionary<string, string>();
        /// <summary>
        /// A RAW file by its key without extension: its path. XMP sidecars never enter this map.
        /// </summary>
        private readonly Dictionary<string, string> _mapPathRaw = new Dictionary<string, string>();
        /// <summary>
        /// A special file by its key without extension: its path.
        /// </summary>
        private readonly Dictionary<string, string> _mapPathSpezial = new Dictionary<string, string>();
        /// <summary>A file in the wrong folder by its key: the folder it belongs in.</summary>
        private readonly Dictionary<string, string> _mapPathCorrected = new Dictionary<string, string>();
        /// <summary>A key found more than once in the same kind of folder: its paths joined by '#'.</summary>
        private readonly Dictionary<string, string> _mapPathDoppelte = new Dictionary<string, string>();
        private readonly Dictionary<string, int> _mapPathCountImages = new Dictionary<string, int>();
        /// <summary>
        /// A picture sets Bild only when no kind is known yet, while a RAW or special file
        /// overwrites the kind, so those win whatever order the scan takes.
        /// </summary>
        private readonly Dictionary<string, SavedObjectType> _mapObjectType = new Dictionary<string, SavedObjectType>();

        /// <summary>
        /// Each worker gets its handlers before anything can start it; then the stored folders are
        /// listed and their view is refreshed.
        /// </summary>
        public DlgMain()
        {
            using (LogManager.GetTracer(Logger))
            {
                InitializeComponent();
                _threadCheck.DoWork += ThreadCheckDoWork;
                _threadCheck.RunWorkerCompleted += ThreadCheckRunWorkerCompleted;
                _threadCount.DoWork += ThreadCountDoWork;
                _threadCount.RunWorkerCompleted += ThreadCountRunWorkerCompleted;
                _threadMove.DoWork += ThreadMoveDoWork;
                _threadMove.RunWorkerCompleted += ThreadMoveRunWorkerCompleted;
                _threadOptimize.DoWork += ThreadOptimizeDoWork;
                _threadOptimize.RunWorkerCompleted += ThreadOptimizeRunWorkerCompleted;
                _threadAlternatePath.DoWork += ThreadAlternatePathDoWork;
                _threadAlternatePath.RunWorkerCompleted += ThreadAlternatePathRunWorkerCompleted;

                foreach (string pfad in MiveniaAccessLayer.GetBildverzeichnisse())
                {
                    lstPathes.Items.Add(pfad);
                }
                // Only the summed result "NTFS" counts as all NTFS; a mix of formats or a single
                // other one leaves the flag false.
                _allFilesystemsAreNtfs = DiskInspector.GetSummeFormat(Bildverzeichnisse()) == "NTFS";
                // At least one folder has to stay, so removal is offered only with two or more
                // entries.
                btnDeletePath.Enabled = lstPathes.Items.Count > 1;
                // The count runs in the background, while RefreshMarkedView reads the marked count
                // at once.
                RefreshFolderView();
                RefreshMarkedView();
            }
        }

        private bool IsOnline
        {
            get { return _networkConnectionAvailability.IsOnline; }
        }

        /// <summary>
        /// The picture folders of the list, those to be removed included, without their marker.
        /// </summary>
        private string[] Bildverzeichnisse()
        {
            // Strips ToDeleteMarker from each entry, e.g. "--> X:\B2" becomes "X:\B2"; unmarked
            // entries pass unchanged.
            return lstPathes.Items.Cast<string>().Select(Ohne).ToArray();
        }

        #region Fortschritt

        /// <summary>
        /// Workers show their progress through the window's thread.
        /// </summary>
        private void ImFenster(MethodInvoker aktion)
        {
            // Invoke blocks the worker until the window has run the action, so progress updates
            // keep their order.
            if (InvokeRequired) Invoke(aktion);
            else aktion();
        }

        private void SetProgressMax(int max)
        {
            ImFenster(() =>
            {
                // The value is reset before the maximum changes, and a negative maximum is clamped
                // to 0.
                _progressBar.Value = 0;
                _progressBar.Maximum = Math.Max(max, 0);
            });
        }

        private void SetStep(int cur, int max)
        {
            ImFenster(() =>
            {
                _progressBar.Maximum = Math.Max(max, 0);
                // The value is clamped into 0..Maximum: cur 120 with max 100 shows 100, cur -1
                // shows 0.
                _progressBar.Value = Math.Max(Math.Min(cur, _progressBar.Maximum), 0);
            });
        }

        private void SetProgressText(string text)
        {
            ImFenster(() => _progressText.Text = text);
        }

        /// <summary>
        /// Shows the progress of an operation that starts now: the cancel of an earlier one no
        /// longer counts.
        /// </summary>
        private void ShowProgress()
        {
            _verarbeitungAbgebrochen = false;
            // Shows the cancel button together with the bar.
            ImFenster(() => _progressBar.Visible = btnAbbrechen.Visible = true);
        }

        private void HideProgress()
        {
            ImFenster(() =>
            {
                _progressBar.Visible = btnAbbrechen.Visible = false;
                // The status text is cleared so no stale step stays visible after the operation.
                _progressText.Text = "";
            });
        }

        /// <summary>
        /// For a DoWork handler: on a pending cancel it sets e.Cancel, so RunWorkerCompleted sees
        /// Cancelled, and returns true so the caller leaves at once.
        /// </summary>
        private static bool CheckUserCancelation(object sender, DoWorkEventArgs e)
        {
            if (!((BackgroundWorker)sender).CancellationPending) return false;
            e.Cancel = true;
            return true;
        }

        /// <summary>
        /// The move of marked objects is not cancelled through its worker but by the flag.
        /// </summary>
        private bool CheckUserCancelation()
        {
            return _verarbeitungAbgebrochen;
        }

        #endregion

        #region Prüfung

        /// <summary>
        /// Reads the files of every picture folder and its raw and special subfolders: the paths
        /// of the pictures, thumbnails, RAW and special files by key, the kind of each object, the
        /// keys found twice in the same kind of folder, and the thumbnails, RAW and special files
        /// that lie in another picture folder than their picture. Other subfolders count as files
        /// of their own.
        /// </summary>
        private void GetFilesInFileSystem(object sender, DoWorkEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Every result of an earlier scan is cleared, since this scan rebuilds all of
                // them.
                foreach (var map in new[] { _mapPathImages, _mapPathThumbs, _mapPathRaw, _mapPathSpezial, _mapPathCorrected, _mapPathDoppelte })
                {
                    map.Clear();
                }
                _mapObjectType.Clear();
                _lstFilesInFilesSystem.Clear();
                _lstFilesInWrongFolder.Clear();
                _lstPathImagesDoppelte.Clear();
                // Holds the first path per "<group>|<key>", so a key counts as duplicate only
                // within the same kind: picture, thumbnail, raw or special.
                var erste = new Dictionary<string, string>();
                // Each entry is {file path, key of its picture, picture folder, subfolder},
                // checked against the picture's folder once all folders are read.
                var beigeordnet = new List<string[]>();
                // The empty name stands for the picture folder itself.
                string[] unterordner = { "", MiveniaDatabaseFolderNameRaw, MiveniaDatabaseFolderNameSpecial };

                SetProgressText("Lese die Bildverzeichnisse");
                // The folder list lives in a control, so a worker reads it on the window's thread.
                foreach (string pfad in (string[])ImFensterGelesen(Bildverzeichnisse))
                {
                    foreach (string art in unterordner)
                    {
                        string ordner = Path.Combine(pfad, art);
                        if (!Directory.Exists(ordner)) continue;
                        foreach (string datei in Directory.GetFiles(ordner))
                        {
                            _lstFilesInFilesSystem.Add(datei);
                            string key = DiskInspector.GetFileNameWithoutExtension(datei);
                            // A file with an empty key stays in the file list but enters no map.
                            if (string.IsNullOrEmpty(key)) continue;
                            // Only in the folder itself does a leading 't' make a thumbnail:
                            // t123.jpg goes to group "t", 123.jpg to group "", raw\123.cr2 to
                            // group "raw".
                            string gruppe = art.Length == 0 && key[0] == 't' ? "t" : art;
                            string erster;
                            // The second file of a group and key starts the entry with the first
                            // file's path; each further one appends '#' and its path, e.g.
                            // "A\1.jpg#B\1.jpg#C\1.jpg".
                            if (erste.TryGetValue(gruppe + "|" + key, out erster))
                            {
                                if (!_mapPathDoppelte.ContainsKey(key))
                                {
                                    _mapPathDoppelte[key] = erster;
                                    _lstPathImagesDoppelte.Add(key);
                                }
                                _mapPathDoppelte[key] += "#" + datei;
                            }
                            else
                            {
                                erste[gruppe + "|" + key] = datei;
                            }

                            if (gruppe == "t")
                            {
                                // Later thumbnails of the same key overwrite earlier ones; the
                                // duplicate entry above keeps all their paths.
                                _mapPathThumbs[key] = datei;
                                // Substring(1) drops the 't', giving the key of the thumbnail's
                                // picture.
                                beigeordnet.Add(new[] { datei, key.Substring(1), pfad, art });
                            }
                            else if (art.Length == 0)
                            {
                                _mapPathImages[key] = datei;
                                if (!_mapObjectType.ContainsKey(key)) _mapObjectType[key] = SavedObjectType.Bild;
                            }
                            else
                            {
                                // the database names RAW and special files with their extension
                                _mapPathImages[Path.GetFileName(datei)] = datei;
                                // The key without extension is the picture key that the check
                                // against the picture's folder below uses.
                                beigeordnet.Add(new[] { datei, key, pfad, art });
                                if (art == MiveniaDatabaseFolderNameSpecial)
                                {
                                    _mapPathSpezial[key] = datei;
                                    _mapObjectType[key] = SavedObjectType.Special;
                                }
                                else if (!datei.EndsWith(".xmp", StringComparison.OrdinalIgnoreCase))
                                {
                                    // a RAW file's XMP sidecar carries its key too
                                    _mapPathRaw[key] = datei;
                                    _mapObjectType[key] = SavedObjectType.Raw;
                                }
                            }
                        }
                    }
                    // Directory.Exists keeps a picture folder that no longer exists from throwing
                    // here; the loop above has skipped it too.
                    foreach (string ordner in Directory.Exists(pfad) ? Directory.GetDirectories(pfad) : new string[0])
                    {
                        if (!unterordner.Contains(Path.GetFileName(ordner))) _lstFilesInFilesSystem.Add(ordner);
                    }
                    // Cancel is checked once per picture folder, so it takes effect after the
                    // current folder.
                    if (CheckUserCancelation(sender, e)) return;
                }

                // Runs only after all folders are read, since a picture may lie in a later folder
                // than its thumbnail. Files with no picture at all are not listed here.
                foreach (string[] datei in beigeordnet)
                {
                    string bild;
                    if (_mapPathImages.TryGetValue(datei[1], out bild) && Path.GetDirectoryName(bild) != datei[2])
                    {
                        _lstFilesInWrongFolder.Add(datei[0]);
                        // The file's own key points to the same subfolder in its picture's folder:
                        // B\raw\5.cr2 with picture A\5.jpg maps 5 to A\raw, and B\t5.jpg maps t5
                        // to A.
                        _mapPathCorrected[DiskInspector.GetFileNameWithoutExtension(datei[0])] = Path.Combine(Path.GetDirectoryName(bild), datei[3]);
                    }
                }
            }
        }

        private object ImFensterGelesen(Func<object> lesen)
        {
            // Invoke hands back the delegate's result as object, so callers cast it.
            return InvokeRequired ? Invoke(lesen) : lesen();
        }

        /// <summary>
        /// Shows the lists of the last check.
        /// </summary>
        private void FillLists()
        {
            using (LogManager.GetTracer(Logger))
            {
                Fill(chkLstFehlende.Items, _lstMissingImages);
                lblAnzahlFehlendeDateienInListe.Text = chkLstFehlende.Items.Count.ToString(CultureInfo.InvariantCulture);
                btnFehlendeDateienSuchen.Visible = chkLstFehlende.Items.Count > 0;
                // Reset to off on every refill, as the refilled list has nothing selected.
                btnDeleteFromDB.Enabled = false;
                Fill(chkLstUeberfluessige.Items, _lstUnknownFiles);
                EnableOperationAufUeberfluessigen(false);
                Fill(chkListWrongFolder.Items, _lstFilesInWrongFolder);
                EnableOperationAufFv(false);
                // Only the keys are listed; their joined paths stay in _mapPathDoppelte.
                Fill(_lstDoppelte.Items, _mapPathDoppelte.Keys);
            }
        }

        private static void Fill(IList items, IEnumerable<string> werte)
        {
            // Clears first, so a refill replaces the entries instead of adding to them.
            items.Clear();
            foreach (string wert in werte)
            {
                items.Add(wert);
            }
        }

        /// <summary>
        /// The result of the check on its tab, and the lists on theirs.
        /// </summary>
        private void UpdateTabs()
        {
            using (LogManager.GetTracer(Logger))
            {
                FillLists();
                lblErgebnis.Text = "In der Datenbank registriert, aber nicht vorhanden: " + _lstMissingImages.Count + Environment.NewLine +
                                   "Nicht in der Datenbank registriert: " + _lstUnknownFiles.Count + Environment.NewLine +
                                   "Im falschen Bildverzeichnis: " + _lstFilesInWrongFolder.Count + Environment.NewLine +
                                   "Mehrfach vorhanden: " + _mapPathDoppelte.Count;
            }
        }

        private static string CvtAusgabe(string label, string value)
        {
            // A null or empty value yields an empty string, so a line without a value drops out of
            // a composed text.
            return string.IsNullOrEmpty(value) ? "" : label + ": " + value + Environment.NewLine;
        }

        /// <summary>
        /// The duplicates have no operations of their own: a copy is deleted or moved in the list
        /// of unknown files or of files in the wrong folder.
        /// </summary>
        private void EnableOperationAufDoppelten(bool b)
        {
        }

        #endregion

        #region Fehlende Dateien suchen

        private void BtnFehlendeDateienSuchenClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            using (var dlg = new DlgEnterBildverzeichnis())
            {
                // Cancelling the dialog starts nothing.
                if (dlg.ShowDialog(this) != DialogResult.OK) return;
                // several folders are searched one after the other, as backups of the picture folders
                _alternatePath = _alternatePathes = dlg.SelectedPath;
                // A ';' in the chosen path means several paths.
                _backupAnalysis = _alternatePathes.Contains(";");
                // The status strip is left out of the suspension so that progress and the cancel
                // button stay usable.
                Suspender.Suspend(this).RemoveControl(statusStrip1);
                ShowProgress();
                _threadAlternatePath.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Looks for a missing file where a picture folder would hold it below altPath (a picture
        /// by its key, a RAW or special file by its name in the subfolder of its kind); its place
        /// is then the same in the first picture folder.
        /// </summary>
        private bool CheckAlternatePath(string missing, string altPath, out string source, out string destination)
        {
            // The kind comes from the database lists: a RAW or special file is named with its
            // extension, a picture only by its key.
            string art = _lstRawBilderInDatabase.Contains(missing) ? MiveniaDatabaseFolderNameRaw
                         : _lstSpezialDateienInDatabase.Contains(missing) ? MiveniaDatabaseFolderNameSpecial : "";
            string ordner = Path.Combine(altPath, art);
            // RAW and special files match by full name, pictures by key: "42" matches
            // altPath\42.jpg, "42.cr2" matches altPath\raw\42.cr2. The first match wins.
            source = !Directory.Exists(ordner) ? null
                     : Directory.GetFiles(ordner).FirstOrDefault(datei => art.Length > 0 ? Path.GetFileName(datei) == missing
                                                                                         : DiskInspector.GetFileNameWithoutExtension(datei) == missing);
            destination = null;
            // The first folder not marked for removal is the destination; with none, the method
            // returns false.
            string ziel = lstPathes.Items.Cast<string>().FirstOrDefault(p => !p.StartsWith(ToDeleteMarker));
            // On failure destination stays null, while source may still be set.
            if (source == null || ziel == null) return false;
            destination = Path.Combine(Path.Combine(ziel, art), Path.GetFileName(source));
            return true;
        }

        #endregion

        #region Bildverzeichnisse

        private void StoreDbDirectories()
        {
            using (LogManager.GetTracer(Logger))
            {
                // Stores every listed folder, those marked for removal included, without their
                // marker.
                MiveniaAccessLayer.SetBildverzeichnisse(Bildverzeichnisse());
            }
        }

        /// <summary>
        /// Counts the free space and the files of each picture folder in the background.
        /// </summary>
        private void RefreshFolderView()
        {
            using (LogManager.GetTracer(Logger))
            {
                _anzahlBildverzeichnisse = lstPathes.Items.Count;
                // Folders marked for removal are not offered as destinations.
                Fill(comboDirectoires.Items, lstPathes.Items.Cast<string>().Where(p => !p.StartsWith(ToDeleteMarker)));
                if (comboDirectoires.Items.Count > 0) comboDirectoires.SelectedIndex = 0;
                // Only one count runs at a time; a request during a count is served once it ends.
                if (_threadCount.IsBusy)
                {
                    _zaehlungWiederholen = true;
                    return;
                }
                _threadCount.RunWorkerAsync(Bildverzeichnisse());
            }
        }

        /// <summary>
        /// Works only on its argument, the folder array, and touches no control. Each row holds
        /// free MB, thumbnails, pictures, RAW and special counts as strings, in the order of the
        /// five list boxes.
        /// </summary>
        private static void ThreadCountDoWork(object sender, DoWorkEventArgs e)
        {
            var zeilen = new List<string[]>();
            foreach (string pfad in (string[])e.Argument)
            {
                string[] dateien = Directory.Exists(pfad) ? Directory.GetFiles(pfad) : new string[0];
                // Root names starting with 't' count as thumbnails, all other root files as
                // pictures: 10 files with 3 t-files give 3 and 7.
                int thumbs = dateien.Count(datei => Path.GetFileName(datei).StartsWith("t"));
                zeilen.Add(new[]
                {
                    DiskInspector.GetTotalFreeSpace(pfad, DiskInspector.DataUnit.MegaBytes).ToString(CultureInfo.InvariantCulture),
                    thumbs.ToString(CultureInfo.InvariantCulture), (dateien.Length - thumbs).ToString(CultureInfo.InvariantCulture),
                    Anzahl(Path.Combine(pfad, MiveniaDatabaseFolderNameRaw)), Anzahl(Path.Combine(pfad, MiveniaDatabaseFolderNameSpecial))
                });
                // On cancel no result is set, and the completion handler leaves the columns alone.
                if (CheckUserCancelation(sender, e)) return;
            }
            e.Result = zeilen;
        }

        private static string Anzahl(string ordner)
        {
            return (Directory.Exists(ordner) ? Directory.GetFiles(ordner).Length : 0).ToString(CultureInfo.InvariantCulture);
        }

        private void ThreadCountRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // A cancelled or failed count leaves the columns as they were, but the suspension
                // still ends.
                if (!e.Cancelled && e.Error == null)
                {
                    var listen = new[] { listBoxMB, listBoxThumbs, listBoxBilder, listBoxRaw, listBoxSpezial };
                    var zeilen = (List<string[]>)e.Result;
                    for (int i = 0; i < listen.Length; i++)
                    {
                        // Column i of each row fills list box i.
                        Fill(listen[i].Items, zeilen.Select(zeile => zeile[i]));
                    }
                    // Parses the picture column back from its strings; the values were written
                    // with the invariant culture.
                    _anzahlObjekte = zeilen.Sum(zeile => int.Parse(zeile[2]));
                }
                Suspender.EndSuspension();
                // The repeat starts only now, when this worker is no longer busy.
                if (_zaehlungWiederholen)
                {
                    _zaehlungWiederholen = false;
                    RefreshFolderView();
                }
            }
        }

        private void RefreshMarkedView()
        {
            using (LogManager.GetTracer(Logger))
            {
                int fehler = 0;
                string name = "";
                _anzahlMarkierteBilder = 0;
                // SelectMarked fills the count by ref; the other ref values are not used here.
                MiveniaAccessLayer.SelectMarked(0, ref fehler, ref _anzahlMarkierteBilder, ref name);
                lblAnzahlMarkierteBilder.Text = "Markierte Objekte: " + _anzahlMarkierteBilder;
            }
        }

        /// <summary>
        /// Moves objects out of the folders that hold more than their share, and all objects out
        /// of the folders to be removed, each into the folder that holds the fewest.
        /// </summary>
        private void ThreadOptimizeDoWork(object sender, DoWorkEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Read with their markers, so that folders to be removed can be told apart.
                var alle = (string[])ImFensterGelesen(() => lstPathes.Items.Cast<string>().ToArray());
                string[] ziele = alle.Where(p => !p.StartsWith(ToDeleteMarker)).ToArray();
                // Keys per list entry, marker included; Ohne is applied only for disk access.
                var objekte = alle.ToDictionary(p => p, p => Objekte(Ohne(p)));
                int gesamt = objekte.Values.Sum(liste => liste.Count);
                // The ceiling of the total over the destinations: 10 objects over 3 destinations
                // give (10 + 2) / 3 = 4.
                int soll = (gesamt + ziele.Length - 1) / ziele.Length;
                int n = 0;
                SetProgressText("Verteile die Objekte auf die Bildverzeichnisse");
                SetProgressMax(gesamt);
                foreach (string quelle in alle)
                {
                    List<string> liste = objekte[quelle];
                    // A marked folder keeps nothing; any other keeps up to soll.
                    int behalten = quelle.StartsWith(ToDeleteMarker) ? 0 : soll;
                    while (liste.Count > behalten)
                    {
                        // The destination with the fewest objects, counting the moves made so far.
                        string ziel = ziele.Where(z => z != quelle).OrderBy(z => objekte[z].Count).FirstOrDefault();
                        // A normal folder stops giving once even the emptiest destination holds
                        // soll, so objects don't just shift between full folders; a marked folder
                        // gives on until no destination is left.
                        if (ziel == null || (behalten > 0 && objekte[ziel].Count >= soll)) break;
                        // Takes from the end of the list, where RemoveAt shifts nothing.
                        string key = liste[liste.Count - 1];
                        liste.RemoveAt(liste.Count - 1);
                        objekte[ziel].Add(key);
                        // Only the source carries a marker; destinations never do.
                        VerschiebeObjekt(Ohne(quelle), ziel, key);
                        SetStep(++n, gesamt);
                        if (CheckUserCancelation(sender, e)) return;
                    }
                }
            }
        }

        private static string Ohne(string pfad)
        {
            return pfad.StartsWith(ToDeleteMarker) ? pfad.Substring(ToDeleteMarker.Length) : pfad;
        }

        /// <summary>
        /// The keys of the pictures in a picture folder.
        /// </summary>
        private static List<string> Objekte(string pfad)
        {
            // Thumbnails are left out and Distinct merges files of one key, e.g. 5.jpg and 5.tif
            // give the single key 5.
            return !Directory.Exists(pfad) ? new List<string>()
                   : Directory.GetFiles(pfad).Where(datei => !Path.GetFileName(datei).StartsWith("t"))
                              .Select(DiskInspector.GetFileNameWithoutExtension).Distinct().ToList();
        }

        /// <summary>
        /// Moves an object's picture, thumbnail, RAW or special file and the extra files of its RAW
        /// file into the same places of another picture folder.
        /// </summary>
        private static void VerschiebeObjekt(string quelle, string ziel, string key)
        {
            // SaveTransferFile takes these counters by ref; their totals are not used after the
            // moves.
            long bytesTotal = 0, bytesToMove = 0;
            var dateien = new List<string[]>();
            foreach (string art in new[] { "", MiveniaDatabaseFolderNameRaw, MiveniaDatabaseFolderNameSpecial })
            {
                string ordner = Path.Combine(quelle, art);
                if (!Directory.Exists(ordner)) continue;
                foreach (string datei in Directory.GetFiles(ordner))
                {
                    string dateiKey = DiskInspector.GetFileNameWithoutExtension(datei);
                    // In the folder itself both key and 't' + key match, in raw and special only
                    // the key: for key 7 that is 7.jpg, t7.jpg and raw\7.cr2.
                    if (dateiKey != key && (art.Length > 0 || dateiKey != "t" + key)) continue;
                    dateien.Add(new[] { datei, art });
                    int anzahl = 0;
                    string sidecar = "", bild = "";
                    // For a RAW file the access layer reports its extra files: the sidecar, and
                    // with a count above 1 an image as well.
                    if (art == MiveniaDatabaseFolderNameRaw && MiveniaAccessLayer.GetZusatzdateien(datei, ref anzahl, ref sidecar, ref bild))
                    {
                        foreach (string zusatz in anzahl > 1 ? new[] { sidecar, bild } : new[] { sidecar })
                        {
                            // Only extras that exist and carry another key are added, since files
                            // with the object's key are already in the list.
                            if (File.Exists(zusatz) && DiskInspector.GetFileNameWithoutExtension(zusatz) != key) dateien.Add(new[] { zusatz, art });
                        }
                    }
                }
            }
            // All files are collected before the first move, so the listings above are not changed
            // while being read.
            foreach (string[] datei in dateien)
            {
                SaveTransferFile("Objekt", datei[0], ziel, datei[1], false, false, ref bytesTotal, ref bytesToMove);
            }
        }

        /// <summary>
        /// Takes the folders to be removed out of the list once they are empty.
        /// </summary>
        private void ThreadOptimizeRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // ToArray takes a copy, because entries are removed inside the loop.
                foreach (string pfad in _lstDeletedDbDirectories.ToArray())
                {
                    // A folder counts as empty when it is gone or holds no file in any subfolder;
                    // otherwise it stays marked for a later optimization.
                    if (!Directory.Exists(pfad) || !Directory.EnumerateFiles(pfad, "*", SearchOption.AllDirectories).Any())
                    {
                        lstPathes.Items.Remove(ToDeleteMarker + pfad);
                        _lstDeletedDbDirectories.Remove(pfad);
                    }
                }
                // The folder list is stored before the view is counted again, so both show the
                // same folders.
                btnDeletePath.Enabled = lstPathes.Items.Count > 1;
                StoreDbDirectories();
                _dbDirectoriesChanged = true;
                HideProgress();
                RefreshFolderView();
            }
        }

        #endregion
    }
}
