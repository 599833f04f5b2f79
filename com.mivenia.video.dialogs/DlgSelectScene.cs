/*
 * A dialog with a slider and a number box that follow each other, both running from 0 to 100; the
 * caller reads Percent after the dialog closes.
 */
using System.Windows.Forms;

namespace com.mivenia.video.dialogs
{
    /// <summary>
    /// Asks for the position in the film to go to, in percent of its length.
    /// </summary>
    public class DlgSelectScene : Form
    {
        private readonly TrackBar _position = new TrackBar { Minimum = 0, Maximum = 100, TickFrequency = 10, Width = 300 };
        private readonly NumericUpDown _percent = new NumericUpDown { Minimum = 0, Maximum = 100 };

        public DlgSelectScene()
        {
            Text = "Gehe zu Scene";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            // Each control copies its value into the other. Setting a control to the value it
            // already holds raises no ValueChanged, so the echo stops after one round.
            _position.ValueChanged += (sender, e) => _percent.Value = _position.Value;
            // The cast cannot lose range, since both controls run from 0 to 100.
            _percent.ValueChanged += (sender, e) => _position.Value = (int)_percent.Value;

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            var layout = new FlowLayoutPanel { AutoSize = true, Padding = new Padding(10) };
            layout.Controls.Add(new Label { Text = "Position (%)", AutoSize = true });
            layout.Controls.Add(_position);
            layout.Controls.Add(_percent);
            layout.Controls.Add(ok);
            layout.Controls.Add(cancel);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public int Percent
        {
            // Reads the slider, which matches the number box after either one changes; it is 0 if
            // neither was touched.
            get { return _position.Value; }
        }
    }
}
