/*
 * Wraps one shared MySQL connection for the query console in static methods. ConnectToDb must
 * succeed first, because every other method uses the stored s_connection. The marks in MARKIERUNG
 * and T_MARKIERUNG are selected per user id by splicing the UserIdOfSession subquery into the SQL
 * text. Query and ArbitraryQuery run statements supplied by the caller, while
 * MarkierteBilderBeschriften creates missing terms and links them to the marked pictures inside
 * one transaction. Where a method catches MySqlException, it logs the message and returns false or
 * an error number.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using com.mivenia.framework.common.logging;
using MySqlConnector;

namespace com.mivenia.query.core
{
    /// <summary>
    /// The picture database for the query console: the session of the logged-in user, the marks of
    /// the pictures, labelling the marked pictures, and reports. The connection string "mivenia" in
    /// the program's configuration names the server and the database.
    /// </summary>
    public static class Mivenia32
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(Mivenia32));
        /// <summary>
        /// This is subquery text, not a value: it is concatenated into each WHERE clause, so the
        /// server resolves the USER id once per statement and the rows are limited to that id.
        /// </summary>
        private const string UserIdOfSession = "(SELECT id FROM USER WHERE login=user)";
        private static MySqlConnection s_connection;

        /// <summary>
        /// Logs in with that database login; 0 means connected.
        /// </summary>
        public static int ConnectToDb(string user, string password)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Starts from the configured connection string and replaces only the login; a null
                // user or password is sent as an empty string.
                var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["mivenia"].ConnectionString)
                {
                    UserID = user ?? string.Empty,
                    Password = password ?? string.Empty
                };
                var connection = new MySqlConnection(builder.ConnectionString);
                try
                {
                    connection.Open();
                    // Appends IGNORE_SPACE to the session's SQL mode, so the server accepts a
                    // space between a function name and its opening parenthesis in every statement
                    // run later on this connection.
                    Execute(connection, "SET SESSION sql_mode = CONCAT(@@sql_mode, ',IGNORE_SPACE')");
                }
                catch (MySqlException e)
                {
                    Logger.Error("Anmeldung an der Datenbank fehlgeschlagen: " + e.Message);
                    connection.Dispose();
                    // The server's error number is passed back; an exception numbered 0 is mapped
                    // to -1, so that 0 keeps meaning connected.
                    return e.Number == 0 ? -1 : e.Number;
                }
                // The previous connection is disposed only after the new one has opened, so a
                // failed login leaves the old session in use.
                if (s_connection != null) s_connection.Dispose();
                s_connection = connection;
                return 0;
            }
        }

        public static void MarkierungenEntfernen()
        {
            using (LogManager.GetTracer(Logger))
            {
                Execute(s_connection, "DELETE FROM MARKIERUNG WHERE iduser = " + UserIdOfSession);
            }
        }

        public static void TempMarkierungenEntfernen()
        {
            using (LogManager.GetTracer(Logger))
            {
                Execute(s_connection, "DELETE FROM T_MARKIERUNG WHERE iduser = " + UserIdOfSession);
            }
        }

        /// <summary>
        /// Runs the marking statement; count is then the number of pictures the user has marked.
        /// </summary>
        public static bool Query(string sql, ref long count)
        {
            using (LogManager.GetTracer(Logger))
            {
                try
                {
                    // When the statement fails, count keeps its old value; on success it becomes
                    // the user's MARKIERUNG row count, not the number of rows the statement
                    // affected.
                    Execute(s_connection, sql);
                    count = Count("MARKIERUNG");
                    return true;
                }
                catch (MySqlException e)
                {
                    Logger.Error("Anfrage fehlgeschlagen: " + e.Message + " " + sql);
                    return false;
                }
            }
        }

        public static long AnzahlTMakiert
        {
            // Runs a fresh COUNT query on every read of the property.
            get { return Count("T_MARKIERUNG"); }
        }

        /// <summary>
        /// Links each person ("Vorname,Nachname;..."), keyword, category and place (","-lists) to
        /// every picture the user has marked; a term that is not there yet is added.
        /// </summary>
        public static bool MarkierteBilderBeschriften(string persons, string keywords, string categories, string locations)
        {
            using (LogManager.GetTracer(Logger))
            {
                // One transaction covers all terms: a MySqlException at any point rolls back every
                // term and link already written.
                using (var transaction = s_connection.BeginTransaction())
                {
                    try
                    {
                        foreach (var person in Split(persons, ';'))
                        {
                            // Example: "Anna, Meier" gives the first name "Anna" and the surname
                            // "Meier" after trimming; anything after a second comma is ignored.
                            var name = person.Split(',');
                            Beschriften(transaction, BegriffsTyp.Person, name[0].Trim(), name[1].Trim());
                        }
                        foreach (var keyword in Split(keywords, ','))
                            Beschriften(transaction, BegriffsTyp.Schlagwort, keyword.Trim(), null);
                        foreach (var category in Split(categories, ','))
                            Beschriften(transaction, BegriffsTyp.Kategorie, category.Trim(), null);
                        foreach (var location in Split(locations, ','))
                            Beschriften(transaction, BegriffsTyp.Ort, location.Trim(), null);
                        transaction.Commit();
                        return true;
                    }
                    catch (MySqlException e)
                    {
                        Logger.Error("Beschriften fehlgeschlagen: " + e.Message);
                        transaction.Rollback();
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one line per row, the columns separated by ';', to outFile.
        /// </summary>
        public static bool ArbitraryQuery(string sql, string outFile, ref long rowCount)
        {
            using (LogManager.GetTracer(Logger))
            {
                try
                {
                    using (var command = new MySqlCommand(sql, s_connection))
                    using (var reader = command.ExecuteReader())
                    using (var writer = new StreamWriter(outFile, false, Encoding.Default))
                    {
                        // rowCount is reset only once the reader is open, so a failed statement
                        // leaves it unchanged; because the writer opens last, such a failure also
                        // leaves outFile untouched.
                        rowCount = 0;
                        // One buffer is reused for every row, since FieldCount stays fixed for the
                        // whole result.
                        var values = new object[reader.FieldCount];
                        while (reader.Read())
                        {
                            reader.GetValues(values);
                            // Each value is written through its ToString, so DBNull becomes an
                            // empty field; for example, the values 7, DBNull and "Rom" give the
                            // line "7;;Rom".
                            writer.WriteLine(string.Join(";", values));
                            rowCount++;
                        }
                    }
                    return true;
                }
                catch (MySqlException e)
                {
                    Logger.Error("Abfrage fehlgeschlagen: " + e.Message + " " + sql);
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs two statements per term, in this order: first insert the term when no row matches
        /// it, then link it to each picture the user has marked. The link step finds the term with
        /// the same condition, so it depends on the insert running first.
        /// </summary>
        private static void Beschriften(MySqlTransaction transaction, BegriffsTyp typ, string name, string nachname)
        {
            string table;
            switch (typ)
            {
                case BegriffsTyp.Person:
                    table = "PERSON";
                    break;
                case BegriffsTyp.Schlagwort:
                    table = "SCHLAGWORT";
                    break;
                case BegriffsTyp.Kategorie:
                    table = "KATEGORIE";
                    break;
                // Ort is the only remaining kind, so it takes the default branch.
                default:
                    table = "ORT";
                    break;
            }
            // Persons are matched on first and last name; every other kind is matched on its name
            // alone, with @nachname left null.
            var insert = "INSERT INTO PERSON (vorname, nachname) SELECT @name, @nachname";
            var where = "t.vorname = @name AND t.nachname = @nachname";
            if (typ != BegriffsTyp.Person)
            {
                insert = "INSERT INTO " + table + " (name) SELECT @name";
                where = "t.name = @name";
            }
            Execute(s_connection, insert + " FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM " + table + " t WHERE " + where + ")",
                transaction, name, nachname);
            // Example for a place: the link table is BILDORT, filled with pairs of picture id and
            // ORT id. DISTINCT and the NOT EXISTS check stop a picture that is marked twice, or
            // already linked, from getting a duplicate row.
            Execute(s_connection, "INSERT INTO BILD" + table + " SELECT DISTINCT m.idbild, t.id FROM MARKIERUNG m, " + table +
                " t WHERE m.iduser = " + UserIdOfSession + " AND " + where +
                " AND NOT EXISTS (SELECT 1 FROM BILD" + table + " b WHERE b.idbild = m.idbild AND b.id" + table + " = t.id)",
                transaction, name, nachname);
        }

        private static long Count(string table)
        {
            using (var command = new MySqlCommand("SELECT COUNT(*) FROM " + table + " WHERE iduser = " + UserIdOfSession, s_connection))
            {
                return Convert.ToInt64(command.ExecuteScalar());
            }
        }

        private static IEnumerable<string> Split(string list, char separator)
        {
            // Null or empty gives no items, so a list option that was left out labels nothing.
            return string.IsNullOrEmpty(list) ? new string[0] : list.Split(separator);
        }

        private static void Execute(MySqlConnection connection, string sql, MySqlTransaction transaction = null, string name = null, string nachname = null)
        {
            using (var command = new MySqlCommand(sql, connection, transaction))
            {
                // Both parameters are bound on every call, even when null, so any statement text
                // may refer to either of them.
                command.Parameters.AddWithValue("@name", name);
                command.Parameters.AddWithValue("@nachname", nachname);
                command.ExecuteNonQuery();
            }
        }
    }
}
