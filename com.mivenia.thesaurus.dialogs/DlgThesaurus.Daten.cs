/*
 * Drives the data side of the thesaurus window. Structure definitions are fetched through the
 * server client; DataBind lists those that pass the author, category and description filter, and
 * selecting one turns its term paths into a checkable tree. Paths can also be read from a UTF-8
 * file, and saving merges the chosen database tree with the current definition. On Weiter, each
 * checked node is passed with its nearest checked ancestor to MiveniaBaum.Uebernehmen. The log
 * health and trace events are subscribed in the constructor, marshalled to the UI thread, and
 * unsubscribed on close.
 */
namespace com.mivenia.thesaurus.dialogs
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Windows.Forms;

    using com.mivenia.framework.common;
    using com.mivenia.framework.common.logging;
    using com.mivenia.framework.common.ui.XMessageBox;
    using com.mivenia.thesaurusCore.code;
    using com.mivenia.thesaurusCore.mivenia.dal;

    /// <summary>
    /// The thesaurus: shows the structure definitions of the server as trees and takes terms into
    /// the category, place or keyword tree of the picture database.
    /// </summary>
    public partial class DlgThesaurus
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(DlgThesaurus));
        /// <summary>
        /// Base name of the file that holds the suppressed-message settings; they are loaded in the
        /// constructor and stored in OnFormClosed.
        /// </summary>
        private const string FileNameSuppressedMessages = "miveniaThesaurusSuppressedMessages";

        private readonly StrukturServerClient _server = new StrukturServerClient();
        private List<StrukturDefinition> _definitionen = new List<StrukturDefinition>();
        /// <summary>
        /// Each entry is one path of terms from the root down; AfterFileRead builds the tree from
        /// all of them.
        /// </summary>
        private List<string[]> _gelesenePfade = new List<string[]>();
        private string _filterAutor = "";
        private string _filterKategorie = "";
        private string _filterBeschreibung = "";
        private bool _twoViewDisplay;
        private TreeView _currentTreeViewInContext;

        public DlgThesaurus()
        {
            InitializeComponent();
            LogManager.HealthChanged += LogManagerOnHealthChanged;
            LogManager.TraceEnabledChanged += LogManagerTraceEnabledChanged;
            // Called once directly so the diagnose labels match the current trace state before any
            // change event arrives; the two false flags select the plain diagnose label whenever
            // tracing is on.
            LogManagerTraceEnabledChanged(LogManager.IsTraceEnabled, false, false);
            XMessageBox.LoadSuppressedMessages(Io.GetFileNameInMiveniaDocuments(FileNameSuppressedMessages));
            // A WebException from the server is only logged, so the window still opens, with no
            // definitions listed.
            try
            {
                GetStrukturDefinitionenFromServer();
            }
            catch (WebException e)
            {
                Logger.Error("Der Server für Strukturdefinitionen ist nicht erreichbar: " + e.Message);
            }
        }

        private StrukturDefinition AktuelleDefinition
        {
            // Null when nothing is selected.
            get { return comboBox1.SelectedItem as StrukturDefinition; }
        }

        private MiveniaBaum.Art GewaehlterBaum
        {
            get
            {
                // When both are checked, Ortbaum takes precedence over Schlagwortbaum;
                // Kategoriebaum is used when neither is checked.
                return radio_Import_Ortbaum.Checked ? MiveniaBaum.Art.Ortbaum
                    : radio_Import_Schlagwortbaum.Checked ? MiveniaBaum.Art.Schlagwortbaum : MiveniaBaum.Art.Kategoriebaum;
            }
        }

        /// <summary>
        /// Lists the definitions that pass the filter; the first one is shown as the tree.
        /// </summary>
        private void DataBind()
        {
            comboBox1.Items.Clear();
            foreach (StrukturDefinition definition in _definitionen)
            {
                if (definition.PasstZuFilter(_filterAutor, _filterKategorie, _filterBeschreibung))
                    comboBox1.Items.Add(definition);
            }
            // Selecting the first item raises SelectedIndexChanged, and
            // ComboBox1SelectedIndexChanged then builds the tree; when no definition passes the
            // filter, Clear empties the tree and disables Weiter instead.
            if (comboBox1.Items.Count > 0)
                comboBox1.SelectedIndex = 0;
            else
                Clear();
        }

        private void GetStrukturDefinitionenFromServer()
        {
            // Null asks for every definition, and the search-result marker is hidden because the
            // list is no longer a search result.
            _definitionen = _server.GetStrukturDefinitionen(null);
            _panelSuchBegriffWarning.Visible = false;
            DataBind();
        }

        private bool GetStrukturDefinitionenZuWortFromServer(string wort)
        {
            List<StrukturDefinition> gefunden = _server.GetStrukturDefinitionen(wort);
            // When nothing is found, the current list stays as it is, and the false result tells
            // the caller.
            if (gefunden.Count == 0) return false;
            _definitionen = gefunden;
            DataBind();
            return true;
        }

        private void ComboBox1SelectedIndexChanged(object sender, EventArgs e)
        {
            // Clear runs first, so a selection that yields null leaves an empty tree.
            Clear();
            if (AktuelleDefinition == null) return;
            _gelesenePfade = AktuelleDefinition.Begriffe;
            AfterFileRead();
        }

        /// <summary>
        /// Writes the picture database's tree of the chosen kind, with the terms of the current
        /// definition, as CSV: one path a line.
        /// </summary>
        private void SaveToFile(string path)
        {
            IEnumerable<string[]> pfade = MiveniaBaum.LesePfade(GewaehlterBaum);
            if (AktuelleDefinition != null) pfade = pfade.Concat(AktuelleDefinition.Begriffe);
            // Paths are joined with the definition separator and duplicate lines are dropped; a
            // path present in both the database tree and the definition is written once.
            // WriteAllLines replaces any existing file.
            File.WriteAllLines(path, pfade.Select(p => string.Join(StrukturDefinition.Trenner.ToString(), p)).Distinct(), Encoding.UTF8);
        }

        private void ReadSynchron(string path)
        {
            using (var reader = new StreamReader(path, Encoding.UTF8))
            {
                // ToList finishes reading before the using block closes the reader. This only
                // fills _gelesenePfade; the tree changes only once AfterFileRead runs.
                _gelesenePfade = StrukturDefinition.LesePfade(reader).ToList();
            }
        }

        /// <summary>
        /// Builds the tree from the paths read; a node is made once for each distinct path.
        /// </summary>
        private void AfterFileRead()
        {
            // BeginUpdate and EndUpdate stop the tree from redrawing while many nodes are added.
            _treeData.BeginUpdate();
            _treeData.Nodes.Clear();
            foreach (string[] pfad in _gelesenePfade)
            {
                TreeNodeCollection nodes = _treeData.Nodes;
                foreach (string begriff in pfad)
                {
                    // Siblings are matched by text, so the paths A/B and A/C share one A node with
                    // the children B and C, while the same term under two different parents gives
                    // two separate nodes.
                    TreeNode node = nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == begriff) ?? nodes.Add(begriff);
                    nodes = node.Nodes;
                }
            }
            _treeData.EndUpdate();
            AktuelleSelektionAnzeigen();
        }

        private void Clear()
        {
            Disable2TreeView();
            _treeData.Nodes.Clear();
            _treeData.AllowDrop = false;
            _btnWeiter.Enabled = false;
            AktuelleSelektionAnzeigen();
        }

        private static TreeNode FindNode(TreeNode root, string text)
        {
            // Depth-first search that checks the root itself first and returns the first node
            // whose text matches, or null.
            if (root.Text == text) return root;
            foreach (TreeNode node in root.Nodes)
            {
                TreeNode found = FindNode(node, text);
                if (found != null) return found;
            }
            return null;
        }

        private void AktuelleSelektionAnzeigen()
        {
            // Counts nodes at every depth; A with the children B and C gives "3 Begriffe".
            int anzahl = AlleKnoten(_treeData.Nodes).Count();
            tsSelektion.Text = AktuelleDefinition == null
                ? anzahl + " Begriffe"
                : string.Format("{0}: {1} Begriffe", AktuelleDefinition, anzahl);
        }

        private void ExpandAllOfTreeData()
        {
            _treeData.ExpandAll();
        }

        private void TreeDataSelectAll()
        {
            foreach (TreeNode node in AlleKnoten(_treeData.Nodes)) node.Checked = true;
        }

        /// <summary>
        /// Lazy pre-order walk: each node is yielded before all of its descendants.
        /// </summary>
        private static IEnumerable<TreeNode> AlleKnoten(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode kind in AlleKnoten(node.Nodes)) yield return kind;
            }
        }

        /// <summary>
        /// Takes every checked term, under its nearest checked parent, into the chosen tree of the
        /// picture database.
        /// </summary>
        private void BtnWeiterClick(object sender, EventArgs e)
        {
            var begriffe = new List<KeyValuePair<string, string>>();
            foreach (TreeNode node in AlleKnoten(_treeData.Nodes).Where(n => n.Checked))
            {
                TreeNode parent = node.Parent;
                while (parent != null && !parent.Checked) parent = parent.Parent;
                begriffe.Add(new KeyValuePair<string, string>(node.Text, parent == null ? null : parent.Text));
            }
            // The count shown comes from Uebernehmen, not from the number of checked nodes.
            int anzahl = MiveniaBaum.Uebernehmen(GewaehlterBaum, begriffe);
            Logger.Info(anzahl + " Begriffe in den " + GewaehlterBaum + " übernommen");
            XMessageBox.Show(anzahl + " Begriffe wurden in die mivenia Datenbank übernommen.", "Begriffe übernehmen",
                             MessageBoxButtons.OK, MessageBoxIcon.Information, false);
        }

        // The context menu acts on the tree that was clicked with the right button.
        private void TreeMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right) _currentTreeViewInContext = (TreeView)sender;
        }

        private void TreeItemDrag(object sender, ItemDragEventArgs e)
        {
            ((TreeView)sender).DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void TreeDragOver(object sender, DragEventArgs e)
        {
            // Only TreeNode data is accepted; anything else gets None, so it cannot be dropped.
            e.Effect = e.Data.GetDataPresent(typeof(TreeNode)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        /// <summary>
        /// Moves the dragged term under the node it is dropped on, or to the top. A term dragged
        /// from the other tree moves its namesake in this tree.
        /// </summary>
        private void TreeDragDrop(object sender, DragEventArgs e)
        {
            var tree = (TreeView)sender;
            var node = (TreeNode)e.Data.GetData(typeof(TreeNode));
            // For a node from the other tree, the namesake in this tree is moved, or a clone is
            // used if none exists, so the source tree keeps its own node.
            if (node.TreeView != tree) node = FindNodeInTree(node.Text, tree) ?? (TreeNode)node.Clone();
            // Drop coordinates are in screen space and must be converted to client space; a drop
            // on empty space gives null and the node goes to the top level.
            TreeNode ziel = tree.GetNodeAt(tree.PointToClient(new System.Drawing.Point(e.X, e.Y)));
            // Walks up from the target; if the dragged node is the target or one of its ancestors,
            // dropping it there would place it under itself, so nothing happens.
            for (TreeNode n = ziel; n != null; n = n.Parent)
            {
                if (n == node) return;
            }
            // The node must leave its old collection before it can be added to the new one.
            node.Remove();
            (ziel == null ? tree.Nodes : ziel.Nodes).Add(node);
            tree.SelectedNode = node;
        }

        private void LogManagerOnHealthChanged(int countInformations, int countWarnings, int countErrors)
        {
            if (InvokeRequired)
            {
                // Events may arrive on another thread; BeginInvoke queues the same call with the
                // same arguments on the UI thread without waiting for it.
                BeginInvoke(new LogManager.HealthChangedHandler(LogManagerOnHealthChanged), countInformations, countWarnings, countErrors);
                return;
            }
            // Exactly one state label shows: Fehler when there are errors, Warnungen when there
            // are only warnings, and OK otherwise.
            tsStateOk.Visible = countWarnings == 0 && countErrors == 0;
            tsStateWarning.Visible = countErrors == 0 && countWarnings > 0;
            tsStateError.Visible = countErrors > 0;
        }

        private void LogManagerTraceEnabledChanged(bool isTraceEnabled, bool isTraceWarning, bool isTraceError)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new LogManager.TraceEnabledChangedHandler(LogManagerTraceEnabledChanged), isTraceEnabled, isTraceWarning, isTraceError);
                return;
            }
            // When tracing is off, all three labels are hidden; when it is on, the error variant
            // takes precedence over the warning variant, which takes precedence over the plain
            // one.
            tsDiagnose.Visible = isTraceEnabled && !isTraceWarning && !isTraceError;
            tsDiagnoseWarning.Visible = isTraceEnabled && isTraceWarning && !isTraceError;
            tsDiagnoseError.Visible = isTraceEnabled && isTraceError;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The static log events would otherwise keep calling into the closed form.
            LogManager.HealthChanged -= LogManagerOnHealthChanged;
            LogManager.TraceEnabledChanged -= LogManagerTraceEnabledChanged;
            string fileSuppressedMessages = Io.GetFileNameInMiveniaDocuments(FileNameSuppressedMessages);
            try
            {
                // a read-only file would make storing fail
                if (File.Exists(fileSuppressedMessages))
                    File.SetAttributes(fileSuppressedMessages, FileAttributes.Normal);
                XMessageBox.StoreSuppressedMessages(fileSuppressedMessages);
            }
            catch (Exception exception)
            {
                MessageBox.Show("Die Einstellungen der ausgeblendeten Meldungen konnten nicht gespeichert werden." + Environment.NewLine +
                    "Beim Schreibzugriff auf die Datei " + fileSuppressedMessages + Environment.NewLine + "kam es zu folgendem Fehler:" + Environment.NewLine +
                    exception.Message, "Konfigurierbare Meldungen", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            base.OnFormClosed(e);
        }
    }
}
