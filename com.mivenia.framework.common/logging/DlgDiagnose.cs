/*
 * Builds a read-only diagnosis window with an optional error note first. After it come the file
 * name and last 200 lines of each log4net file appender's file, in a monospaced box scrolled to
 * the end once the form appears. Setting HinweisZumFehler rebuilds the whole text with the new
 * note, and the constructor first builds it with none.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using log4net.Appender;

namespace com.mivenia.framework.common.logging
{
    /// <summary>
    /// Shows the note on an error, if any, and the end of the program's log file.
    /// </summary>
    public class DlgDiagnose : Form
    {
        private const int LogLines = 200;
        private readonly TextBox _text = new TextBox
        {
            Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill,
            Font = new Font(FontFamily.GenericMonospace, 9)
        };

        public DlgDiagnose()
        {
            Text = "Diagnose";
            Width = 800;
            Height = 500;
            StartPosition = FormStartPosition.CenterParent;
            var close = new Button { Text = "Schließen", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(_text);
            Controls.Add(close);
            CancelButton = close;
            ActiveControl = close;
            Shown += (sender, e) =>
            {
                _text.Select(_text.TextLength, 0);
                _text.ScrollToCaret();
            };
            ShowText(null);
        }

        public string HinweisZumFehler
        {
            set { ShowText(value); }
        }

        private void ShowText(string hinweis)
        {
            var text = string.IsNullOrEmpty(hinweis) ? string.Empty : hinweis + Environment.NewLine + Environment.NewLine;
            foreach (var appender in log4net.LogManager.GetRepository(typeof(LogManager).Assembly).GetAppenders().OfType<FileAppender>())
            {
                text += "Protokoll " + appender.File + ":" + Environment.NewLine;
                if (File.Exists(appender.File))
                {
                    // FileShare.ReadWrite lets the file be read while the logger still holds it
                    // open for writing.
                    using (var reader = new StreamReader(new FileStream(appender.File, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        // With 250 parts, Skip(50) keeps the last 200; with 200 or fewer, Math.Max
                        // gives 0 and all are kept. A trailing newline counts as an empty last
                        // part.
                        var lines = reader.ReadToEnd().Split('\n');
                        text += string.Join("\n", lines.Skip(Math.Max(0, lines.Length - LogLines))).Replace("\n", Environment.NewLine);
                    }
                }
            }
            _text.Text = text;
        }
    }
}
