using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using com.mivenia.administration.dbcheck.dialogs;
using Xunit;
using static com.mivenia.tests.ElbeLioJobsTests;

namespace com.mivenia.tests
{
    /// <summary>
    /// The database check on two picture folders and a test database with every case: a picture
    /// and a RAW file missing on disk, unknown files and a private folder, a duplicate, a thumbnail
    /// in the wrong folder, a RAW file with its sidecar and developed picture, a special file, and
    /// two marked objects.
    /// </summary>
    public class DbCheckTests : IDisposable
    {
        private readonly string _folder = Clips.NewFolder();
        private readonly string _p1, _p2;
        private readonly DlgMain _window;

        public DbCheckTests()
        {
            _p1 = Path.Combine(_folder, "p1");
            _p2 = Path.Combine(_folder, "p2");
            // B2 exists only under backup, so it is missing from both picture folders; B3 lies in
            // both (a duplicate); tB4 lies in p1 while B4 lies in p2 (wrong folder); fremd.jpg and
            // privat are unknown to the database.
            foreach (string file in new[] { "p1/B1.jpg", "p1/tB1.jpg", "p1/B3.jpg", "p2/B3.jpg", "p2/B4.jpg", "p1/tB4.jpg", "p1/B5.jpg", "p1/tB5.jpg", "p1/raw/B5.CR2",
                                            "p1/raw/B5.xmp", "p1/raw/B5_entwickelt.jpg", "p2/B6.jpg", "p2/tB6.jpg", "p2/special/B6.mp4", "p1/B7.jpg", "p1/tB7.jpg",
                                            "p1/fremd.jpg", "p2/privat/notiz.txt", "backup/B2.jpg" })
            {
                // Every file is written as a 40x30 PNG whatever its extension; the preview tests
                // read 40 and 30 back.
                Picture(file);
            }
            // This empty raw folder must not show among the unknown entries, which are only
            // p1/fremd.jpg, p2/.notiz and p2/privat.
            Directory.CreateDirectory(Path.Combine(_p2, "raw"));
            // The tables that refer to bild are emptied before bild and bildverzeichnis, and
            // idparent is cleared before schlagwort rows are deleted, so these references do not
            // block the deletes. Picture 7 names B7.NEF, which is not on disk; pictures 1 and 5
            // are marked for the user anna.
            QueryConsoleTests.Sql("UPDATE schlagwort SET idparent = NULL; DELETE FROM markierung; DELETE FROM t_markierung; DELETE FROM bildschlagwort; DELETE FROM bildkategorie;" +
                                  "DELETE FROM bildort; DELETE FROM bildperson; DELETE FROM logbook; DELETE FROM schlagwort; DELETE FROM zusatzdatei; DELETE FROM bild; DELETE FROM bildverzeichnis;" +
                                  "INSERT INTO bildverzeichnis (pfad) VALUES ('" + _p1 + "'), ('" + _p2 + "');" +
                                  "INSERT INTO bild (id, pfad, datum, art, datei, beschreibung, eingefuegt) VALUES (1, 'B1.jpg', NULL, 0, NULL, NULL, NULL)," +
                                  " (2, 'B2.jpg', '2021-06-02 11:00', 0, NULL, 'Verloren', '2022-01-01'), (3, 'B3.jpg', NULL, 0, NULL, NULL, NULL), (4, 'B4.jpg', NULL, 0, NULL, NULL, NULL)," +
                                  " (5, 'B5.jpg', NULL, 1, 'B5.CR2', 'Roh', NULL), (6, 'B6.jpg', NULL, 2, 'B6.mp4', NULL, NULL), (7, 'B7.jpg', NULL, 1, 'B7.NEF', NULL, NULL);" +
                                  "INSERT INTO zusatzdatei (idbild, pfad) VALUES (5, '" + _p1 + "/raw/B5.xmp'), (5, '" + _p1 + "/raw/B5_entwickelt.jpg');" +
                                  "INSERT INTO schlagwort (id, name) VALUES (1, 'Meer'); INSERT INTO bildschlagwort VALUES (2, 1);" +
                                  "INSERT INTO markierung (iduser, idbild) SELECT id, 1 FROM benutzer WHERE login = 'anna';" +
                                  "INSERT INTO markierung (iduser, idbild) SELECT id, 5 FROM benutzer WHERE login = 'anna'");
            _window = new DlgMain();
            _window.Show();
            // Opening the window counts the pictures per folder in the background; later asserts
            // read those counts, so the count must have finished.
            WaitFor("_threadCount");
        }

        public void Dispose()
        {
            _window.Dispose();
            // Drops the static event subscribers that the disposed window left behind.
            ForgetWindows();
        }

        private void Picture(string name)
        {
            string file = Path.Combine(_folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (var bitmap = new Bitmap(40, 30))
            {
                bitmap.Save(file, ImageFormat.Png);
            }
        }

        private T Field<T>(string name)
        {
            return ElbeLioWindowTests.Field<T>(_window, name);
        }

        private void Click(string handler, bool doEvents = true)
        {
            // A misspelt handler name gives null from GetMethod, and the test then fails with a
            // NullReferenceException.
            typeof(DlgMain).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(_window, new object[] { _window, EventArgs.Empty });
            // Without DoEvents, the click's queued messages are still waiting, so a following
            // click arrives while the first job has only just started.
            if (doEvents) Application.DoEvents();
        }

        /// <summary>
        /// Answers every dialog that opens until disposed with the first of the buttons it has.
        /// </summary>
        private static IDisposable AnswerAll(params string[] buttons)
        {
            // Only forms that open after this snapshot are treated as dialogs.
            var main = Application.OpenForms.Cast<Form>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // Unlike Answer, this timer keeps running until it is disposed, so it answers a whole
            // series of dialogs.
            timer.Tick += (sender, e) =>
            {
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => !main.Contains(f) && f.Visible).ToList())
                {
                    // Buttons earlier in the list win; a dialog with none of the listed buttons
                    // stays open.
                    Button button = Controls<Button>(dialog).Where(b => buttons.Contains(b.Text)).OrderBy(b => Array.IndexOf(buttons, b.Text)).FirstOrDefault();
                    if (button != null) button.PerformClick();
                }
            };
            timer.Start();
            return timer;
        }

        private void WaitFor(string worker)
        {
            // The wait ends after at most 1000 × 10 ms ≈ 10 s with no assert, so a worker that is
            // still busy shows up only in the asserts that follow.
            for (int i = 0; i < 1000 && Field<BackgroundWorker>(worker).IsBusy; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Lets the completion message that the worker posted run.
            Application.DoEvents();
        }

        private static string[] Items(ListBox list)
        {
            return list.Items.Cast<string>().ToArray();
        }

        private string Relative(string path)
        {
            // Strips the test folder and its separator, e.g. "<folder>/p1/fremd.jpg" becomes
            // "p1/fremd.jpg"; the path must start with _folder.
            return path.Substring(_folder.Length + 1);
        }

        private void Check()
        {
            // A finished check shows one dialog, which is answered with OK.
            using (Answer("OK"))
            {
                Click("BtnPruefenClick");
                WaitFor("_threadCheck");
            }
        }

        private void Select(CheckedListBox list, string item, bool check = true)
        {
            // An item that is not in the list gives index -1, and SetItemChecked throws.
            list.SetItemChecked(list.Items.IndexOf(item), check);
            list.SelectedItem = item;
            Application.DoEvents();
        }

        [Fact]
        public void CheckFindsEveryCaseAndCancelReturnsToTheAnalysis()
        {
            // A hidden file whose name starts with a dot must be listed as unknown too.
            File.WriteAllText(Path.Combine(_p2, ".notiz"), "");
            Check();
            // B7.jpg exists, but its RAW file B7.NEF does not, so the RAW name is what is listed.
            Assert.Equal(new[] { "B2", "B7.NEF" }, Items(Field<CheckedListBox>("chkLstFehlende")));
            // Sorted ordinally so that ".notiz" comes before "privat" on every culture.
            Assert.Equal(new[] { "p1/fremd.jpg", "p2/.notiz", "p2/privat" }, Items(Field<CheckedListBox>("chkLstUeberfluessige")).Select(Relative).OrderBy(p => p, StringComparer.Ordinal));
            Assert.Equal(new[] { "p1/tB4.jpg" }, Items(Field<CheckedListBox>("chkListWrongFolder")).Select(Relative));
            Assert.Equal(new[] { "B3" }, Items(Field<ListBox>("_lstDoppelte")));
            Assert.Same(Field<TabPage>("tabPageErgebnis"), Field<TabControl>("tabAnalysis").SelectedTab);

            // The second check is started without DoEvents so that the cancel click finds it still
            // running.
            Click("BtnPruefenClick", false);
            Click("BtnAbbrechenClick");
            WaitFor("_threadCheck");
            Assert.Same(Field<TabPage>("tabPageAnalyse"), Field<TabControl>("tabAnalysis").SelectedTab);
            Assert.True(Field<Button>("btnPruefen").Enabled);
        }

        [Fact]
        public void ACheckThatFailsEndsWithErrors()
        {
            // the database fails while the check reads the extra files of the RAW files
            QueryConsoleTests.Sql("RENAME TABLE zusatzdatei TO zusatzdatei_weg");
            string message = null;
            try
            {
                using (Answer(dialog => { message = Controls<Label>(dialog).First().Text; Controls<Button>(dialog).Single(b => b.Text == "OK").PerformClick(); }))
                {
                    Click("BtnPruefenClick");
                    WaitFor("_threadCheck");
                }
            }
            finally
            {
                // Restored in finally; every constructor deletes from zusatzdatei, so a table left
                // renamed would break the later tests.
                QueryConsoleTests.Sql("RENAME TABLE zusatzdatei_weg TO zusatzdatei");
            }
            Assert.Contains("mit Fehlern", message);
        }

        [Fact]
        public void MissingPicturesShowTheirDescriptionAreCopiedBackFromABackupOrDeletedFromTheDatabase()
        {
            Check();
            var missing = Field<CheckedListBox>("chkLstFehlende");
            Select(missing, "B2");
            // \r is removed so the comparison holds with either line ending.
            Assert.Equal("Schlagworte: Meer\nBeschreibung: Verloren\nEinfügedatum: 01.01.2022 00:00\nBilddatum: 02.06.2021 11:00\n", Field<Label>("lblDatenbankBeschreibung").Text.Replace("\r", ""));

            using (Answer(dialog =>
            {
                // Two search folders separated by ';'. Only backup holds B2.jpg, which is copied
                // back into p1.
                dialog.Controls.OfType<TextBox>().Single().Text = Path.Combine(_folder, "backup") + ";" + _p2;
                dialog.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            }))
            {
                Click("BtnFehlendeDateienSuchenClick");
                WaitFor("_threadAlternatePath");
            }
            Assert.True(File.Exists(Path.Combine(_p1, "B2.jpg")));
            Assert.Equal(new[] { "B7.NEF" }, Items(missing));

            Click("BtnAlleFehlendeClick");
            using (Answer("Ja")) Click("BtnDeleteFromDbClick");
            // Only picture 7, the RAW entry without a file, leaves the database; picture 5 stays.
            Assert.Equal(new[] { "5,B5.CR2" }, QueryConsoleTests.Sql("SELECT id, datei FROM bild WHERE art = 1"));
            Assert.Empty(Items(missing));
        }

        [Fact]
        public void UnknownFilesAreShownAndDeletedOrMovedWithAFolder()
        {
            Check();
            var unknown = Field<CheckedListBox>("chkLstUeberfluessige");
            Select(unknown, Path.Combine(_p1, "fremd.jpg"));
            Assert.Equal(40, Field<Atalasoft.Imaging.WinControls.WorkspaceViewer>("_image").Image.Width);
            Assert.True(Field<Button>("btnDeleteSelectedUeberfluessige").Enabled);
            using (Answer("Ja")) Click("BtnDeleteSelectedUeberfluessigeClick");
            Assert.False(File.Exists(Path.Combine(_p1, "fremd.jpg")));

            Click("BtnAlleUeberfluessigeClick");
            string extern_ = Path.Combine(_folder, "extern");
            Directory.CreateDirectory(extern_);
            Field<FolderBrowserDialog>("folderBrowserDialog").SelectedPath = extern_;
            // Moving asks more than one question, so every dialog is answered with Ja or OK;
            // privat is moved together with its contents.
            using (AnswerAll("Ja", "OK")) Click("BtnMoveSelectedUeberfluessigeClick");
            Assert.True(File.Exists(Path.Combine(extern_, "privat", "notiz.txt")));
            Assert.Empty(Items(unknown));
        }

        [Fact]
        public void FilesInTheWrongFolderAreCheckedByPrefixAndMovedBesideTheirPicture()
        {
            // This gives a second wrong-folder entry: tB1 in p2, beside which there is no B1.
            File.Move(Path.Combine(_p1, "tB1.jpg"), Path.Combine(_p2, "tB1.jpg"));
            Check();
            var wrong = Field<CheckedListBox>("chkListWrongFolder");
            // A prefix that matches no listed path checks nothing; _p1 matches p1/tB4.jpg only.
            Field<TextBox>("txtPrefix").Text = Path.Combine(_p2, "x");
            Click("BtnSelectAllFalschesVerzeichnisClick");
            Assert.Empty(wrong.CheckedItems);
            Field<TextBox>("txtPrefix").Text = _p1;
            Click("BtnSelectAllFalschesVerzeichnisClick");
            Assert.Single(wrong.CheckedItems);
            Select(wrong, Path.Combine(_p2, "tB1.jpg"));
            Select(wrong, Path.Combine(_p1, "tB4.jpg"));
            Assert.Contains("Dateigröße: ", Field<Label>("lblDateiAttributeFV").Text);
            using (Answer("Ja")) Click("BtnMoveSelectedFalschesVerzeichnisClick");
            // Each thumbnail goes to the folder of its picture: tB4 to p2, tB1 back to p1.
            Assert.True(File.Exists(Path.Combine(_p2, "tB4.jpg")) && File.Exists(Path.Combine(_p1, "tB1.jpg")));
            Assert.Empty(Items(wrong));

            // the marked transfer without a new check finds the thumbnail where it was put
            Field<ComboBox>("comboDirectoires").SelectedItem = _p1;
            Click("BtnMoveMarkedClick");
            WaitFor("_threadMove");
            Assert.True(File.Exists(Path.Combine(_p1, "tB1.jpg")));
            // GetNewFileName appends "_1" on a name clash, so no such file means that nothing was
            // copied over itself.
            Assert.Empty(Directory.GetFiles(_p1, "*_1.*", SearchOption.AllDirectories));
        }

        [Fact]
        public void DuplicatesListTheirCopiesWithPreviewAndDescription()
        {
            Check();
            Field<ListBox>("_lstDoppelte").SelectedIndex = 0;
            Application.DoEvents();
            var copies = Field<CheckedListBox>("chkDuplikate");
            Assert.Equal(new[] { "p1/B3.jpg", "p2/B3.jpg" }, Items(copies).Select(Relative).OrderBy(p => p));
            Assert.Equal(30, Field<Atalasoft.Imaging.WinControls.WorkspaceViewer>("_imageDoppelt").Image.Height);
            Assert.Contains("Dateigröße: ", Field<TextBox>("txtDateiInfos").Text);
            Click("BtnShowAllDuplicatesClick");
            Assert.Equal(2, copies.Items.Count);
        }

        [Fact]
        public void PictureFoldersAreAddedRemovedAndBalanced()
        {
            var pathes = Field<ListBox>("lstPathes");
            // Per folder, before balancing: p1 holds 5 objects, p2 holds 3.
            Assert.Equal(new[] { "5", "3" }, Items(Field<ListBox>("listBoxBilder")));
            string p3 = Path.Combine(_folder, "p3");
            Directory.CreateDirectory(p3);
            Field<FolderBrowserDialog>("folderBrowserDialog").SelectedPath = p3;
            using (Answer("OK")) Click("NewDbDirectoryClick");
            WaitFor("_threadCount");
            // A new picture folder gets its raw and special subfolders.
            Assert.True(Directory.Exists(Path.Combine(p3, "raw")) && Directory.Exists(Path.Combine(p3, "special")));
            Assert.Equal(new[] { _p1, _p2, p3 }, QueryConsoleTests.Sql("SELECT pfad FROM bildverzeichnis ORDER BY id"));

            Click("BtnOptimierenClick");
            WaitFor("_threadOptimize");
            WaitFor("_threadCount");
            // The 8 objects are spread over three folders as 3, 3 and 2.
            Assert.Equal(new[] { "3", "3", "2" }, Items(Field<ListBox>("listBoxBilder")));

            // a folder is taken out once it is empty: the thumbnail whose picture lies elsewhere would stay
            File.Delete(Path.Combine(_p1, "tB4.jpg"));
            pathes.SelectedItem = _p1;
            using (AnswerAll("Ja"))
            {
                Click("BtnDeletePathClick");
                WaitFor("_threadOptimize");
                WaitFor("_threadCount");
            }
            Assert.Equal(new[] { _p2, p3 }, Items(pathes));
            Assert.Equal(new[] { _p2, p3 }, QueryConsoleTests.Sql("SELECT pfad FROM bildverzeichnis ORDER BY id"));
            Assert.Empty(Directory.GetFiles(_p1, "*", SearchOption.AllDirectories));
            // Balancing may put B5 into either folder; its thumbnail and RAW files must follow it.
            string b5 = new[] { _p2, p3 }.Single(p => File.Exists(Path.Combine(p, "B5.jpg")));
            Assert.True(File.Exists(Path.Combine(b5, "tB5.jpg")) && File.Exists(Path.Combine(b5, "raw", "B5.CR2")) && File.Exists(Path.Combine(b5, "raw", "B5_entwickelt.jpg")));

            pathes.SelectedItem = p3;
            // Answering Nein still takes p3 out of the list.
            using (Answer("Nein")) Click("BtnDeletePathClick");
            Assert.Equal(new[] { _p2 }, Items(pathes));
        }

        [Fact]
        public void MarkedObjectsAreMovedWithAllTheirFilesOrCopied()
        {
            Check();
            // Pictures 1 and 5, marked for anna in the constructor.
            Assert.Equal("Markierte Objekte: 2", Field<Label>("lblAnzahlMarkierteBilder").Text);
            string copy = Path.Combine(_folder, "kopie");
            Directory.CreateDirectory(copy);
            Field<TextBox>("txtDestinationFolder").Text = copy;
            Click("BtnCopyMarkedClick");
            WaitFor("_threadMove");
            // A copy takes the thumbnails, the RAW file and both entries of zusatzdatei along; the
            // originals stay.
            Assert.Equal(new[] { "B1.jpg", "B5.jpg", "raw/B5.CR2", "raw/B5.xmp", "raw/B5_entwickelt.jpg", "tB1.jpg", "tB5.jpg" },
                         Directory.GetFiles(copy, "*", SearchOption.AllDirectories).Select(f => f.Substring(copy.Length + 1)).OrderBy(f => f, StringComparer.Ordinal));
            Assert.True(File.Exists(Path.Combine(_p1, "raw", "B5.CR2")));

            Field<ComboBox>("comboDirectoires").SelectedItem = _p2;
            Click("BtnMoveMarkedClick");
            WaitFor("_threadMove");
            foreach (string file in new[] { "B1.jpg", "tB5.jpg", "raw/B5.CR2", "raw/B5.xmp", "raw/B5_entwickelt.jpg" })
            {
                Assert.True(File.Exists(Path.Combine(_p2, file)), file);
                Assert.False(File.Exists(Path.Combine(_p1, file)), file);
            }

            // the extra files of the moved RAW file are found beside it, though the database names their old place
            Check();
            Assert.DoesNotContain(Path.Combine(_p2, "raw", "B5_entwickelt.jpg"), Items(Field<CheckedListBox>("chkLstUeberfluessige")));
            Assert.Equal(new[] { "B3" }, Items(Field<ListBox>("_lstDoppelte")));
            string second = Path.Combine(_folder, "kopie2");
            Directory.CreateDirectory(second);
            Field<TextBox>("txtDestinationFolder").Text = second;
            Click("BtnCopyMarkedClick");
            WaitFor("_threadMove");
            Assert.True(File.Exists(Path.Combine(second, "raw", "B5.xmp")) && File.Exists(Path.Combine(second, "raw", "B5_entwickelt.jpg")));
        }

        [Fact]
        public void MarkedObjectsMoveFromANewWindowAndThoseInTheTargetFolderStay()
        {
            // Picture 6, in p2 with its special file, becomes a third marked object; no check runs
            // before the move.
            QueryConsoleTests.Sql("INSERT INTO markierung (iduser, idbild) SELECT id, 6 FROM benutzer WHERE login = 'anna'");
            Field<ComboBox>("comboDirectoires").SelectedItem = _p1;
            Click("BtnMoveMarkedClick");
            WaitFor("_threadMove");
            foreach (string file in new[] { "B1.jpg", "tB1.jpg", "B5.jpg", "raw/B5.CR2", "raw/B5_entwickelt.jpg", "B6.jpg", "special/B6.mp4" })
            {
                Assert.True(File.Exists(Path.Combine(_p1, file)), file);
            }
            Assert.False(File.Exists(Path.Combine(_p2, "B6.jpg")));
        }

        [Fact]
        public void MarkedObjectsMoveFromTheFoldersAsBalancingLeftThem()
        {
            Check();
            // removing p1 balances all its objects into p2
            File.Delete(Path.Combine(_p1, "tB4.jpg"));
            Field<ListBox>("lstPathes").SelectedItem = _p1;
            using (AnswerAll("Ja"))
            {
                Click("BtnDeletePathClick");
                WaitFor("_threadOptimize");
                WaitFor("_threadCount");
            }
            Field<ComboBox>("comboDirectoires").SelectedItem = _p2;
            Click("BtnMoveMarkedClick");
            WaitFor("_threadMove");
            foreach (string file in new[] { "B1.jpg", "tB1.jpg", "B5.jpg", "tB5.jpg", "raw/B5.CR2", "raw/B5_entwickelt.jpg" })
            {
                Assert.True(File.Exists(Path.Combine(_p2, file)), file);
            }
            // No "_1" copies means no object was moved onto itself.
            Assert.Empty(Directory.GetFiles(_p2, "*_1.*", SearchOption.AllDirectories));
        }

        [Fact]
        public void AboutShowsItsWindow()
        {
            string opened = null;
            using (Answer(dialog => { opened = dialog.GetType().Name; dialog.Close(); })) Click("BtnAboutClick");
            Assert.Equal("DlgAbout", opened);
        }

        [Fact]
        public void DiskInspectorKeepsExtensionsAndStripsThemAllForKeys()
        {
            string target = Path.Combine(_folder, "ziel");
            Directory.CreateDirectory(target);
            File.WriteAllText(Path.Combine(target, "a.jpg"), "alt");
            // All extensions are stripped, so the sidecar B5.CR2.xmp keys to the same name as
            // B5.CR2.
            Assert.Equal("B5", DiskInspector.GetFileNameWithoutExtension("/x/B5.CR2.xmp"));
            // Backslashes are replaced so the comparison also holds where Path.Combine uses "\".
            Assert.Equal(Path.Combine(target, "a_1.jpg"), DiskInspector.GetNewFileName(target, "/y/a.jpg").Replace("\\", "/"));
            File.WriteAllText(Path.Combine(_folder, "a.jpg"), "neu!");
            // Moving onto an existing, different file keeps the old one under the "_1" name.
            DiskInspector.MoveFile(Path.Combine(_folder, "a.jpg"), Path.Combine(target, "a.jpg"));
            Assert.Equal("alt", File.ReadAllText(Path.Combine(target, "a_1.jpg")));
            Assert.Equal("neu!", File.ReadAllText(Path.Combine(target, "a.jpg")));

            // a file of 4 GB and 3 bytes is not the same as one of 3 bytes
            using (var big = File.Create(Path.Combine(_folder, "b.mp4"))) big.SetLength((4L << 30) + 3);
            // (4 << 30) + 3 = 4294967299, whose low 32 bits are 3, the length of "alt"; sizes
            // compared as 32-bit numbers would look equal.
            File.WriteAllText(Path.Combine(target, "b.mp4"), "alt");
            DiskInspector.MoveFile(Path.Combine(_folder, "b.mp4"), Path.Combine(target, "b.mp4"));
            Assert.Equal("alt", File.ReadAllText(Path.Combine(target, "b_1.mp4")));
        }
    }
}
