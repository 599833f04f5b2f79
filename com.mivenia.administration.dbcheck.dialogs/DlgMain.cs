/*
 * Checks an image database against the image folders on disk and acts on what it finds. A
 * background check reads every image, RAW and special-file entry from the database, compares them
 * with the scanned files and fills the lists of missing, unknown and duplicate files. Further
 * background jobs move or copy marked objects and search alternative paths for missing files,
 * while click handlers act on the result lists. Each job pairs a DoWork handler, run off the UI
 * thread by a BackgroundWorker, with a RunWorkerCompleted handler that hides the progress and ends
 * the suspension. The jobs share the dialog's lists and maps, so MoveRawImage rewrites the paths
 * in them after files change place, and the flags _fehlerAufgetreten and _warnungenAufgetreten
 * collect problems across a run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using com.mivenia.administration.core;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.framework.common;

namespace com.mivenia.administration.dbcheck.dialogs
{
    /// <summary>
    /// Class DlgMain.
    /// </summary>
    public partial class DlgMain : Form
    {
        /// <summary>
        /// Verschiebt die RAW-Dateien ins Unterverzeichnis raw
        /// </summary>
        /// <returns><c>true</c>, if raw image was moved, <c>false</c> otherwise.</returns>
        /// <param name="path">Das Zielverzeichnis, in das die RAW-Dateien verschoben werden sollen</param>
        /// <param name="file">Die RAW-Datei, die verschoben werden soll</param>
        /// <param name="nFilesMoved">Counter für die verschobenen Dateien</param>
        private bool MoveRawImage(String path, String pathDest2Move, String file, ref long nFilesMoved)
        {
            // Moves a RAW file into the raw subfolder below pathDest2Move, together with its
            // sidecar and, when more than one RAW image is reported, its extra image file, and
            // swaps the old paths for the new ones in the shared lists. It returns true when an
            // exception was caught and false when every step went through; moves done before an
            // exception stay done and keep their increments of nFilesMoved, so the counter can
            // grow by up to three per call.
            using (LogManager.GetTracer(Logger))
            {
                try
                {
                    String sFileMoveDest;
                    int nAnzRawImages;
                    String sPathImage;
                    String sPathSidecar;
                    String sFileNameKey;

                    nAnzRawImages = 0;
                    sPathSidecar = "";
                    sPathImage = "";
                    // The key is the RAW file's name without extension; the sidecar and extra
                    // image are looked up in _mapPathDoppelte under this key, not under their own
                    // names.
                    sFileNameKey = DiskInspector.GetFileNameWithoutExtension(file);
					// GetZusatzdateien fills the sidecar path, the extra image path and the RAW
					// image count through ref; when it returns false, only the RAW file itself is
					// moved below.
					if (MiveniaAccessLayer.GetZusatzdateien(file, ref nAnzRawImages, ref sPathSidecar, ref sPathImage))
                    {
                        //der RAW-Konverter hat ein Sidecar erzeugt
						if (File.Exists(sPathSidecar))
						{
							// The destination is pathDest2Move, then the folder named by
							// MiveniaDatabaseFolderNameRaw, then the name from GetSafeFileName, so
							// the files of one RAW end up side by side in that folder.
							sFileMoveDest = Path.Combine(Path.Combine(pathDest2Move, MiveniaDatabaseFolderNameRaw), DiskInspector.GetSafeFileName(sPathSidecar));
							DiskInspector.MoveFile(sPathSidecar, sFileMoveDest);
                            nFilesMoved++;
                            // The duplicate list and the sidecar list are updated only inside this
                            // check, so for a RAW whose key is not in _mapPathDoppelte they keep
                            // the sidecar's old path.
                            if (_mapPathDoppelte.ContainsKey(sFileNameKey))
                            {
                                // The map value is a '#'-joined path list and Replace swaps the
                                // old path text inside it, e.g. "A\x.xmp#B\x.xmp" becomes
                                // "D\raw\x.xmp#B\x.xmp" when A\x.xmp moves to D\raw.
                                _mapPathDoppelte[sFileNameKey] = _mapPathDoppelte[sFileNameKey].Replace(sPathSidecar, sFileMoveDest);

                                if (_lstPathImagesDoppelte.Contains(sPathSidecar))
                                {
                                    // List.Remove drops only the first match and returns false
                                    // once none is left, so the empty loop removes every copy of
                                    // the moved path.
                                    while (_lstPathImagesDoppelte.Remove(sPathSidecar))
                                    {
                                    }
                                }

                                if (_lstRawZusatzFilesInDatabase.Contains(sPathSidecar))
                                {
                                    // Remove then Add keeps one entry for the sidecar but puts its
                                    // new path at the end of the list rather than in the old
                                    // position.
                                    _lstRawZusatzFilesInDatabase.Remove(sPathSidecar);
                                    _lstRawZusatzFilesInDatabase.Add(sFileMoveDest);
                                }
                            }
						}
						// The extra image is moved only when GetZusatzdateien reports more than
						// one RAW image and the file exists on disk; the steps below mirror the
						// sidecar case with sPathImage.
						if (nAnzRawImages>1 && File.Exists(sPathImage))
						{
							sFileMoveDest = Path.Combine(Path.Combine(pathDest2Move, MiveniaDatabaseFolderNameRaw), DiskInspector.GetSafeFileName(sPathImage));
							DiskInspector.MoveFile(sPathImage, sFileMoveDest);
                            nFilesMoved++;

                            if (_mapPathDoppelte.ContainsKey(sFileNameKey))
                            {
                                _mapPathDoppelte[sFileNameKey] = _mapPathDoppelte[sFileNameKey].Replace(sPathImage, sFileMoveDest);

                                if (_lstPathImagesDoppelte.Contains(sPathImage))
                                {
                                    while (_lstPathImagesDoppelte.Remove(sPathImage))
                                    {
                                    }
                                }

                                if (_lstRawZusatzFilesInDatabase.Contains(sPathImage))
                                {
                                    _lstRawZusatzFilesInDatabase.Remove(sPathImage);
                                    _lstRawZusatzFilesInDatabase.Add(sFileMoveDest);
                                }
                            }
                        }
                    }
                    // The RAW file itself is moved in every case, also when GetZusatzdateien
                    // returned false; if this move throws, the sidecar and extra image may already
                    // sit in the raw folder.
                    sFileMoveDest = Path.Combine(Path.Combine(pathDest2Move, MiveniaDatabaseFolderNameRaw), DiskInspector.GetSafeFileName(file));
                    DiskInspector.MoveFile(file, sFileMoveDest);
                    nFilesMoved++;

                    // Unlike the extra files, the RAW path is not swapped in
                    // _lstRawZusatzFilesInDatabase; its entry in _lstRawBilderInDatabase is
                    // swapped further down, outside the duplicate check.
                    if (_mapPathDoppelte.ContainsKey(sFileNameKey))
                    {
                        _mapPathDoppelte[sFileNameKey] = _mapPathDoppelte[sFileNameKey].Replace(file, sFileMoveDest);

                        if (_lstPathImagesDoppelte.Contains(file))
                        {
                            while (_lstPathImagesDoppelte.Remove(file))
                            {
                            }
                        }
                    }

                    // _mapPathImages is keyed by the moved file's name with extension and stores
                    // the path argument as its value.
                    var sFileName = Path.GetFileName(sFileMoveDest);
                    if (sFileName != null)
                        _mapPathImages[sFileName] = path;
                    // _mapPathCountImages gains one per call for pathDest2Move: the first RAW
                    // moved there sets 1 and each later one adds 1; sidecars and extra images are
                    // not counted here.
                    if (_mapPathCountImages.ContainsKey(pathDest2Move))
                        _mapPathCountImages[pathDest2Move] = _mapPathCountImages[pathDest2Move] + 1;
                    else
                        _mapPathCountImages[pathDest2Move] = 1;

                    // Only a RAW already listed gets its path swapped, and Remove then Add moves
                    // its entry to the end of the list.
                    if (_lstRawBilderInDatabase.Contains(file))
                    {
                        _lstRawBilderInDatabase.Remove(file);
                        _lstRawBilderInDatabase.Add(sFileMoveDest);
                    }
                }
                catch (Exception exception)
                {
                    // Any exception, from a move or from a list update, is logged, marks the run
                    // as having errors and becomes a true result instead of propagating.
                    _fehlerAufgetreten = true;
                    Logger.Error("Beim Verschieben des RAW-Bildes " + file + " ist ein Fehler aufgetreten: " + exception.Message);
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Threads the move run worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void ThreadMoveRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs once the move worker has finished, also after ThreadMoveDoWork returned early
            // for lack of space or threw, so the suspension and progress end in every case.
            using (LogManager.GetTracer(Logger))
            {
                Suspender.EndSuspension();
                HideProgress();
                // Placing the restore here makes it happen after an early return or an exception
                // in the worker as well.
                _chkThumbnailsOnly = _chkThumbnailsOnlyBackup;
            } //End: using
        }
    
        /// <summary>
        /// Threadmoves the do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void ThreadMoveDoWork(object sender, DoWorkEventArgs e)
        {
            // Reads the folders when needed, checks the space on the target with a dry run, then
            // performs the copy or move with a second call to TransferMarkedFiles.
            using (LogManager.GetTracer(Logger))
            {
                // The marked objects are looked up in the folders as they are now: without a
                // check, or after the folders changed since, they are read first.
                if (!_resultsAvailable || _dbDirectoriesChanged)
                {
                    GetFilesInFileSystem(sender, e);
                    // Resetting the flag after the scan lets later moves reuse this scan until the
                    // folder list changes again.
                    _dbDirectoriesChanged = false;
                }
                // The first call, with true, only fills the byte totals. The second call below,
                // with false, performs the transfer. Both must get the same destination and
                // mode, otherwise the space check does not match what is actually written.
                TransferMarkedFiles(_destinationPathForCopyOrMove, true, _transferModeCopyFiles, ref _bytesTotalForCopyOrMove, ref _bytesToMove);
                // Copy and move check different totals against _bytesAvailableForCopyOrMove:
                // copying compares _bytesTotalForCopyOrMove, moving compares _bytesToMove.
                if (_transferModeCopyFiles)
                {
                    if (_bytesTotalForCopyOrMove > _bytesAvailableForCopyOrMove)
                    {
                        // Byte counts are shown divided by 1000*1000, as decimal megabytes, e.g.
                        // 2,500,000,000 bytes appear as 2500 MB.
                        MessageBox.Show(Properties.Resources.Zum_Kopieren_der_markierten_Objekte_werden_ + _bytesTotalForCopyOrMove/(1000*1000) + Properties.Resources.MB_auf_dem_Ziel_Laufwerk_benötigt_ +
                            Environment.NewLine + Properties.Resources.Es_stehen_dort_aber_nur_ + _bytesAvailableForCopyOrMove/(1000*1000) + Properties.Resources.DlgMain_ThreadMoveDoWork__MB_zur_Verfügung_ +
                            Environment.NewLine + Environment.NewLine +
                            Properties.Resources.Bitte_wählen_Sie_ein_anderes_Zielverzeichnis_oder_entfernen_Sie_die_Markierungen_und_versuchen_es_erneut_, Properties.Resources.DlgMain_ThreadMoveDoWork_Objekte_kopieren);
                        Logger.Warn("Zum Kopieren der markierten Objekte reicht der Speicherplatz auf dem Ziellaufwerk nicht aus.");
                        // Returning here skips the transfer entirely; the completed handler still
                        // ends the suspension and hides the progress.
                        return;
                    }
                }
                else
                {
                    if (_bytesToMove > _bytesAvailableForCopyOrMove)
                    {
                        // Same message as for copying, but built from _bytesToMove and titled for
                        // moving.
                        MessageBox.Show(Properties.Resources.Zum_Verschieben_der_markierten_Objekte_werden_ + _bytesToMove/(1000*1000) + Properties.Resources.MB_auf_dem_Ziel_Laufwerk_benötigt_ +
                                        Environment.NewLine + Properties.Resources.Es_stehen_dort_aber_nur_ + _bytesAvailableForCopyOrMove/(1000*1000) + Properties.Resources.DlgMain_ThreadMoveDoWork__MB_zur_Verfügung_ +
                                        Environment.NewLine + Environment.NewLine +
                                        Properties.Resources.Bitte_wählen_Sie_ein_anderes_Zielverzeichnis_oder_entfernen_Sie_die_Markierungen_und_versuchen_es_erneut_, Properties.Resources.Objekte_verschieben);
                        Logger.Warn("Zum Verschieben der markierten Objekte reicht der Speicherplatz auf dem Ziellaufwerk nicht aus.");
                        return;
                    }
                }

                if (_transferModeCopyFiles)
                {
                    Logger.Info("Kopiere markierte Objekte, benötigter Speicher: " + _bytesTotalForCopyOrMove);
                }
                else
                {
                    Logger.Info("Verschiebe markierte Objekte, benötigter Speicher: " + _bytesToMove);
                }

                TransferMarkedFiles(_destinationPathForCopyOrMove, false, _transferModeCopyFiles, ref _bytesTotalForCopyOrMove, ref _bytesToMove);
            }
        }

        /// <summary>
        /// Threads the alternate path run worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void ThreadAlternatePathRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                Suspender.EndSuspension();
                HideProgress();
                // Found files are removed from the lists here, after the worker is done, rather
                // than while ImportFromExistingPath enumerates chkLstFehlende.Items.
                foreach (string correctedFile in _correctedFiles)
                {
                    chkLstFehlende.Items.Remove(correctedFile);
                    _lstMissingImages.Remove(correctedFile);
                }
                // The count is written with the invariant culture, and the search button stays
                // visible only while missing entries remain, so a list emptied by the search hides
                // it.
                lblAnzahlFehlendeDateienInListe.Text = chkLstFehlende.Items.Count.ToString(CultureInfo.InvariantCulture);
                btnFehlendeDateienSuchen.Visible = (chkLstFehlende.Items.Count > 0);
            }
        }

        /// <summary>
        /// Threadalternates the path do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void ThreadAlternatePathDoWork(object sender, DoWorkEventArgs e)
        {
            // Copies missing files from one alternative path, or from several in backup analysis,
            // and records each found entry in _correctedFiles for the completed handler.
            using (LogManager.GetTracer(Logger))
            {
                // The progress maximum is the number of missing entries at the start; with several
                // paths it stays that total while the step count restarts for each path.
                var max = chkLstFehlende.Items.Count;

                // _correctedFiles is cleared first, so the completed handler removes only entries
                // found in this run.
                _correctedFiles.Clear();

                SetProgressMax(max);

                SetProgressText("Suche und kopiere Dateien");

                try
                {
                    if (_backupAnalysis)
                    {
                        // In backup analysis the paths are ';'-separated and searched in order; a
                        // file found in an earlier path is not copied again.
                        var pathes = _alternatePathes.Split(';');
                        foreach (var path in pathes)
                            ImportFromExistingPath(path, max);
                    }
                    else
                    {
                        ImportFromExistingPath(_alternatePath, max);
                    }
                }
                catch (Exception exception)
                {
                    // An error ends the whole search, including paths not yet tried; entries
                    // copied before it stay in _correctedFiles and are still taken off the lists
                    // when the worker completes.
                    XMessageBox.Show("Beim Kopieren ist ein Fehler aufgetreten" + Environment.NewLine + exception.Message, false);
                }
            }
        }

        /// <summary>
        /// Walks all missing entries and, for each one not yet found for which CheckAlternatePath
        /// yields a source and a destination, copies the file and records the entry. n counts only
        /// the copies made in this call, so SetStep reports found files rather than visited rows.
        /// </summary>
        private void ImportFromExistingPath(string newPath, int nMaxAnzahlZeilen)
        {
            int n = 0;
            foreach (string existingFile in chkLstFehlende.Items)
            {
                string source;
                string destination;
                // The _correctedFiles test comes first in the short-circuit &&, so an entry found
                // in an earlier path is neither checked nor copied again from a later one.
                if (!_correctedFiles.Contains(existingFile) && CheckAlternatePath(existingFile, newPath, out source, out destination))
                {
                    n++;
                    SetStep(n, nMaxAnzahlZeilen);
                    // The copy runs before the entry is recorded, so a failing copy leaves the
                    // entry missing and its exception leaves this loop.
                    DiskInspector.CopyFile(source, destination);
                    _correctedFiles.Add(existingFile);
                }
            }
        }

        /// <summary>
        /// Threads the check run worker completed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void ThreadCheckRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs after the check worker, also after a cancellation or an exception;
            // _resultsAvailable is set in every case, so a following move does not rescan unless
            // the folders changed.
            using (LogManager.GetTracer(Logger))
            {
                _resultsAvailable = true;
                HideProgress();
                // An exception thrown in ThreadCheckDoWork arrives here as e.Error; it is logged
                // and counts as an error of the check.
                if (e.Error != null)
                {
                    Logger.Error("Pruefung abgebrochen: " + e.Error);
                    _fehlerAufgetreten = true;
                }
                // After a cancellation no summary is shown and the tabs are not updated; otherwise
                // errors take precedence over warnings, and only a run with neither gets the
                // information message.
                if (!_verarbeitungAbgebrochen)
                {
                    if (_fehlerAufgetreten)
                    {
                        Logger.Info("Pruefung mit Fehlern abgeschlossen");
                        XMessageBox.Show(Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_mit_Fehlern_ +
                                            Environment.NewLine + Environment.NewLine +
                                            Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Eventuell_können_diese_manuell_korrigiert_werden_ +
                                            Environment.NewLine + Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Nutzen_Sie_dazu_bitte_den_Reiter_Ergebnis_,
                                            Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Prüfung_abgeschlossen, MessageBoxButtons.OK, MessageBoxIcon.Error);
											
                    }
                    else if (_warnungenAufgetreten)
                    {
                        Logger.Info("Pruefung mit Warnungen abgeschlossen");
                        XMessageBox.Show(Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_mit_Warnungen_ +
                                            Environment.NewLine + Environment.NewLine +
                                            Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Diese_können_manuell_korrigiert_werden_ +
                                            Environment.NewLine + Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Nutzen_Sie_dazu_bitte_den_Reiter_Ergebnis_,
                                            Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Prüfung_abgeschlossen, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        Logger.Info("Pruefung ohne Fehler / Warnungen abgeschlossen");
                        XMessageBox.Show(Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Die_Prüfung_der_Bildverzeichnisse_erfolgte_ohne_Fehler_und_ohne_Warnungen_,
                                          Properties.Resources.DlgMain_ThreadCheckRunWorkerCompleted_Prüfung_abgeschlossen, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // Deleting a path is enabled only while more than one remains in lstPathes, so
                    // the last entry cannot be removed from here.
                    btnDeletePath.Enabled = lstPathes.Items.Count>1;
                    UpdateTabs();
                }
                // The check button is enabled again in every case; a cancelled run returns to the
                // analysis tab, a finished one opens the results.
                btnPruefen.Enabled = true;
                tabAnalysis.SelectedTab = (!_verarbeitungAbgebrochen) ? tabPageErgebnis : tabPageAnalyse;
                Suspender.EndSuspension();
            }
        }

        /// <summary>
        /// Threadchecks the do work.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void ThreadCheckDoWork(object sender, DoWorkEventArgs e)
        {
            // Collects the database entries in three passes (images, RAW images, special files),
            // records those not found on disk, then records disk files without a database entry.
            // Every loop polls CheckUserCancelation and returns at once, leaving the lists filled
            // only up to that point.
            using (LogManager.GetTracer(Logger))
            {
                var nMax = 0;
                int nCurrentPos = 0;
                int i;
                int nAnz;
                int nAnzRest;
                String sFileNameFindKey;
                String sFileNameKey;
                Dictionary<string, bool> dicFilesInDB;

                // Both flags are reset for each run; the completed handler reads them to choose
                // its closing message.
                _warnungenAufgetreten = false;
                _fehlerAufgetreten = false;
                
                // The disk scan runs first; the lookups below read _mapPathImages and
                // _lstFilesInFilesSystem after it.
                GetFilesInFileSystem(sender,e);
                if (CheckUserCancelation(sender,e))
                    return;
                
                // The four database lists and the two missing counters are emptied so that a
                // repeated check does not add to the previous run.
                _lstFilesInDatabase.Clear();
                _lstRawBilderInDatabase.Clear();
                _lstSpezialDateienInDatabase.Clear();
                _lstRawZusatzFilesInDatabase.Clear();

                _anzahlFehlendeRawBilder = 0;
                _anzahlFehlendeSpezialDateien = 0;

                nMax = 0;
                i = 0;
                nAnz = 0;
                nAnzRest = 0;
                nCurrentPos = 0;
                sFileNameFindKey = "";
                dicFilesInDB = new Dictionary<string, bool>();

                // Each query is first called at position 0 only to read nAnzRest. The progress
                // total counts each database entry twice, once while reading and once in the
                // missing check, plus one step per disk file for the unknown-files pass: 100
                // images, 10 RAWs, 5 special files and 300 disk files give (100+10+5)*2+300 = 530.
                MiveniaAccessLayer.SelectAllImages(0, ref nAnz, ref nAnzRest, ref sFileNameFindKey);
                nMax = nMax + nAnzRest * 2;
                MiveniaAccessLayer.SelectAllRawImages(0, ref nAnz, ref nAnzRest, ref sFileNameFindKey);
                nMax = nMax + nAnzRest * 2;
                MiveniaAccessLayer.SelectAllSpcImages(0, ref nAnz, ref nAnzRest, ref sFileNameFindKey);
                nMax = nMax + nAnzRest * 2;
                nMax += _lstFilesInFilesSystem.Count;
                SetProgressMax(nMax);
                SetProgressText("Analysiere Bilder der Datenbank");
                
                //******************************************* Bilder:
                do
                {
                    // Rows are read one per call with nCurrentPos as the row index; the loop goes
                    // on only while a call returns nAnz == 0 with nAnzRest > 0, and the first
                    // other result ends the pass.
                    MiveniaAccessLayer.SelectAllImages(nCurrentPos, ref nAnz, ref nAnzRest, ref sFileNameFindKey);
                    // i runs on across all passes and counts every call, including the one that
                    // ends a pass, so the progress continues from phase to phase instead of
                    // restarting.
                    i++;
                    if (nAnz == 0 && nAnzRest > 0)
                    {
                        SetStep(i, nMax);
                        nCurrentPos++;
                        sFileNameKey = DiskInspector.GetFileNameWithoutExtension(sFileNameFindKey);
                        // Images are kept under the name without extension: the list keeps
                        // duplicates, while dicFilesInDB holds each key once and serves the lookup
                        // in the unknown-files pass.
                        _lstFilesInDatabase.Add(sFileNameKey);
                        dicFilesInDB[sFileNameKey] = true;
                    }
                    if (CheckUserCancelation(sender,e)) return;
                } while (nAnz == 0 && nAnzRest > 0);

                //*********************************************** RAW´s:
                nAnz = 0;
                nAnzRest = 0;
                sFileNameFindKey = "";
                nCurrentPos = 0;
                SetProgressText("Analysiere Raw-Bilder der Datenbank");

                do
                {
                    MiveniaAccessLayer.SelectAllRawImages(nCurrentPos, ref nAnz, ref nAnzRest, ref sFileNameFindKey);
                    i++;
                    if (nAnz == 0 && nAnzRest > 0)
                    {
                        SetStep(i, nMax);
                        nCurrentPos++;
                        // RAW entries are stored as the query returned them, not reduced to a name
                        // key as images are.
                        _lstRawBilderInDatabase.Add(sFileNameFindKey);
						
						//***** Zusatzdateien:
                        {
                            String sPathSidecar;
                            String sPathImage;
                            int nAnzRawImages;                            
							
                            nAnzRawImages = 0;
							sPathSidecar = "";
							sPathImage = "";
							// A sidecar path is added whenever GetZusatzdateien succeeds, the
							// extra image only when more than one RAW image is reported; the
							// unknown-files pass treats these paths as known.
							if (MiveniaAccessLayer.GetZusatzdateien(sFileNameFindKey, ref nAnzRawImages, ref sPathSidecar, ref sPathImage))
							{
								_lstRawZusatzFilesInDatabase.Add(sPathSidecar);
								if (nAnzRawImages>1)
									_lstRawZusatzFilesInDatabase.Add(sPathImage);
							}
						}
                    }
                    if (CheckUserCancelation(sender,e)) return;
                }
                while (nAnz == 0 && nAnzRest > 0);
                Logger.Info("Es sind " + _lstRawBilderInDatabase.Count + " RAW-Bilder in der Datenbank registriert.");
                // The duplicate cleanup runs only when sidecars exist, and before the duplicate
                // count below is read, so keys it clears no longer raise a warning.
                if (_lstRawZusatzFilesInDatabase.Count>0)
                {
                    Logger.Info("Es sind " + _lstRawZusatzFilesInDatabase.Count + " Raw-Sidecars vorhanden. ");
                    CheckDoppelteZusatzdateien();
                }

                Logger.Info("Es sind aktuell " + _lstFilesInDatabase.Count + " Bilder in der Datenbank registriert.");

                // Any duplicate image entry still left makes the run end with warnings.
                if (_lstPathImagesDoppelte.Count > 0)
                {
                    Logger.Warn("Es gibt " + _lstPathImagesDoppelte.Count + " doppelte Bilddateien ");
                    _warnungenAufgetreten = true;
                }

                //*********************************************** Spezial-Dateien:
                nAnz = 0;
                nAnzRest = 0;
                sFileNameFindKey = "";
                nCurrentPos = 0;
                SetProgressText("Analysiere Spezialdateien der Datenbank");
                do
                {
                    MiveniaAccessLayer.SelectAllSpcImages(nCurrentPos, ref nAnz, ref nAnzRest, ref sFileNameFindKey);
                    i++;
                    if (nAnz == 0 && nAnzRest > 0)
                    {
                        SetStep(i, nMax);
                        nCurrentPos++;
                        _lstSpezialDateienInDatabase.Add(sFileNameFindKey);
                    }
                    if (CheckUserCancelation(sender,e)) return;
                } while (nAnz == 0 && nAnzRest > 0);
                Logger.Info("Es sind " + _lstSpezialDateienInDatabase.Count + " Spezialdateien in der Datenbank registriert. ");
                //**********************************************************************************

                _lstMissingImages.Clear();

                SetProgressText("Suche die registrierten Bilder in den Bildverzeichnissen");
                nCurrentPos = 0;
                // Images are looked up in _mapPathImages by their name key, RAW and special
                // entries below by the string the query returned; each entry not found sets the
                // error flag.
                foreach (string s in _lstFilesInDatabase)
                {
                    if (!_mapPathImages.ContainsKey(s))
                    {
                        _lstMissingImages.Add(s);
                        _fehlerAufgetreten = true;
                    }
                    i++;
                    SetStep(i, nMax);
                    nCurrentPos++;
                    if (CheckUserCancelation(sender,e)) return;
                }
                foreach (string s in _lstRawBilderInDatabase)
                {
                    if (!_mapPathImages.ContainsKey(s))
                    {
                        // Missing RAW and special entries are also counted in their own counters,
                        // while all three kinds go into _lstMissingImages.
                        _anzahlFehlendeRawBilder++;
                        _lstMissingImages.Add(s);
                        _fehlerAufgetreten = true;
                    }
                    i++;
                    SetStep(i, nMax);
                    nCurrentPos++;
                    if (CheckUserCancelation(sender,e)) return;
                }
                foreach (string s in _lstSpezialDateienInDatabase)
                {
                    if (!_mapPathImages.ContainsKey(s))
                    {
                        _anzahlFehlendeSpezialDateien++;
                        _lstMissingImages.Add(s);
                        _fehlerAufgetreten = true;
                    }
                    i++;
                    SetStep(i, nMax);
                    nCurrentPos++;
                    if (CheckUserCancelation(sender,e)) return;
                }

                if (_lstMissingImages.Count > 0)
                    Logger.Info("Von den in der Datenbank registrierten Bildern wurden " + _lstMissingImages.Count + " Bilder nicht in den eingestellten Bildverzeichnissen gefunden!");
                else
                    Logger.Info("Alle in der Datenbank registrierten Bilder sind im Dateisystem vorhanden.");

                //****************************************************************************
                SetProgressText("Suche Datenbankeintraege zu gefundenen Dateien");
                _lstUnknownFiles.Clear();

                nCurrentPos = 0;
                // A disk file counts as unknown unless its name key is an image key in
                // dicFilesInDB or its full path is a listed sidecar or extra image; the RAW and
                // special-file lists are not consulted here.
                foreach (string s in _lstFilesInFilesSystem)
                {
                    sFileNameKey = DiskInspector.GetFileNameWithoutExtension(s);
                    // A lowercase 't' at the start of a disk name is dropped before the lookup, so
                    // "t1234.jpg" is matched against the DB key "1234". A name such as ".hidden"
                    // has an empty key.
                    if (sFileNameKey.Length > 0 && sFileNameKey[0] == 't')
                    {
                        sFileNameKey = sFileNameKey.Substring(1);
                    }
                    if (!dicFilesInDB.ContainsKey(sFileNameKey) && !_lstRawZusatzFilesInDatabase.Contains(s))
                    {
                        _lstUnknownFiles.Add(s);
                    }
                    i++;
                    SetStep(i, nMax);
                    nCurrentPos++;
                    if (CheckUserCancelation(sender,e)) return;
                }
                if (_lstUnknownFiles.Count > 0)
                    Logger.Info("Von den Dateien in den Bildverzeichnissesn sind " + _lstUnknownFiles.Count + " Bilder nicht in der Datenbank registriert!");
                else
                    Logger.Info("Es sind keine unbekannten Dateien in den Bildverzeichnissen vorhanden.");
            }
        }
       
        /// <summary>
        /// Prüft, ob in einer der Zusatzdateien für Raw die Werte schon aufgrund anderer Dateien enthalten sind
        /// </summary>
        private void CheckDoppelteZusatzdateien()
        {
            // For each sidecar or extra image path, removes that path from the '#'-joined
            // duplicate entry under its name key. E.g. "A\x.jpg#B\x.jpg#A\x.xmp" with the sidecar
            // A\x.xmp becomes "A\x.jpg#B\x.jpg"; "A\x.jpg#A\x.xmp" keeps only one path, so the key
            // is dropped from _mapPathDoppelte and from _lstPathImagesDoppelte.
            using (LogManager.GetTracer(Logger))
            {
                String sFileNameKey;

                foreach (string sFile in _lstRawZusatzFilesInDatabase)
                {
                    sFileNameKey = DiskInspector.GetFileNameWithoutExtension(sFile);
                    // Empty keys are skipped, and paths are compared with OrdinalIgnoreCase, so
                    // "A\X.XMP" also removes "a\x.xmp".
                    if (!String.IsNullOrEmpty(sFileNameKey) && _mapPathDoppelte.ContainsKey(sFileNameKey))
                    {
                        var sPathesDoppelte = _mapPathDoppelte[sFileNameKey].Split('#');
                        var lstPathes = new List<string>();
                        foreach (var sPathDoppelte in sPathesDoppelte)
                        {
                            if (!sPathDoppelte.Equals(sFile, StringComparison.OrdinalIgnoreCase))
                            {
                                lstPathes.Add(sPathDoppelte);
                            }
                        } //End: foreach
                        if (lstPathes.Count > 1)
                        {
                            String sPathesCorrected;

                            sPathesCorrected = "";
                            foreach (var sPath in lstPathes)
                            {
                                // The joined string gets no leading '#': the first kept path is
                                // taken as it is and each later one is appended after a '#'.
                                if (String.IsNullOrEmpty(sPathesCorrected))
                                    sPathesCorrected = sPath;
                                else
                                    sPathesCorrected = sPathesCorrected + "#" + sPath;
                            } //End: foreach
                            _mapPathDoppelte[sFileNameKey] = sPathesCorrected;
                        }
                        else
                        {
                            //ist nur noch ein Pfad vorhanden, dann ist es wohl keine "wirkliche" Duplette mehr
                            _mapPathDoppelte.Remove(sFileNameKey);
                            // The list is searched here for the name key, while MoveRawImage
                            // searches it for full paths; every copy of the key is removed.
                            if (_lstPathImagesDoppelte.Contains(sFileNameKey))
                            {
                                while (_lstPathImagesDoppelte.Remove(sFileNameKey))
                                {
                                }
                            }
                        }
                    }
                } //End: foreach
            }
        }
 
        /// <summary>
        /// Chks the LST ueberfluessige selected index changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ChkLstUeberfluessigeSelectedIndexChanged(object sender, EventArgs e)
        {
            // The cast yields null when nothing is selected; the move and delete buttons follow
            // whether any entry is checked, not which one is selected.
            using (LogManager.GetTracer(Logger))
            {
                var selectedItem = (String)chkLstUeberfluessige.SelectedItem;
                ShowSelectedUeberfluessigesImage(selectedItem);
                EnableOperationAufUeberfluessigen(chkLstUeberfluessige.CheckedItems.Count > 0);
            }
        }
 
        /// <summary>
        /// Chks the LST fehlende selected index changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ChkLstFehlendeSelectedIndexChanged(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // With no selection the description label and the delete button are left as they
                // are.
                var selectedItem = (String)chkLstFehlende.SelectedItem;

                if (selectedItem != null)
                {
                    var sKeywords = "";
                    var sCategories = "";
                    var sLocations = "";
                    var sPeople = "";
                    var sDateCreated = "";
                    var sCaption = "";
                    var sTitel = "";
                    var sObjectName = "";
                    var sJobId = "";
                    var sInstructions = "";
                    var sInsertDate = "";
                    var nHeight = 0;
                    var nWidth = 0;
                    var sObjectTypeReference = "";
                    var sObjectAttributeReference = "";
                    var sFormatname = "";
                    var sIPTCByline = "";
                    var sIPTCBylineTitle = "";
                    var sIPTCEpisodenumber = "";
                    var sIPTCOriginalTransmissionReference = "";
                    var sIPTCSeriesName = "";
                    var sIPTCVideoDataARE = "";
                    var sIPTCOriginatingProgramm = "";
                    var sIPTCVideoDataDFR = "";
                    var sIPTCProgramVersion = "";
                    var sIPTCVideoDataFID = "";
                    var sIPTCVideoDataPID = "";
                    var sIPTCVideoDataSTP = "";
                    var sIPTCScene = "";
                    var sIPTCSubject = "";
                    var sIPTCCopyrightNotice = "";
                    var sIPTCSupplCategories = "";
                    var sIPTCOriginalCopyrightNotice = "";
                    var sIPTCSource = "";
                    var sCopyright = "";
                    var sTerms = "";
                    var sXMPCopyrightURL = "";
                    var nDPI = 0;
                    var nBpp = 0;
                    var dblFileSize = 0L;
                    var nSQMFlag = 0;
                    var nAlarm = 0;
                    var nFolderView = 0;
                    var nFolderItemView = 0;
                    var nFolderStatus = 0;
                    var dblCreationDate = 0L;
                    var dblModificationDate = 0L;
                    var dblLastEdited = 0L;
                    var nFlags = 0L;
                    // GetImgAttr fills every attribute variable through ref and returns an error
                    // count; only seven of the values are shown below.
                    var nAnzahlFehler = MiveniaAccessLayer.GetImgAttr(selectedItem, ref sKeywords, ref sCategories, ref sLocations, ref sPeople, ref sDateCreated, ref sCaption, ref sTitel, ref sObjectName, ref sJobId, ref sInstructions, ref sInsertDate,
                            ref nHeight, ref nWidth, ref sObjectTypeReference, ref sObjectAttributeReference, ref sFormatname, ref sIPTCByline, ref sIPTCBylineTitle, ref sIPTCEpisodenumber,
                            ref sIPTCOriginalTransmissionReference, ref sIPTCSeriesName, ref sIPTCVideoDataARE, ref sIPTCOriginatingProgramm, ref sIPTCVideoDataDFR, ref sIPTCProgramVersion,
                            ref sIPTCVideoDataFID, ref sIPTCVideoDataPID, ref sIPTCVideoDataSTP, ref sIPTCScene, ref sIPTCSubject, ref sIPTCCopyrightNotice, ref sIPTCSupplCategories,
                            ref sIPTCOriginalCopyrightNotice, ref sIPTCSource, ref sCopyright, ref sTerms, ref sXMPCopyrightURL, ref nDPI, ref nBpp, ref dblFileSize,
                            ref nSQMFlag, ref nAlarm, ref nFolderView, ref nFolderItemView, ref nFolderStatus, ref dblCreationDate, ref dblModificationDate, ref dblLastEdited, ref nFlags);
                    
                    // When any error is reported, the label keeps the text of the previous
                    // selection.
                    if (nAnzahlFehler == 0)
                    {
                        lblDatenbankBeschreibung.Text =
                            CvtAusgabe("Schlagworte", sKeywords)+
                            CvtAusgabe("Kategorien", sCategories) +
                            CvtAusgabe("Orte", sLocations)+
                            CvtAusgabe("Personen", sPeople)+
                            CvtAusgabe("Beschreibung", sCaption)+
                            CvtAusgabe("Einfügedatum", sInsertDate)+
                            CvtAusgabe("Bilddatum", sDateCreated);
                    }

                    // The delete button follows the checked entries, not the selected one.
                    btnDeleteFromDB.Enabled = (chkLstFehlende.CheckedItems.Count > 0);
                } //End: if
            } //End: using
        }
      
        /// <summary>
        /// Enables the opertaion auf ueberfluessigen.
        /// </summary>
        /// <param name="b">if set to <c>true</c> [b].</param>
        private void EnableOperationAufUeberfluessigen(bool b)
        {
            // Switches the move and delete buttons for chkLstUeberfluessige on or off together.
            using (LogManager.GetTracer(Logger))
            {
                btnMoveSelectedUeberfluessige.Enabled = b;
                btnDeleteSelectedUeberfluessige.Enabled = b;
            } //End: using
        }
       
        /// <summary>
        /// Buttons the alle ueberfluessige click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void BtnAlleUeberfluessigeClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // b becomes true only if the list has at least one item, so an empty list keeps
                // the buttons disabled.
                bool b = false;
                for (int i = 0; i < chkLstUeberfluessige.Items.Count; i++)
                {
                    chkLstUeberfluessige.SetItemChecked(i, true);
                    b = true;
                }
                EnableOperationAufUeberfluessigen(b);
            }
        }

        /// <summary>
        /// Buttons the keine ueberfluessige click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void BtnKeineUeberfluessigeClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                for (int i = 0; i < chkLstUeberfluessige.Items.Count; i++)
                {
                    chkLstUeberfluessige.SetItemChecked(i, false);
                }
                // With every entry unchecked, the buttons are disabled without counting again.
                EnableOperationAufUeberfluessigen(false);
            }
        }

        /// <summary>
        /// Buttons the delete selected ueberfluessige click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void BtnDeleteSelectedUeberfluessigeClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Nothing happens without checked entries; once the question has been answered,
                // yes or no, FillLists rebuilds the lists.
                if (chkLstUeberfluessige.CheckedItems.Count > 0)
                {
                    if (XMessageBox.Show("Möchten Sie die ausgewählten Dateien löschen ?" + Environment.NewLine + "Anzahl Dateien: " + chkLstUeberfluessige.CheckedItems.Count, "Überflüssige Dateien löschen",
                                         MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // The preview is cleared before anything is deleted, so it no longer shows
                        // a file that is about to be removed.
                        _image.Image = null;

                        List<string> lstDeletedList = new List<string>();
                        try
                        {
                            foreach (string item in chkLstUeberfluessige.CheckedItems)
                            {
                                // Directories are deleted with their content; files get their
                                // attributes reset to Normal first, which clears a read-only flag
                                // that would make File.Delete fail.
                                FileAttributes attrubutes = File.GetAttributes(item);
                                if ((attrubutes & FileAttributes.Directory) == FileAttributes.Directory)
                                {
                                    Logger.Info("Lösche überflüssiges Verzeichnis samt Inhalt: " + item);
                                    DiskInspector.DeleteDirectoryRecursively(new DirectoryInfo(item));
                                }
                                else
                                {
                                    File.SetAttributes(item, FileAttributes.Normal);
                                    File.Delete(item);
                                }

                                // An item is recorded only after its delete returned; the first
                                // error stops the loop and the remaining checked items stay on
                                // disk.
                                lstDeletedList.Add(item);
                            }
                        }
                        catch (Exception exc)
                        {
                            XMessageBox.Show("Beim Löschen ist ein Fehler aufgetreten: " + Environment.NewLine + exc.Message, "Löschen überflüssiger Dateien", false);
                        }
                        finally
                        {
                            // The lists are cleaned after the delete loop, also of the files
                            // deleted before an error, and FillLists then rebuilds the view.
                            foreach (String sPathFileDeleted in lstDeletedList)
                            {
                                // Each deleted path leaves the unknown-files list and the
                                // duplicate data, and it is removed from chkDuplikate only when
                                // that list holds it.
                                _lstUnknownFiles.Remove(sPathFileDeleted);
                                RemoveDoppelteDatei(sPathFileDeleted);
                                if (chkDuplikate.Items.Contains(sPathFileDeleted))
                                    chkDuplikate.Items.Remove(sPathFileDeleted);
                            }
                        }
                    }
                    FillLists();
                } //End: if
            } //End: using
        }
    }
}
