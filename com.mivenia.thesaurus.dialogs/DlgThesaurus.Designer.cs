namespace com.mivenia.thesaurus.dialogs
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class DlgThesaurus
    {
        private ToolStrip toolStrip;
        private ToolStripButton btnFilter;
        private ToolStripButton btnSucheBegriff;
        private ToolStripButton btnTwoView;
        private ToolStripButton toolbarButtonMessagebox;
        private Panel panelOben;
        private ComboBox comboBox1;
        private Panel _panelFilterWarning;
        private Panel _panelSuchBegriffWarning;
        private SplitContainer splitContainer1;
        private TreeView _treeData;
        private TreeView _treeData_2;
        private ContextMenuStrip contextMenuTree;
        private ToolStripMenuItem alleKnotenToolStripMenuItem;
        private Panel panelUnten;
        private RadioButton radio_Import_Kategoriebaum;
        private RadioButton radio_Import_Ortbaum;
        private RadioButton radio_Import_Schlagwortbaum;
        private Button btnBaumUmstrukturieren;
        private Button _btnWeiter;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel tsStateOk;
        private ToolStripStatusLabel tsStateWarning;
        private ToolStripStatusLabel tsStateError;
        private ToolStripStatusLabel tsDiagnose;
        private ToolStripStatusLabel tsDiagnoseWarning;
        private ToolStripStatusLabel tsDiagnoseError;
        private ToolStripStatusLabel tsSelektion;

        private void InitializeComponent()
        {
            btnFilter = new ToolStripButton("Filter...", null, BtnFilterClick);
            btnSucheBegriff = new ToolStripButton("Begriff suchen...", null, BtnSucheBegriffClick);
            btnTwoView = new ToolStripButton("2-Baum Ansicht", null, TwoViewClick);
            toolbarButtonMessagebox = new ToolStripButton("Meldungen", null, ToolbarButtonMessageboxClick);
            toolStrip = new ToolStrip();
            toolStrip.Items.AddRange(new ToolStripItem[] { btnFilter, btnSucheBegriff, btnTwoView, toolbarButtonMessagebox });

            comboBox1 = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 8), Width = 330 };
            comboBox1.SelectedIndexChanged += ComboBox1SelectedIndexChanged;
            _panelFilterWarning = WarnPanel("Filter aktiv", 450);
            _panelSuchBegriffWarning = WarnPanel("Suchergebnis", 560);
            panelOben = new Panel { Dock = DockStyle.Top, Height = 38 };
            panelOben.Controls.AddRange(new Control[] {
                new Label { Text = "Strukturdefinition:", Location = new Point(6, 11), AutoSize = true },
                comboBox1, _panelFilterWarning, _panelSuchBegriffWarning });

            alleKnotenToolStripMenuItem = new ToolStripMenuItem("Alle Knoten sortieren", null, AlleKnotenToolStripMenuItemClick);
            contextMenuTree = new ContextMenuStrip();
            contextMenuTree.Items.Add(alleKnotenToolStripMenuItem);
            _treeData = Tree(true);
            _treeData_2 = Tree(false);
            _treeData_2.Visible = false;
            splitContainer1 = new SplitContainer { Dock = DockStyle.Fill, Panel2Collapsed = true };
            splitContainer1.Panel1.Controls.Add(_treeData);
            splitContainer1.Panel2.Controls.Add(_treeData_2);

            radio_Import_Kategoriebaum = new RadioButton { Text = "Kategoriebaum", Location = new Point(6, 10), AutoSize = true, Checked = true };
            radio_Import_Ortbaum = new RadioButton { Text = "Ortbaum", Location = new Point(130, 10), AutoSize = true };
            radio_Import_Schlagwortbaum = new RadioButton { Text = "Schlagwortbaum", Location = new Point(230, 10), AutoSize = true };
            btnBaumUmstrukturieren = new Button { Text = "Baum umstrukturieren", Location = new Point(370, 6), Width = 150 };
            btnBaumUmstrukturieren.Click += BtnBaumUmstrukturierenClick;
            _btnWeiter = new Button { Text = "Weiter", Location = new Point(530, 6), Enabled = false };
            _btnWeiter.Click += BtnWeiterClick;
            panelUnten = new Panel { Dock = DockStyle.Bottom, Height = 38 };
            panelUnten.Controls.AddRange(new Control[] {
                radio_Import_Kategoriebaum, radio_Import_Ortbaum, radio_Import_Schlagwortbaum, btnBaumUmstrukturieren, _btnWeiter });

            tsStateOk = State("OK", TsStateOkClick);
            tsStateWarning = State("Warnungen", TsStateWarningClick);
            tsStateError = State("Fehler", TsStateErrorClick);
            tsDiagnose = State("Diagnose", TsDiagnoseClick);
            tsDiagnoseWarning = State("Diagnose (Warnungen)", TsDiagnoseWarningClick);
            tsDiagnoseError = State("Diagnose (Fehler)", TsDiagnoseErrorClick);
            tsStateWarning.Visible = tsStateError.Visible = false;
            tsSelektion = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
            statusStrip = new StatusStrip();
            statusStrip.Items.AddRange(new ToolStripItem[] {
                tsStateOk, tsStateWarning, tsStateError, tsDiagnose, tsDiagnoseWarning, tsDiagnoseError, tsSelektion });

            ClientSize = new Size(700, 500);
            Controls.Add(splitContainer1);
            Controls.Add(panelOben);
            Controls.Add(toolStrip);
            Controls.Add(panelUnten);
            Controls.Add(statusStrip);
            Text = "mivenia Thesaurus";
        }

        private static Panel WarnPanel(string text, int x)
        {
            var panel = new Panel { Location = new Point(x, 8), Size = new Size(100, 22), BackColor = Color.Khaki, Visible = false };
            panel.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            return panel;
        }

        private TreeView Tree(bool checkBoxes)
        {
            var tree = new TreeView { Dock = DockStyle.Fill, CheckBoxes = checkBoxes, HideSelection = false, ContextMenuStrip = contextMenuTree };
            tree.MouseDown += TreeMouseDown;
            tree.ItemDrag += TreeItemDrag;
            tree.DragOver += TreeDragOver;
            tree.DragDrop += TreeDragDrop;
            return tree;
        }

        private static ToolStripStatusLabel State(string text, System.EventHandler click)
        {
            var label = new ToolStripStatusLabel(text) { IsLink = true };
            label.Click += click;
            return label;
        }
    }
}
