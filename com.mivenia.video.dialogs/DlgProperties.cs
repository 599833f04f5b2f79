/*
 * A dialog that loads seven video settings from a registry key under the current user, shows them
 * in a two-column table and writes them back when OK is clicked. The constructor reads each value
 * through RegistryAccessor, clamps the numbers into the range of their controls and builds the
 * layout. OkClick then writes every value through CreateSubKey, which opens the key or creates it
 * when it is missing. Cancel, Escape or closing the window writes nothing.
 */
using System;
using System.Windows.Forms;
using com.mivenia.transfer.tools;
using Microsoft.Win32;

namespace com.mivenia.video.dialogs
{
    /// <summary>
    /// Edits the video settings in the picdb registry key; OK stores them as text, as VB's
    /// SaveSetting does.
    /// </summary>
    public class DlgProperties : Form
    {
        private readonly TextBox _verzeichnisSzenenbilder = new TextBox { Width = 300 };
        /// <summary>
        /// These ranges are what Clamp keeps a stored value within: 1 to 1000 scene pictures, a
        /// threshold of 1 to 99 percent and a fast-forward factor of 1 to 100.
        /// </summary>
        private readonly NumericUpDown _anzahlSzenenbilder = new NumericUpDown { Minimum = 1, Maximum = 1000 };
        private readonly NumericUpDown _schwellwert = new NumericUpDown { Minimum = 1, Maximum = 99 };
        private readonly NumericUpDown _schnellvorlaufFaktor = new NumericUpDown { Minimum = 1, Maximum = 100 };
        private readonly CheckBox _shouldExplode = new CheckBox { Text = "Szenenbilder gleichmäßig verteilt (sonst bei Szenenwechseln)", AutoSize = true };
        private readonly CheckBox _appleCompatibility = new CheckBox { Text = "Apple-kompatibel konvertieren", AutoSize = true };
        private readonly CheckBox _ignoreAutorotate = new CheckBox { Text = "Automatische Drehung ignorieren", AutoSize = true };

        public DlgProperties()
        {
            Text = "Einstellungen";
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;

            const string key = DialogConstans.PicdbRegistryKey;
            // The user's documents folder is passed along for the folder setting.
            _verzeichnisSzenenbilder.Text = RegistryAccessor.HKCUReadString(key, DialogConstans.RegKeyMiveniaVerzeichnisSzenenBilder,
                Environment.GetFolderPath(Environment.SpecialFolder.Personal));
            // Setting Value outside Minimum to Maximum throws, so a stored number is clamped
            // first: a stored 0 shows as 1 and 5000 as 1000.
            _anzahlSzenenbilder.Value = Clamp(_anzahlSzenenbilder, RegistryAccessor.HKCUReadInt(key, DialogConstans.RegKeyMiveniaAnzahlSzenenBilder, 10));
            _schwellwert.Value = Clamp(_schwellwert, RegistryAccessor.HKCUReadInt(key, DialogConstans.RegKeyMiveniaSchwellwertSzenenWechelBilder, 50));
            _schnellvorlaufFaktor.Value = Clamp(_schnellvorlaufFaktor, RegistryAccessor.HKCUReadInt(key, DialogConstans.RegKeyMiveniaSchnellvorlaufFaktor, 4));
            _shouldExplode.Checked = RegistryAccessor.HKCUReadBool(key, DialogConstans.RegKeyMiveniaShouldExplode, true);
            _appleCompatibility.Checked = RegistryAccessor.HKCUReadBool(key, DialogConstans.RegKeyAppleCompatibility, false);
            _ignoreAutorotate.Checked = RegistryAccessor.HKCUReadBool(key, DialogConstans.RegKeyIgnoreAutorotate, false);

            var browse = new Button { Text = "...", Width = 30 };
            browse.Click += BrowseClick;
            var folder = new FlowLayoutPanel { AutoSize = true, Margin = Padding.Empty };
            folder.Controls.Add(_verzeichnisSzenenbilder);
            folder.Controls.Add(browse);

            // With two columns, each AddRow call puts its label in the first cell and its control
            // in the second, so the rows appear in the order they are added.
            var layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Padding = new Padding(10) };
            AddRow(layout, "Ordner für Szenenbilder", folder);
            AddRow(layout, "Anzahl Szenenbilder", _anzahlSzenenbilder);
            AddRow(layout, "Schwellwert Szenenwechsel (%)", _schwellwert);
            AddRow(layout, "Faktor Schnelldurchlauf", _schnellvorlaufFaktor);
            // The empty label keeps each check box in the second column, lined up with the other
            // fields.
            AddRow(layout, string.Empty, _shouldExplode);
            AddRow(layout, string.Empty, _appleCompatibility);
            AddRow(layout, string.Empty, _ignoreAutorotate);

            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            // The button also carries DialogResult.OK, so the dialog closes only after OkClick has
            // written the values.
            ok.Click += OkClick;
            var cancel = new Button { Text = "Abbrechen", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            layout.Controls.Add(buttons);
            // The button panel is the last cell and spans both columns, so it takes a full row
            // under the fields.
            layout.SetColumnSpan(buttons, 2);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private static void AddRow(TableLayoutPanel layout, string label, Control control)
        {
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(control);
        }

        /// <summary>
        /// Example: for the picture count (1 to 1000), a stored 0 gives Max(1, Min(1000, 0)) = 1.
        /// </summary>
        private static decimal Clamp(NumericUpDown field, int value)
        {
            return Math.Max(field.Minimum, Math.Min(field.Maximum, value));
        }

        private void BrowseClick(object sender, EventArgs e)
        {
            // The browser opens at the folder now in the text box, and only OK replaces that text.
            using (var dialog = new FolderBrowserDialog { SelectedPath = _verzeichnisSzenenbilder.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _verzeichnisSzenenbilder.Text = dialog.SelectedPath;
                }
            }
        }

        private void OkClick(object sender, EventArgs e)
        {
            // Every value is written as a string, the numbers and flags too: 10 is stored as "10"
            // and a checked box as "True".
            using (var key = Registry.CurrentUser.CreateSubKey(DialogConstans.PicdbRegistryKey))
            {
                key.SetValue(DialogConstans.RegKeyMiveniaVerzeichnisSzenenBilder, _verzeichnisSzenenbilder.Text);
                key.SetValue(DialogConstans.RegKeyMiveniaAnzahlSzenenBilder, _anzahlSzenenbilder.Value.ToString());
                key.SetValue(DialogConstans.RegKeyMiveniaSchwellwertSzenenWechelBilder, _schwellwert.Value.ToString());
                key.SetValue(DialogConstans.RegKeyMiveniaSchnellvorlaufFaktor, _schnellvorlaufFaktor.Value.ToString());
                key.SetValue(DialogConstans.RegKeyMiveniaShouldExplode, _shouldExplode.Checked.ToString());
                key.SetValue(DialogConstans.RegKeyAppleCompatibility, _appleCompatibility.Checked.ToString());
                key.SetValue(DialogConstans.RegKeyIgnoreAutorotate, _ignoreAutorotate.Checked.ToString());
            }
        }
    }
}
