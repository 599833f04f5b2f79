/*
 * Answers drive and file questions for chosen data paths: which ready drive a path lies on, that
 * drive's format and free space, and combined figures over several paths. It also moves and copies
 * files, deletes directory trees and finds unused target names. Every drive lookup walks
 * DriveInfo.GetDrives and takes the first ready drive whose Name is a case-insensitive prefix of
 * the given path. GetSummeFree builds on GetDriveName and GetTotalFreeSpace, and MoveFile uses
 * GetFileSize to decide what happens to an existing target. The only shared state is the static
 * logger, and each method that opens a tracer scope does so around its whole body.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using com.mivenia.framework.common.logging;

namespace com.mivenia.administration.dbcheck.dialogs
{
    public class DiskInspector
    {
        /// <summary>
        /// Used only to pick the divisor that GetTotalFreeSpace applies to the byte count.
        /// </summary>
        public enum DataUnit
        {
            Bytes,
            MegaBytes,
            GigaBytes
        }
        /// <summary>
        /// Decimal units, not powers of 1024, applied by integer division: 1,500,000,000 bytes
        /// gives 1500 MB or 1 GB. GigaByteDivisor is 1,000,000,000, which still fits in an int.
        /// </summary>
        public const int MegaByteDivisor = 1000 * 1000;
        public const int GigaByteDivisor = MegaByteDivisor * 1000;

        private static readonly ILog Logger = LogManager.GetLogger(typeof(DiskInspector));

        /// <summary>Anzahl der max. Dateien bei FAT32</summary>
        public const int AnzahlDateienFat32 = 65534;
        /// <summary>Anzahl der max. Dateien bei NTFS</summary>
        public const long AnzahlDateienNtfs = 4294967295;


        /// <summary>
        /// Returns the driveformat of the drive the given folder is located
        /// </summary>
        public static string GetDriveFormat(string driveName)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Stays "???" when no ready drive's Name is a prefix of driveName.
                string format = "???";
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    // Drives that are not ready are skipped before their Name is compared. The
                    // first match in GetDrives order wins, and "c:\data" matches the drive "C:\"
                    // because case is ignored.
                    if (drive.IsReady && driveName.StartsWith(drive.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        format = drive.DriveFormat;
                        Logger.Info("Driveformat of " + driveName + " : " + format);
                        break;
                    }
                }

                return format;
            }
        }

        /// <summary>
        /// Returns the totoal free space in the given folder - or -1 if something goes wrong
        /// </summary>
        public static long GetTotalFreeSpace(string driveName, DataUnit unit)
        {
            long free;
            using (LogManager.GetTracer(Logger))
            {
                // Null or empty input returns -1 without enumerating drives.
                if (String.IsNullOrEmpty(driveName))
                {
                    return -1;
                }

                try
                {
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                    {
                        if (drive.IsReady && driveName.StartsWith(drive.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            // TotalFreeSpace is the drive's whole free space and does not reflect
                            // per-user quotas.
                            free = drive.TotalFreeSpace;
                            Logger.Info("Free Space in Foler " + driveName + " : " + free);
                            // Division truncates, so 999,999 free bytes report as 0 MB.
                            switch (unit)
                            {
                                case DataUnit.Bytes:
                                    return free;
                                case DataUnit.MegaBytes:
                                    return free / MegaByteDivisor;
                                case DataUnit.GigaBytes:
                                    return free / GigaByteDivisor;
                            }
                            // Reached only for a unit outside the three cases, and that unit ends
                            // in the -1 below.
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors from enumerating drives or reading their properties are logged and
                    // not rethrown. The caller then gets -1, the same value it gets for an
                    // unmatched path.
                    Logger.Warn("Problem beim Ermitteln des freien Speicherplatzes des Verzeichnisses " + driveName + " :" + e.Message);
                }
                return -1;
            }
        }

        /// <summary>
        /// Ermittelt den Laufwerksbuchstaben des Laufwerkes, wo der pfad drauf liegt
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetDriveName(string path)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Returned when no ready drive matches the path.
                string driveLetter = "";
                foreach (DriveInfo drive in DriveInfo.GetDrives())
                {
                    if (drive.IsReady && path.StartsWith(drive.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        driveLetter = drive.Name;
                        Logger.Info("Drivename of " + path + " : " + driveLetter);
                        break;
                    }
                }

                return driveLetter;
            }
        }

        /// <summary>
        /// Ermittelt die Summe des freien Speckerplatzes auf allen Laufwerkens, wo die Pfade drauf liegen
        /// </summary>
        /// <param name="lstPathes">die Liste der Pfade, wo die Daten drauf abgelegt werden sollen</param>
        /// <returns></returns>
        public static String GetSummeFree(string[] lstPathes)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Serves as a set of drive names. Only the keys are used, and the stored value is
                // never read.
                var dictMounts = new Dictionary<string, bool>();
                int summeFreeSpace = 0;
                foreach (string pathCurr in lstPathes)
                {
                    string driveLetter = GetDriveName(pathCurr);
                    // Counts only the first path on each drive. For C:\a, C:\b and D:\x, the drive
                    // C: is added once and D: once.
                    if (!dictMounts.ContainsKey(driveLetter))
                    {
                        dictMounts[driveLetter] = true;
                        // Each drive contributes its free space in whole decimal gigabytes,
                        // truncated before summing. Two drives with 1.9 GB free each therefore sum
                        // to 2, not 3.
                        summeFreeSpace += (int)GetTotalFreeSpace(pathCurr, DataUnit.GigaBytes);
                    }

                }
                return summeFreeSpace.ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Prüft die für die Datenbank gewählten Pfade nach dem Dateisystem, welches dort ist
        /// Falls verschiedene Dateisysteme gewählt wurden, wird "gemischt" zurückgegeben, ansonsten das konkrete Dateisystem
        /// </summary>
        /// <param name="lstFormat"></param>
        /// <returns></returns>
        public static string GetSummeFormat(string[] lstFormat)
        {
            using (LogManager.GetTracer(Logger))
            {
                // The first non-empty entry becomes the reference. Later entries are compared with
                // it, ignoring case: ["NTFS","ntfs"] gives "NTFS", ["NTFS","FAT32"] gives
                // "gemischt", and an empty array gives "".
                string format = "";
                foreach (string fileSystem in lstFormat)
                {
                    if (String.IsNullOrEmpty(format))
                    {
                        format = fileSystem;
                    }
                    else
                    {
                        // An empty entry found after the reference has been set also counts as a
                        // different format.
                        if (!fileSystem.Equals(format, StringComparison.OrdinalIgnoreCase))
                        {
                            format = "gemischt";
                            break;
                        }
                    }
                }
                return format;
            }
        }


        /// <summary>
        /// An existing target with the same size as the source is deleted. A target with a
        /// different size is renamed out of the way and marked read-only. In both cases the moved
        /// file ends up read-only.
        /// </summary>
        public static void MoveFile(String source, String destination)
        {
            try
            {
                // auf selben Drive verschieben - oder auf anderen Drive kopieren und Alte Datei löschen
                string root = Path.GetPathRoot(source);
                string rootNeu = Path.GetPathRoot(destination);

                if (File.Exists(destination))
                {
                    // Clears a read-only flag so the following Delete or Move on the existing
                    // target does not fail.
                    File.SetAttributes(destination, FileAttributes.Normal);
                    // Only the size is compared; GetFileSize returns 0 for a missing file.
                    if (GetFileSize(destination) == GetFileSize(source))
                    {
                        Logger.Info("Zieldatei existiert bereits, wird gelöscht: " + destination);
                        File.Delete(destination);
                    }
                    else
                    {
                        // Finds the first free counter. If report.dat and report_1.dat already
                        // exist, the old report.dat becomes report_2.dat.
                        int cnt = 0;
                        string neuerName;
                        String directory = Path.GetDirectoryName(destination);
                        do
                        {
                            cnt++;
                            neuerName = directory + "\\" + Path.GetFileNameWithoutExtension(destination) + "_" + cnt + Path.GetExtension(destination);

                        } while (File.Exists(neuerName));
                        File.Move(destination, neuerName);
                        File.SetAttributes(neuerName, FileAttributes.ReadOnly);
                    }
                }

                //falls Zielverzeichnis noch nicht vorhanden, erstellen
                CheckDestinationPath(destination);

                // == compares the roots with case sensitivity, so "c:\" and "C:\" take the
                // copy-and-delete branch.
                if (root == rootNeu)
                {
                    Logger.Info("Verschiebe: " + source + " -> " + destination);
                    // The source's attributes are reset first so a read-only source can still be
                    // moved.
                    File.SetAttributes(source, FileAttributes.Normal);
                    File.Move(source, destination);
                    File.SetAttributes(destination, FileAttributes.ReadOnly);
                }
                else
                {
                    Logger.Info("Kopiere, lösche: " + source + " -> " + destination);
                    // Normal attributes let the later File.Delete remove a source that was
                    // read-only.
                    File.SetAttributes(source, FileAttributes.Normal);
                    // File.Copy without an overwrite flag throws if the target exists. The block
                    // above has already deleted or renamed any existing target, so the copy does
                    // not meet one here.
                    File.Copy(source, destination);
                    File.SetAttributes(destination, FileAttributes.ReadOnly);
                    File.Delete(source);
                }
            }
            catch (Exception e)
            {
                Logger.Error("Problem beim Verschieben von " + source + " nach " + destination + ":" + e.Message);
                // Rethrows the original exception after logging, so callers still see the failure.
                throw;
            }
        }
        /// <summary>
        /// An existing target is left untouched: the method logs a warning and returns without an
        /// error. Otherwise the source's attributes are saved, cleared for the copy and restored
        /// afterwards. The copy itself is marked read-only.
        /// </summary>
        public static void CopyFile(String source, String destination)
        {
            try
            {
                // falls schon existiert, nicht kopieren
                if (File.Exists(destination))
                {
                    Logger.Warn("Zieldatei existiert bereits, wird nicht kopiert: " + destination);
                    return;
                }

                //falls Zielverzeichnis noch nicht vorhanden, erstellen
                CheckDestinationPath(destination);

                Logger.Info("Kopiere: " + source + " -> " + destination);
                FileAttributes fileAttributes = File.GetAttributes(source);
                File.SetAttributes(source, FileAttributes.Normal);
                File.Copy(source, destination);
                File.SetAttributes(destination, FileAttributes.ReadOnly);
                File.SetAttributes(source, fileAttributes);
            }
            catch (Exception e)
            {
                Logger.Error("Problem beim Kopieren von " + source + " nach " + destination + ":" + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Takes a file path and makes sure its parent directory exists. Directory.CreateDirectory
        /// also creates any missing intermediate directories.
        /// </summary>
        private static void CheckDestinationPath(String pathToCheck)
        {
            String dir;
            using (LogManager.GetTracer(Logger))
            {
                try
                {
                    dir = Path.GetDirectoryName(pathToCheck);

                    if (Directory.Exists(dir))
                    {
                        return;
                    }

                    Directory.CreateDirectory(dir);
                }
                catch (Exception e)
                {
                    Logger.Error("Problem beim Prüfen / Erstellen des Zielpfades " + pathToCheck + ":" + e.Message);
                    throw;
                }
            }
        }

        /// <summary>
        /// löscht das übergebene Verzeichnis rekursiv
        /// </summary>
        /// <param name="dirInfo"></param>
        public static void DeleteDirectoryRecursively(DirectoryInfo dirInfo)
        {
            using (LogManager.GetTracer(Logger))
            {
                //erst Unterverzeichnise löschen
                foreach (DirectoryInfo dirCurr in dirInfo.GetDirectories())
                {
                    // Subdirectories are emptied and removed first, so the non-recursive
                    // dirInfo.Delete below finds an empty directory.
                    DeleteDirectoryRecursively(dirCurr);
                }

                foreach (FileInfo file in dirInfo.GetFiles())
                {
                    // Clears a read-only flag that would otherwise make Delete fail. The
                    // attributes of directories themselves are not changed.
                    file.Attributes = FileAttributes.Normal;
                    file.Delete();
                }

                Logger.Info("Lösche " + dirInfo.FullName);
                dirInfo.Delete();
            }
        }

        /// <summary>
        /// The counter goes before the extension, as in MoveFile: "a.jpg" becomes "a_1.jpg", then
        /// "a_2.jpg", until the name is free.
        /// </summary>
        public static string GetNewFileName(string newPath, string zuloeschendeDatei)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Only the file name of zuloeschendeDatei is used, and it is joined to newPath
                // with a backslash.
                string zieldatei = newPath + "\\" + Path.GetFileName(zuloeschendeDatei);
                if (File.Exists(zieldatei))
                {
                    using (LogManager.GetTracer(Logger))
                    {
                        // alle "_x" suchen um den Wert von x zu ermitteln
                        int i = 0;
                        do
                        {
                            i++;
                            zieldatei = newPath + "\\" + Path.GetFileNameWithoutExtension(zuloeschendeDatei) + "_" + i + Path.GetExtension(zuloeschendeDatei);

                        } while (File.Exists(zieldatei));
                    }
                }

                return zieldatei;
            }
        }
        /// <summary>
        /// Unlike GetNewFileName, the counter is appended after the whole name, dots included:
        /// "logs.old" becomes "logs.old_1", then "logs.old_2".
        /// </summary>
        public static string GetNewDirectoryName(string newPath, string zuloeschendeDatei)
        {
            using (LogManager.GetTracer(Logger))
            {
                string zieldatei = newPath + "\\" + Path.GetFileName(zuloeschendeDatei);
                if (Directory.Exists(zieldatei))
                {
                    using (LogManager.GetTracer(Logger))
                    {
                        // alle "_x" suchen um den Wert von x zu ermitteln
                        int i = 0;
                        do
                        {
                            i++;
                            zieldatei = newPath + "\\" + Path.GetFileName(zuloeschendeDatei) + "_" + i;

                        } while (Directory.Exists(zieldatei));
                    }
                }

                return zieldatei;
            }
        }

        /// <summary>
        /// Strips every extension, not just the last one: "archive.tar.gz" gives "archive.tar" and
        /// then "archive". A name like ".profile" yields an empty string, and null input yields
        /// null.
        /// </summary>
        public static string GetFileNameWithoutExtension(string fileName)
        {
            string fileNameWithoutEx = Path.GetFileNameWithoutExtension(fileName);
            if (!String.IsNullOrEmpty(fileNameWithoutEx))
            {
                while (!String.IsNullOrEmpty(fileNameWithoutEx) && fileNameWithoutEx.Contains("."))
                {
                    fileNameWithoutEx = Path.GetFileNameWithoutExtension(fileNameWithoutEx);
                }
            }

            return fileNameWithoutEx;
        }

        public static string GetSafeFileName(String path)
        {
            using (LogManager.GetTracer(Logger))
            {
                string safeFilePath = Path.GetFileName(path);
                // Path.GetFileName returns null only for a null path, so only null reaches the
                // exception. A path ending in a separator returns an empty string.
                if (safeFilePath != null)
                {
                    return safeFilePath;
                }

                Logger.Error("Problem getting filename from pathSource: " + path);
                throw new Exception("Problem getting filename from pathSource: " + path);
            }
        }

        /// <summary>
        /// Liefert die Dateigröße in Byte für einen angegebenen Pfad zurück
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static long GetFileSize(string path)
        {
            // A null, empty or missing path gives 0, the same as an empty file.
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                FileInfo f = new FileInfo(path);
                return f.Length;
            }

            return 0;
        }

        /// <summary>
        /// Liefert die Dateigröße in Byte für einen angegebenen Pfad zurück
        /// !!!! Aber NUR das source-Laufwerk muss vorhanden sein!!!!
        /// </summary>
        /// <param name="source"></param>
        /// <param name="destination"></param>
        /// <returns></returns>
        public static long GetFileSizeForMove(string source, string destination)
        {
            string root = Path.GetPathRoot(source);
            string rootNeu = Path.GetPathRoot(destination);

            // A null root, as for a null source path, skips the comparison and gives 0.
            if (root != null && root.Equals(rootNeu, StringComparison.OrdinalIgnoreCase))
            {
                // Verschieben auf selben Drive
                return GetFileSize(source);
            }

            // Kopie auf anderen Drive - Alte Datei wird gelöscht
            return 0;
        }
    }
}
