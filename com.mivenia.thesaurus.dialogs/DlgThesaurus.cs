/*
 * Handles the thesaurus dialog's button, toolbar and menu events. Filtering and term search update
 * the form's filter fields or reload structure definitions from the server. The two-tree view
 * copies the main tree `_treeData` into `_treeData_2` in three passes: structure, then expansion
 * state, then selection. Expansion and selection are matched by node text only. Restructuring
 * writes the current tree to a temporary CSV, reads it back and enables drag and drop on both
 * trees. Every diagnosis and status button opens the same diagnosis dialog.
 */
#pragma warning disable 1591

namespace com.mivenia.thesaurus.dialogs
{
    #region Using-Direktiven

    using System;
    using System.Collections;
    using System.IO;
    using System.Windows.Forms;

    using com.mivenia.framework.common.logging;
    using com.mivenia.framework.common.ui.XMessageBox;
    using com.mivenia.thesaurus.code;

    #endregion

    public partial class DlgThesaurus : Form
    {
        #region Window event handler

        private void BtnFilterClick(object sender, EventArgs e)
        {
            // The filter dialog is prefilled with the current filter values, so cancelling leaves
            // them unchanged.
            DlgFilter dlg = new DlgFilter(_filterAutor, _filterKategorie, _filterBeschreibung);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                _filterAutor = dlg.Autor;
                _filterKategorie = dlg.Kategorie;
                _filterBeschreibung = dlg.Beschreibung;

                // The warning panel shows if any of the three filters is non-empty; for example,
                // only a category filter set is enough to make it visible.
                _panelFilterWarning.Visible = !string.IsNullOrEmpty(_filterAutor) 
                    || !string.IsNullOrEmpty(_filterKategorie) 
                        || !string.IsNullOrEmpty(_filterBeschreibung);
                // Rebinding comes after the fields are assigned, so it sees the new filter values.
                DataBind();
            }
            // The dialog is disposed on both the OK and cancel paths.
            dlg.Dispose();
        }

        private void BtnSucheBegriffClick(object sender, EventArgs e)
        {
            DlgSucheBegriff dlg = new DlgSucheBegriff();
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // A reset reloads all structure definitions instead of searching for a term.
                if (dlg.IsReset)
                {
                    GetStrukturDefinitionenFromServer();
                }
                else 
                {
                    if (GetStrukturDefinitionenZuWortFromServer(dlg.Suchbegriff))
                    {
                        // On success, the last combo entry is selected. If the combo is empty,
                        // Count-1 is -1, which clears the selection.
                        comboBox1.SelectedIndex = comboBox1.Items.Count-1;
                        _panelSuchBegriffWarning.Visible = true;
                    }
                    else
                    {
                        XMessageBox.Show("Es konnte keine Strukturdefinitionsdatei gefunden werden.", 
                                         "Begriff suchen", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, false);
                    }
                }
            }
            dlg.Dispose();
        }

        private static void CopyTree(TreeView src, TreeView dst)
        {
            // The target tree is hidden while nodes are added and shown again at the end.
            dst.Visible = false;

            foreach (TreeNode node in src.Nodes)
            {
                TreeNode newNode = new TreeNode(node.Text);
                dst.Nodes.Add(newNode);
                CloneTreeNodes(node, dst, newNode);
            }

            // Expansion is copied only after every node exists, because CloneExpansion looks up
            // destination nodes by text in the finished tree.
            foreach (TreeNode node in src.Nodes)
            {
                CloneExpansion(node, dst);
            }

            TreeNode selected = src.SelectedNode;
            if (selected != null)
            {
                // If no node with that text is found, foundNode is null and the target tree's
                // selection is cleared.
                TreeNode foundNode = FindNodeInTree(selected.Text, dst);
                dst.SelectedNode = foundNode;
            }

            dst.Visible = true;
        }

        private void ToggleTwoViewDisplay()
        {
            _twoViewDisplay = !_twoViewDisplay;
            if (_twoViewDisplay)
            {
                splitContainer1.Panel2Collapsed = false;
                // Panel1 keeps at least half the container width; for example, a width of 800
                // gives a minimum of 400.
                splitContainer1.Panel1MinSize = splitContainer1.Width/2;
                _treeData.BorderStyle = BorderStyle.FixedSingle;
                _treeData_2.BorderStyle = BorderStyle.FixedSingle;
                // The second tree is cleared before copying so its nodes are not appended twice.
                _treeData_2.Nodes.Clear();
                _treeData_2.Visible = true;
                CopyTree(_treeData,_treeData_2);
            }
            else
            {
                Disable2TreeView();
            }
        }

        private void Disable2TreeView()
        {
            _treeData.BorderStyle = BorderStyle.None;
            _treeData_2.BorderStyle = BorderStyle.None;
            _treeData_2.Nodes.Clear();
            _treeData_2.Visible = false;
            splitContainer1.Panel2Collapsed = true;
            AktuelleSelektionAnzeigen();
            // Resets the flag itself, so the state stays consistent whether the call comes from
            // the toggle or elsewhere.
            _twoViewDisplay = false;
        }

        private static void CloneExpansion(TreeNode sourceNode, TreeView destTree)
        {
            // The lookup uses text only, so source nodes with equal text share one destination
            // node; the last one visited decides whether it is expanded.
            TreeNode destNode = FindNodeInTree(sourceNode.Text, destTree);

            if (sourceNode.IsExpanded)
                destNode.Expand();
            else
                destNode.Collapse();

            foreach (TreeNode node in sourceNode.Nodes)
            {
                CloneExpansion(node, destTree);
            }
        }

        /// <summary>
        /// Copies children depth-first, using text only. Each clone is added under rootNodeDest by
        /// way of SelectedNode, which changes the destination tree's selection as a side effect;
        /// CopyTree overwrites that selection only when the source has one.
        /// </summary>
        static void CloneTreeNodes(TreeNode sourceNode, TreeView tvDest, TreeNode rootNodeDest)
        {
            foreach (TreeNode childNode in sourceNode.Nodes)
            {
                TreeNode clonedNode = new TreeNode(childNode.Text);
                tvDest.SelectedNode = rootNodeDest;
                tvDest.SelectedNode.Nodes.Add(clonedNode);
                CloneTreeNodes(childNode, tvDest, clonedNode);
            }
        }

        /// <summary>
        /// Searches each root in order, returns the first match FindNode gives, and returns null if
        /// no root yields one.
        /// </summary>
        static TreeNode FindNodeInTree(string text, TreeView tree)
        {
            foreach (TreeNode rootNode in tree.Nodes)
            {
                TreeNode foundNode = FindNode(rootNode, text);
                if (foundNode != null) return foundNode;
            }
            return null;
        }

        private void TwoViewClick(object sender, EventArgs e)
        {
            ToggleTwoViewDisplay();
        }

        private void BtnBaumUmstrukturierenClick(object sender, EventArgs e)
        {
            // The three radio checks are independent ifs, so the last checked option wins. If none
            // is checked, the message and caption stay empty.
            Clear();

            string msg = "";
            string head = "";

            if (radio_Import_Kategoriebaum.Checked)
            {
                msg = "Möchten Sie den Kategoriebaum umstrukturieren?";
                head =  "Kategoriebaum umstrukturieren";
            }
            if (radio_Import_Ortbaum.Checked)
            {
                msg = "Möchten Sie den Ortbaum umstrukturieren?";
                head = "Ortbaum umstrukturieren";
            }
            if (radio_Import_Schlagwortbaum.Checked)
            {
                msg = "Möchten Sie den Schlagwortbaum umstrukturieren?";
                head = "Schlagwortbaum umstrukturieren";
            }
 
            // Only Yes does anything; No and Cancel leave the tree as it is. The trailing
            // arguments name a help topic for the box.
            DialogResult result = XMessageBox.Show(msg + Environment.NewLine + Environment.NewLine+
                "Wählen Sie hier JA, dann wird der aktuelle mivenia Baum (mit den ggf. simulierten Begriffen)"+Environment.NewLine+
                "zur weiteren Bearbeitung (Umstrukturierung) angezeigt."+Environment.NewLine+Environment.NewLine+
                "Sie können die Baumstruktur durch Verschieben der Begriffe beliebig ändern, dazu "+Environment.NewLine+
                "kann auch die 2-Baum Ansicht hilfreich sein."+Environment.NewLine+Environment.NewLine+
                "Damit die Umstrukturierung in die mivenia Datenbank übernommen wird, müssen anschließend"+Environment.NewLine+
                "ALLE Begriffe importiert werden.",
                     head ,
                         MessageBoxButtons.YesNoCancel,
                           MessageBoxIcon.Question,
                             true, "kategoriebaum.htm#DragDrop");

            if (result == DialogResult.Yes)
            {
                // Speichern in Datei
                string fileSrc = Path.GetTempPath() +"miveniaTree.csv";
                // The tree is saved to a temporary CSV and read straight back. Saving must come
                // first, because ReadSynchron reads the file SaveToFile has just written.
                SaveToFile(fileSrc);
                ReadSynchron(fileSrc);
                AfterFileRead();       
                                  
                ExpandAllOfTreeData();
                TreeDataSelectAll();
                // Dropping is enabled on both trees so terms can be moved between the two views;
                // _btnWeiter lets the user go on to the import.
                _treeData.AllowDrop = true;
                _treeData_2.AllowDrop = true;
                _btnWeiter.Enabled = true;
            }
        }
        #endregion

        /// <summary>
        /// Every diagnosis and status toolbar item funnels into ShowDiagnose.
        /// </summary>
        private void TsDiagnoseErrorClick(object sender, EventArgs e)
        {
            ShowDiagnose();
        }

        private static void ShowDiagnose()
        {
            // The using block disposes the modal dialog once it closes.
            using (DlgDiagnose dlgDiagnose = new DlgDiagnose())
            {
                dlgDiagnose.ShowDialog();
            }
        }

        private void TsDiagnoseWarningClick(object sender, EventArgs e)
        {
            ShowDiagnose();
        }

        private void TsDiagnoseClick(object sender, EventArgs e)
        {
            ShowDiagnose();
        }

        private void AlleKnotenToolStripMenuItemClick(object sender, EventArgs e)
        {
            // Sorts only the top-level nodes of the tree that opened the context menu, because
            // SortTree does not recurse into children.
            SortTree(_currentTreeViewInContext.Nodes);
    }

        private static void SortTree(TreeNodeCollection collection)
        {
            if (collection != null)
            {
                // A collection with zero or one node is already sorted and is left alone.
                if (collection.Count > 1)
                {
                    // The nodes are copied into a list, sorted with NodeSorter, and re-added after
                    // Clear, since the collection is not sorted in place.
                    ArrayList arl = new ArrayList(collection.Count);
                    IEnumerator enumerator = collection.GetEnumerator();
                    while (enumerator.MoveNext())
                        if (enumerator.Current != null) arl.Add(enumerator.Current);

                    arl.Sort(new NodeSorter());
                    collection.Clear();

                    foreach (TreeNode node in arl)
                    {
                        collection.Add(node);
                    }
                }

            }
        }

        private void TsStateOkClick(object sender, EventArgs e)
        {
            ShowDiagnose();
        }

        private void TsStateWarningClick(object sender, EventArgs e)
        {
            ShowDiagnose();
        }

        private void TsStateErrorClick(object sender, EventArgs e)
        {
            ShowDiagnose();
        }

        private void ToolbarButtonMessageboxClick(object sender, EventArgs e)
        {
            // The tracer scope encloses the whole modal message box manager dialog.
            using (LogManager.GetTracer(Logger))
            {
                using (XMessageBoxManager manager = new XMessageBoxManager())
                {
                    manager.ShowDialog();
                }
            }
        }


    }
}
