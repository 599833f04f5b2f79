using System;
using System.Linq;
using System.Windows.Forms;

namespace com.mivenia.framework.common.ui.XMessageBox
{
    /// <summary>
    /// Lists the suppressed messages; the checked ones are shown again from now on.
    /// </summary>
    public class XMessageBoxManager : Form
    {
        private readonly CheckedListBox _messages = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        public XMessageBoxManager()
        {
            Text = "Ausgeblendete Meldungen verwalten";
            Width = 600;
            Height = 350;
            StartPosition = FormStartPosition.CenterParent;
            var showAgain = new Button { Text = "Wieder anzeigen", AutoSize = true };
            showAgain.Click += ShowAgainClick;
            var close = new Button { Text = "Schließen", DialogResult = DialogResult.OK, AutoSize = true };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(close);
            // In right-to-left flow the first button added sits rightmost, so Close ends up at the
            // right edge.
            buttons.Controls.Add(showAgain);
            Controls.Add(_messages);
            Controls.Add(buttons);
            CancelButton = close;
            FillList();
        }

        private void FillList()
        {
            _messages.Items.Clear();
            foreach (var message in XMessageBox.SuppressedMessages)
            {
                _messages.Items.Add(new Entry { Message = message });
            }
        }

        private void ShowAgainClick(object sender, EventArgs e)
        {
            // The checked entries are copied into a list before any message is shown again. The
            // list box is then rebuilt from XMessageBox.SuppressedMessages.
            foreach (var entry in _messages.CheckedItems.Cast<Entry>().ToList())
            {
                XMessageBox.ShowAgain(entry.Message);
            }
            FillList();
        }

        private class Entry
        {
            public XMessageBox.SuppressedMessage Message;

            public override string ToString()
            {
                var text = Message.Text ?? string.Empty;
                // Only the first line of the text is shown, trimmed, and a null text counts as
                // empty. For example, "Fehler\nDetails" gives "Caption: Fehler (Result)".
                return Message.Caption + ": " + text.Split('\n')[0].Trim() + " (" + Message.Result + ")";
            }
        }
    }
}
