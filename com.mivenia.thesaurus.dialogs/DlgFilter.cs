/*
 * Shows a fixed-size dialog with three labelled text boxes, prefilled from the constructor
 * arguments, and OK and Cancel buttons that are bound to Enter and Escape. After the dialog
 * closes, the caller reads the trimmed texts through the three properties.
 */
namespace com.mivenia.thesaurus.dialogs
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the author, category and description that the listed structure definitions must
    /// contain; empty fields do not filter.
    /// </summary>
    public class DlgFilter : Form
    {
        private readonly TextBox _txtAutor;
        private readonly TextBox _txtKategorie;
        private readonly TextBox _txtBeschreibung;

        public DlgFilter(string autor, string kategorie, string beschreibung)
        {
            Text = "Filter";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(330, 140);
            _txtAutor = Feld("Autor:", autor, 10);
            _txtKategorie = Feld("Kategorie:", kategorie, 40);
            _txtBeschreibung = Feld("Beschreibung:", beschreibung, 70);
            // Because the buttons carry a DialogResult, a dialog shown modally closes with that
            // result without any click handler.
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(160, 105) };
            var abbrechen = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(245, 105) };
            Controls.AddRange(new Control[] { ok, abbrechen });
            AcceptButton = ok;
            CancelButton = abbrechen;
        }

        /// <summary>
        /// Trimmed, so a field holding only blanks reads as an empty string.
        /// </summary>
        public string Autor { get { return _txtAutor.Text.Trim(); } }
        public string Kategorie { get { return _txtKategorie.Text.Trim(); } }
        public string Beschreibung { get { return _txtBeschreibung.Text.Trim(); } }

        /// <summary>
        /// Places the label 3 pixels lower than its box so the two texts line up; for example, y =
        /// 40 puts the box at (100, 40) and the label at (10, 43).
        /// </summary>
        private TextBox Feld(string name, string wert, int y)
        {
            var textBox = new TextBox { Text = wert, Location = new Point(100, y), Width = 220 };
            Controls.Add(new Label { Text = name, Location = new Point(10, y + 3), AutoSize = true });
            Controls.Add(textBox);
            return textBox;
        }
    }
}
