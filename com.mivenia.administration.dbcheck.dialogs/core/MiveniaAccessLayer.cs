using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using MySqlConnector;

namespace com.mivenia.administration.core
{
    /// <summary>
    /// The kind of a stored object: a picture, or a RAW or special file that a picture stands for.
    /// </summary>
    public enum SavedObjectType
    {
        Bild,
        Raw,
        Special
    }

    /// <summary>
    /// The picture database as the database check reads it: the registered files as cursors, the
    /// extra files of RAW files, the attributes of a picture, the marked objects and the picture
    /// folders. A cursor call gives the entry at pos and, in rest, the number of entries from pos on
    /// (0 at the end); err is 0, or 1 when the database failed. Position 0 reads the list anew.
    /// </summary>
    public static class MiveniaAccessLayer
    {
        private static readonly Dictionary<string, List<string>> s_cursors = new Dictionary<string, List<string>>();

        private static MySqlConnection Verbinden()
        {
            var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["mivenia"].ConnectionString);
            connection.Open();
            return connection;
        }

        private static MySqlCommand Befehl(MySqlConnection connection, string sql, object wert)
        {
            var command = new MySqlCommand(sql, connection);
            command.Parameters.AddWithValue("@wert", wert);
            return command;
        }

        private static List<string> Lese(string sql, object wert = null)
        {
            var list = new List<string>();
            using (MySqlConnection connection = Verbinden())
            using (MySqlCommand command = Befehl(connection, sql, wert))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read()) list.Add(reader.IsDBNull(0) ? "" : reader.GetString(0));
            }
            return list;
        }

        private static void Cursor(string sql, int pos, ref int err, ref int rest, ref string name)
        {
            try
            {
                List<string> list;
                lock (s_cursors)
                {
                    if (pos == 0 || !s_cursors.TryGetValue(sql, out list)) s_cursors[sql] = list = Lese(sql);
                }
                err = 0;
                rest = Math.Max(list.Count - pos, 0);
                if (rest > 0) name = list[pos];
            }
            catch (MySqlException)
            {
                err = 1;
                rest = 0;
            }
        }

        public static void SelectAllImages(int pos, ref int err, ref int rest, ref string name)
        {
            Cursor("SELECT pfad FROM bild ORDER BY id", pos, ref err, ref rest, ref name);
        }

        public static void SelectAllRawImages(int pos, ref int err, ref int rest, ref string name)
        {
            Cursor("SELECT datei FROM bild WHERE art = 1 ORDER BY id", pos, ref err, ref rest, ref name);
        }

        public static void SelectAllSpcImages(int pos, ref int err, ref int rest, ref string name)
        {
            Cursor("SELECT datei FROM bild WHERE art = 2 ORDER BY id", pos, ref err, ref rest, ref name);
        }

        /// <summary>
        /// The pictures that the logged-in user marked, by their file names.
        /// </summary>
        public static void SelectMarked(int runNo, ref int err, ref int count, ref string guid)
        {
            Cursor("SELECT b.pfad FROM markierung m JOIN bild b ON b.id = m.idbild JOIN user u ON u.id = m.iduser WHERE u.login = u.user ORDER BY b.id",
                   runNo, ref err, ref count, ref guid);
        }

        /// <summary>
        /// The extra files of a RAW file (given by name or path): the sidecar and, when nImages is
        /// more than 1, the converted picture. False when it has none. They lie beside the RAW
        /// file, which may have moved since they were stored: a RAW file given by name is looked
        /// for in the raw folders of the picture folders.
        /// </summary>
        public static bool GetZusatzdateien(string rawFile, ref int nImages, ref string sidecarPath, ref string extraImagePath)
        {
            List<string> dateien = Lese("SELECT z.pfad FROM zusatzdatei z JOIN bild b ON b.id = z.idbild WHERE b.datei = @wert ORDER BY z.id", Path.GetFileName(rawFile));
            string raw = Path.IsPathRooted(rawFile) ? rawFile : GetBildverzeichnisse().Select(v => Path.Combine(v, "raw", rawFile)).FirstOrDefault(File.Exists);
            if (raw != null) dateien = dateien.Select(d => Path.Combine(Path.GetDirectoryName(raw), Path.GetFileName(d))).ToList();
            nImages = dateien.Count;
            if (dateien.Count == 0) return false;
            sidecarPath = dateien[0];
            if (dateien.Count > 1) extraImagePath = dateien[1];
            return true;
        }

        /// <summary>
        /// The keywords, categories, places, people, picture date, caption and insert date of the
        /// picture that a file name or path stands for (B&lt;id&gt;, its thumbnail tB&lt;id&gt;, its RAW
        /// or special file); the other values stay as they are. Gives the number of errors: 0 when
        /// the picture is registered.
        /// </summary>
        public static int GetImgAttr(string nameOrPath, ref string keywords, ref string categories, ref string locations, ref string people,
                                     ref string dateCreated, ref string caption, ref string titel, ref string objectName, ref string jobId,
                                     ref string instructions, ref string insertDate, ref int height, ref int width,
                                     ref string objectTypeReference, ref string objectAttributeReference, ref string formatName, ref string iptcByline, ref string iptcBylineTitle, ref string iptcEpisodeNumber, ref string iptcOriginalTransmissionReference, ref string iptcSeriesName,
                                     ref string iptcVideoDataAre, ref string iptcOriginatingProgram, ref string iptcVideoDataDfr, ref string iptcProgramVersion, ref string iptcVideoDataFid, ref string iptcVideoDataPid, ref string iptcVideoDataStp,
                                     ref string iptcScene, ref string iptcSubject, ref string iptcCopyrightNotice, ref string iptcSupplementalCategories, ref string iptcOriginalCopyrightNotice, ref string iptcSource, ref string copyright,
                                     ref string terms, ref string xmpCopyrightUrl, ref int dpi, ref int bpp, ref long fileSize,
                                     ref int sqmFlag, ref int alarm, ref int folderView, ref int folderItemView, ref int folderStatus, ref long creationDate, ref long modificationDate, ref long lastEdited, ref long flags)
        {
            return GetImgAttr(nameOrPath, ref keywords, ref categories, ref locations, ref people, ref dateCreated, ref caption, ref insertDate);
        }

        /// <summary>
        /// The same in the older form, with the insert date last.
        /// </summary>
        public static int GetImgAttr(string nameOrPath, ref string keywords, ref string categories, ref string locations, ref string people,
                                     ref string dateCreated, ref string caption, ref string langDesc, ref string crs1, ref string crs2, ref string crs3,
                                     ref string crs4, ref int bitsPerSample, ref int samplesPerPixel,
                                     ref string create, ref string stui, ref string exif1, ref string exif2, ref string exif3, ref string subDate, ref string revDate, ref string iptcDate,
                                     ref string iptcTime, ref string origDate, ref string origTime, ref string digDate, ref string digTime, ref string author, ref string pix,
                                     ref int width, ref int height, ref long size, ref int step, ref int access, ref int rating, ref int readOnly, ref int flag,
                                     ref long orig, ref long dig, ref long sub, ref string insertDate)
        {
            return GetImgAttr(nameOrPath, ref keywords, ref categories, ref locations, ref people, ref dateCreated, ref caption, ref insertDate);
        }

        private static int GetImgAttr(string nameOrPath, ref string keywords, ref string categories, ref string locations, ref string people,
                                      ref string dateCreated, ref string caption, ref string insertDate)
        {
            string key = Path.GetFileName(nameOrPath).Split('.')[0];
            if (key.StartsWith("t")) key = key.Substring(1);
            uint id;
            if (key.Length < 2 || !uint.TryParse(key.Substring(1), out id)) return 1;
            using (MySqlConnection connection = Verbinden())
            using (MySqlCommand command = Befehl(connection,
                "SELECT (SELECT GROUP_CONCAT(s.name SEPARATOR ', ') FROM bildschlagwort x JOIN schlagwort s ON s.id = x.idschlagwort WHERE x.idbild = b.id)," +
                " (SELECT GROUP_CONCAT(k.name SEPARATOR ', ') FROM bildkategorie x JOIN kategorie k ON k.id = x.idkategorie WHERE x.idbild = b.id)," +
                " (SELECT GROUP_CONCAT(o.name SEPARATOR ', ') FROM bildort x JOIN ort o ON o.id = x.idort WHERE x.idbild = b.id)," +
                " (SELECT GROUP_CONCAT(CONCAT(p.vorname, ' ', p.nachname) SEPARATOR ', ') FROM bildperson x JOIN person p ON p.id = x.idperson WHERE x.idbild = b.id)," +
                " DATE_FORMAT(b.datum, '%d.%m.%Y %H:%i'), b.beschreibung, DATE_FORMAT(b.eingefuegt, '%d.%m.%Y %H:%i') FROM bild b WHERE b.id = @wert", id))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read()) return 1;
                var values = new string[7];
                for (int i = 0; i < values.Length; i++) values[i] = reader.IsDBNull(i) ? "" : reader.GetString(i);
                keywords = values[0];
                categories = values[1];
                locations = values[2];
                people = values[3];
                dateCreated = values[4];
                caption = values[5];
                insertDate = values[6];
                return 0;
            }
        }

        /// <summary>
        /// Deletes the picture and everything that refers to it.
        /// </summary>
        public static void DeleteImage(uint imageId)
        {
            using (MySqlConnection connection = Verbinden())
            using (MySqlCommand command = Befehl(connection,
                "DELETE FROM bildschlagwort WHERE idbild = @wert; DELETE FROM bildkategorie WHERE idbild = @wert; DELETE FROM bildort WHERE idbild = @wert;" +
                " DELETE FROM bildperson WHERE idbild = @wert; DELETE FROM markierung WHERE idbild = @wert; DELETE FROM t_markierung WHERE idbild = @wert;" +
                " DELETE FROM logbook WHERE idbild = @wert; DELETE FROM zusatzdatei WHERE idbild = @wert; DELETE FROM bild WHERE id = @wert", imageId))
            {
                command.ExecuteNonQuery();
            }
        }

        public static List<string> GetBildverzeichnisse()
        {
            return Lese("SELECT pfad FROM bildverzeichnis ORDER BY id");
        }

        public static void SetBildverzeichnisse(IEnumerable<string> pfade)
        {
            using (MySqlConnection connection = Verbinden())
            using (MySqlTransaction transaction = connection.BeginTransaction())
            {
                new MySqlCommand("DELETE FROM bildverzeichnis", connection, transaction).ExecuteNonQuery();
                foreach (string pfad in pfade)
                {
                    using (MySqlCommand command = Befehl(connection, "INSERT INTO bildverzeichnis (pfad) VALUES (@wert)", pfad))
                    {
                        command.Transaction = transaction;
                        command.ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }
    }
}
