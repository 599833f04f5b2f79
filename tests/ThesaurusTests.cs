using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.mivenia.framework.common.ui.XMessageBox;
using com.mivenia.stubs;
using com.mivenia.thesaurus.dialogs;
using Xunit;
using static com.mivenia.tests.ElbeLioJobsTests;
using static com.mivenia.tests.ElbeLioWindowTests;

namespace com.mivenia.tests
{
    /// <summary>
    /// The thesaurus window on definitions served by the stand-in server, and its restructuring
    /// into the test database.
    /// </summary>
    public class ThesaurusTests : IDisposable
    {
        /// <summary>
        /// Static initialization starts the server once for the whole class, so the folder and port
        /// are shared by all its tests.
        /// </summary>
        private static readonly string Definitionen = StartServer();
        private readonly DlgThesaurus _window;

        public ThesaurusTests()
        {
            // Parent links are cleared before the rows are deleted, because `idparent` refers to
            // another category row. Urlaub and Familie then become the only existing categories,
            // and they head the restructured tree below.
            QueryConsoleTests.Sql("UPDATE kategorie SET idparent = NULL; DELETE FROM bildkategorie; DELETE FROM kategorie; INSERT INTO kategorie (name) VALUES ('Urlaub'), ('Familie')");
            _window = new DlgThesaurus();
            _window.Show();
            // Pending window messages are processed so the controls are filled before any
            // assertion reads them.
            Application.DoEvents();
        }

        public void Dispose()
        {
            _window.Dispose();
            ForgetWindows();
        }

        private static string StartServer()
        {
            string folder = Clips.NewFolder();
            // Each file starts with three "key;value" header lines, and the combo box shows them
            // as "Beschreibung (Autor, Kategorie)". Every following line is a category path
            // separated by ';'.
            File.WriteAllText(Path.Combine(folder, "laender.csv"),
                "Autor;Anna\nKategorie;Orte\nBeschreibung;Länder Europas\nEuropa;Deutschland;Bayern\nEuropa;Frankreich\nEuropa;Deutschland;Berlin\n");
            File.WriteAllText(Path.Combine(folder, "tiere.csv"),
                "Autor;Bernd\nKategorie;Natur\nBeschreibung;Tiere\nTiere;Säugetiere;Katze\nTiere;Vögel;Amsel\n");
            // A background thread does not keep the test process alive. The fixed half-second
            // sleep is the only wait for the server to start listening.
            new Thread(() => StrukturServer.Main(new[] { folder, "http://127.0.0.1:8097/" })) { IsBackground = true }.Start();
            Thread.Sleep(500);
            return folder;
        }

        private T Field<T>(string name)
        {
            return ElbeLioWindowTests.Field<T>(_window, name);
        }

        private void Click(string handler)
        {
            // Handlers receive the window itself as sender and empty event args.
            typeof(DlgThesaurus).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_window, new object[] { _window, EventArgs.Empty });
            Application.DoEvents();
        }

        private static string Tree(TreeNodeCollection nodes)
        {
            // Leaves print as their text and parents as text followed by their children in
            // parentheses, for example "Europa(Deutschland(Bayern Berlin) Frankreich)".
            return string.Join(" ", nodes.Cast<TreeNode>().Select(n => n.Nodes.Count == 0 ? n.Text : n.Text + "(" + Tree(n.Nodes) + ")"));
        }

        private string Combo
        {
            get { return string.Join("|", Field<ComboBox>("comboBox1").Items.Cast<object>()); }
        }

        [Fact]
        public void ListsTheDefinitionsFiltersThemAndSearchesATerm()
        {
            Assert.Equal("Länder Europas (Anna, Orte)|Tiere (Bernd, Natur)", Combo);
            Assert.Equal("Europa(Deutschland(Bayern Berlin) Frankreich)", Tree(Field<TreeView>("_treeData").Nodes));
            // Selecting the second definition replaces the tree with that file's paths.
            Field<ComboBox>("comboBox1").SelectedIndex = 1;
            Assert.Equal("Tiere(Säugetiere(Katze) Vögel(Amsel))", Tree(Field<TreeView>("_treeData").Nodes));

            // The second text box of the filter dialog takes the category. "natur" still matches
            // "Natur", and the warning panel shows that a filter is active; an empty filter
            // removes it.
            using (Answer(dialog => { Controls<TextBox>(dialog).ElementAt(1).Text = "natur"; dialog.AcceptButton.PerformClick(); }))
                Click("BtnFilterClick");
            Assert.Equal("Tiere (Bernd, Natur)", Combo);
            Assert.True(Field<Panel>("_panelFilterWarning").Visible);
            using (Answer(dialog => { Controls<TextBox>(dialog).ElementAt(1).Text = ""; dialog.AcceptButton.PerformClick(); }))
                Click("BtnFilterClick");
            Assert.False(Field<Panel>("_panelFilterWarning").Visible);

            using (Answer(dialog => { Controls<TextBox>(dialog).Single().Text = "frankreich"; dialog.AcceptButton.PerformClick(); }))
                Click("BtnSucheBegriffClick");
            Assert.Equal("Länder Europas (Anna, Orte)", Combo);
            Assert.True(Field<Panel>("_panelSuchBegriffWarning").Visible);

            string message = null;
            // The inner `Answer` is registered inside the dialog callback, before the accept click
            // that leads to the not-found message box. Its handler captures the message and closes
            // the box with OK.
            using (Answer(dialog =>
            {
                Answer(box => { message = Controls<Label>(box).First().Text; Controls<Button>(box).Single(b => b.Text == "OK").PerformClick(); });
                Controls<TextBox>(dialog).Single().Text = "Pinguin";
                dialog.AcceptButton.PerformClick();
            }))
                Click("BtnSucheBegriffClick");
            Assert.Equal("Es konnte keine Strukturdefinitionsdatei gefunden werden.", message);
            // A search that fails leaves the list from the previous search in place.
            Assert.Equal("Länder Europas (Anna, Orte)", Combo);

            using (Answer("Alle"))
                Click("BtnSucheBegriffClick");
            Assert.Equal(2, Field<ComboBox>("comboBox1").Items.Count);
            Assert.False(Field<Panel>("_panelSuchBegriffWarning").Visible);
        }

        [Fact]
        public void RestructuresTheCategoryTreeAndTakesItIntoTheDatabase()
        {
            // Confirming the question puts the existing categories first and the definition's tree
            // after them. Each path is also written as one ';'-joined line to a temp file.
            using (Answer("Ja"))
                Click("BtnBaumUmstrukturierenClick");
            var tree = Field<TreeView>("_treeData");
            Assert.Equal("Urlaub Familie Europa(Deutschland(Bayern Berlin) Frankreich)", Tree(tree.Nodes));
            Assert.Equal(new[] { "Urlaub", "Familie", "Europa;Deutschland;Bayern", "Europa;Frankreich", "Europa;Deutschland;Berlin" },
                         File.ReadAllLines(Path.GetTempPath() + "miveniaTree.csv"));
            Assert.True(tree.Nodes.Cast<TreeNode>().All(n => n.Checked) && tree.Nodes[2].Nodes[0].IsExpanded);
            Assert.True(Field<Button>("_btnWeiter").Enabled);

            // Frankreich, dragged from the second tree onto Urlaub, moves in the first.
            Click("TwoViewClick");
            var second = Field<TreeView>("_treeData_2");
            Assert.Equal(Tree(tree.Nodes), Tree(second.Nodes));
            TreeNode frankreich = second.Nodes[2].Nodes[1];
            // `DragEventArgs` carries screen coordinates, so Urlaub's corner is converted and
            // moved two pixels inward to land inside that node.
            var drop = tree.PointToScreen(tree.Nodes[0].Bounds.Location);
            typeof(DlgThesaurus).GetMethod("TreeDragDrop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_window, new object[]
                { tree, new DragEventArgs(new DataObject(frankreich), 0, drop.X + 2, drop.Y + 2, DragDropEffects.Move, DragDropEffects.Move) });
            Assert.Equal("Urlaub(Frankreich) Familie Europa(Deutschland(Bayern Berlin))", Tree(tree.Nodes));

            // Confirming writes the edited tree to the database. The query lists each name with
            // its parent, where top-level categories get an empty parent through IFNULL.
            using (Answer("OK"))
                Click("BtnWeiterClick");
            Assert.Equal(new[] { "Bayern,Deutschland", "Berlin,Deutschland", "Deutschland,Europa", "Europa,", "Familie,", "Frankreich,Urlaub", "Urlaub," },
                         QueryConsoleTests.Sql("SELECT k.name, IFNULL(p.name, '') FROM kategorie k LEFT JOIN kategorie p ON p.id = k.idparent ORDER BY k.name"));
        }

        [Fact]
        public void AMessageSuppressedInOneWindowStaysSuppressedInTheNext()
        {
            // Ticking the check box before answering Nein should record the suppression together
            // with that answer.
            using (Answer(dialog => { Controls<CheckBox>(dialog).Single().Checked = true; Controls<Button>(dialog).Single(b => b.Text == "Nein").PerformClick(); }))
                Click("BtnBaumUmstrukturierenClick");
            _window.Close();
            // Reading from a file that does not exist before the second window opens means the
            // suppression checked below has to reach that window through the saved file deleted in
            // `finally`.
            XMessageBox.LoadSuppressedMessages(Path.Combine(Clips.NewFolder(), "keine"));
            var next = new DlgThesaurus();
            try
            {
                next.Show();
                // were it shown, it would be answered Yes, and the tree restructured
                using (Answer("Ja"))
                    typeof(DlgThesaurus).GetMethod("BtnBaumUmstrukturierenClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(next, new object[] { next, EventArgs.Empty });
                // A disabled Weiter button shows that the stored Nein answer was used instead of
                // the Ja registered above, so the tree was not restructured.
                Assert.False(ElbeLioWindowTests.Field<Button>(next, "_btnWeiter").Enabled);
            }
            finally
            {
                next.Dispose();
                // The saved suppressions are deleted and reloaded from nowhere, so later tests see
                // the message again.
                File.Delete(com.mivenia.framework.common.Io.GetFileNameInMiveniaDocuments("miveniaThesaurusSuppressedMessages"));
                XMessageBox.LoadSuppressedMessages(Path.Combine(Clips.NewFolder(), "keine"));
            }
        }

        [Fact]
        public void SortsTheTreeOfItsContextMenuAtTheTopLevel()
        {
            Field<ComboBox>("comboBox1").SelectedIndex = 1;
            var tree = Field<TreeView>("_treeData");
            tree.Nodes.Add("Pflanzen").Nodes.AddRange(new[] { new TreeNode("Rose"), new TreeNode("Eiche") });
            tree.Nodes.Add("Berge");
            // `OnMouseDown` is protected, so a right click at (5, 5) is raised by reflection
            // before the context-menu command is run.
            typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(tree, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) });
            Click("AlleKnotenToolStripMenuItemClick");
            // Only the top level is sorted (Berge, Pflanzen, Tiere); Rose still comes before
            // Eiche.
            Assert.Equal("Berge Pflanzen(Rose Eiche) Tiere(Säugetiere(Katze) Vögel(Amsel))", Tree(tree.Nodes));
        }
    }
}
