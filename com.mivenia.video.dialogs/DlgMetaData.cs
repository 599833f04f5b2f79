/*
 * A fixed-size window that shows a report as read-only monospaced text without line wrapping, with
 * a single button to close it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace com.mivenia.video.dialogs
{
    /// <summary>
    /// Shows the metadata report of the open video.
    /// </summary>
    public class DlgMetaData : Form
    {
        public DlgMetaData(string reportText)
        {
            Text = "Metadaten";
            Width = 900;
            Height = 600;
            StartPosition = FormStartPosition.CenterParent;
            var close = new Button { Text = "Schließen", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(new TextBox
            {
                Text = reportText, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false,
                Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9)
            });
            // The fill text box is added before the bottom-docked button; docking lays out the
            // later control first, so the button takes its strip and the text box fills the rest.
            Controls.Add(close);
            CancelButton = close;
            // Focusing the button lets Enter and Escape close the dialog at once.
            ActiveControl = close;
        }
    }
}
