namespace com.mivenia.thesaurus.dialogs
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Asks for the term whose structure definitions are wanted, or to list all of them again.
    /// </summary>
    public class DlgSucheBegriff : Form
    {
        private readonly TextBox _txtSuchbegriff;

        public DlgSucheBegriff()
        {
            Text = "Begriff suchen";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ClientSize = new Size(330, 80);
            _txtSuchbegriff = new TextBox { Location = new Point(80, 10), Width = 240 };
            var suchen = new Button { Text = "Suchen", DialogResult = DialogResult.OK, Location = new Point(80, 45) };
            var zuruecksetzen = new Button { Text = "Alle", DialogResult = DialogResult.OK, Location = new Point(160, 45) };
            zuruecksetzen.Click += (sender, e) => IsReset = true;
            var abbrechen = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel, Location = new Point(245, 45) };
            Controls.AddRange(new Control[] {
                new Label { Text = "Begriff:", Location = new Point(10, 13), AutoSize = true },
                _txtSuchbegriff, suchen, zuruecksetzen, abbrechen });
            AcceptButton = suchen;
            CancelButton = abbrechen;
        }

        /// <summary>
        /// True when all definitions are to be listed again instead of searching.
        /// </summary>
        public bool IsReset { get; private set; }

        public string Suchbegriff { get { return _txtSuchbegriff.Text.Trim(); } }
    }
}
