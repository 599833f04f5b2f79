/*
 * Runs the query console's Main in-process with the test login and checks its console output and
 * the database rows it writes. Sql resets and reads the test database directly: before each test
 * the constructor empties the picture tables and inserts the same four pictures, three keywords
 * and log entries. Pictures a query finds are marked in markierung, which Marked reads back.
 * Options decide whether marks are cleared before and after a run and which labels are added to
 * the found pictures.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using com.mivenia.query.main;
using MySqlConnector;
using Xunit;

namespace com.mivenia.tests
{
    /// <summary>
    /// miveniaQuery against the test database, logged in as anna; the pictures 1-4 carry the
    /// keywords Urlaub (1, 2), Arbeit (3) and "Haus and Hof" (4), and a log entry each, 1 oldest.
    /// </summary>
    public class QueryConsoleTests
    {
        /// <summary>
        /// Finds pictures by keyword; tests append the keyword as a quoted literal or as a
        /// parameter placeholder.
        /// </summary>
        private const string Urlaubsbilder =
            "select BildID from schlagwort s, bildschlagwort bs where bs.idbild=BildID and bs.idschlagwort=s.id and s.name=";

        public QueryConsoleTests()
        {
            // idparent is cleared first so categories that point at each other can be deleted, and
            // link tables are emptied before the tables they point to.
            Sql("UPDATE kategorie SET idparent = NULL; DELETE FROM markierung; DELETE FROM t_markierung; DELETE FROM bildschlagwort; DELETE FROM bildkategorie;" +
                "DELETE FROM bildort; DELETE FROM bildperson; DELETE FROM logbook; DELETE FROM zusatzdatei; DELETE FROM schlagwort; DELETE FROM kategorie;" +
                "DELETE FROM ort; DELETE FROM person; DELETE FROM bild;" +
                "INSERT INTO bild (id, pfad) VALUES (1, 'a.jpg'), (2, 'b.jpg'), (3, 'c.jpg'), (4, 'd.jpg');" +
                "INSERT INTO schlagwort (id, name) VALUES (1, 'Urlaub'), (2, 'Arbeit'), (3, 'Haus and Hof');" +
                "INSERT INTO bildschlagwort VALUES (1, 1), (2, 1), (3, 2), (4, 3);" +
                "INSERT INTO logbook (idbild, date) VALUES (1, '2020-01-01'), (2, '2021-01-01'), (3, '2022-01-01'), (4, '2023-01-01')");
        }

        private static string Query(params string[] args)
        {
            // The login is put in front of the test's own arguments.
            return Run(new[] { "--user", "anna", "--password", "anna" }.Concat(args).ToArray());
        }

        private static string Run(string[] args)
        {
            return SyroRixTests.ConsoleOutputOf(() => Program.Main(args));
        }

        internal static List<string> Sql(string sql)
        {
            var rows = new List<string>();
            // The connection string named mivenia from the configuration, with the test login put
            // into it.
            var settings = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["mivenia"].ConnectionString)
            {
                UserID = "anna", Password = "anna"
            };
            using (var connection = new MySqlConnection(settings.ConnectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // The outer loop steps through the results of every statement in the batch, so
                    // a batch runs to its end and rows from all its SELECTs are kept. Each row is
                    // its columns joined by commas: 1 and Meer give 1,Meer.
                    do
                    {
                        while (reader.Read())
                            rows.Add(string.Join(",", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
                    } while (reader.NextResult());
                }
            }
            return rows;
        }

        private static List<string> Marked()
        {
            return Sql("SELECT idbild FROM markierung ORDER BY idbild");
        }

        [Fact]
        public void MarksThePicturesAQueryFindsAndLabelsThem()
        {
            // $1<Schlagwort> takes --parameter1. Labels go onto both found pictures, with persons
            // written as first,last pairs separated by semicolons.
            var output = Query("--pqlString", Urlaubsbilder + "'$1<Schlagwort>'", "--parameter1", "Urlaub", "--keepAfter",
                "--keywords", "Urlaub,Meer", "--persons", "Anna,Muster;Max,Muster", "--categories", "Ferien", "--locations", "Rom");

            Assert.Contains("Es wurden 2 Bilder  gefunden.", output);
            Assert.Contains("Es wurden 2 Bilder  erfolgreich beschriftet.", output);
            Assert.Equal(new[] { "1", "2" }, Marked());
            Assert.Equal(new[] { "1,Meer", "1,Urlaub", "2,Meer", "2,Urlaub" },
                Sql("SELECT b.idbild, s.name FROM bildschlagwort b, schlagwort s WHERE b.idschlagwort = s.id AND b.idbild < 3 ORDER BY 1, 2"));
            Assert.Equal(new[] { "1,Anna", "1,Max", "2,Anna", "2,Max" },
                Sql("SELECT b.idbild, p.vorname FROM bildperson b, person p WHERE b.idperson = p.id AND p.nachname = 'Muster' ORDER BY 1, 2"));
            Assert.Equal(new[] { "1,Ferien", "2,Ferien" }, Sql("SELECT b.idbild, k.name FROM bildkategorie b, kategorie k WHERE b.idkategorie = k.id ORDER BY 1"));
            Assert.Equal(new[] { "1,Rom", "2,Rom" }, Sql("SELECT b.idbild, o.name FROM bildort b, ort o WHERE b.idort = o.id ORDER BY 1"));
        }

        [Fact]
        public void TakesAQueryFromAPqlFileByItsIndexAndMarksTheNewestOrOldest()
        {
            // Each line is name;query, and --pqlIndex counts from 1. XLOGDESC 2 marks the two
            // pictures with the newest log entries, 3 and 4; XLOGASC 1 marks the oldest, 1.
            var pql = Path.Combine(Clips.NewFolder(), "abfragen.pql");
            File.WriteAllLines(pql, new[]
            {
                "Neueste;select BildID from logbook log where log.idbild=BildID XLOGDESC 2",
                "Aelteste;select BildID#from logbook log#where log.idbild=BildID XLOGASC 1"
            });

            Query("--pqlFile", pql, "--pqlIndex", "1", "--keepAfter");
            Assert.Equal(new[] { "3", "4" }, Marked());

            Query("--pqlFile", pql, "--pqlIndex", "2", "--keepAfter");
            Assert.Equal(new[] { "1" }, Marked());

            // An index past the two queries read is refused with a message.
            Assert.Contains("Index im PQL File zu groß. Es wurden  2 Queries gelesen.", Query("--pqlFile", pql, "--pqlIndex", "3"));
        }

        [Fact]
        public void ClearsTheMarksBeforeAndAfterUnlessToldToKeepThem()
        {
            // Picture 4 is marked beforehand for the test login's user id.
            Sql("INSERT INTO markierung SELECT id, 4 FROM benutzer WHERE login = 'anna'");

            // --keepBefore keeps mark 4 and adds 1 and 2.
            Query("--pqlString", Urlaubsbilder + "'Urlaub'", "--keepBefore", "--keepAfter");
            Assert.Equal(new[] { "1", "2", "4" }, Marked());

            // Without --keepBefore the old marks are cleared first, so only picture 3 is left.
            Query("--pqlString", Urlaubsbilder + "'Arbeit'", "--keepAfter");
            Assert.Equal(new[] { "3" }, Marked());

            // Without --keepAfter the marks are removed again once the result has been reported.
            var output = Query("--pqlString", Urlaubsbilder + "'Urlaub'");
            Assert.Contains("Es wurden 2 Bilder  gefunden.", output);
            Assert.Contains("Entferne alle Markierungen nach Query", output);
            Assert.Empty(Marked());
        }

        [Fact]
        public void CrossCallMarksTemporarilyAndWritesTheQueryResult()
        {
            // -X puts its marks into t_markierung with status 0 and the report into
            // queryResult.txt in the query documents folder; XLOGDESC 3 takes the three newest, 2
            // to 4.
            Query("-X", "--pqlString", "select BildID from logbook log where log.idbild=BildID XLOGDESC 3");

            Assert.Equal(new[] { "2,0", "3,0", "4,0" }, Sql("SELECT idbild, status FROM t_markierung ORDER BY idbild"));
            Assert.Contains("Es wurden 3 Bilder  gefunden.",
                File.ReadAllText(Path.Combine(QueryConsole.QueryDocuments, "queryResult.txt")));
        }

        [Fact]
        public void WritesAReportToTheConsoleOrToAResultsFile()
        {
            // A query that does not ask for BildID runs as a report: each row is printed with its
            // columns joined by semicolons.
            var report = "select pfad, id from bild where id < 3 order by id";
            var output = Query("--pqlString", report);
            Assert.Contains("Es wurden 2 Sätze gefunden.", output);
            Assert.Contains("a.jpg;1" + Environment.NewLine + "b.jpg;2", output);

            var results = Path.Combine(Clips.NewFolder(), "ergebnis.txt");
            Assert.Contains("Ergebnisdatei " + results + " gespeichert.", Query("--pqlString", report, "--resultsFile", results));
            Assert.Contains("a.jpg;1", File.ReadAllText(results));

            // An existing results file is kept unless --overwriteResults is given.
            File.WriteAllText(results, "alt");
            Assert.Contains("exsistiert bereits", Query("--pqlString", report, "--resultsFile", results));
            Assert.Equal("alt", File.ReadAllText(results));

            Query("--pqlString", report, "--resultsFile", results, "--overwriteResults");
            Assert.Contains("b.jpg;2", File.ReadAllText(results));
        }

        [Fact]
        public void AWrongPasswordIsRefused()
        {
            var output = Run(new[] { "--user", "anna", "--password", "falsch", "--pqlString", Urlaubsbilder + "'Urlaub'" });
            // The refusal masks the password as xxx and is the only output.
            Assert.Equal("Kennung und/oder Passwort falsch. Kennung: anna Passwort: xxx" + Environment.NewLine, output);
        }

        [Fact]
        public void ATermTooLongForItsKindLabelsNothing()
        {
            // Each term is too long for its kind; locations allow 29 characters, so 30 is one too
            // many.
            var tooLong = new Dictionary<string, string>
            {
                { "--keywords", new string('s', 60) },
                { "--persons", new string('v', 25) + ",Muster" },
                { "--categories", new string('k', 30) },
                { "--locations", new string('o', 30) }
            };
            foreach (var term in tooLong)
            {
                var output = Query("--pqlString", Urlaubsbilder + "'Urlaub'", "--keepAfter", term.Key, term.Value);
                Assert.Contains(term.Value + " ist zu lang", output);
            }
            // A person without a comma does not match the first,last form and is refused.
            Assert.Contains("Der angegebene Name Anna entspricht nicht", Query("--pqlString", Urlaubsbilder + "'Urlaub'", "--persons", "Anna"));
            Assert.Contains("Ort " + tooLong["--locations"] + " ist zu lang. Es dfürfen maxumal 29 Zeichen",
                Query("--pqlString", Urlaubsbilder + "'Urlaub'", "--locations", tooLong["--locations"]));
            // Only the four keyword links from the constructor remain, so no refused term reached
            // any picture.
            Assert.Equal(new[] { "4" }, Sql("SELECT COUNT(*) FROM bildschlagwort"));
            Assert.Empty(Sql("SELECT * FROM bildperson UNION ALL SELECT * FROM bildkategorie UNION ALL SELECT * FROM bildort"));
        }

        [Fact]
        public void RefusesQueriesThatCannotMarkPictures()
        {
            // None of these queries marks anything. XLOGDESC needs the logbook table under the
            // alias log, and XLOGDESC at the very end, with no count after it, is refused too.
            Assert.Contains("Es wurde keine WHERE Bedingung angegeben!", Query("--pqlString", "select BildID from bild"));
            Assert.Contains("Jede Anfrage muss beginnen mit: select BildID from!", Query("--pqlString", "select id, BildID from bild where id=1"));
            Assert.Contains("Es fehlt die Angabe von Tabelle LOGBOOK log",
                Query("--pqlString", "select BildID from bild b where b.id=BildID XLOGDESC 2"));
            Assert.Contains("Es fehlt ein Leerzeichen", Query("--pqlString", "select BildID from logbook log where log.idbild=BildID XLOGDESC"));
            Assert.Empty(Marked());

            // keywords inside literals are not upper-cased
            Query("--pqlString", Urlaubsbilder + "'Haus and Hof'", "--keepAfter");
            // The literal keeps its lower-case and, so picture 4 is still found.
            Assert.Equal(new[] { "4" }, Marked());

            // a WHERE condition of one word
            Query("--pqlString", "select BildID from bild where BildID=2", "--keepAfter");
            Assert.Equal(new[] { "2" }, Marked());
        }

        [Fact]
        public void CountsAndFillsTheParameters()
        {
            // '$1' has no label and '$2<zweites Schlagwort>' has one; both count, so the query
            // needs two parameters.
            var query = "select BildID from schlagwort s, bildschlagwort bs where bs.idbild=BildID and bs.idschlagwort=s.id" +
                " and s.name in ('$1', '$2<zweites Schlagwort>')";

            var output = Query("--pqlString", query, "--parameter1", "Urlaub");
            Assert.Contains("Es wurden zu wenig Parameter (1) für die PQL-Datei angebenen. Erforderlich sind 2", output);
            Assert.Contains("Problem mit den Parametern.", output);

            output = Query("--pqlString", query, "--parameter1", "Urlaub", "--parameter2", "Arbeit", "--parameter3", "x", "--keepAfter");
            // Too many parameters are reported, but the query still runs with the first two:
            // Urlaub and Arbeit find pictures 1, 2 and 3.
            Assert.Contains("Es wurden zu viele Parameter (3) für die PQL-Datei angebenen. Erforderlich sind 2", output);
            Assert.Equal(new[] { "1", "2", "3" }, Marked());
        }
    }
}
