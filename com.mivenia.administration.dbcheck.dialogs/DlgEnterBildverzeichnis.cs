/*
 * Collects one or more folder paths for the picture directory in a small modal form and returns
 * them as one ';'-separated string. Folders are added through a folder browser, and a list of the
 * picked paths rejects duplicates. The text-changed handler keeps that list and the enabled state
 * of OK and Clear in step with the text box. The caller reads SelectedPath once the dialog has
 * closed with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.mivenia.framework.common.logging;
using com.mivenia.framework.common.ui.XMessageBox;

namespace com.mivenia.administration.dbcheck.dialogs
{
    /// <summary>
    /// Lets the user collect one or more picture folders; the result is the text box content, with
    /// paths joined by ';'.
    /// </summary>
    public class DlgEnterBildverzeichnis : Form
    {
        /// <summary>
        /// Returns the raw box content, neither trimmed nor checked, so it can hold hand-typed text
        /// as well as picked paths.
        /// </summary>
        public string SelectedPath
        {
            get { return txtVerzeichnis.Text; } 
        }
      
        /// <summary>
        /// Created once in the constructor and reused for every pick; Dispose releases it.
        /// </summary>
        private readonly FolderBrowserDialog _folderBrowserDialog;
        /// <summary>
        /// Preselects the folder chosen last, so successive picks start from there.
        /// </summary>
        private string _lastSelectedPath;

        private readonly ToolTip _toolTip = new ToolTip();
        /// <summary>
        /// Tracks the picked paths only to reject duplicates; SelectedPath reads the text box, so
        /// text typed by hand is returned too but never added here, and paths deleted by hand
        /// leave it.
        /// </summary>
        private readonly List<String> _lstPathes = new List<String>();
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DlgEnterBildverzeichnis));

        private IContainer components;
        private Label label1;
        private TextBox txtVerzeichnis;
        private Button btnClearAll;
        private Button btnSelectPath;
        private Button btnOK;
        private Button btnCancel;

        private void ApplyToolTips()
        {
            using (LogManager.GetTracer(Logger))
            {
                // Reset first so repeated calls do not stack tooltips; toggling Active off and on
                // makes the new settings take effect.
                _toolTip.RemoveAll();
                _toolTip.InitialDelay = 0;
                _toolTip.ShowAlways = true;
                _toolTip.Active = false;
                _toolTip.Active = true;
                _toolTip.SetToolTip(btnClearAll, "Auswahl zurücksetzen");
                _toolTip.SetToolTip(btnSelectPath, "ein zusätzliches Verzeichnis auswählen");
            }
        }

        public DlgEnterBildverzeichnis()
        {
            using (LogManager.GetTracer(Logger))
            {
                _folderBrowserDialog = new FolderBrowserDialog();
                InitializeComponent();

                // Has to follow InitializeComponent, because the buttons it assigns tooltips to
                // are null until then.
                ApplyToolTips();
                
                // Both start disabled and are enabled by the text-changed handler once the box has
                // text.
                btnOK.Enabled = false;
                btnClearAll.Enabled = false;
            }
        }
        void TextBox1TextChanged(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // OK and Clear share one rule: enabled only while the text box is not empty.
                btnClearAll.Enabled = !String.IsNullOrEmpty(txtVerzeichnis.Text);
                btnOK.Enabled = btnClearAll.Enabled;
                // Splitting "C:\a;D:\b" gives {"C:\a", "D:\b"}. If the user deletes ";D:\b", that
                // path leaves the list and can be picked again. Matching is exact, so a path
                // edited by even one character also drops out.
                string[] pfade = txtVerzeichnis.Text.Split(';');
                _lstPathes.RemoveAll(p => Array.IndexOf(pfade, p) < 0);
            }
        }

        void BtnSelectPathClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                _folderBrowserDialog.Description = "Bitte wählen Sie den Pfad des Bildverzeichnisses";
                // SelectedPath is set afterwards, so the last pick is preselected inside the My
                // Computer tree.
                _folderBrowserDialog.RootFolder = Environment.SpecialFolder.MyComputer;
                _folderBrowserDialog.ShowNewFolderButton = false;

                if (!String.IsNullOrEmpty(_lastSelectedPath))
                {
                    _folderBrowserDialog.SelectedPath = _lastSelectedPath;
                }

                // A cancelled browser leaves the text, the list and _lastSelectedPath unchanged.
                if (_folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    string currentSelectedDirName = _folderBrowserDialog.SelectedPath;

                    // Exact, case-sensitive string match, so the same folder written in different
                    // case is accepted twice.
                    if (_lstPathes.Contains(currentSelectedDirName))
                    {
                        XMessageBox.Show("Der Pfad ist bereits in der Liste der Datenbankverzeichnisse enthalten." + Environment.NewLine + "Bitte wählen Sie ein anderes Verzeichnis und versuchen es erneut.", "Datenbankverzeichnis hinzufügen", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
                        return;
                    }

                    // Only accepted picks become the new start folder; a rejected duplicate does
                    // not move it.
                    _lastSelectedPath = currentSelectedDirName;
                    _lstPathes.Add(_lastSelectedPath);

                    if (String.IsNullOrEmpty(txtVerzeichnis.Text))
                    {
                        txtVerzeichnis.Text = _lastSelectedPath;
                    }
                    else
                    {
                        // Paths are separated by ';', so readers of SelectedPath must split on it.
                        txtVerzeichnis.Text = txtVerzeichnis.Text + ";" + _lastSelectedPath;
                    }
                }
            }
        }
        void BtnOKClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // OK is enabled only while the text box is non-empty, so a click here returns OK
                // with some text in SelectedPath.
                DialogResult = DialogResult.OK;
                Close();
            }
        }
        void BtnCancelClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // btnCancel also carries DialogResult.Cancel and is the form's CancelButton, so
                // Escape ends with the same result.
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }
        void BtnClearAllClick(object sender, EventArgs e)
        {
            using (LogManager.GetTracer(Logger))
            {
                // Setting the text fires TextBox1TextChanged, which disables OK and Clear again.
                txtVerzeichnis.Text = "";
                // The list is cleared along with the text so that earlier paths can be picked
                // again.
                _lstPathes.Clear();
            }
        }

        /// <summary>
        /// The tooltip and the folder browser are not added to components, so they are disposed
        /// here explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                _toolTip.Dispose();
                _folderBrowserDialog.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All event subscriptions are made here, so the handlers only run once this has been
        /// called. The height is fixed at 120 while the width can range from 400 to 800, and the
        /// anchored text box stretches with it.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DlgEnterBildverzeichnis));
            this.label1 = new Label();
            this.txtVerzeichnis = new TextBox();
            this.btnClearAll = new Button();
            this.btnSelectPath = new Button();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(77, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Bildverzeichnis";
            // 
            // txtVerzeichnis
            // 
            this.txtVerzeichnis.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.txtVerzeichnis.Location = new Point(95, 12);
            this.txtVerzeichnis.Name = "txtVerzeichnis";
            this.txtVerzeichnis.Size = new Size(229, 20);
            this.txtVerzeichnis.TabIndex = 1;
            this.txtVerzeichnis.TextChanged += new EventHandler(this.TextBox1TextChanged);
            // 
            // btnClearAll
            // 
            this.btnClearAll.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.btnClearAll.AutoSize = true;
            this.btnClearAll.FlatAppearance.BorderColor = SystemColors.Control;
            this.btnClearAll.FlatAppearance.BorderSize = 0;
            this.btnClearAll.FlatStyle = FlatStyle.Flat;
            this.btnClearAll.Image = Properties.Resources.Delete;
            this.btnClearAll.Location = new Point(330, 11);
            this.btnClearAll.Name = "btnClearAll";
            this.btnClearAll.Size = new Size(22, 22);
            this.btnClearAll.TabIndex = 15;
            this.btnClearAll.UseVisualStyleBackColor = true;
            this.btnClearAll.Click += new EventHandler(this.BtnClearAllClick);
            // 
            // btnSelectPath
            // 
            this.btnSelectPath.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right));
            this.btnSelectPath.AutoSize = true;
            this.btnSelectPath.FlatAppearance.BorderColor = SystemColors.Control;
            this.btnSelectPath.FlatAppearance.BorderSize = 0;
            this.btnSelectPath.FlatStyle = FlatStyle.Flat;
            this.btnSelectPath.Image = Properties.Resources.openHS;
            this.btnSelectPath.Location = new Point(358, 11);
            this.btnSelectPath.Name = "btnSelectPath";
            this.btnSelectPath.Size = new Size(22, 22);
            this.btnSelectPath.TabIndex = 16;
            this.btnSelectPath.UseVisualStyleBackColor = true;
            this.btnSelectPath.Click += new EventHandler(this.BtnSelectPathClick);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnOK.Location = new Point(227, 50);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 17;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.BtnOKClick);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(308, 50);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 18;
            this.btnCancel.Text = "Abbrechen";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.BtnCancelClick);
            // 
            // DlgEnterBildverzeichnis
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(392, 86);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnSelectPath);
            this.Controls.Add(this.btnClearAll);
            this.Controls.Add(this.txtVerzeichnis);
            this.Controls.Add(this.label1);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MaximumSize = new Size(800, 120);
            this.MinimizeBox = false;
            this.MinimumSize = new Size(400, 120);
            this.Name = "DlgEnterBildverzeichnis";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Bitte wählen Sie das Bildverzeichnis";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
