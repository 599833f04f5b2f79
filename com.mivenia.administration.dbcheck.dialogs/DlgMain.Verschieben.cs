/*
 * Shows, selects, moves and deletes the files in the wrong-folder list, and starts the background
 * copy, move and optimize runs for marked database objects. A move sends each checked file to a
 * folder found from the shared path dictionaries, or asks the user for one. TransferMarkedFiles
 * walks the marked objects one index at a time through MiveniaAccessLayer.SelectMarked and picks
 * the related files by object type. It passes each file to SaveTransferFile and, after a real
 * move, writes the new path back into the dictionary it came from. The copy and move buttons must
 * set the destination, byte counters and mode fields before they start _threadMove.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using com.mivenia.administration.core;
using com.mivenia.framework.common;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.administration.dbcheck.Properties;

namespace com.mivenia.administration.dbcheck.dialogs
{
	public partial class DlgMain : Form
	{
		#region Event-Handling
		
		/// <summary>
		/// Before the folder view is rebuilt, the form is handed to Suspender with statusStrip1
		/// removed from it. Each long operation in this file starts with the same pattern.
		/// </summary>
		private void BtnRefreshClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				Suspender suspender = Suspender.Suspend(this);
				suspender.RemoveControl(statusStrip1);
				  RefreshFolderView();
			}
		}
		/// <summary>
		/// Only switches the analysis tabs to the optimization page.
		/// </summary>
		void Button2Click(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
				tabAnalysis.SelectedTab = tabPageOptimierung;
		}

		/// <summary>
		/// Runs only when the selected item is not null and the file still exists; otherwise both
		/// labels keep their previous text. The many locals are there only because GetImgAttr fills
		/// every value by reference.
		/// </summary>
		void ChkListWrongFolderSelectedIndexChanged(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				string strFile = (string)chkListWrongFolder.SelectedItem;

				if (strFile != null && File.Exists(strFile))
				{
					string tags = "";
					string categories = "";
					string places = "";
					string persons = "";
					string imgDate = "";
					string description = "";
					string langDesc = "";
					string crs1 = "";
					string crs2 = "";
					string crs3 = "";
					string crs4 = "";
					int bitsPerSample = 0;
					int samplesPerPixel = 0;
					string create = "";
					string stui = "";
					string exif1 = "";
					string exif2 = "";
					string exif3 = "";
					string subDate = "";
					string revDate = "";
					string iptcDate = "";
					string iptcTime = "";
					string OrigDate = "";
					string OrigTime = "";
					string digDate = "";
					string digTime = "";
					string author = "";
					string pix = "";
					int imgWidth = 0;
					int imgHeight = 0;
					long size = 0L;
					int step = 0;
					int access = 0;
					int rating = 0;
					int readOnly = 0;
					int flag = 0;
					long orig = 0L;
					long dig = 0L;
					long sub = 0L;
					string insertDate = "";
              
					// A return value of 0 means success; only then are the database details filled
					// in, otherwise the label stays empty.
					lblDatenbankInfosFV.Text = "";
					if (MiveniaAccessLayer.GetImgAttr(strFile, ref tags, ref categories, ref places, ref persons, ref imgDate, ref description, ref langDesc, ref crs1, ref crs2, ref crs3, ref crs4, ref bitsPerSample, ref samplesPerPixel, ref create, ref stui, ref exif1, ref exif2, ref exif3, ref subDate, ref revDate, ref iptcDate, ref iptcTime, ref OrigDate, ref OrigTime, ref digDate, ref digTime, ref author, ref pix, ref imgWidth, ref imgHeight, ref size, ref step, ref access, ref rating, ref readOnly, ref flag, ref orig, ref dig, ref sub, ref insertDate) == 0)
					{
						lblDatenbankInfosFV.Text = CvtAusgabe(Resources.Schlagworte, tags) + CvtAusgabe(Resources.Kategorien, categories) + CvtAusgabe(Resources.Orte, places) + CvtAusgabe(Resources.Personen, persons) + CvtAusgabe(Resources.Beschreibung, description) + CvtAusgabe(Resources.Einfügedatum, insertDate) + CvtAusgabe(Resources.Bilddatum, imgDate);
					}
      
					// The size is FileInfo.Length in bytes, and each attribute goes on its own
					// line.
					FileInfo _fi = new FileInfo(strFile);
					lblDateiAttributeFV.Text = Resources.DlgMain_ShowSelectedImageDescription_Dateigröße__ + _fi.Length + Environment.NewLine + Resources.DlgMain_ShowSelectedImageDescription_Erstellungsdatum__ + _fi.CreationTime + Environment.NewLine + Resources.DlgMain_ShowSelectedImageDescription_letzter_Zugriff__ + _fi.LastAccessTime + Environment.NewLine + Resources.DlgMain_ShowSelectedImageDescription_letzte_Änderung__ + _fi.LastWriteTime;
					// The buttons follow the number of checked items, not the selection, so
					// selecting an unchecked file while nothing is checked leaves them disabled.
					EnableOperationAufFv(chkListWrongFolder.CheckedItems.Count > 0);
				}
			}
		}
		/// <summary>
		/// Move and delete are always enabled or disabled together, because both act on the same
		/// checked set.
		/// </summary>
		void EnableOperationAufFv(bool b)
		{
			using (LogManager.GetTracer(Logger))
			{
				btnMoveSelectedFalschesVerzeichnis.Enabled   = b;
				btnDeleteSelectedFalschesVerzeichnis.Enabled = b;
			}
		}
		/// <summary>
		/// With an empty txtPrefix every item gets checked. Otherwise only items whose text starts
		/// with the prefix, ignoring case, are checked, and items checked earlier stay checked. The
		/// buttons are enabled only if this call checked at least one item, so a prefix that
		/// matches nothing disables them even when older checks remain.
		/// </summary>
		void BtnSelectAllFalschesVerzeichnisClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				bool groupTrue = false;
              
				bool prefixActive = false;
				string prefix     = txtPrefix.Text;
              
				if (!string.IsNullOrEmpty(prefix))
				{
					prefixActive = true;
				}
              
				for (int n = 0; n < chkListWrongFolder.Items.Count; n++)
				{
					if (prefixActive)
					{
						if (chkListWrongFolder.Items[n].ToString().StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
						{
							chkListWrongFolder.SetItemChecked(n, true);
							groupTrue = true;
						}
					}
					else
					{
						chkListWrongFolder.SetItemChecked(n, true);
						groupTrue = true;
					}
				}
				EnableOperationAufFv(groupTrue);
			}
		}
		/// <summary>
		/// Unchecks every item and disables move and delete, whatever the prefix.
		/// </summary>
		void BtnDeSelectAllFalschesVerzeichnisClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				for (int n = 0; n < chkListWrongFolder.Items.Count; n++)
				{
					chkListWrongFolder.SetItemChecked(n, false);
				}
				EnableOperationAufFv(false);
			}
		}

		/// <summary>
		/// Looks the file up by the key DiskInspector.GetFileNameWithoutExtension returns. An entry
		/// in _mapPathCorrected wins and is returned as stored. If the key is only in
		/// _mapPathImages, the directory part of that path is returned, so E:\db\03\abc.jpg gives
		/// E:\db\03. When neither has the key, the result is null and the caller asks the user for
		/// a folder.
		/// </summary>
		private string GetCorrectDestinationPath(string fileName)
		{
			using (LogManager.GetTracer(Logger))
			{
				string guid = DiskInspector.GetFileNameWithoutExtension(fileName);
				if (_mapPathCorrected.ContainsKey(guid))
				{
					return _mapPathCorrected[guid];
				}

				if (_mapPathImages.ContainsKey(guid))
				{
					string path = _mapPathImages[guid];
					return Path.GetDirectoryName(path);
				}

				return null;
			}
		}
		
		/// <summary>
		/// Nothing is moved unless the user confirms. FillLists at the end runs whether or not
		/// anything was checked or confirmed.
		/// </summary>
		void BtnMoveSelectedFalschesVerzeichnisClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (chkListWrongFolder.CheckedItems.Count > 0)
				{
					if (XMessageBox.Show("Möchten Sie die ausgewählten Dateien in die korrekten Ordner verschieben?" + Environment.NewLine + "Anzahl Dateien: " + chkListWrongFolder.CheckedItems.Count, Resources.Verschieben_von_Objekten_im_falschen_Verzeichnis, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
					{
						bool errorFileExists = false;
						// Detaching the handler keeps the detail display from running while files
						// are moved and the labels are cleared. The finally block attaches it
						// again even after an exception.
						chkListWrongFolder.SelectedIndexChanged -= ChkListWrongFolderSelectedIndexChanged;
						List<string> movedFiles = new List<string>();
						lblDateiAttributeFV.Text = "";
						lblDatenbankInfosFV.Text = "";
						string actualDestination = "";

						try
						{
							// An exception ends the loop and skips the removal and warning below,
							// so every entry stays in _lstFilesInWrongFolder, even for files
							// already moved.
							foreach (string sourceFile in chkListWrongFolder.CheckedItems)
							{
								File.SetAttributes(sourceFile, FileAttributes.Normal);
								// File attributes are reset to Normal before the destination is
								// looked up.
								string destinationPath = GetCorrectDestinationPath(sourceFile);

								// if no correct path could be found, ask user for destination folder
								if (string.IsNullOrEmpty(destinationPath) || destinationPath.StartsWith("unknown"))
								{
									// if a destination folder is already choosen, use this one
									if (!string.IsNullOrEmpty(actualDestination))
									{
										// Only the first confirmed folder is stored, and it serves
										// every later unresolved file. Cancelling either dialog
										// skips just this file, so the next unresolved file asks
										// again.
										destinationPath = actualDestination;
									}
									else
									{
										if (MessageBox.Show(Resources.Fuer_Die_Datei + sourceFile + Resources.konnte_kein_korrektes_Zielverzeichnis_ermittelt_werden + Environment.NewLine + Resources.Bitte_wählen_Sie_ein_Verzeichnis__in_das_die_Dateien_verschoben_werden_sollen, Resources.Zielverzeichnis_ermitteln, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
											continue;
                      
										folderBrowserDialog.Description     = Resources.Bitte_wählen_Sie_das_Zielverzeichnis;
										folderBrowserDialog.ShowNewFolderButton = true;
										if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
											continue;
                      
										destinationPath = folderBrowserDialog.SelectedPath;
                    
										actualDestination = destinationPath; //only ask for one destination folder
										
									}
                  
								}
								// The target is the folder plus a backslash and the source file
								// name.
								destinationPath = destinationPath + "\\" + Path.GetFileName(sourceFile);
								// Existing targets are never overwritten; any number of such files
								// leads to a single warning after the loop.
								if (!File.Exists(destinationPath))
								{
									DiskInspector.MoveFile(sourceFile, destinationPath);
									movedFiles.Add(sourceFile);
								}
								else
								{
									errorFileExists = true;
								}
							}
							foreach (string fileMoved in movedFiles)
							{
								_lstFilesInWrongFolder.Remove(fileMoved);
							}
							
							if (errorFileExists)
							{
								XMessageBox.Show(Resources.Es_konnten_nicht_alle_Objekte_verschoben_werden__da_sie_im_Zielordner_bereits_existieren_, Resources.Verschieben_von_Objekten_im_falschen_Verzeichnis, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, false);
							}
						}
						catch (Exception ex)
						{
							Logger.Error(Resources.Beim_Verschieben_ist_ein_Fehler_aufgetreten_ + ex.Message);
							XMessageBox.Show(Resources.Beim_Verschieben_ist_ein_Fehler_aufgetreten_ + Environment.NewLine + ex.Message, Resources.Verschieben_von_Objekten_im_falschen_Verzeichnis, false);
						}
						finally
						{
							chkListWrongFolder.SelectedIndexChanged += ChkListWrongFolderSelectedIndexChanged;
						}
						// Set after every confirmed run, even if nothing was moved or an error
						// occurred.
						_dbDirectoriesChanged = true;
						
					}
					
				}
				FillLists();
			}
		}

		/// <summary>
		/// Works like the move handler, except that checked files are deleted and the preview image
		/// is cleared first.
		/// </summary>
		void BtnDeleteSelectedFalschesVerzeichnisClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (chkListWrongFolder.CheckedItems.Count > 0)
				{
					if (XMessageBox.Show("Möchten Sie die ausgewählten Dateien löschen?" + Environment.NewLine + "Anzahl Dateien: " + chkListWrongFolder.CheckedItems.Count, Resources.DlgMain_BtnDeleteSelectedUeberfluessigeClick_Überflüssige_Dateien_löschen, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
					{
						chkListWrongFolder.SelectedIndexChanged -= ChkListWrongFolderSelectedIndexChanged;
						_image.Image = null;
						List<string> deletedFiles = new List<string>();
						lblDateiAttributeFV.Text = "";
						lblDatenbankInfosFV.Text = "";
						try
						{
							// If a deletion throws, the loop stops and the catch runs before the
							// removal loop, so _lstFilesInWrongFolder keeps all entries, including
							// files already deleted.
							foreach (string n in chkListWrongFolder.CheckedItems)
							{
								File.SetAttributes(n, FileAttributes.Normal);
								File.Delete(n);
								deletedFiles.Add(n);
							}
							foreach (var delete in deletedFiles)
							{
								_lstFilesInWrongFolder.Remove(delete);
							}
						}
						catch (Exception ex)
						{
							Logger.Error("Beim Loeschen ist ein Fehler aufgetreten:" + ex.Message);
							XMessageBox.Show(Resources.DlgMain_BtnDeleteSelectedUeberfluessigeClick_Beim_Löschen_ist_ein_Fehler_aufgetreten_ + Environment.NewLine + ex.Message, Resources.DlgMain_BtnDeleteSelectedFalschesVerzeichnisClick_Löschen_von_Objekten_im_falschen_Verzeichnis, false);
						}
						finally
						{
							chkListWrongFolder.SelectedIndexChanged += ChkListWrongFolderSelectedIndexChanged;
						}
						// Set after every confirmed run, whatever the outcome.
						_dbDirectoriesChanged = true;
					}
				}
				FillLists();
			}
		}
		#endregion // Event-Handling

		/// <summary>
		/// Each SelectMarked call gets the running index nLaufNr and returns an error code, the
		/// number of marked objects and that object's name. The loop goes on while the error code
		/// is 0 and the count is above 0, or until the user cancels. In a real run the first call
		/// sets the progress maximum and later calls report the step; a simulation only shows the
		/// volume text. The byte counters add up over all files through SaveTransferFile.
		/// </summary>
		private void TransferMarkedFiles(string destinationPath, bool isSimulation, bool copyFiles, ref long bytesTotal, ref long bytesToMove)
		{
			using (LogManager.GetTracer(Logger))
			{
				int nFehlerMarkieren = 0;
				int nLaufNr          = 0;
				int nAnzahl          = 0;
				string sGuid         = "";
        
				do
				{
					MiveniaAccessLayer.SelectMarked(nLaufNr, ref nFehlerMarkieren, ref nAnzahl, ref sGuid);

					if (!isSimulation)
					{
						if (nLaufNr == 0)
						{
							SetProgressMax(nAnzahl );
							SetProgressText(copyFiles ? Resources.Kopiere_Daten : Resources.Verschiebe_Daten);
						}
						else
						{
							SetStep(nLaufNr, nAnzahl);
						}
					}
					else
					{
						SetProgressMax(0);
						SetProgressText(Resources.Ermittle_Datenvolumen);
					}

					if (nFehlerMarkieren == 0 && nAnzahl > 0)
					{
						// Counting up before the files are transferred means the next SelectMarked
						// call asks for the next marked object.
						nLaufNr++;
						string guid = DiskInspector.GetFileNameWithoutExtension(sGuid);
						// A type with no case here transfers nothing, but the loop still goes on.
						switch (_mapObjectType[guid])
						{
							case SavedObjectType.Bild:
							{
								// With _chkThumbnailsOnly set, only the thumbnail is transferred;
								// thumbnail keys are the object key with a leading "t".
								if (!_chkThumbnailsOnly)
								{
									//Bildobjekt:
									if (_mapPathImages.ContainsKey(guid))
									{
										string newPath = SaveTransferFile("Bild", _mapPathImages[guid], destinationPath, "", copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
										if (!copyFiles && !isSimulation)
										{
											// Only a real move changes the stored path. A failed
											// transfer returns an empty string, and that is stored
											// too.
											_mapPathImages[guid] = newPath;
										}
									}
								}
      
								if (_mapPathThumbs.ContainsKey("t" + guid))
								{
									//Thumbnailobjekt:
									string newPath = SaveTransferFile("Thumbnail", _mapPathThumbs["t" + guid], destinationPath, "", copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
									if (!copyFiles && !isSimulation)
									{
										_mapPathThumbs["t" + guid] = newPath;
									}
								}
							}
								break;

							case SavedObjectType.Raw:
							{
								if (!_chkThumbnailsOnly)
								{
									// GetZusatzdateien reports up to two extra files for the raw
									// file.
									int nbrZusatzdateien;
									string filename1 = "", filename2 = "";
									nbrZusatzdateien = 0;
          
									if (_mapPathRaw.ContainsKey(guid))
									{
										// The extra files are transferred before the raw file
										// itself, because GetZusatzdateien looks them up from the
										// raw file's current path. A false return skips the
										// extra files but not the raw file.
										if (MiveniaAccessLayer.GetZusatzdateien(_mapPathRaw[guid], ref nbrZusatzdateien, ref filename1, ref filename2))
										{
											SaveTransferFile("RAW Zusatzdatei", filename1, destinationPath, MiveniaDatabaseFolderNameRaw, copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
											// The second extra file is transferred only when the
											// count is greater than 1.
											if (nbrZusatzdateien > 1)
											{
												SaveTransferFile("RAW Zusatzdatei", filename2, destinationPath, MiveniaDatabaseFolderNameRaw, copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
											}
										}
									}
								}

								// The raw file goes into the raw subfolder, while its surrogate
								// and thumbnail go straight into the destination.
								if (!_chkThumbnailsOnly)
								{
									if (_mapPathRaw.ContainsKey(guid))
									{
										//RAW-Bild:
										string newPath = SaveTransferFile("RAW Bild", _mapPathRaw[guid], destinationPath, MiveniaDatabaseFolderNameRaw, copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
										if (!copyFiles && !isSimulation)
										{
											_mapPathRaw[guid] = newPath;
										}
									}

									if (_mapPathImages.ContainsKey(guid))
									{
										//assoziiertes Surrogat:
										string newPath = SaveTransferFile("RAW Surrogat", _mapPathImages[guid], destinationPath, "", copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
										if (!copyFiles && !isSimulation)
										{
											_mapPathImages[guid] = newPath;
										}
									}

								}

								if (_mapPathThumbs.ContainsKey("t" + guid))
								{
									//Thumbnailobjekt:
									string newPath = SaveTransferFile("RAW Thumbnail", _mapPathThumbs["t" + guid], destinationPath, "", copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
									if (!copyFiles && !isSimulation)
									{
										_mapPathThumbs["t" + guid] = newPath;
									}
								}
							}
								break;
							// Special objects use their own subfolder and have no extra files.
							case SavedObjectType.Special:
							{
								// Special to special folder
								// do the same as for raw and put it in the right folder
								if (!_chkThumbnailsOnly)
								{
									if (_mapPathSpezial.ContainsKey(guid))
									{
										string newPath = SaveTransferFile("Spezial Objekt", _mapPathSpezial[guid], destinationPath, MiveniaDatabaseFolderNameSpecial, copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
										if (!copyFiles && !isSimulation)
										{
											_mapPathSpezial[guid] = newPath;
										}
									}
          
									if (_mapPathImages.ContainsKey(guid))
									{
										//assoziiertes Surrogat:
										string newPath = SaveTransferFile("Spezial Surrogat", _mapPathImages[guid], destinationPath, "", copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
										if (!copyFiles && !isSimulation)
										{
											_mapPathImages[guid] = newPath;
										}
									}
								}

								if (_mapPathThumbs.ContainsKey("t" + guid))
								{
									//Thumbnailobjekt:
									string newPath = SaveTransferFile("Spezial Thumbnail", _mapPathThumbs["t" + guid], destinationPath, "", copyFiles, isSimulation, ref bytesTotal, ref bytesToMove);
									if (!copyFiles && !isSimulation)
									{
										_mapPathThumbs["t" + guid] = newPath;
									}
								}
							}
								break;
						}
					}
					// Cancellation is checked after each object, so a cancelled move keeps the
					// path updates already made.
					if (CheckUserCancelation())
						return;
				} while (nFehlerMarkieren == 0 && nAnzahl > 0);
			}
		}

		/// <summary>
		/// Both byte counters grow in every mode, and a simulation does nothing else. The result is
		/// the new full path, for example E:\db\S\x.nef for source D:\a\x.nef, destination E:\db
		/// and subfolder S. In a simulation, or after any caught file error, the result is an empty
		/// string.
		/// </summary>
		private static string SaveTransferFile(string description, string source, string destination, string subfolder, bool copy, bool simulation, ref long bytesTotal, ref long bytesToMove)
		{
			using (LogManager.GetTracer(Logger))
			{
				string filename      = Path.GetFileName(source);
				bytesTotal       = bytesTotal + DiskInspector.GetFileSize(source);
				bytesToMove = bytesToMove + DiskInspector.GetFileSizeForMove(source, destination);
        
				string actualDestination  = destination;
				string returnValue = "";
        
				if (!simulation)
				{
					try
					{
						// if subfoldername has a value, create and/or use a seperated subfolder
						if (!string.IsNullOrEmpty(subfolder))
						{
							// The subfolder is created only when it is missing; CreateDirectory
							// also creates missing parent folders.
							actualDestination = Path.Combine(destination, subfolder);
							
							if (!Directory.Exists(actualDestination))
							{
								Directory.CreateDirectory(actualDestination);
							}
						}
						
						
						if (copy)
						{
							// The log shows destination plus a backslash plus subfolder, so an
							// empty subfolder leaves a trailing backslash.
							Logger.Info("Kopiere " + description + " : " + source + " nach " + destination + @"\" + subfolder);
							// Path.GetFileName returns null only for a null source.
							if (filename != null)
							{
								returnValue = Path.Combine(actualDestination, filename);
								// File.Copy without the overwrite flag throws when the target
								// exists; the catch below then returns an empty string.
								File.Copy(source,  returnValue);
							}
						}
						else
						{
							Logger.Info("Verschiebe " + description + " : " + source + " nach " + destination + @"\" + subfolder);
							if (filename != null)
							{
								returnValue = Path.Combine(actualDestination, filename);
								// an object that lies in the target folder already stays as it is
								if (Path.GetFullPath(returnValue) != Path.GetFullPath(source))
									DiskInspector.MoveFile(source, returnValue);
							}
						}
					}
					catch (Exception ex)
					{
						Logger.Error("Problem beim Dateizugriff: " + ex.Message);
						returnValue = "";
					}
				}
				
				return returnValue;
		   }
		}
          
		#region Databasemerge / Transfer
		/// <summary>
		/// Refreshes the marked view first, so _anzahlMarkierteBilder is current before it is
		/// checked.
		/// </summary>
		void BtnMoveMarkedClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				RefreshMarkedView();
				if (_anzahlMarkierteBilder > 0)
				{
					Suspender suspender = Suspender.Suspend(this);
					suspender.RemoveControl(statusStrip1);

					_destinationPathForCopyOrMove = comboDirectoires.Text;
					_bytesTotalForCopyOrMove   = 0;
					_bytesToMove = 0;
					// The free space of the destination is read in bytes before the worker starts.
					_bytesAvailableForCopyOrMove        = DiskInspector.GetTotalFreeSpace(_destinationPathForCopyOrMove, DiskInspector.DataUnit.Bytes);
					_transferModeCopyFiles     = false;
					// The thumbnails-only choice is saved in _chkThumbnailsOnlyBackup and then
					// turned off, so a move takes full objects and not only thumbnails.
					_chkThumbnailsOnlyBackup           = _chkThumbnailsOnly;
					_chkThumbnailsOnly                 = false;
					ShowProgress();
					_threadMove.RunWorkerAsync();
				}
				else
				{
					XMessageBox.Show(Resources.DlgMain_BtnMoveMarkedClick_Es_sind_aktuell_keine_Objekte_zum_Verschieben_markiert, Resources.Objekte_verschieben, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
					Logger.Warn("Es kann nichts verschoben werden, da aktuell keine Objekte markiert sind.");
				}
			}
		}
		
		/// <summary>
		/// The copy destination comes from txtDestinationFolder. If that folder does not exist,
		/// nothing happens and no message is shown. Unlike a move, the thumbnails-only choice is
		/// left as it is.
		/// </summary>
		void BtnCopyMarkedClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				RefreshMarkedView();
				if (_anzahlMarkierteBilder > 0)
				{
					_destinationPathForCopyOrMove = txtDestinationFolder.Text;
					if (Directory.Exists(_destinationPathForCopyOrMove))
					{
						Suspender suspender = Suspender.Suspend(this);
						suspender.RemoveControl(statusStrip1);
            
						_bytesTotalForCopyOrMove   = 0;
						_bytesToMove = 0;
						_bytesAvailableForCopyOrMove        = DiskInspector.GetTotalFreeSpace(_destinationPathForCopyOrMove, DiskInspector.DataUnit.Bytes);
						_transferModeCopyFiles     = true;
						ShowProgress();
						_threadMove.RunWorkerAsync();
					}
				}
				else
				{
					XMessageBox.Show(Resources.DlgMain_BtnCopyMarkedClick_Es_sind_aktuell_keine_Objekte_zum_Kopieren_markiert, Resources.DlgMain_BtnCopyMarkedClick_Objekte_Kopieren, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
					Logger.Warn("Es kann nichts kopiert werden, da aktuell keine Objekte markiert sind.");
				}
			}
		}
		#endregion

		void BtnOptimierenClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
				DoOptimize();
		}

		/// <summary>
		/// Optimizing needs more than one image directory; with one or none only a message is
		/// shown.
		/// </summary>
		void DoOptimize()
		{
			using (LogManager.GetTracer(Logger))
			{
				if (_anzahlBildverzeichnisse > 1)
				{
					Suspender suspender = Suspender.Suspend(this);
					suspender.RemoveControl(statusStrip1);
          
					Logger.Info("User selects to optimize...");
					ShowProgress();
					_threadOptimize.RunWorkerAsync();
				}
				else
				{
					XMessageBox.Show(Resources.Bildverzeichnisse_können_nur_dann_optimiert_werden__wenn_mehr_als_ein_Verzeichnis_definiert_wurde, Resources.DlgMain_BtnOptimierenClick_Optimierung_der_Bildverzeichnisse, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
				}
			}
		}

		void BtnRefreshMarkedViewClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
				RefreshMarkedView();
		}

		/// <summary>
		/// txtDestinationFolder changes only when the dialog ends with OK.
		/// </summary>
		void BtnChooseFolderClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				folderBrowserDialog.Description  = Resources.DlgMain_BtnChooseFolderClick_Bitte_wählen_Sie_das_Verzeichnis__in_das_die_Dateien_kopiert_werden_sollen_;
				folderBrowserDialog.ShowNewFolderButton = true;
				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					txtDestinationFolder.Text = folderBrowserDialog.SelectedPath;
				}
			}
		}
	}
}
