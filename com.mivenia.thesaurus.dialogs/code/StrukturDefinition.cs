using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace com.mivenia.thesaurusCore.code
{
    /// <summary>
    /// A structure definition: its author, category and description, and its terms as paths from
    /// the top of the tree ("Europa;Frankreich;Paris"). The file holds the three header lines
    /// "Autor;...", "Kategorie;..." and "Beschreibung;..." and then one path a line.
    /// </summary>
    public class StrukturDefinition
    {
        public const char Trenner = ';';

        public string Name { get; private set; }
        public string Autor { get; private set; }
        public string Kategorie { get; private set; }
        public string Beschreibung { get; private set; }
        public List<string[]> Begriffe { get; private set; }

        public StrukturDefinition(string name, string inhalt)
        {
            Name = name;
            Autor = Kategorie = Beschreibung = "";
            Begriffe = new List<string[]>();
            foreach (string[] zeile in LesePfade(new StringReader(inhalt)))
            {
                string wert = zeile.Length > 1 ? zeile[1] : "";
                if (zeile[0] == "Autor") Autor = wert;
                else if (zeile[0] == "Kategorie") Kategorie = wert;
                else if (zeile[0] == "Beschreibung") Beschreibung = wert;
                else Begriffe.Add(zeile);
            }
        }

        /// <summary>
        /// True when each filter value that is set occurs in its field, ignoring case.
        /// </summary>
        public bool PasstZuFilter(string autor, string kategorie, string beschreibung)
        {
            return Passt(Autor, autor) && Passt(Kategorie, kategorie) && Passt(Beschreibung, beschreibung);
        }

        private static bool Passt(string wert, string filter)
        {
            return string.IsNullOrEmpty(filter) || wert.IndexOf(filter, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}, {2})", Beschreibung.Length > 0 ? Beschreibung : Name, Autor, Kategorie);
        }

        public static IEnumerable<string[]> LesePfade(TextReader reader)
        {
            string zeile;
            while ((zeile = reader.ReadLine()) != null)
            {
                if (zeile.Trim().Length > 0) yield return zeile.Split(Trenner);
            }
        }
    }

    /// <summary>
    /// Fetches the structure definitions from the server named by the setting "StrukturServer".
    /// </summary>
    public class StrukturServerClient
    {
        private readonly string _adresse;

        public StrukturServerClient()
        {
            _adresse = ConfigurationManager.AppSettings["StrukturServer"].TrimEnd('/') + "/strukturdefinitionen";
        }

        /// <summary>
        /// All definitions, or with a term only those that contain it.
        /// </summary>
        public List<StrukturDefinition> GetStrukturDefinitionen(string begriff)
        {
            var result = new List<StrukturDefinition>();
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                string liste = client.DownloadString(string.IsNullOrEmpty(begriff)
                    ? _adresse : _adresse + "?begriff=" + Uri.EscapeDataString(begriff));
                foreach (string name in liste.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    result.Add(new StrukturDefinition(name, client.DownloadString(_adresse + "/" + Uri.EscapeDataString(name))));
                }
            }
            return result;
        }
    }
}
