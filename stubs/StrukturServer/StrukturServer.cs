// Stand-in for the server of structure definitions, which is not part of this project: serves
// the definition files (*.csv) of one folder over HTTP.
//   GET /strukturdefinitionen                 the file names, one a line
//   GET /strukturdefinitionen?begriff=TERM    the names of the files that hold TERM as a term
//   GET /strukturdefinitionen/NAME            the file itself
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace com.mivenia.stubs
{
    public static class StrukturServer
    {
        private const string Pfad = "/strukturdefinitionen";

        public static void Main(string[] args)
        {
            string ordner = args[0];
            var listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 1 ? args[1] : "http://127.0.0.1:8096/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string antwort = null;
                string pfad = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (pfad == Pfad)
                {
                    string begriff = context.Request.QueryString["begriff"];
                    antwort = string.Join("\n", Directory.GetFiles(ordner, "*.csv").OrderBy(f => f)
                        .Where(f => begriff == null || EnthaeltBegriff(f, begriff)).Select(Path.GetFileName));
                }
                else if (pfad.StartsWith(Pfad + "/"))
                {
                    string datei = Path.Combine(ordner, Path.GetFileName(Uri.UnescapeDataString(pfad.Substring(Pfad.Length + 1))));
                    if (File.Exists(datei)) antwort = File.ReadAllText(datei, Encoding.UTF8);
                }
                context.Response.StatusCode = antwort == null ? 404 : 200;
                byte[] daten = Encoding.UTF8.GetBytes(antwort ?? "");
                context.Response.ContentType = "text/plain; charset=utf-8";
                context.Response.OutputStream.Write(daten, 0, daten.Length);
                context.Response.Close();
            }
        }

        // The first three lines are the author, category and description; the terms follow.
        private static bool EnthaeltBegriff(string datei, string begriff)
        {
            return File.ReadLines(datei, Encoding.UTF8).Skip(3)
                .Any(zeile => zeile.Split(';').Any(b => string.Equals(b.Trim(), begriff.Trim(), StringComparison.CurrentCultureIgnoreCase)));
        }
    }
}
