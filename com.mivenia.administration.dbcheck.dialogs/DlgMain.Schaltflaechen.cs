/*
 * Handles the button and list events of the main check dialog: moving surplus files from disk into
 * a folder the user picks, deleting database entries whose image files are missing, cancelling the
 * three background workers, and adding or removing image storage directories. Removing a directory
 * that still holds objects either drops it from the list or marks it and starts a redistribution
 * through DoOptimize. Duplicates live in _mapPathDoppelte, which maps an image number to a
 * '#'-joined list of paths and is mirrored in the _lstDoppelte list and the chkDuplikate
 * checklist. RemoveDoppelteDatei keeps these three in step when a file goes away. Previews are
 * decoded from a file stream, and a raw decoder is used when no registered decoder accepts the
 * file.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Atalasoft.Imaging.Codec;
using com.mivenia.administration.core;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.framework.common;
using Resources = com.mivenia.administration.dbcheck.Properties.Resources;

#endregion

namespace com.mivenia.administration.dbcheck.dialogs
{
	public partial class DlgMain : Form
	{
		#region Verschieben

		/// <summary>
		/// Moves every checked surplus entry into a folder the user picks, after a yes/no prompt
		/// that shows the count. Directories are moved whole with Directory.Move and files go
		/// through DiskInspector.MoveFile. DiskInspector derives the target name inside the chosen
		/// folder in both cases. FillLists runs whenever at least one item was checked, even when
		/// the user answers No or cancels the folder dialog.
		/// </summary>
		private void BtnMoveSelectedUeberfluessigeClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (chkLstUeberfluessige.CheckedItems.Count > 0)
				{
					if (
						XMessageBox.Show(
							"Möchten Sie die ausgewählten Dateien verschieben ?"
							+ Environment.NewLine + "Anzahl Dateien: "
							+ chkLstUeberfluessige.CheckedItems.Count,
							Resources.Ueberfluessige_Dateien_verschieben,
							MessageBoxButtons.YesNo, MessageBoxIcon.Question)
						== DialogResult.Yes)
					{
						folderBrowserDialog.Description =
							Resources.
							Bitte_wählen_Sie_das_Verzeichnis_in_das_die_Dateien_verschoben_werden_sollen_;
						folderBrowserDialog.ShowNewFolderButton = true;
						if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
						{
							// force to release image:
							_image.Image = null;

							string zielverzeichnis = folderBrowserDialog.SelectedPath;

							// Names are collected here and removed from the lists only after the
							// move loop, because CheckedItems must not change while it is being
							// enumerated. If a move throws, the entries moved before it are still
							// removed.
							var lstToRemoveFilenames = new List<string>();

							try
							{
								foreach (string filename in
									chkLstUeberfluessige.CheckedItems)
								{
									FileAttributes attributes = File.GetAttributes(
										filename);
									// The Directory flag is masked out, so an entry that also
									// carries other flags, such as Directory|ReadOnly, is still
									// treated as a directory.
									if ((attributes & FileAttributes.Directory)
									   == FileAttributes.Directory)
									{
										// is a directory, so priave folders may be removed
										string newDir =
											DiskInspector.GetNewDirectoryName(
											zielverzeichnis, filename);
										// The log line shows the chosen target folder and the new
										// name, not the source path.
										Logger.Info(
											"Verschiebe überflüssiges Verzeichnis: "
											+ zielverzeichnis + " -> " + newDir);
										Directory.Move(filename, newDir);
									}
									else
									{
										string targetFileName =
											DiskInspector.GetNewFileName(
											zielverzeichnis, filename);
										DiskInspector.MoveFile(filename,
															 targetFileName);
									}
									// A name is recorded only after its move returned, so the
									// cleanup below touches only entries that really left their
									// place.
									lstToRemoveFilenames.Add(filename);
								}
							}
							catch (Exception exception)
							{
								// The first failing move ends the loop, so the entries after it
								// stay where they are; one message reports the error.
								XMessageBox.Show(
									Resources.
									Beim_Verschieben_ist_ein_Fehler_aufgetreten_
									+ Environment.NewLine + exception.Message,
									Resources.
									DlgMain_BtnMoveSelectedUeberfluessigeClick_Verschieben_überflüssiger_Dateien,
									false);
							}
							finally
							{
								// Each moved name leaves the unknown-files list, the duplicate map
								// and lists, and the duplicate checklist.
								foreach (string filename in lstToRemoveFilenames)
								{
									_lstUnknownFiles.Remove(filename);
									RemoveDoppelteDatei(filename);
									if (chkDuplikate.Items.Contains(filename))
									{
										chkDuplikate.Items.Remove(filename);
									}
								}
							}
						}
					}

					FillLists();
				}
			}
		}

		/// <summary>
		/// Checks every entry of the missing list. buttonEnabled is set only inside the loop, so an
		/// empty list leaves the delete button disabled.
		/// </summary>
		private void BtnAlleFehlendeClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				bool buttonEnabled = false;
				for (int i = 0; i < chkLstFehlende.Items.Count; i++)
				{
					chkLstFehlende.SetItemChecked(i, true);
					buttonEnabled = true;
				}
				btnDeleteFromDB.Enabled = buttonEnabled;
			}
		}

		private void BtnKeineFehlendenClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				for (int i = 0; i < chkLstFehlende.Items.Count; i++)
				{
					chkLstFehlende.SetItemChecked(i, false);
				}
				btnDeleteFromDB.Enabled = false;
			}
		}

		/// <summary>
		/// Deletes the database entries of the checked missing images. The id is taken from the
		/// list text by dropping the first character and cutting at the first dot. For example,
		/// "X1234.jpg" becomes "1234.jpg", then "1234", then 1234.
		/// </summary>
		private void BtnDeleteFromDbClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (chkLstFehlende.CheckedItems.Count > 0)
				{
					if (XMessageBox.Show(
						"Möchten Sie die ausgwählten Bilder aus der Datenbank entferntn?"
						+ Environment.NewLine + "Anzahl Bilder: "
						+ chkLstFehlende.CheckedItems.Count,
						Resources.
						Fehlende_Bilder_aus_der_Datenbank_entfernen,
						MessageBoxButtons.YesNo, MessageBoxIcon.Question)
					   == DialogResult.Yes)
					{
						// Clears the description label, because the selected entry may be among
						// those being deleted.
						lblDatenbankBeschreibung.Text = "";

						var lstToRemoveFilenames = new List<string>();

						foreach (string filename in chkLstFehlende.CheckedItems)
						{
							uint imageId = 0;
							try
							{
								string sImageId = filename.Substring(1);
								if (sImageId.Contains("."))
								{
									var pos = sImageId.IndexOf('.');
									sImageId = sImageId.Substring(0, pos);
								}
								imageId = uint.Parse(sImageId);
							}
							catch (Exception ex)
							{
								// A text that does not parse is only logged, and imageId stays 0.
								Logger.Error("Problem beim Löschen: " + ex.Message);
							}
							// Id 0, from a parse failure or from a literal "0", skips the database
							// call. The entry is still added below and so leaves
							// _lstMissingImages.
							if (imageId > 0)
							{
								MiveniaAccessLayer.DeleteImage(imageId);
							}
							lstToRemoveFilenames.Add(filename);
						}

						foreach (var filename in lstToRemoveFilenames)
						{
							_lstMissingImages.Remove(filename);
						}
					}
					// Like the move handler, this refreshes through FillLists even when the prompt
					// was declined.
					FillLists();
				}
			}
		}

		/// <summary>
		/// Asks each busy worker to cancel and sets _verarbeitungAbgebrochen. CancelAsync only
		/// requests the stop; each worker ends once its own code notices the request.
		/// </summary>
		private void BtnAbbrechenClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (_threadCount.IsBusy)
				{
					_threadCount.CancelAsync();
				}
				if (_threadOptimize.IsBusy)
				{
					_threadOptimize.CancelAsync();
				}
				if (_threadCheck.IsBusy)
				{
					_threadCheck.CancelAsync();
				}

				_verarbeitungAbgebrochen = true;
			}
		}

		private void BtnAboutClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var dlg = new DlgAbout(IsOnline);
				dlg.ShowDialog();
			}
		}

		/// <summary>
		/// Switches to the existence-correction tab only when missing images or unknown files were
		/// found. The check button is disabled while this runs and enabled again afterwards.
		/// </summary>
		private void BtnCorrectClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				btnPruefen.Enabled = false;

				if (_lstMissingImages.Count > 0 || _lstUnknownFiles.Count > 0)
				{
					tabAnalysis.SelectedTab = tabPageKorrekturExistenz;
				}

				btnPruefen.Enabled = true;
			}
		}

		/// <summary>
		/// Starts a check run on _threadCheck. The status strip is taken out of the suspender
		/// before ShowProgress, and the check button stays disabled until the run re-enables it.
		/// The duplicate list is emptied so the run fills it anew.
		/// </summary>
		private void BtnPruefenClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var suspender = Suspender.Suspend(this);
				suspender.RemoveControl(statusStrip1);

				ShowProgress();

				_verarbeitungAbgebrochen = false;

				btnPruefen.Enabled = false;
				_lstDoppelte.Items.Clear();
				_threadCheck.RunWorkerAsync();
			}
		}

		#endregion

		#region Aufteilungsverzeichnisse verwalten

		/// <summary>
		/// Adds a user-chosen folder as a new image directory. A path already in lstPathes, by
		/// exact string comparison, is rejected with a message. Otherwise the two standard
		/// subfolders are created, the list is stored and both views are refreshed. Deleting paths
		/// is allowed only while more than one path is listed.
		/// </summary>
		private void NewDbDirectoryClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				folderBrowserDialog.Description =
					Resources.
					Bitte_wählen_Sie_ein_neues_Bildverzeichnis_zur_Ablage_der_Bilder;
				folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
				folderBrowserDialog.ShowNewFolderButton = true;

				if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
				{
					var newPath = folderBrowserDialog.SelectedPath;
					if (lstPathes.Items.Contains(newPath))
					{
						XMessageBox.Show(
							"Der Pfad ist bereits in der Liste der Datenbankverzeichnisse enthalten."
							+ Environment.NewLine
							+
							"Bitte wählen Sie ein anderes Verzeichnis und versuchen es erneut.",
							"Datenbankverzeichnis hinzufügen",
							MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
						return;
					}

					lstPathes.Items.Add(newPath);
					_lstNewDbDirectories.Add(newPath);
					// This runs before StoreDbDirectories, so the stored directory already has its
					// raw and special subfolders.
					AssureExistanceOfStandardPathes(newPath);
					StoreDbDirectories();
					RefreshFolderView();
					RefreshMarkedView();
					btnDeletePath.Enabled = lstPathes.Items.Count > 1;
					_dbDirectoriesChanged = true;
				}
			}
		}

		/// <summary>
		/// Creates the raw and special subfolders below newPath when they are absent.
		/// Directory.CreateDirectory also creates newPath itself if it does not exist yet.
		/// </summary>
		private static void AssureExistanceOfStandardPathes(string newPath)
		{
			if (!Directory.Exists(Path.Combine(newPath, MiveniaDatabaseFolderNameRaw)))
			{
				Directory.CreateDirectory(Path.Combine(newPath,
									   MiveniaDatabaseFolderNameRaw));
			}
			if (!Directory.Exists(Path.Combine(newPath,
											  MiveniaDatabaseFolderNameSpecial)))
			{
				Directory.CreateDirectory(Path.Combine(newPath,
									   MiveniaDatabaseFolderNameSpecial));
			}
		}

		/// <summary>
		/// Adds up the free gigabytes of every listed path, skipping entries that start with
		/// ToDeleteMarker. Each value is cast to int before it is added. The selected path counts
		/// here as long as it is not yet marked.
		/// </summary>
		private int GetGigaByteFreeOnDbPathes()
		{
			using (LogManager.GetTracer(Logger))
			{
				int freeSpace = 0;
				foreach (string imagepath in lstPathes.Items)
				{
					// don't count directories to be deleted
					if (imagepath.StartsWith(ToDeleteMarker))
					{
						continue;
					}
					freeSpace += (int) DiskInspector.GetTotalFreeSpace(imagepath,
																	 DiskInspector.
																	 DataUnit.
																	 GigaBytes);
				}
				return freeSpace;
			}
		}

		/// <summary>
		/// Finds the row of the path in lstPathes and reads the row with the same index in
		/// listBoxMB. That text is parsed as megabytes and divided by 1000 with integer division,
		/// so "2500" gives 2 and "999" gives 0. If listBoxMB has no row at that index, the result
		/// is 0. Text that int.Parse cannot read throws a FormatException.
		/// </summary>
		private int GetGigaByteOnSelectedPath(string selectedPathItemToDelete)
		{
			int pos = 0;
			foreach (string imagepath in lstPathes.Items)
			{
				if (imagepath == selectedPathItemToDelete)
				{
					break;
				}
				pos++;
			}
			var sItem = "";
			foreach (string item in listBoxMB.Items)
			{
				if (pos == 0)
				{
					sItem = item;
					break;
				}
				pos--;
			}
			if (!string.IsNullOrEmpty(sItem))
			{
				var diskSpaceMB = int.Parse(sItem);
				return diskSpaceMB/1000;
			}
			return 0;
		}

		/// <summary>
		/// Treats the thumbnail, image, raw and special count lists as row-parallel to lstPathes. A
		/// listed path is empty only if all four counts read "0" after trimming. A path that is not
		/// listed is reported as empty.
		/// </summary>
		private bool IsPathEmpty(string selectedPath)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (lstPathes.Items.Contains(selectedPath))
				{
					int index = 0;
					foreach (string imagepath in lstPathes.Items)
					{
						if (selectedPath == imagepath)
						{
							break;
						}
						index++;
					}
					if (((string) listBoxThumbs.Items[index]).Trim() != "0")
					{
						return false;
					}
					if (((string) listBoxBilder.Items[index]).Trim() != "0")
					{
						return false;
					}
					if (((string) listBoxRaw.Items[index]).Trim() != "0")
					{
						return false;
					}
					if (((string) listBoxSpezial.Items[index]).Trim() != "0")
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Removes the selected image directory. An empty path is removed at once. Otherwise the
		/// user chooses: Cancel aborts, No removes the path without moving its objects, and Yes
		/// leads to the distribution check. Only the empty and No branches store the list
		/// immediately. The Yes branch marks the entry and leaves the work to DoOptimize.
		/// </summary>
		private void BtnDeletePathClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var selectedPathItemToDelete = (string) lstPathes.SelectedItem;

				if (IsPathEmpty(selectedPathItemToDelete))
				{
					// Just remove this empty path
					using (Suspender.ShowSandTimerAndSuspend(this))
					{
						Logger.Info("Leeres Bildverzeichnis " +
									selectedPathItemToDelete + " wird entfernt.");

						lstPathes.Items.Remove(selectedPathItemToDelete);
						// Both direct-removal branches also drop the path from
						// _lstDeletedDbDirectories.
						_lstDeletedDbDirectories.Remove(selectedPathItemToDelete);
						StoreDbDirectories();
						RefreshFolderView();
						return;
					}
				}

				var result = XMessageBox.Show(
					"Sollen die in dem Verzeichnis enthaltenen Dateien auf die übrigen Verzeichnisse verteilt werden ?",
					"Bildverzeichnis entfernen", MessageBoxButtons.YesNoCancel,
					MessageBoxIcon.Question);
				if (result == DialogResult.Cancel)
				{
					return;
				}
				if (result == DialogResult.No)
				{
					using (Suspender.ShowSandTimerAndSuspend(this))
					{
						Logger.Info("Bildverzeichnis " + selectedPathItemToDelete +
									" wird entfernt ohne die Objekte zu verteilen.");
						lstPathes.Items.Remove(selectedPathItemToDelete);
						_lstDeletedDbDirectories.Remove(selectedPathItemToDelete);
						StoreDbDirectories();
						RefreshFolderView();
						return;
					}
				}

				// check if count covers this one path can be removed
				int anzahlPfade = lstPathes.Items.Count;
				// MaxCountObjectsNtfs is used only when all file systems are NTFS, otherwise
				// 30000. Example: 90000 objects over 3 paths gives 90000 / 2 = 45000, which is
				// compared with maxAnzahl. The Count > 1 test below runs first, so the divisor
				// anzahlPfade - 1 is never zero.
				long maxAnzahl = _allFilesystemsAreNtfs ? MaxCountObjectsNtfs : 30000;
				// Distribution is only offered for an unmarked path when at least one other path
				// remains and the average per remaining path stays below the file-system limit. A path
				// already carrying the to-delete marker never reaches this branch.
				if (selectedPathItemToDelete != null
					&& !selectedPathItemToDelete.StartsWith(ToDeleteMarker)
					&& lstPathes.Items.Count > 1
					&& _anzahlObjekte/(anzahlPfade - 1) < maxAnzahl)
				{
					// Distribution is refused when the free total is not larger than the selected
					// path's content. For example, 40 GB free against 50 GB on the path shows the
					// "define a new directory" message.
					int totalFreeSpace = GetGigaByteFreeOnDbPathes();
					int capacityOnSelectedPath =
						GetGigaByteOnSelectedPath(selectedPathItemToDelete);

					if (totalFreeSpace <= capacityOnSelectedPath)
					{
						XMessageBox.Show(
							"Die Kapazität der verbleibenden Datenbankverzeichnisse reicht nicht aus, um die Objekte in dem ausgewählten Verzeichnis zu verteilen. Bitte definieren Sie zunächst ein neues Verzeichnis und versuchen es anschließend erneut.",
							"Bitte neues Verzeichnis definieren.", MessageBoxButtons.OK,
							MessageBoxIcon.Asterisk, false);
					}
					else
					{
						var take = XMessageBox.Show(
							"Möchten Sie das ausgewählte Bildverzeichnis entfernen ?"
							+ Environment.NewLine + "Verzeichnis: "
							+ selectedPathItemToDelete + Environment.NewLine +
							Resources.
							Die_dort_abgelegten_Bilder_werden_dann_auf_die_übrigen_Bildverzeichnisse_aufgeteilt,
							Resources.
							DlgMain_BtnDeletePathClick_Bildverzeichnis_entfernen,
							MessageBoxButtons.YesNo, MessageBoxIcon.Question);
						if (take == DialogResult.Yes)
						{
							Logger.Info("Bildverzeichnis " + selectedPathItemToDelete +
										" wird entfernt");

							// The list entry is replaced in place by its "--> "-prefixed form.
							// _lstDeletedDbDirectories receives the unmarked path, and DoOptimize
							// then carries out the redistribution.
							var selectedMarkedItem = "--> " +
													 selectedPathItemToDelete;
							lstPathes.Items[
								lstPathes.Items.IndexOf(selectedPathItemToDelete)] =
								selectedMarkedItem;
							_lstDeletedDbDirectories.Add(selectedPathItemToDelete);
							DoOptimize();
							_dbDirectoriesChanged = true;
						}
					}
				}
				else if ((_anzahlObjekte/anzahlPfade) - 1 > MaxCountObjects)
				{
					XMessageBox.Show(
						"Es muss ein neues Verzeichnis definiert werden, da die aktuell vorhandenen Objekte nicht auf die bestehenden Verzeichnisse verteilt werden können.",
						"Bitte neues Verzeichnis definieren.", MessageBoxButtons.OK,
						MessageBoxIcon.Asterisk, false);
				}
			}
		}

		#endregion

		#region Optimierung

		/// <summary>
		/// Chooses the next tab in a fixed order: path correction if files sit in wrong folders,
		/// otherwise optimisation if duplicates exist, otherwise administration.
		/// </summary>
		private void BtnGotoOptimierungClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (_lstFilesInWrongFolder.Count > 0)
				{
					tabAnalysis.SelectedTab = tabPageKorrekturPfad;
				}
				else
				{
					tabAnalysis.SelectedTab = _mapPathDoppelte.Count > 0
												  ? tabPageOptimierung
												  : tabPageAdministration;
				}
			}
		}

		/// <summary>
		/// Loads all paths of the selected image number into the duplicate checklist, split at '#',
		/// and selects the first one.
		/// </summary>
		private void LstDoppelteSelectedIndexChanged(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (_lstDoppelte.SelectedItem == null) return;
				var filename = _lstDoppelte.SelectedItem.ToString();
				string pathlist = _mapPathDoppelte[filename];
				string[] pathNames = pathlist.Split(new[] {'#'});
				chkDuplikate.Items.Clear();
				foreach (string curFilename in pathNames)
				{
					chkDuplikate.Items.Add(curFilename);
				}
				if (chkDuplikate.Items.Count > 0)
				{
					chkDuplikate.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Drops one path from its duplicate group. The key is the file name without extension, so
		/// "C:\a\1234.jpg" looks up "1234". With "p1#p2#p3", removing p2 stores "p1#p3". With
		/// "p1#p2", removing p1 leaves one copy, so the key is deleted and _lstDoppelte is rebuilt
		/// without it. If datei is not in the group and two or more paths remain, the same string
		/// is stored back.
		/// </summary>
		private void RemoveDoppelteDatei(string datei)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (!string.IsNullOrEmpty(datei))
				{
					string imgNrDateiName = Path.GetFileNameWithoutExtension(datei);
					if (!string.IsNullOrEmpty(imgNrDateiName)
					   && _mapPathDoppelte.ContainsKey(imgNrDateiName))
					{
						string pathlist = _mapPathDoppelte[imgNrDateiName];
						string[] pathNames = pathlist.Split(new[] {'#'});
						var copyOfPathlist = new List<string>();
						foreach (string currentPath in pathNames)
						{
							if (currentPath != datei)
							{
								copyOfPathlist.Add(currentPath);
							}
						}
						if (copyOfPathlist.Count > 1)
						{
							var restPathList = "";
							foreach (string currentPath in copyOfPathlist)
							{
								if (string.IsNullOrEmpty(restPathList))
								{
									restPathList = currentPath;
								}
								else
								{
									restPathList = restPathList + "#" + currentPath;
								}
							}
							_mapPathDoppelte[imgNrDateiName] = restPathList;
						}
						else
						{
							_mapPathDoppelte.Remove(imgNrDateiName);
							var newLstDoppelte = new List<string>();
							foreach (var currentDoppelte in _lstDoppelte.Items)
							{
								if ((string) currentDoppelte != imgNrDateiName)
								{
									newLstDoppelte.Add((string) currentDoppelte);
								}
							}
							// The list is cleared and refilled, and then the first remaining group
							// is selected. When no group is left, the checklist is emptied
							// instead, since no selection would refill it.
							_lstDoppelte.Items.Clear();
							foreach (var currentDoppelte in newLstDoppelte)
							{
								_lstDoppelte.Items.Add(currentDoppelte);
							}
							if (_lstDoppelte.Items.Count > 0)
							{
								_lstDoppelte.SelectedIndex = 0;
							}
							else
							{
								chkDuplikate.Items.Clear();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fills the two info boxes for an existing file. The database box is set only when
		/// GetImgAttr returns 0, and only seven of the many returned fields are shown through
		/// CvtAusgabe. On any other result, the previous text stays. The file box always shows
		/// size, creation, last access and last write time. A null or missing path leaves both
		/// boxes unchanged.
		/// </summary>
		private void ShowSelectedImageDescription(String path)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (path != null && File.Exists(path))
				{
					string strIiptcData = "";
					string strKategorie = "";
					string strOrte = "";
					string strPersonen = "";
					string strBilddatum = "";
					string strBeschreibung = "";
					string strDateOriginal = "";
					string strContributor = "";
					string strSource = "";
					string strCopyRight = "";
					string strEinfuegedatum = "";
					int iRatingUser = 0;
					int iRatingCount = 0;
					string strCaption = "";
					string strCropArea = "";
					string strGeoOrt = "";
					string strGeoState = "";
					string strGeoCountry = "";
					string strGeoCity = "";
					string strGeoRegion = "";
					string strGeoTitle = "";
					string strTraffic = "";
					string strObjectDate = "";
					string strLatitude = "";
					string strLongitude = "";
					string strHierarchy = "";
					string strTagField = "";
					string strIptcDataUser = "";
					string strAltText = "";
					string strIsPrivate = "";
					string strZusatz1 = "";
					string strZusatz2 = "";
					string strZusatz3 = "";
					string strZusatz4 = "";
					string strZusatz5 = "";
					string strZusatz6 = "";
					string strZusatz7 = "";
					int imageWidth = 0;
					int imageHeight = 0;
					long fileSize = 0;
					int imgFlags = 0;
					int physWidth = 0;
					int physHeight = 0;
					int physPixXdpi = 0;
					int physPixYDpi = 0;
					long dateTimeDigitized = 0;
					long dateTimeOriginal = 0;
					long dateChanged = 0;
					long dateInserted = 0;

					if (MiveniaAccessLayer.GetImgAttr(path, ref strIiptcData,
													 ref strKategorie, ref strOrte,
													 ref strPersonen, ref strBilddatum,
													 ref strBeschreibung,
													 ref strDateOriginal,
													 ref strContributor, ref strSource,
													 ref strCopyRight, ref strEinfuegedatum,
													 ref iRatingUser, ref iRatingCount,
													 ref strCaption, ref strCropArea,
													 ref strGeoOrt, ref strGeoState,
													 ref strGeoCountry, ref strGeoCity,
													 ref strGeoRegion, ref strGeoTitle,
													 ref strTraffic, ref strObjectDate,
													 ref strLatitude, ref strLongitude,
													 ref strHierarchy, ref strTagField,
													 ref strIptcDataUser, ref strAltText,
													 ref strIsPrivate, ref strZusatz1,
													 ref strZusatz2, ref strZusatz3,
													 ref strZusatz4, ref strZusatz5,
													 ref strZusatz6, ref strZusatz7,
													 ref imageWidth,
													 ref imageHeight, ref fileSize,
													 ref imgFlags, ref physWidth,
													 ref physHeight, ref physPixXdpi,
													 ref physPixYDpi,
													 ref dateTimeDigitized,
													 ref dateTimeOriginal,
													 ref dateChanged,
													 ref dateInserted) == 0)
					{
						txtDatenbankInfos.Text = CvtAusgabe("Schlagworte", strIiptcData)
												 + CvtAusgabe("Kategorien", strKategorie)
												 + CvtAusgabe("Orte", strOrte)
												 + CvtAusgabe("Personen", strPersonen)
												 + CvtAusgabe("Beschreibung",
															  strBeschreibung)
												 +
												 CvtAusgabe("Einfügedatum",
															strEinfuegedatum)
												 +
												 CvtAusgabe("Bilddatum",
															strBilddatum);
					}

					var fileInfo = new FileInfo(path);
					txtDateiInfos.Text = Resources.
										 DlgMain_ShowSelectedImageDescription_Dateigröße__
										 + fileInfo.Length + Environment.NewLine +
										 Resources.
										 DlgMain_ShowSelectedImageDescription_Erstellungsdatum__
										 + fileInfo.CreationTime + Environment.NewLine +
										 Resources.
										 DlgMain_ShowSelectedImageDescription_letzter_Zugriff__
										 + fileInfo.LastAccessTime + Environment.NewLine +
										 Resources.
										 DlgMain_ShowSelectedImageDescription_letzte_Änderung__
										 + fileInfo.LastWriteTime;
				}
			}
		}

		/// <summary>
		/// Clears the duplicate preview when previews are off, the name is empty or the file is
		/// missing. Otherwise it decodes the file. The description is refreshed in every case, even
		/// when the preview is off.
		/// </summary>
		private void ShowSelectedDoppeltesImage(String filename)
		{
			using (LogManager.GetTracer(Logger))
			{
				if (!_showVorschauDoppelte || string.IsNullOrEmpty(filename)
				   || !File.Exists(filename))
				{
					_imageDoppelt.Image = null;
				}
				else
				{
					using (Suspender.ShowSandTimerAndSuspend(this))
					{
						try
						{
							using (var file = new FileStream(filename, FileMode.Open,
														 FileAccess.Read))
							{
								ImageDecoder decoder;
								// Divert not jpeg- files to RawDecoder
								try
								{
									// Detection failures of any kind fall back to RawDecoder
									// instead of aborting the preview.
									decoder = RegisteredDecoders.GetDecoder(file);
								}
								catch
								{
									decoder = new RawDecoder();
								}
								// GetDecoder may have read from the stream while detecting the
								// format, so the position is reset before decoding.
								file.Position = 0;
								try
								{
									_imageDoppelt.Image = decoder.Read(file, null);
									file.Close();
									file.Dispose();
								}
								catch (Exception)
								{
									// A decoding error only clears the preview. Errors opening the
									// file are caught by the outer handler and logged as warnings.
									_imageDoppelt.Image = null;
								}
							}
						}
						catch (Exception ex)
						{
							Logger.Warn("Problem beim Zugriff auf die Datei " + filename +
										" :" + ex.Message);
						}
					}
				}
				ShowSelectedImageDescription(filename);
			}
		}

		/// <summary>
		/// Preview for the surplus list. _currentSelectedUeberfluessige is set before decoding, so
		/// selecting the same path again does not decode the file again. Unlike the duplicate
		/// preview, this does not show a description.
		/// </summary>
		private void ShowSelectedUeberfluessigesImage(String s)
		{
			if (!_showVorschauUeberfluessige || string.IsNullOrEmpty(s) || !File.Exists(s))
			{
				_image.Image = null;
			}
			else
			{
				if (s != _currentSelectedUeberfluessige)
				{
					_currentSelectedUeberfluessige = s;
					try
					{
						using (Suspender.ShowSandTimerAndSuspend(this))
						{
							using (var file = new FileStream(s, FileMode.Open,
															 FileAccess.Read))
							{
								ImageDecoder decoder;
								// Divert not jpeg- files to RawDecoder
								try
								{
									decoder = RegisteredDecoders.GetDecoder(file);
								}
								catch
								{
									decoder = new RawDecoder();
								}
								file.Position = 0;
								try
								{
									_image.Image = decoder.Read(file, null);
									file.Close();
									file.Dispose();
								}
								catch (Exception)
								{
									_image.Image = null;
								}
							}
						}
					}
					catch (Exception ex)
					{
						Logger.Warn("Problem beim Zugriff auf die Datei " + s + " :" +
									ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Loads the preview only when the selection moves to a different path. The operation
		/// buttons follow whether any duplicate entry is checked, and this is evaluated on each
		/// selection change.
		/// </summary>
		private void ChkDuplikate1SelectedIndexChanged(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				var datei = (string) chkDuplikate.SelectedItem;
				if (!string.IsNullOrEmpty(datei))
				{
					if (_currentSelectedDuplikat != datei)
					{
						_currentSelectedDuplikat = datei;
						ShowSelectedDoppeltesImage(datei);
					}
					EnableOperationAufDoppelten(chkDuplikate.CheckedItems.Count > 0);
				}
			}
		}

		private void ButtonWeiterZurAdministrationClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				tabAnalysis.SelectedTab = tabPageAdministration;
			}
		}

		/// <summary>
		/// Fills the checklist with every path of every group, in the order of _lstDoppelte,
		/// instead of just the selected group's paths.
		/// </summary>
		private void BtnShowAllDuplicatesClick(object sender, EventArgs e)
		{
			using (LogManager.GetTracer(Logger))
			{
				chkDuplikate.Items.Clear();
				foreach (var doppeltevielleicht in _lstDoppelte.Items)
				{
					string datei = _mapPathDoppelte[(String) doppeltevielleicht];
					string[] pathNames = datei.Split(new[] {'#'});
					foreach (string curFilename in pathNames)
					{
						chkDuplikate.Items.Add(curFilename);
					}
				}
			}
		}

		#endregion
	}
}
