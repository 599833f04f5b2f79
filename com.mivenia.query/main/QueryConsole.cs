/*
 * Runs one query from the command line: it logs in to the database, takes the query text either
 * from an option string or from a numbered line of a PQL file, normalises and rewrites it, fills
 * in the $1 to $9 placeholders from the options, and then executes it. A query that mentions
 * BildID becomes an INSERT that writes matching BildID rows into a marking table, after which the
 * marked rows can be labelled with keywords, persons, categories and places. Any other query runs
 * as a report whose rows come back through a text file. Run drives the sequence, and most steps
 * signal failure by returning false, which ends the run. The steps hand their results on through
 * the fields _geleseneSqlAbfrageInRohformat, _sqlAbfrage and _isSqlReport, so they only work in
 * the order Run calls them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using com.mivenia.framework.common.logging;
using com.mivenia.query.core;
using Environment = System.Environment;

namespace com.mivenia.query.main
{
    // ReSharper disable once InconsistentNaming
    public class QueryConsole
    {
        /// <summary>
        /// Maximum lengths checked in ExecuteQuery before any labelling is done. A single over-long
        /// entry in any list cancels the labelling for all four lists.
        /// </summary>
        private const int MaxZeichenfuerSchlagwort = 59;
        /// <summary>
        /// Person entries are checked per part, so "Vorname,Nachname" allows 24 characters before
        /// the comma and 34 after it.
        /// </summary>
        private const int MaxZeichenfuerPersonNachname = 34;
        private const int MaxZeichenfuerPersonVorname = 24;
        private const int MaxZeichenfuerKategorie = 29;
        private const int MaxZeichenfuerOrt = 29;
        /// <summary>
        /// Parsed command-line options. Every step reads its inputs from here instead of taking
        /// parameters.
        /// </summary>
        private readonly QueryCmdLineOptions _options;
        /// <summary>
        /// Query text exactly as read from PqlString or the PQL file, after UnFlatString and before
        /// any rewriting.
        /// </summary>
        private string _geleseneSqlAbfrageInRohformat;
        /// <summary>
        /// Statement that is finally executed. GenerateSql builds it, ParameterEinsetzen and
        /// CheckParameter each rewrite it in turn, and ExecuteQuery or ExecuteReport runs it.
        /// </summary>
        private string _sqlAbfrage;
        /// <summary>
        /// Set by GenerateSql when the query does not contain BildID. Run then takes the report
        /// path instead of the marking path.
        /// </summary>
        private bool _isSqlReport;
        /// <summary>
        /// Only Run sets this, and only when CrossCall is given. From then on every Show* message
        /// is also written into queryResult.txt.
        /// </summary>
        private bool _outputToFile;
        /// <summary>
        /// Writer for queryResult.txt. It exists only inside Run's using block.
        /// </summary>
        private StreamWriter _streamWriter;
        private static readonly ILog Logger = LogManager.GetLogger(typeof (QueryConsole));

        /// <summary>
        /// ShowInfo, ShowWarning and ShowError differ only in the log level. Each one logs the
        /// message, prints it to the console and, when _outputToFile is set, also writes it to the
        /// result file.
        /// </summary>
        private void ShowInfo(string s)
        {
            Logger.Info(s);
            Console.WriteLine(s);
            // _streamWriter is only open while Run executes, so this branch relies on being called
            // from within Run.
            if (_outputToFile)
            {
                _streamWriter.WriteLine(s);
            }
        }

        private void ShowWarning(string s)
        {
            Logger.Warn(s);
            Console.WriteLine(s);
            if (_outputToFile)
            {
                _streamWriter.WriteLine(s);
            }
        }

        private void ShowError(string s)
        {
            Logger.Error(s);
            Console.WriteLine(s);
            if (_outputToFile)
            {
                _streamWriter.WriteLine(s);
            }
        }
        public QueryConsole(QueryCmdLineOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// Folder named lorneRaResults under the user's Personal folder. It is created on first
        /// access if it is missing, so callers can write into it right away.
        /// </summary>
        public static string QueryDocuments
        {
            get
            {
                using (LogManager.GetTracer(Logger))
                {
                    string rootDocDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    string queryDocs = Path.Combine(rootDocDir, "lorneRaResults");
                    if (!Directory.Exists(queryDocs))
                    {
                        Directory.CreateDirectory(queryDocs);
                    }
                    return queryDocs;
                }
            }
        }

        /// <summary>
        /// Entry point that performs the whole sequence: authenticate, read the query, generate
        /// SQL, check and substitute parameters, then run either the report or the marking query.
        /// Every early return still passes through the using blocks, so the result file is closed
        /// in all cases.
        /// </summary>
        public void Run()
        {
            using (LogManager.GetTracer(Logger))
            {
                // With CrossCall, all messages and report output are collected in queryResult.txt,
                // and the marking statements target T_MARKIERUNG instead of MARKIERUNG.
                if (_options.CrossCall)
                {
                    _outputToFile = true;
                }
                var fileName =Path.Combine(QueryDocuments,"queryResult.txt");
                
                // FileMode.Create empties queryResult.txt on every run, even when nothing is
                // written to it later. FileShare.ReadWrite lets other processes read the file
                // while it is being written.
                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                {
                    using (_streamWriter = new StreamWriter(fs, Encoding.Default))
                    {
                        // Login happens before anything else, so a wrong user or password stops
                        // the run before any query is read.
                        if (!Authenticate()) return;

                        // This missing-input error does not return. With both inputs empty, the
                        // else branch still calls ReadSql, and ReadSql then reports the missing
                        // file.
                        if (String.IsNullOrEmpty(_options.PqlString) && String.IsNullOrEmpty(_options.PqlFile))
                        {
                            ShowError("Es muss entweder eine PQL Datei oder ein PQL Abfragestring angegeben werden!");
                        }
                        // When both are given, PqlString wins and the file is ignored.
                        if (!String.IsNullOrEmpty(_options.PqlString))
                        {
                            _geleseneSqlAbfrageInRohformat = UnFlatString(_options.PqlString);
                        }
                        else
                        {
                            if (!ReadSql(_options.PqlFile)) return;
                        }

                        // Fills _sqlAbfrage and decides _isSqlReport. Everything below works on
                        // that field.
                        if (!GenerateSql(_geleseneSqlAbfrageInRohformat)) return;

                        // For example, a query containing $1 and $3 needs 2 parameters. If
                        // Parameter1 and Parameter2 are given, the counts match even though $3 is
                        // the one that gets no value.
                        var neededParameterCount = GetCountNeededParameters(_sqlAbfrage);
                        var givenParameterCount = GetGivenParameters();

                        // A count mismatch is only reported here. The run actually stops further
                        // down, in CheckParameter, if any placeholder is still left in the
                        // statement.
                        if (givenParameterCount < neededParameterCount)
                            ShowError(String.Format(
                                "Es wurden zu wenig Parameter ({0}) für die PQL-Datei angebenen. Erforderlich sind {1}",
                                givenParameterCount, neededParameterCount));
                        if (givenParameterCount > neededParameterCount)
                            ShowError(String.Format(
                                "Es wurden zu viele Parameter ({0}) für die PQL-Datei angebenen. Erforderlich sind {1}",
                                givenParameterCount, neededParameterCount));

                        if (neededParameterCount > 0)
                            ParameterEinsetzen(_sqlAbfrage);

                        // Runs even when no parameters were needed, because it also normalises
                        // _sqlAbfrage a final time through ConvertSql.
                        if (!CheckParameter(_sqlAbfrage))
                        {
                            ShowError("Problem mit den Parametern.");
                            return;
                        }

                        // A report only reads data, so it leaves the marking table untouched. The
                        // marking path may clear the markings again afterwards unless KeepAfter is
                        // set.
                        if (_isSqlReport)
                        {
                            ExecuteReport();
                        }
                        else
                        {
                            ExecuteQuery();

                            if (!_options.KeepAfter)
                            {
                                ShowInfo("Entferne alle Markierungen nach Query");
                                Mivenia32.MarkierungenEntfernen();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when ConnectToDb returns 0. The error message echoes the user name but
        /// masks the password as xxx.
        /// </summary>
        private bool Authenticate()
        {
            using (LogManager.GetTracer(Logger))
            {
                if (Mivenia32.ConnectToDb(_options.User, _options.Password) == 0) return true;

                ShowError("Kennung und/oder Passwort falsch. Kennung: " + _options.User + " Passwort: xxx");
                return false;
            }
        }

        /// <summary>
        /// Turns a single-line query back into multi-line text, with '#' standing for a line break.
        /// </summary>
        private static string UnFlatString(string v)
        {
            using (LogManager.GetTracer(Logger))
            {
                var unflat = v.Replace("#", Environment.NewLine);
                unflat = unflat.Trim();
                // Replace is not repeated, so each pair of spaces shrinks to one. For example,
                // four spaces become two. ConvertSql later collapses any remaining runs.
                unflat = unflat.Replace("  ", " ");

                return unflat;
            }
        }

        /// <summary>
        /// Reads the line of the PQL file selected by PqlIndex and stores the second ';'-separated
        /// field of that line as the raw query. Each line is expected to look like "name;query".
        /// </summary>
        private bool ReadSql(string name)
        {
            using (LogManager.GetTracer(Logger))
            {
                // PqlIndex counts lines starting at 1 and defaults to the first line. Blank lines
                // count as lines too.
                var pqlIndex = 1;
                if (_options.PqlIndex.HasValue)
                {
                    pqlIndex = _options.PqlIndex.Value;
                }

                var curQueryNr = 0;                

                if (File.Exists(name))
                {
                    // The StreamReader takes ownership of this stream and closes it when it is
                    // disposed.
                    var fs = new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    using (var r = new StreamReader(fs))
                    {
                        string zeile;
                        while ((zeile = r.ReadLine()) != null)
                        {
                            curQueryNr++;

                            if (pqlIndex == curQueryNr)
                            {
                                zeile = zeile.Trim();
                                // For example, the line "Bericht;select BildID from X where BildID
                                // = 1" gives werte[1] = "select BildID from X where BildID = 1". A
                                // ';' inside the query would cut it short, because only field 1 is
                                // used.
                                string[] werte = zeile.Split(';');
                                if (werte.Length < 2)
                                {
                                    ShowError("Die Zeile " + curQueryNr + " der PQL-Datei " + name + " enthält keine Abfrage.");
                                    return false;
                                }

                                _geleseneSqlAbfrageInRohformat = UnFlatString(werte[1]);

                                return true;
                            }
                        }
                    }
                }
                else
                {
                    ShowError("Die angegebene PQL-Datei " + name + " existiert nicht.");
                }


                // Reached when the file has fewer lines than the index. For example, 3 lines with
                // PqlIndex 5 reports that 3 queries were read.
                if (pqlIndex > curQueryNr)
                    ShowError("Angegebener Index im PQL File zu groß. Es wurden  " + curQueryNr + " Queries gelesen.");
            }

            return false;
        }

        /// <summary>
        /// Rewrites the raw query into the statement to execute. Without BildID it becomes a report
        /// query. Otherwise "select BildID from TABLES where COND" becomes an INSERT into the
        /// marking table, joined with USER and BILD and filtered to the current login. Optional
        /// XLOGASC/XLOGDESC n suffixes limit the rows to the n oldest or newest by log.date.
        /// </summary>
        private bool GenerateSql(string sql)
        {
            using (LogManager.GetTracer(Logger))
            {
                if (String.IsNullOrEmpty(sql))
                {
                    ShowWarning("Es wurde noch keine Abfrage eingegeben!");
                    return false;
                }

                // Semicolons are turned into spaces, so no statement separator ends up inside the
                // generated statement.
                var originalSql = sql.Replace(';', ' ');

                var processSql = ConvertSql(originalSql);

                // ConvertSql puts line breaks back; here they are replaced by spaces, so the
                // parsing below sees a single line.
                var queryString = processSql.Replace(Environment.NewLine, " ");

                // The check is case-sensitive, so a query that only mentions "bildid" in lower
                // case is treated as a report.
                if (!queryString.Contains("BildID"))
                {
                    _isSqlReport = true;
                    _sqlAbfrage = ConvertSql(queryString);
                    return true;
                }

                // The match ignores case and takes the first "where" in the string. Everything
                // before it is the select/from part, and everything after it is the condition.
                var indexOf = queryString.IndexOf("where", StringComparison.CurrentCultureIgnoreCase);
                if (indexOf == -1)
                {
                    ShowWarning("Es wurde keine WHERE Bedingung angegeben!");

                    return false;
                }

                // ConvertSql has already collapsed whitespace, so exactly one space separates
                // these words. Substring(19) below relies on that.
                if (!queryString.StartsWith("select BildID from", StringComparison.CurrentCultureIgnoreCase))
                {
                    ShowWarning("Jede Anfrage muss beginnen mit: select BildID from!");
                    return false;
                }

                // Upper-cased and trimmed, "select BildID from LOGBOOK log " becomes "SELECT
                // BILDID FROM LOGBOOK LOG", which is 30 characters long.
                var tabellen = queryString.Substring(0, indexOf).ToUpper().Trim();

                // "SELECT BILDID FROM " is 19 characters long, so a length of 19 or less means no
                // table follows FROM.
                if (tabellen.Length <= 19)
                {
                    ShowWarning("Es wurde keine Tabelle im FROM-Teil angegeben.");
                    return false;
                }

                // Continuing the example above, this leaves "LOGBOOK LOG".
                tabellen = tabellen.Substring(19);

                // The offset of 6 skips "where" and the single space after it.
                var where = queryString.Substring(indexOf + 6);

                if (!where.Contains("BildID"))
                {
                    ShowWarning("In jeder WHERE Bedingung muss nach BildID gesucht werden!");
                    return false;
                }

                where = where.Replace("BildID", "xbild.id");

                // Lines up with the SELECT list chosen below: two columns for MARKIERUNG, and a
                // third constant 0 for T_MARKIERUNG under CrossCall.
                var anfrage = "INSERT INTO MARKIERUNG SELECT ";
                if (_options.CrossCall)
                {
                    anfrage = "INSERT INTO T_MARKIERUNG SELECT ";
                }

                // The last space-separated word of the condition is taken as the row count. For
                // example, "xbild.id = log.bildid xlogdesc 10" gives "10". If the condition ends
                // with a space, the result is empty.
                var anzahl = where.Substring(where.LastIndexOf(' ') + 1);

                // These keywords only count when followed by a space. They need a row count after
                // them and the table LOGBOOK log, because the ordering uses log.date.
                if (where.ToUpper().Contains("XLOGASC ") || where.ToUpper().Contains("XLOGDESC "))
                {
                    if (String.IsNullOrEmpty(anzahl))
                    {
                        ShowWarning(
                            "Problem mit XLOGASC/XLOGDESC: Es fehlt die Angabe der zu berücksichtigenden Zeilen");
                        return false;
                    }

                    if (!tabellen.ToUpper().Contains("LOGBOOK LOG"))
                    {
                        ShowWarning(
                            "Problem mit XLOGASC/XLOGDESC: Es fehlt die Angabe von Tabelle LOGBOOK log");
                        return false;
                    }
                }


                // If both keywords appear, XLOGASC takes precedence.
                if (where.ToUpper().Contains("XLOGASC "))
                {
                    // The last XLOGASC occurrence wins. The keyword and everything after it,
                    // including the row count, is cut from the condition.
                    var position = where.ToUpper().LastIndexOf("XLOGASC ");

                    // The inner DISTINCT select carries log.date as xdate so the outer query can
                    // sort on it and keep only the first anzahl rows. With the example condition,
                    // the inner WHERE ends with "xbild.id = log.bildid" followed by a trailing
                    // space.
                    if (_options.CrossCall)
                        _sqlAbfrage = anfrage + "userid, bildid,0  FROM ( " +
                                      "SELECT DISTINCT xuser.id as userid, xbild.id as bildid, " + "log.date as xdate" +
                                      " FROM USER xuser, BILD xbild, " + tabellen + " WHERE xuser.login=user AND "
                                      + where.Substring(0, position) + ") AS xxx " +
                                      "ORDER BY xdate ASC FETCH FIRST " + anzahl + " ROWS ONLY";
                    else
                        _sqlAbfrage = anfrage + "userid, bildid  FROM ( " +
                                      "SELECT DISTINCT xuser.id as userid, xbild.id as bildid, " + "log.date as xdate" +
                                      " FROM USER xuser, BILD xbild, " + tabellen + " WHERE xuser.login=user AND "
                                      + where.Substring(0, position) + ") AS xxx " +
                                      "ORDER BY xdate ASC FETCH FIRST " + anzahl + " ROWS ONLY";
                }
                else if (where.ToUpper().Contains("XLOGDESC "))
                {
                    // Mirrors the XLOGASC branch except that the rows are sorted by xdate
                    // descending, so the newest log entries are kept.
                    var position = where.ToUpper().LastIndexOf("XLOGDESC ");

                    if (_options.CrossCall)
                        _sqlAbfrage = anfrage + "userid, bildid,0  FROM ( " +
                                      "SELECT DISTINCT xuser.id as userid, xbild.id as bildid, " + "log.date as xdate" +
                                      " FROM USER xuser, BILD xbild, " + tabellen + " WHERE xuser.login=user AND "
                                      + where.Substring(0, position) + ") AS xxx " +
                                      "ORDER BY xdate desc FETCH FIRST " + anzahl + " ROWS ONLY";
                    else
                        _sqlAbfrage = anfrage + "userid, bildid  FROM ( " +
                                      "SELECT DISTINCT xuser.id as userid, xbild.id as bildid, " + "log.date as xdate" +
                                      " FROM USER xuser, BILD xbild, " + tabellen + " WHERE xuser.login=user AND "
                                      + where.Substring(0, position) + ") AS xxx " +
                                      "ORDER BY xdate desc FETCH FIRST " + anzahl + " ROWS ONLY";
                }
                else
                {
                    // Without a row limit, DISTINCT goes directly on the INSERT's select, so each
                    // user/BildID pair is inserted only once.
                    anfrage += " DISTINCT ";
                    if (_options.CrossCall)
                        _sqlAbfrage = anfrage
                                      + "xuser.id, xbild.id,0 from USER xuser, BILD xbild, " + tabellen +
                                      " WHERE xuser.login=user AND " +
                                      where;
                    else
                        _sqlAbfrage = anfrage
                                      + "xuser.id, xbild.id from USER xuser, BILD xbild, " + tabellen +
                                      " WHERE xuser.login=user AND " +
                                      where;

                    // Reaching this point with XLOGASC/XLOGDESC still present means the keyword
                    // had no following space, for example "xlogdesc10". The statement is rejected
                    // instead of being sent with the keyword inside.
                    if (_sqlAbfrage.ToUpper().Contains("XLOGASC") || _sqlAbfrage.ToUpper().Contains("XLOGDESC"))
                    {
                        ShowWarning(
                            "Problem mit XLOGASC/XLOGDESC: Es fehlt ein Leerzeichen zwischen der Angabe der zu berücksichtigenden Zeilen");
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Normalises query text. It protects quoted literals and line breaks with markers,
        /// upper-cases a fixed set of lower-case SQL keywords, collapses whitespace, and then
        /// restores the literals and line breaks. Called from GenerateSql and again from
        /// CheckParameter, so it has to give the same result when applied to its own output.
        /// </summary>
        private static string ConvertSql(string query)
        {
            using (LogManager.GetTracer(Logger))
            {
                // The leading space lets a keyword at the very start match the space-delimited
                // patterns below, such as " select ".
                var convertedQuery = " " + query;
                // The marker keeps line breaks from being swallowed by the whitespace collapse. A
                // lone "\n" is not protected and is collapsed like any other whitespace.
                convertedQuery = convertedQuery.Replace("\r\n", " <X> ");

                var matchedParameters = new Dictionary<string, string>();

                var pNo = 0;
                // Non-greedy, so each pair of single quotes is matched separately. The matches are
                // collected once from the unchanged string; this works because the placeholders
                // contain no quotes.
                var p = new Regex("\\'(.*?)\\'");
                var s = p.Matches(convertedQuery);

                foreach (Match m in s)
                {
                    // Placeholders are numbered in match order, "--Parameter 0--", "--Parameter
                    // 1--" and so on, so each key in the dictionary is unique.
                    var par = "--Parameter " + pNo + "--";

                    matchedParameters[par] = m.Value;
                    pNo++;
                    // Only the first remaining occurrence is replaced. In "'a b' and 'a b'", the
                    // first literal becomes --Parameter 0-- and the second becomes --Parameter
                    // 1--, which keeps duplicate literals matched to their own placeholder.
                    var r = new Regex(Regex.Escape(m.Value));
                    convertedQuery = r.Replace(convertedQuery, par, 1);
                }

                convertedQuery = convertedQuery.Replace("\t", " ");
                // Padding parentheses with spaces lets "count(" match " count ". The extra spaces
                // are collapsed again further down.
                convertedQuery = convertedQuery.Replace("(", " ( ");
                convertedQuery = convertedQuery.Replace(")", " ) ");
                // Only fully lower-case keywords surrounded by spaces change. "Select" or
                // "selected" stay as they are.
                convertedQuery = convertedQuery.Replace(" select ", " SELECT ");
                convertedQuery = convertedQuery.Replace(" from ", " FROM ");
                convertedQuery = convertedQuery.Replace(" where ", " WHERE ");
                convertedQuery = convertedQuery.Replace(" and ", " AND ");
                convertedQuery = convertedQuery.Replace(" distinct ", " DISTINCT ");
                convertedQuery = convertedQuery.Replace(" or ", " OR ");
                convertedQuery = convertedQuery.Replace(" in ", " IN ");
                convertedQuery = convertedQuery.Replace(" is ", " IS ");
                convertedQuery = convertedQuery.Replace(" as ", " AS ");
                convertedQuery = convertedQuery.Replace(" by ", " BY ");
                convertedQuery = convertedQuery.Replace(" null ", " NULL ");
                convertedQuery = convertedQuery.Replace(" case ", " CASE ");
                convertedQuery = convertedQuery.Replace(" when ", " WHEN ");
                convertedQuery = convertedQuery.Replace(" else ", " ELSE ");
                convertedQuery = convertedQuery.Replace(" count ", " COUNT ");
                convertedQuery = convertedQuery.Replace(" order ", " ORDER ");
                convertedQuery = convertedQuery.Replace(" group ", " GROUP ");
                convertedQuery = convertedQuery.Replace(" having ", " HAVING ");
                convertedQuery = convertedQuery.Replace(" concat ", " CONCAT ");
                convertedQuery = convertedQuery.Replace(" year ", " YEAR ");
                convertedQuery = convertedQuery.Replace(" month ", " MONTH ");
                convertedQuery = convertedQuery.Replace(" day ", " DAY ");
                convertedQuery = convertedQuery.Replace(" char ", " CHAR ");
                // Lower-case insert, update and delete standing alone become ???. Literals were
                // moved out earlier, so the same words inside quotes are not touched.
                convertedQuery = convertedQuery.Replace(" insert ", " ??? ");
                convertedQuery = convertedQuery.Replace(" update ", " ??? ");
                convertedQuery = convertedQuery.Replace(" delete ", " ??? ");
                // Tabs were already turned into spaces, so this reduces every run of blanks to a
                // single space.
                convertedQuery = Regex.Replace(convertedQuery, @"\s\s+", " ");
                convertedQuery = convertedQuery.Trim();

                // Each literal is written back into its own placeholder, one occurrence per key,
                // which restores the original quoted text exactly.
                foreach (var par in matchedParameters.Keys)
                {
                    var r = new Regex(Regex.Escape(par));
                    convertedQuery = r.Replace(convertedQuery, matchedParameters[par], 1);
                }

                // "<X>" keeps the spaces around it during normalisation, so "a\r\nb" comes back as
                // "a \r\n b".
                convertedQuery = convertedQuery.Replace("<X>", "\r\n");

                Logger.Debug("Convert SQL: " + convertedQuery);
                return convertedQuery;
            }
        }

        /// <summary>
        /// Counts how many of the markers $1 to $9 appear in the query. Each one counts once no
        /// matter how often it occurs.
        /// </summary>
        private static int GetCountNeededParameters(string miveniaAnfrage)
        {
            // ReSharper disable once InconsistentNaming
            var ctrParameters = 0;
            using (LogManager.GetTracer(Logger))
            {
                if (miveniaAnfrage.Contains("$1")) ctrParameters++;
                if (miveniaAnfrage.Contains("$2")) ctrParameters++;
                if (miveniaAnfrage.Contains("$3")) ctrParameters++;
                if (miveniaAnfrage.Contains("$4")) ctrParameters++;
                if (miveniaAnfrage.Contains("$5")) ctrParameters++;
                if (miveniaAnfrage.Contains("$6")) ctrParameters++;
                if (miveniaAnfrage.Contains("$7")) ctrParameters++;
                if (miveniaAnfrage.Contains("$8")) ctrParameters++;
                if (miveniaAnfrage.Contains("$9")) ctrParameters++;
            }

            return ctrParameters;
        }

        /// <summary>
        /// Counts the non-empty options among Parameter1 to Parameter9, regardless of their
        /// position. Parameter1 and Parameter3 together count as 2.
        /// </summary>
        private int GetGivenParameters()
        {
            using (LogManager.GetTracer(Logger))
            {
                // ReSharper disable once InconsistentNaming
                var ctrParameters = 0;

                if (!String.IsNullOrEmpty(_options.Parameter1)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter2)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter3)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter4)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter5)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter6)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter7)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter8)) ctrParameters++;
                if (!String.IsNullOrEmpty(_options.Parameter9)) ctrParameters++;

                return ctrParameters;
            }
        }

        /// <summary>
        /// Returns false if any marker from $1 to $9 is still in the statement after substitution.
        /// Otherwise it stores the statement, normalised once more through ConvertSql, in
        /// _sqlAbfrage.
        /// </summary>
        private bool CheckParameter(string miveniaAnfrage)
        {
            using (LogManager.GetTracer(Logger))
            {
                var hasParameters = miveniaAnfrage.Contains("$1");
                if (miveniaAnfrage.Contains("$2")) hasParameters = true;
                if (miveniaAnfrage.Contains("$3")) hasParameters = true;
                if (miveniaAnfrage.Contains("$4")) hasParameters = true;
                if (miveniaAnfrage.Contains("$5")) hasParameters = true;
                if (miveniaAnfrage.Contains("$6")) hasParameters = true;
                if (miveniaAnfrage.Contains("$7")) hasParameters = true;
                if (miveniaAnfrage.Contains("$8")) hasParameters = true;
                if (miveniaAnfrage.Contains("$9")) hasParameters = true;

                if (hasParameters) return false;

                _sqlAbfrage = ConvertSql(miveniaAnfrage);

                return true;
            }
        }

        /// <summary>
        /// Fills the placeholders into the generated statement and stores the result in
        /// _sqlAbfrage.
        /// </summary>
        private void ParameterEinsetzen(string miveniaAnfrage)
        {
            using (LogManager.GetTracer(Logger))
            {
                var query = miveniaAnfrage;
                Logger.Info("Parameter werden ersetzt in " + query);

                //For some reason I could not replace $10 right. When replacing $1 by some value $10 turns to somevalue0.
                if (!String.IsNullOrEmpty(_options.Parameter1))
                {
                    // Each level runs only if the previous parameter was given. With Parameter1
                    // "a", Parameter2 empty and Parameter3 "c", only $1 is replaced, so $3 remains
                    // and CheckParameter fails.
                    query = ReplaceParameterValue(query, 1, _options.Parameter1);
                    if (!String.IsNullOrEmpty(_options.Parameter2))
                    {
                        query = ReplaceParameterValue(query, 2, _options.Parameter2);
                        if (!String.IsNullOrEmpty(_options.Parameter3))
                        {
                            query = ReplaceParameterValue(query, 3, _options.Parameter3);
                            if (!String.IsNullOrEmpty(_options.Parameter4))
                            {
                                query = ReplaceParameterValue(query, 4, _options.Parameter4);
                                if (!String.IsNullOrEmpty(_options.Parameter5))
                                {
                                    query = ReplaceParameterValue(query, 5, _options.Parameter5);
                                    if (!String.IsNullOrEmpty(_options.Parameter6))
                                    {
                                        query = ReplaceParameterValue(query, 6, _options.Parameter6);
                                        if (!String.IsNullOrEmpty(_options.Parameter7))
                                        {
                                            query = ReplaceParameterValue(query, 7, _options.Parameter7);
                                            if (!String.IsNullOrEmpty(_options.Parameter8))
                                            {
                                                query = ReplaceParameterValue(query, 8, _options.Parameter8);
                                                if (!String.IsNullOrEmpty(_options.Parameter9))
                                                {
                                                    query = ReplaceParameterValue(query, 9, _options.Parameter9);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Shrinks each pair of spaces to one, for example where a "<...>" suffix was
                // removed next to other spaces.
                _sqlAbfrage = query.Replace("  ", " ");
            }
        }

        /// <summary>
        /// Replaces every "$n" in the query with the value. An optional "&lt;text&gt;" right after
        /// a "$n" is dropped first, so "name = '$1&lt;Muster&gt;'" with the value "Hans" becomes
        /// "name = 'Hans'".
        /// </summary>
        private static string ReplaceParameterValue(string anfrageString, int parameterNumber, string parameterValue)
        {
            using (LogManager.GetTracer(Logger))
            {
                var optionalSearch = "";
                // The greedy ".*" makes the match pick the last "$n<...>" in the string, and the
                // lazy group stops at the first '>' after it.
                if (Regex.IsMatch(anfrageString, @"^.*\$" + parameterNumber + "<.*?>"))
                {
                    var match = Regex.Match(anfrageString, @"^.*\$" + parameterNumber + "<(.*?)>");
                    optionalSearch = match.Groups[1].Value;
                }

                if (!String.IsNullOrEmpty(optionalSearch))
                {
                    // Removes every occurrence of "<text>" anywhere in the query, not only the one
                    // after $n.
                    anfrageString = anfrageString.Replace("<" + optionalSearch + ">", "");
                }

                var neueAbfrage = anfrageString.Replace("$" + parameterNumber, parameterValue);
                Logger.Info("Austausch von Parameter mit Wert " + parameterNumber + " --> " + neueAbfrage);

                return neueAbfrage;
            }
        }

        /// <summary>
        /// Runs the marking INSERT, reports how many rows were marked, and then, if any rows were
        /// found and all label lists are valid, labels the marked rows with the given persons,
        /// keywords, categories and places.
        /// </summary>
        private void ExecuteQuery()
        {
            using (LogManager.GetTracer(Logger))
            {
                if (String.IsNullOrEmpty(_sqlAbfrage))
                {
                    ShowError("Es muss erst eine Anfrage generiert werden!");
                    return;
                }

                // Statements of 4000 characters or more are rejected before any markings are
                // touched.
                if (_sqlAbfrage.Length >= 4000)
                {
                    ShowError("Die Anfrage ist zu lang!");
                    return;
                }

                var bildCount = 0L;
                // Without CrossCall, the previous markings are cleared unless KeepBefore is set.
                // With CrossCall, the separate temporary markings are always cleared, so
                // KeepBefore has no effect there.
                if (!_options.CrossCall)
                {
                    if (_options.KeepBefore)
                    {
                        ShowInfo("Behalte alle Markierungen vor Query");
                    }
                    else
                    {
                        //get rid of the marked Images from previous query
                        ShowInfo("Entferne alle Markierungen vor Query");
                        Mivenia32.MarkierungenEntfernen();
                    }
                }
                else
                {
                    if (_options.KeepBefore)
                    {
                        ShowInfo("Das Behalten aller Markierungen vor Query hat bei Option X keinen Effekt");
                    }

                    Mivenia32.TempMarkierungenEntfernen();
                }

                // Query fills bildCount through its ref parameter. Under CrossCall the count is
                // read from AnzahlTMakiert instead.
                if (Mivenia32.Query(_sqlAbfrage, ref bildCount))
                {
                    if (_options.CrossCall)
                    {
                        bildCount = Mivenia32.AnzahlTMakiert;
                    }

                    ShowInfo("Es wurden " + bildCount + " Bilder  gefunden.");
                }
                else
                {
                    ShowError("Die Anfrage ist fehlerhaft: " + _sqlAbfrage);
                }

                // With no positive count, no labels are checked or written.
                if (bildCount <= 0) return;

                // Keywords, categories and places are separated by commas. All lists are validated
                // before the single labelling call further down, so a too-long place also cancels
                // keywords that were valid.
                if (!String.IsNullOrEmpty(_options.Keywords))
                {
                    var bezeichnungen = _options.Keywords.Split(',');
                    var fehler = false;
                    foreach (var bezeichnung in bezeichnungen)
                    {
                        if (bezeichnung.Length > MaxZeichenfuerSchlagwort)
                        {
                            ShowError("Das angegebene Schlagwort " + bezeichnung +
                                      " ist zu lang. Es dfürfen maxumal 59 Zeichen verwendet werden.");
                            fehler = true;
                        }
                    }
                    if (fehler) return;

                    ShowInfo("Beschrifte markierte Bilder mit den Schlagworten: " + _options.Keywords);
                }
                if (!String.IsNullOrEmpty(_options.Persons))
                {
                    // Persons are separated by ';' and each entry is "Vorname,Nachname". For
                    // example, "Anna,Schmidt;Max,Muster" yields two entries with two parts each.
                    var bezeichnungen = _options.Persons.Split(';');
                    var fehler = false;
                    foreach (var bezeichnung in bezeichnungen)
                    {
                        var vornameNachname = bezeichnung.Split(',');

                        // A missing comma or an extra comma in an entry stops the loop at the
                        // first bad entry. Length errors, by contrast, are reported for every
                        // entry.
                        if (vornameNachname.Length != 2)
                        {
                            ShowError("Der angegebene Name " + bezeichnung +
                                      " entspricht nicht dem geforderten Format Vorname,Nachname.");
                            fehler = true;
                            break;
                        }

                        if (vornameNachname[0].Length > MaxZeichenfuerPersonVorname ||
                            vornameNachname[1].Length > MaxZeichenfuerPersonNachname)
                        {
                            ShowError("Der angegebene Name " + bezeichnung +
                                      " ist zu lang. Vorname max 24 Zeichen, Nachname max 34 Zeichen.");
                            fehler = true;
                        }
                    }
                    if (fehler) return;

                    ShowInfo("Beschrifte markierte Bilder mit den Personen: " + _options.Persons);
                }
                if (!String.IsNullOrEmpty(_options.Categories))
                {
                    var bezeichnungen = _options.Categories.Split(',');
                    var fehler = false;
                    foreach (var bezeichnung in bezeichnungen)
                    {
                        if (bezeichnung.Length > MaxZeichenfuerKategorie)
                        {
                            ShowError("Die angegebene Kategorie " + bezeichnung +
                                      " ist zu lang. Es dfürfen maxumal 29 Zeichen verwendet werden.");
                            fehler = true;
                        }
                    }
                    if (fehler) return;

                    ShowInfo("Beschrifte markierte Bilder mit den Kategorien: " + _options.Categories);
                }
                if (!String.IsNullOrEmpty(_options.Locations))
                {
                    var bezeichnungen = _options.Locations.Split(',');
                    var fehler = false;
                    foreach (var bezeichnung in bezeichnungen)
                    {
                        if (bezeichnung.Length > MaxZeichenfuerOrt)
                        {
                            ShowError("Der angegebene Ort " + bezeichnung +
                                      " ist zu lang. Es dfürfen maxumal 29 Zeichen verwendet werden.");
                            fehler = true;
                        }
                    }
                    if (fehler) return;

                    ShowInfo("Beschrifte markierte Bilder mit den Orten: " + _options.Locations);
                }

                // Labelling needs at least one list. The raw option strings are passed on in their
                // original separator format.
                if (!String.IsNullOrEmpty(_options.Persons) || !String.IsNullOrEmpty(_options.Keywords) ||
                    !String.IsNullOrEmpty(_options.Categories) || !String.IsNullOrEmpty(_options.Locations))
                {
                    var correctFinished = Mivenia32.MarkierteBilderBeschriften(_options.Persons, _options.Keywords,
                                                                              _options.Categories, _options.Locations);

                    if (correctFinished)
                    {
                        ShowInfo("Es wurden " + bildCount + " Bilder  erfolgreich beschriftet.");
                    }
                    else
                    {
                        ShowError("Fehler beim Beschriften.");
                    }
                }
            }
        }

        /// <summary>
        /// Runs a non-BildID query whose rows are written to a file by ArbitraryQuery. The rows are
        /// then forwarded to queryResult.txt under CrossCall, or otherwise printed or saved to
        /// ResultsFile.
        /// </summary>
        private void ExecuteReport()
        {
            using (LogManager.GetTracer(Logger))
            {
                // An old result file is deleted first, so the File.Exists check after the query
                // only sees a file that this query wrote. If deletion fails, the report is
                // cancelled.
                var fileName = LogManager.GetPrivateLogfile("lorneRaResult.txt");
                if (File.Exists(fileName))
                {
                    try
                    {
                        File.Delete(fileName);
                    }
                    catch (Exception e)
                    {
                        ShowError("Konnte Ergebnisdatei " + fileName + " nicht löschen: " + e.Message);
                        return;
                    }
                }

                long counter = 0;
                // counter receives the number of rows through its ref parameter.
                if (Mivenia32.ArbitraryQuery(_sqlAbfrage, fileName, ref counter))
                {
                    //es wurde eine Datei erzeugt
                    if (File.Exists(fileName))
                    {
                        var ausgabe = "Es wurden " + counter + " Sätze gefunden.";
                        Logger.Info(ausgabe);
                        if (_options.CrossCall)
                        {
                            // Under CrossCall, the file is copied unchanged into queryResult.txt,
                            // and the row count goes only to the log.
                            _streamWriter.Write(File.ReadAllText(fileName, Encoding.Default));
                        }
                        else
                        {
                            Console.WriteLine(ausgabe);
                            var resultSet = new StringBuilder();
                            var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                            using (var r = new StreamReader(fs, Encoding.Default))
                            {
                                string zeile;
                                while ((zeile = r.ReadLine()) != null)
                                {
                                    // Each line is trimmed before it is collected.
                                    zeile = zeile.Trim();
                                    resultSet.AppendLine(zeile);
                                }
                            }

                            // Output happens only when at least one row was returned. Without
                            // ResultsFile, the rows are printed through ShowInfo.
                            if (!String.IsNullOrEmpty(_options.ResultsFile) && counter > 0)
                            {
                                // An existing ResultsFile is replaced only when OverwriteResults
                                // is set. Otherwise the rows are not written anywhere.
                                if (File.Exists(_options.ResultsFile) && !_options.OverwriteResults)
                                {
                                    ShowError("Die Ergenisdatei exsistiert bereits und overwriteResults wurde nicht angebeben!");
                                }
                                else
                                {
                                    // The false argument makes the StreamWriter overwrite the file
                                    // instead of appending to it.
                                    using (var resultsFile = new StreamWriter(_options.ResultsFile, false, Encoding.Default))
                                    {
                                        resultsFile.WriteLine(resultSet.ToString());
                                    }

                                    ShowInfo("Ergebnisdatei " + _options.ResultsFile + " gespeichert.");
                                }
                            }
                            else if (counter > 0)
                            {
                                ShowInfo(resultSet.ToString());
                            }
                        }
                    }
                    else
                    {
                        ShowError("Keine Ergebnisse von der Datenbank erhalten!");
                    }
                }
                else
                {
                    ShowError("Datenbankabfrage nicht erfolgreich!");
                }
            }
        }
    }
}
