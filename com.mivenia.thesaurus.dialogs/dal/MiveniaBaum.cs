/*
 * Reads and writes the three term hierarchies kept in the MySQL database named by the connection
 * string "mivenia", where each row of a table holds an id, a name and the id of its parent, null
 * at the top. LesePfade loads a whole table into two maps keyed by id and then turns every row
 * into the chain of names from the top down to it. Uebernehmen inserts or re-parents terms by
 * name, looking each parent up by its name in the same table. Each call opens and closes its own
 * connection, so the two methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using MySqlConnector;

namespace com.mivenia.thesaurusCore.mivenia.dal
{
    /// <summary>
    /// The category, place and keyword trees of the picture database: each term names its parent.
    /// </summary>
    public static class MiveniaBaum
    {
        public enum Art { Kategoriebaum, Ortbaum, Schlagwortbaum }

        private static string Tabelle(Art art)
        {
            // The table name is spliced into the SQL text, so it comes only from this switch on
            // the enum; every value other than the first two maps to "schlagwort".
            return art == Art.Kategoriebaum ? "kategorie" : art == Art.Ortbaum ? "ort" : "schlagwort";
        }

        private static MySqlConnection Verbinden()
        {
            var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["mivenia"].ConnectionString);
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Every term of the tree as its path from the top.
        /// </summary>
        public static List<string[]> LesePfade(Art art)
        {
            var namen = new Dictionary<int, string>();
            var eltern = new Dictionary<int, int?>();
            using (var connection = Verbinden())
            using (var command = new MySqlCommand("SELECT id, name, idparent FROM " + Tabelle(art), connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    // Both maps are filled from the same row, so every id in eltern also has a
                    // name, and the path loop below can look up eltern for any id it finds in
                    // namen.
                    namen[reader.GetInt32(0)] = reader.GetString(1);
                    eltern[reader.GetInt32(0)] = reader.IsDBNull(2) ? (int?)null : reader.GetInt32(2);
                }
            }
            var pfade = new List<string[]>();
            foreach (int id in namen.Keys)
            {
                var pfad = new List<string>();
                // Climbs from the term up through its parents and stops at a null parent, at a
                // parent id with no row, or after namen.Count steps, so a cycle in the data cannot
                // loop forever. Example: Paris(3) → Frankreich(2) → Europa(1) → null gives Europa,
                // Frankreich, Paris.
                for (int? aktuell = id; aktuell.HasValue && namen.ContainsKey(aktuell.Value) && pfad.Count < namen.Count; aktuell = eltern[aktuell.Value])
                {
                    // Each parent is found after its child, so inserting at the front leaves the
                    // path ordered from the top down.
                    pfad.Insert(0, namen[aktuell.Value]);
                }
                pfade.Add(pfad.ToArray());
            }
            return pfade;
        }

        /// <summary>
        /// Takes each term (key) under its parent (value, null at the top) into the tree; a parent
        /// comes before its children. Terms already there move under their new parent.
        /// </summary>
        public static int Uebernehmen(Art art, IEnumerable<KeyValuePair<string, string>> begriffe)
        {
            int anzahl = 0;
            string tabelle = Tabelle(art);
            using (var connection = Verbinden())
            {
                foreach (KeyValuePair<string, string> begriff in begriffe)
                {
                    object idparent = DBNull.Value;
                    if (begriff.Value != null)
                    {
                        using (var command = new MySqlCommand("SELECT id FROM " + tabelle + " WHERE name = @name", connection))
                        {
                            command.Parameters.AddWithValue("@name", begriff.Value);
                            // With no row of that name ExecuteScalar gives null, which becomes
                            // DBNull, so the term is stored at the top; this is why a parent has
                            // to be taken in before its children.
                            idparent = command.ExecuteScalar() ?? DBNull.Value;
                        }
                    }
                    // When the insert collides with an existing unique key, only idparent is
                    // updated, which moves a term that is already there under its new parent.
                    using (var command = new MySqlCommand("INSERT INTO " + tabelle + " (name, idparent) VALUES (@name, @idparent) " +
                                                          "ON DUPLICATE KEY UPDATE idparent = @idparent", connection))
                    {
                        command.Parameters.AddWithValue("@name", begriff.Key);
                        command.Parameters.AddWithValue("@idparent", idparent);
                        command.ExecuteNonQuery();
                    }
                    // Counts every pair handled, whether it was inserted or only re-parented.
                    anzahl++;
                }
            }
            return anzahl;
        }
    }
}
