/*
 * Declares the command line of the query console for the CommandLineParser library. Each property
 * is filled from the long option named in its attribute; an option that is left out keeps the
 * default, which is null for strings and the nullable index and false for switches. The options
 * cover the database login, where the query comes from, what happens to existing marks, the terms
 * to attach to marked pictures, the result file, and nine free parameters.
 */
using CommandLine;

namespace com.mivenia.query.main
{
    /// <summary>
    /// The command line of miveniaQuery; each option is named after the property it fills.
    /// </summary>
    public class QueryCmdLineOptions
    {
        [Option("user", HelpText = "Kennung an der Datenbank")]
        public string User { get; set; }

        [Option("password", HelpText = "Passwort der Kennung")]
        public string Password { get; set; }

        [Option("pqlString", HelpText = "Abfrage; # steht fuer einen Zeilenumbruch")]
        public string PqlString { get; set; }

        [Option("pqlFile", HelpText = "PQL-Datei mit einer Abfrage je Zeile: Name;Abfrage")]
        public string PqlFile { get; set; }

        /// <summary>
        /// Nullable, so a missing option stays null instead of 0; by its help text the line numbers
        /// start at 1.
        /// </summary>
        [Option("pqlIndex", HelpText = "Nummer der Zeile in der PQL-Datei (ab 1)")]
        public int? PqlIndex { get; set; }

        /// <summary>
        /// The only option that also has a one-letter form, -X; as a bool it is a switch and takes
        /// no value.
        /// </summary>
        [Option('X', "crossCall", HelpText = "Aufruf aus dem Hauptprogramm: temporaere Markierungen, Ausgabe in queryResult.txt")]
        public bool CrossCall { get; set; }

        [Option("keepBefore", HelpText = "Markierungen vor der Abfrage behalten")]
        public bool KeepBefore { get; set; }

        [Option("keepAfter", HelpText = "Markierungen nach der Abfrage behalten")]
        public bool KeepAfter { get; set; }

        [Option("keywords", HelpText = "Schlagworte fuer die markierten Bilder, mit , getrennt")]
        public string Keywords { get; set; }

        [Option("persons", HelpText = "Personen fuer die markierten Bilder: Vorname,Nachname;...")]
        public string Persons { get; set; }

        [Option("categories", HelpText = "Kategorien fuer die markierten Bilder, mit , getrennt")]
        public string Categories { get; set; }

        [Option("locations", HelpText = "Orte fuer die markierten Bilder, mit , getrennt")]
        public string Locations { get; set; }

        [Option("resultsFile", HelpText = "Ergebnisdatei eines Berichts")]
        public string ResultsFile { get; set; }

        [Option("overwriteResults", HelpText = "Eine vorhandene Ergebnisdatei ueberschreiben")]
        public bool OverwriteResults { get; set; }

        /// <summary>
        /// Nine free-form string options without help text; the parser only stores their values.
        /// </summary>
        [Option("parameter1")] public string Parameter1 { get; set; }
        [Option("parameter2")] public string Parameter2 { get; set; }
        [Option("parameter3")] public string Parameter3 { get; set; }
        [Option("parameter4")] public string Parameter4 { get; set; }
        [Option("parameter5")] public string Parameter5 { get; set; }
        [Option("parameter6")] public string Parameter6 { get; set; }
        [Option("parameter7")] public string Parameter7 { get; set; }
        [Option("parameter8")] public string Parameter8 { get; set; }
        [Option("parameter9")] public string Parameter9 { get; set; }
    }
}
