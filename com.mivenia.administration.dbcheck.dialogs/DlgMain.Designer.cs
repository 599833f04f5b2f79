// The controls of the database check's main window.
using System.Drawing;
using System.Windows.Forms;
using Atalasoft.Imaging.WinControls;

namespace com.mivenia.administration.dbcheck.dialogs
{
    public partial class DlgMain
    {
        private System.ComponentModel.IContainer components = null;
        private TabControl tabAnalysis;
        private TabPage tabPageAnalyse;
        private TabPage tabPageErgebnis;
        private TabPage tabPageKorrekturExistenz;
        private TabPage tabPageKorrekturPfad;
        private TabPage tabPageOptimierung;
        private TabPage tabPageAdministration;
        private Label label1;
        private Button btnPruefen;
        private Button btnAbout;
        private Label lblErgebnis;
        private Button btnCorrect;
        private Button btnGotoOptimierung;
        private Button button2;
        private Label label2;
        private Label lblAnzahlFehlendeDateienInListe;
        private CheckedListBox chkLstFehlende;
        private Button btnAlleFehlende;
        private Button btnKeineFehlenden;
        private Button btnDeleteFromDB;
        private Button btnFehlendeDateienSuchen;
        private Label lblDatenbankBeschreibung;
        private Label label3;
        private CheckedListBox chkLstUeberfluessige;
        private Button btnAlleUeberfluessige;
        private Button btnKeineUeberfluessige;
        private Button btnDeleteSelectedUeberfluessige;
        private Button btnMoveSelectedUeberfluessige;
        private WorkspaceViewer _image;
        private CheckedListBox chkListWrongFolder;
        private Label label4;
        private TextBox txtPrefix;
        private Button btnSelectAllFalschesVerzeichnis;
        private Button btnDeSelectAllFalschesVerzeichnis;
        private Button btnMoveSelectedFalschesVerzeichnis;
        private Button btnDeleteSelectedFalschesVerzeichnis;
        private Label lblDatenbankInfosFV;
        private Label lblDateiAttributeFV;
        private ListBox _lstDoppelte;
        private CheckedListBox chkDuplikate;
        private Button btnShowAllDuplicates;
        private WorkspaceViewer _imageDoppelt;
        private TextBox txtDatenbankInfos;
        private TextBox txtDateiInfos;
        private Button buttonWeiterZurAdministration;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label8;
        private Label label9;
        private Label label10;
        private ListBox lstPathes;
        private ListBox listBoxMB;
        private ListBox listBoxThumbs;
        private ListBox listBoxBilder;
        private ListBox listBoxRaw;
        private ListBox listBoxSpezial;
        private Button newDbDirectory;
        private Button btnDeletePath;
        private Button btnOptimieren;
        private Button btnRefresh;
        private Label lblAnzahlMarkierteBilder;
        private Button btnRefreshMarkedView;
        private ComboBox comboDirectoires;
        private Button btnMoveMarked;
        private TextBox txtDestinationFolder;
        private Button btnChooseFolder;
        private Button btnCopyMarked;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel _progressText;
        private ToolStripProgressBar _progressBar;
        private ToolStripButton btnAbbrechen;
        private FolderBrowserDialog folderBrowserDialog;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tabAnalysis = new TabControl();
            this.tabPageAnalyse = new TabPage();
            this.tabPageErgebnis = new TabPage();
            this.tabPageKorrekturExistenz = new TabPage();
            this.tabPageKorrekturPfad = new TabPage();
            this.tabPageOptimierung = new TabPage();
            this.tabPageAdministration = new TabPage();
            this.label1 = new Label();
            this.btnPruefen = new Button();
            this.btnAbout = new Button();
            this.lblErgebnis = new Label();
            this.btnCorrect = new Button();
            this.btnGotoOptimierung = new Button();
            this.button2 = new Button();
            this.label2 = new Label();
            this.lblAnzahlFehlendeDateienInListe = new Label();
            this.chkLstFehlende = new CheckedListBox();
            this.btnAlleFehlende = new Button();
            this.btnKeineFehlenden = new Button();
            this.btnDeleteFromDB = new Button();
            this.btnFehlendeDateienSuchen = new Button();
            this.lblDatenbankBeschreibung = new Label();
            this.label3 = new Label();
            this.chkLstUeberfluessige = new CheckedListBox();
            this.btnAlleUeberfluessige = new Button();
            this.btnKeineUeberfluessige = new Button();
            this.btnDeleteSelectedUeberfluessige = new Button();
            this.btnMoveSelectedUeberfluessige = new Button();
            this._image = new WorkspaceViewer();
            this.chkListWrongFolder = new CheckedListBox();
            this.label4 = new Label();
            this.txtPrefix = new TextBox();
            this.btnSelectAllFalschesVerzeichnis = new Button();
            this.btnDeSelectAllFalschesVerzeichnis = new Button();
            this.btnMoveSelectedFalschesVerzeichnis = new Button();
            this.btnDeleteSelectedFalschesVerzeichnis = new Button();
            this.lblDatenbankInfosFV = new Label();
            this.lblDateiAttributeFV = new Label();
            this._lstDoppelte = new ListBox();
            this.chkDuplikate = new CheckedListBox();
            this.btnShowAllDuplicates = new Button();
            this._imageDoppelt = new WorkspaceViewer();
            this.txtDatenbankInfos = new TextBox();
            this.txtDateiInfos = new TextBox();
            this.buttonWeiterZurAdministration = new Button();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label8 = new Label();
            this.label9 = new Label();
            this.label10 = new Label();
            this.lstPathes = new ListBox();
            this.listBoxMB = new ListBox();
            this.listBoxThumbs = new ListBox();
            this.listBoxBilder = new ListBox();
            this.listBoxRaw = new ListBox();
            this.listBoxSpezial = new ListBox();
            this.newDbDirectory = new Button();
            this.btnDeletePath = new Button();
            this.btnOptimieren = new Button();
            this.btnRefresh = new Button();
            this.lblAnzahlMarkierteBilder = new Label();
            this.btnRefreshMarkedView = new Button();
            this.comboDirectoires = new ComboBox();
            this.btnMoveMarked = new Button();
            this.txtDestinationFolder = new TextBox();
            this.btnChooseFolder = new Button();
            this.btnCopyMarked = new Button();
            this.statusStrip1 = new StatusStrip();
            this._progressText = new ToolStripStatusLabel();
            this._progressBar = new ToolStripProgressBar();
            this.btnAbbrechen = new ToolStripButton();
            this.folderBrowserDialog = new FolderBrowserDialog();
            this.tabAnalysis.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new Size(700, 40);
            this.label1.Text = "Die Prüfung vergleicht die in der Datenbank registrierten Bilder mit den Dateien in den Bildverzeichnissen.";
            // 
            // btnPruefen
            // 
            this.btnPruefen.Location = new Point(16, 64);
            this.btnPruefen.Name = "btnPruefen";
            this.btnPruefen.Size = new Size(160, 28);
            this.btnPruefen.Text = "Prüfung starten";
            this.btnPruefen.Click += new System.EventHandler(this.BtnPruefenClick);
            // 
            // btnAbout
            // 
            this.btnAbout.Location = new Point(184, 64);
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.Size = new Size(100, 28);
            this.btnAbout.Text = "Über ...";
            this.btnAbout.Click += new System.EventHandler(this.BtnAboutClick);
            // 
            // lblErgebnis
            // 
            this.lblErgebnis.Location = new Point(16, 16);
            this.lblErgebnis.Name = "lblErgebnis";
            this.lblErgebnis.Size = new Size(700, 120);
            this.lblErgebnis.Text = "";
            // 
            // btnCorrect
            // 
            this.btnCorrect.Location = new Point(16, 144);
            this.btnCorrect.Name = "btnCorrect";
            this.btnCorrect.Size = new Size(220, 28);
            this.btnCorrect.Text = "Fehlende und unbekannte Dateien";
            this.btnCorrect.Click += new System.EventHandler(this.BtnCorrectClick);
            // 
            // btnGotoOptimierung
            // 
            this.btnGotoOptimierung.Location = new Point(244, 144);
            this.btnGotoOptimierung.Name = "btnGotoOptimierung";
            this.btnGotoOptimierung.Size = new Size(220, 28);
            this.btnGotoOptimierung.Text = "Falsches Verzeichnis / Duplikate";
            this.btnGotoOptimierung.Click += new System.EventHandler(this.BtnGotoOptimierungClick);
            // 
            // button2
            // 
            this.button2.Location = new Point(472, 144);
            this.button2.Name = "button2";
            this.button2.Size = new Size(120, 28);
            this.button2.Text = "Duplikate";
            this.button2.Click += new System.EventHandler(this.Button2Click);
            // 
            // label2
            // 
            this.label2.Location = new Point(8, 8);
            this.label2.Name = "label2";
            this.label2.Size = new Size(300, 16);
            this.label2.Text = "In der Datenbank, aber nicht im Bildverzeichnis:";
            // 
            // lblAnzahlFehlendeDateienInListe
            // 
            this.lblAnzahlFehlendeDateienInListe.Location = new Point(310, 8);
            this.lblAnzahlFehlendeDateienInListe.Name = "lblAnzahlFehlendeDateienInListe";
            this.lblAnzahlFehlendeDateienInListe.Size = new Size(60, 16);
            this.lblAnzahlFehlendeDateienInListe.Text = "0";
            // 
            // chkLstFehlende
            // 
            this.chkLstFehlende.Location = new Point(8, 28);
            this.chkLstFehlende.Name = "chkLstFehlende";
            this.chkLstFehlende.Size = new Size(400, 220);
            this.chkLstFehlende.CheckOnClick = true;
            this.chkLstFehlende.SelectedIndexChanged += new System.EventHandler(this.ChkLstFehlendeSelectedIndexChanged);
            // 
            // btnAlleFehlende
            // 
            this.btnAlleFehlende.Location = new Point(8, 254);
            this.btnAlleFehlende.Name = "btnAlleFehlende";
            this.btnAlleFehlende.Size = new Size(60, 24);
            this.btnAlleFehlende.Text = "Alle";
            this.btnAlleFehlende.Click += new System.EventHandler(this.BtnAlleFehlendeClick);
            // 
            // btnKeineFehlenden
            // 
            this.btnKeineFehlenden.Location = new Point(72, 254);
            this.btnKeineFehlenden.Name = "btnKeineFehlenden";
            this.btnKeineFehlenden.Size = new Size(60, 24);
            this.btnKeineFehlenden.Text = "Keine";
            this.btnKeineFehlenden.Click += new System.EventHandler(this.BtnKeineFehlendenClick);
            // 
            // btnDeleteFromDB
            // 
            this.btnDeleteFromDB.Location = new Point(136, 254);
            this.btnDeleteFromDB.Name = "btnDeleteFromDB";
            this.btnDeleteFromDB.Size = new Size(130, 24);
            this.btnDeleteFromDB.Text = "Aus der Datenbank";
            this.btnDeleteFromDB.Enabled = false;
            this.btnDeleteFromDB.Click += new System.EventHandler(this.BtnDeleteFromDbClick);
            // 
            // btnFehlendeDateienSuchen
            // 
            this.btnFehlendeDateienSuchen.Location = new Point(270, 254);
            this.btnFehlendeDateienSuchen.Name = "btnFehlendeDateienSuchen";
            this.btnFehlendeDateienSuchen.Size = new Size(138, 24);
            this.btnFehlendeDateienSuchen.Text = "Suchen in ...";
            this.btnFehlendeDateienSuchen.Visible = false;
            this.btnFehlendeDateienSuchen.Click += new System.EventHandler(this.BtnFehlendeDateienSuchenClick);
            // 
            // lblDatenbankBeschreibung
            // 
            this.lblDatenbankBeschreibung.Location = new Point(8, 284);
            this.lblDatenbankBeschreibung.Name = "lblDatenbankBeschreibung";
            this.lblDatenbankBeschreibung.Size = new Size(400, 120);
            this.lblDatenbankBeschreibung.Text = "";
            // 
            // label3
            // 
            this.label3.Location = new Point(420, 8);
            this.label3.Name = "label3";
            this.label3.Size = new Size(300, 16);
            this.label3.Text = "Im Bildverzeichnis, aber nicht in der Datenbank:";
            // 
            // chkLstUeberfluessige
            // 
            this.chkLstUeberfluessige.Location = new Point(420, 28);
            this.chkLstUeberfluessige.Name = "chkLstUeberfluessige";
            this.chkLstUeberfluessige.Size = new Size(440, 220);
            this.chkLstUeberfluessige.CheckOnClick = true;
            this.chkLstUeberfluessige.SelectedIndexChanged += new System.EventHandler(this.ChkLstUeberfluessigeSelectedIndexChanged);
            // 
            // btnAlleUeberfluessige
            // 
            this.btnAlleUeberfluessige.Location = new Point(420, 254);
            this.btnAlleUeberfluessige.Name = "btnAlleUeberfluessige";
            this.btnAlleUeberfluessige.Size = new Size(60, 24);
            this.btnAlleUeberfluessige.Text = "Alle";
            this.btnAlleUeberfluessige.Click += new System.EventHandler(this.BtnAlleUeberfluessigeClick);
            // 
            // btnKeineUeberfluessige
            // 
            this.btnKeineUeberfluessige.Location = new Point(484, 254);
            this.btnKeineUeberfluessige.Name = "btnKeineUeberfluessige";
            this.btnKeineUeberfluessige.Size = new Size(60, 24);
            this.btnKeineUeberfluessige.Text = "Keine";
            this.btnKeineUeberfluessige.Click += new System.EventHandler(this.BtnKeineUeberfluessigeClick);
            // 
            // btnDeleteSelectedUeberfluessige
            // 
            this.btnDeleteSelectedUeberfluessige.Location = new Point(548, 254);
            this.btnDeleteSelectedUeberfluessige.Name = "btnDeleteSelectedUeberfluessige";
            this.btnDeleteSelectedUeberfluessige.Size = new Size(90, 24);
            this.btnDeleteSelectedUeberfluessige.Text = "Löschen";
            this.btnDeleteSelectedUeberfluessige.Enabled = false;
            this.btnDeleteSelectedUeberfluessige.Click += new System.EventHandler(this.BtnDeleteSelectedUeberfluessigeClick);
            // 
            // btnMoveSelectedUeberfluessige
            // 
            this.btnMoveSelectedUeberfluessige.Location = new Point(642, 254);
            this.btnMoveSelectedUeberfluessige.Name = "btnMoveSelectedUeberfluessige";
            this.btnMoveSelectedUeberfluessige.Size = new Size(110, 24);
            this.btnMoveSelectedUeberfluessige.Text = "Verschieben ...";
            this.btnMoveSelectedUeberfluessige.Enabled = false;
            this.btnMoveSelectedUeberfluessige.Click += new System.EventHandler(this.BtnMoveSelectedUeberfluessigeClick);
            // 
            // _image
            // 
            this._image.Location = new Point(420, 284);
            this._image.Name = "_image";
            this._image.Size = new Size(300, 200);
            // 
            // chkListWrongFolder
            // 
            this.chkListWrongFolder.Location = new Point(8, 8);
            this.chkListWrongFolder.Name = "chkListWrongFolder";
            this.chkListWrongFolder.Size = new Size(500, 300);
            this.chkListWrongFolder.CheckOnClick = true;
            this.chkListWrongFolder.SelectedIndexChanged += new System.EventHandler(this.ChkListWrongFolderSelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.Location = new Point(8, 316);
            this.label4.Name = "label4";
            this.label4.Size = new Size(50, 16);
            this.label4.Text = "Präfix:";
            // 
            // txtPrefix
            // 
            this.txtPrefix.Location = new Point(60, 314);
            this.txtPrefix.Name = "txtPrefix";
            this.txtPrefix.Size = new Size(100, 20);
            // 
            // btnSelectAllFalschesVerzeichnis
            // 
            this.btnSelectAllFalschesVerzeichnis.Location = new Point(168, 312);
            this.btnSelectAllFalschesVerzeichnis.Name = "btnSelectAllFalschesVerzeichnis";
            this.btnSelectAllFalschesVerzeichnis.Size = new Size(60, 24);
            this.btnSelectAllFalschesVerzeichnis.Text = "Alle";
            this.btnSelectAllFalschesVerzeichnis.Click += new System.EventHandler(this.BtnSelectAllFalschesVerzeichnisClick);
            // 
            // btnDeSelectAllFalschesVerzeichnis
            // 
            this.btnDeSelectAllFalschesVerzeichnis.Location = new Point(232, 312);
            this.btnDeSelectAllFalschesVerzeichnis.Name = "btnDeSelectAllFalschesVerzeichnis";
            this.btnDeSelectAllFalschesVerzeichnis.Size = new Size(60, 24);
            this.btnDeSelectAllFalschesVerzeichnis.Text = "Keine";
            this.btnDeSelectAllFalschesVerzeichnis.Click += new System.EventHandler(this.BtnDeSelectAllFalschesVerzeichnisClick);
            // 
            // btnMoveSelectedFalschesVerzeichnis
            // 
            this.btnMoveSelectedFalschesVerzeichnis.Location = new Point(296, 312);
            this.btnMoveSelectedFalschesVerzeichnis.Name = "btnMoveSelectedFalschesVerzeichnis";
            this.btnMoveSelectedFalschesVerzeichnis.Size = new Size(130, 24);
            this.btnMoveSelectedFalschesVerzeichnis.Text = "Richtig ablegen";
            this.btnMoveSelectedFalschesVerzeichnis.Enabled = false;
            this.btnMoveSelectedFalschesVerzeichnis.Click += new System.EventHandler(this.BtnMoveSelectedFalschesVerzeichnisClick);
            // 
            // btnDeleteSelectedFalschesVerzeichnis
            // 
            this.btnDeleteSelectedFalschesVerzeichnis.Location = new Point(430, 312);
            this.btnDeleteSelectedFalschesVerzeichnis.Name = "btnDeleteSelectedFalschesVerzeichnis";
            this.btnDeleteSelectedFalschesVerzeichnis.Size = new Size(78, 24);
            this.btnDeleteSelectedFalschesVerzeichnis.Text = "Löschen";
            this.btnDeleteSelectedFalschesVerzeichnis.Enabled = false;
            this.btnDeleteSelectedFalschesVerzeichnis.Click += new System.EventHandler(this.BtnDeleteSelectedFalschesVerzeichnisClick);
            // 
            // lblDatenbankInfosFV
            // 
            this.lblDatenbankInfosFV.Location = new Point(520, 8);
            this.lblDatenbankInfosFV.Name = "lblDatenbankInfosFV";
            this.lblDatenbankInfosFV.Size = new Size(340, 150);
            this.lblDatenbankInfosFV.Text = "";
            // 
            // lblDateiAttributeFV
            // 
            this.lblDateiAttributeFV.Location = new Point(520, 164);
            this.lblDateiAttributeFV.Name = "lblDateiAttributeFV";
            this.lblDateiAttributeFV.Size = new Size(340, 100);
            this.lblDateiAttributeFV.Text = "";
            // 
            // _lstDoppelte
            // 
            this._lstDoppelte.Location = new Point(8, 8);
            this._lstDoppelte.Name = "_lstDoppelte";
            this._lstDoppelte.Size = new Size(200, 300);
            this._lstDoppelte.SelectedIndexChanged += new System.EventHandler(this.LstDoppelteSelectedIndexChanged);
            // 
            // chkDuplikate
            // 
            this.chkDuplikate.Location = new Point(216, 8);
            this.chkDuplikate.Name = "chkDuplikate";
            this.chkDuplikate.Size = new Size(400, 150);
            this.chkDuplikate.CheckOnClick = true;
            this.chkDuplikate.SelectedIndexChanged += new System.EventHandler(this.ChkDuplikate1SelectedIndexChanged);
            // 
            // btnShowAllDuplicates
            // 
            this.btnShowAllDuplicates.Location = new Point(8, 314);
            this.btnShowAllDuplicates.Name = "btnShowAllDuplicates";
            this.btnShowAllDuplicates.Size = new Size(200, 24);
            this.btnShowAllDuplicates.Text = "Alle Duplikate";
            this.btnShowAllDuplicates.Click += new System.EventHandler(this.BtnShowAllDuplicatesClick);
            // 
            // _imageDoppelt
            // 
            this._imageDoppelt.Location = new Point(624, 8);
            this._imageDoppelt.Name = "_imageDoppelt";
            this._imageDoppelt.Size = new Size(236, 150);
            // 
            // txtDatenbankInfos
            // 
            this.txtDatenbankInfos.Location = new Point(216, 166);
            this.txtDatenbankInfos.Name = "txtDatenbankInfos";
            this.txtDatenbankInfos.Size = new Size(400, 100);
            this.txtDatenbankInfos.Multiline = true;
            this.txtDatenbankInfos.ReadOnly = true;
            // 
            // txtDateiInfos
            // 
            this.txtDateiInfos.Location = new Point(624, 166);
            this.txtDateiInfos.Name = "txtDateiInfos";
            this.txtDateiInfos.Size = new Size(236, 100);
            this.txtDateiInfos.Multiline = true;
            this.txtDateiInfos.ReadOnly = true;
            // 
            // buttonWeiterZurAdministration
            // 
            this.buttonWeiterZurAdministration.Location = new Point(216, 314);
            this.buttonWeiterZurAdministration.Name = "buttonWeiterZurAdministration";
            this.buttonWeiterZurAdministration.Size = new Size(200, 24);
            this.buttonWeiterZurAdministration.Text = "Weiter zu den Bildverzeichnissen";
            this.buttonWeiterZurAdministration.Click += new System.EventHandler(this.ButtonWeiterZurAdministrationClick);
            // 
            // label5
            // 
            this.label5.Location = new Point(8, 8);
            this.label5.Name = "label5";
            this.label5.Size = new Size(280, 16);
            this.label5.Text = "Bildverzeichnis";
            // 
            // label6
            // 
            this.label6.Location = new Point(300, 8);
            this.label6.Name = "label6";
            this.label6.Size = new Size(76, 16);
            this.label6.Text = "frei (MB)";
            // 
            // label7
            // 
            this.label7.Location = new Point(380, 8);
            this.label7.Name = "label7";
            this.label7.Size = new Size(76, 16);
            this.label7.Text = "Thumbnails";
            // 
            // label8
            // 
            this.label8.Location = new Point(460, 8);
            this.label8.Name = "label8";
            this.label8.Size = new Size(76, 16);
            this.label8.Text = "Bilder";
            // 
            // label9
            // 
            this.label9.Location = new Point(540, 8);
            this.label9.Name = "label9";
            this.label9.Size = new Size(76, 16);
            this.label9.Text = "RAW";
            // 
            // label10
            // 
            this.label10.Location = new Point(620, 8);
            this.label10.Name = "label10";
            this.label10.Size = new Size(76, 16);
            this.label10.Text = "Spezial";
            // 
            // lstPathes
            // 
            this.lstPathes.Location = new Point(8, 28);
            this.lstPathes.Name = "lstPathes";
            this.lstPathes.Size = new Size(288, 160);
            // 
            // listBoxMB
            // 
            this.listBoxMB.Location = new Point(300, 28);
            this.listBoxMB.Name = "listBoxMB";
            this.listBoxMB.Size = new Size(76, 160);
            // 
            // listBoxThumbs
            // 
            this.listBoxThumbs.Location = new Point(380, 28);
            this.listBoxThumbs.Name = "listBoxThumbs";
            this.listBoxThumbs.Size = new Size(76, 160);
            // 
            // listBoxBilder
            // 
            this.listBoxBilder.Location = new Point(460, 28);
            this.listBoxBilder.Name = "listBoxBilder";
            this.listBoxBilder.Size = new Size(76, 160);
            // 
            // listBoxRaw
            // 
            this.listBoxRaw.Location = new Point(540, 28);
            this.listBoxRaw.Name = "listBoxRaw";
            this.listBoxRaw.Size = new Size(76, 160);
            // 
            // listBoxSpezial
            // 
            this.listBoxSpezial.Location = new Point(620, 28);
            this.listBoxSpezial.Name = "listBoxSpezial";
            this.listBoxSpezial.Size = new Size(76, 160);
            // 
            // newDbDirectory
            // 
            this.newDbDirectory.Location = new Point(8, 194);
            this.newDbDirectory.Name = "newDbDirectory";
            this.newDbDirectory.Size = new Size(110, 24);
            this.newDbDirectory.Text = "Hinzufügen ...";
            this.newDbDirectory.Click += new System.EventHandler(this.NewDbDirectoryClick);
            // 
            // btnDeletePath
            // 
            this.btnDeletePath.Location = new Point(122, 194);
            this.btnDeletePath.Name = "btnDeletePath";
            this.btnDeletePath.Size = new Size(90, 24);
            this.btnDeletePath.Text = "Entfernen";
            this.btnDeletePath.Click += new System.EventHandler(this.BtnDeletePathClick);
            // 
            // btnOptimieren
            // 
            this.btnOptimieren.Location = new Point(216, 194);
            this.btnOptimieren.Name = "btnOptimieren";
            this.btnOptimieren.Size = new Size(100, 24);
            this.btnOptimieren.Text = "Optimieren";
            this.btnOptimieren.Click += new System.EventHandler(this.BtnOptimierenClick);
            // 
            // btnRefresh
            // 
            this.btnRefresh.Location = new Point(320, 194);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new Size(100, 24);
            this.btnRefresh.Text = "Aktualisieren";
            this.btnRefresh.Click += new System.EventHandler(this.BtnRefreshClick);
            // 
            // lblAnzahlMarkierteBilder
            // 
            this.lblAnzahlMarkierteBilder.Location = new Point(8, 236);
            this.lblAnzahlMarkierteBilder.Name = "lblAnzahlMarkierteBilder";
            this.lblAnzahlMarkierteBilder.Size = new Size(300, 16);
            this.lblAnzahlMarkierteBilder.Text = "";
            // 
            // btnRefreshMarkedView
            // 
            this.btnRefreshMarkedView.Location = new Point(312, 232);
            this.btnRefreshMarkedView.Name = "btnRefreshMarkedView";
            this.btnRefreshMarkedView.Size = new Size(100, 24);
            this.btnRefreshMarkedView.Text = "Aktualisieren";
            this.btnRefreshMarkedView.Click += new System.EventHandler(this.BtnRefreshMarkedViewClick);
            // 
            // comboDirectoires
            // 
            this.comboDirectoires.Location = new Point(8, 264);
            this.comboDirectoires.Name = "comboDirectoires";
            this.comboDirectoires.Size = new Size(288, 24);
            this.comboDirectoires.DropDownStyle = ComboBoxStyle.DropDownList;
            // 
            // btnMoveMarked
            // 
            this.btnMoveMarked.Location = new Point(312, 262);
            this.btnMoveMarked.Name = "btnMoveMarked";
            this.btnMoveMarked.Size = new Size(220, 24);
            this.btnMoveMarked.Text = "Markierte dorthin verschieben";
            this.btnMoveMarked.Click += new System.EventHandler(this.BtnMoveMarkedClick);
            // 
            // txtDestinationFolder
            // 
            this.txtDestinationFolder.Location = new Point(8, 296);
            this.txtDestinationFolder.Name = "txtDestinationFolder";
            this.txtDestinationFolder.Size = new Size(260, 20);
            // 
            // btnChooseFolder
            // 
            this.btnChooseFolder.Location = new Point(272, 294);
            this.btnChooseFolder.Name = "btnChooseFolder";
            this.btnChooseFolder.Size = new Size(24, 24);
            this.btnChooseFolder.Text = "...";
            this.btnChooseFolder.Click += new System.EventHandler(this.BtnChooseFolderClick);
            // 
            // btnCopyMarked
            // 
            this.btnCopyMarked.Location = new Point(312, 294);
            this.btnCopyMarked.Name = "btnCopyMarked";
            this.btnCopyMarked.Size = new Size(220, 24);
            this.btnCopyMarked.Text = "Markierte dorthin kopieren";
            this.btnCopyMarked.Click += new System.EventHandler(this.BtnCopyMarkedClick);
            // 
            // tabPageAnalyse
            // 
            this.tabPageAnalyse.Controls.Add(this.label1);
            this.tabPageAnalyse.Controls.Add(this.btnPruefen);
            this.tabPageAnalyse.Controls.Add(this.btnAbout);
            this.tabPageAnalyse.Name = "tabPageAnalyse";
            this.tabPageAnalyse.Text = "Analyse";
            this.tabAnalysis.Controls.Add(this.tabPageAnalyse);
            // 
            // tabPageErgebnis
            // 
            this.tabPageErgebnis.Controls.Add(this.lblErgebnis);
            this.tabPageErgebnis.Controls.Add(this.btnCorrect);
            this.tabPageErgebnis.Controls.Add(this.btnGotoOptimierung);
            this.tabPageErgebnis.Controls.Add(this.button2);
            this.tabPageErgebnis.Name = "tabPageErgebnis";
            this.tabPageErgebnis.Text = "Ergebnis";
            this.tabAnalysis.Controls.Add(this.tabPageErgebnis);
            // 
            // tabPageKorrekturExistenz
            // 
            this.tabPageKorrekturExistenz.Controls.Add(this.label2);
            this.tabPageKorrekturExistenz.Controls.Add(this.lblAnzahlFehlendeDateienInListe);
            this.tabPageKorrekturExistenz.Controls.Add(this.chkLstFehlende);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnAlleFehlende);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnKeineFehlenden);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnDeleteFromDB);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnFehlendeDateienSuchen);
            this.tabPageKorrekturExistenz.Controls.Add(this.lblDatenbankBeschreibung);
            this.tabPageKorrekturExistenz.Controls.Add(this.label3);
            this.tabPageKorrekturExistenz.Controls.Add(this.chkLstUeberfluessige);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnAlleUeberfluessige);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnKeineUeberfluessige);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnDeleteSelectedUeberfluessige);
            this.tabPageKorrekturExistenz.Controls.Add(this.btnMoveSelectedUeberfluessige);
            this.tabPageKorrekturExistenz.Controls.Add(this._image);
            this.tabPageKorrekturExistenz.Name = "tabPageKorrekturExistenz";
            this.tabPageKorrekturExistenz.Text = "Fehlende und unbekannte Dateien";
            this.tabAnalysis.Controls.Add(this.tabPageKorrekturExistenz);
            // 
            // tabPageKorrekturPfad
            // 
            this.tabPageKorrekturPfad.Controls.Add(this.chkListWrongFolder);
            this.tabPageKorrekturPfad.Controls.Add(this.label4);
            this.tabPageKorrekturPfad.Controls.Add(this.txtPrefix);
            this.tabPageKorrekturPfad.Controls.Add(this.btnSelectAllFalschesVerzeichnis);
            this.tabPageKorrekturPfad.Controls.Add(this.btnDeSelectAllFalschesVerzeichnis);
            this.tabPageKorrekturPfad.Controls.Add(this.btnMoveSelectedFalschesVerzeichnis);
            this.tabPageKorrekturPfad.Controls.Add(this.btnDeleteSelectedFalschesVerzeichnis);
            this.tabPageKorrekturPfad.Controls.Add(this.lblDatenbankInfosFV);
            this.tabPageKorrekturPfad.Controls.Add(this.lblDateiAttributeFV);
            this.tabPageKorrekturPfad.Name = "tabPageKorrekturPfad";
            this.tabPageKorrekturPfad.Text = "Falsches Verzeichnis";
            this.tabAnalysis.Controls.Add(this.tabPageKorrekturPfad);
            // 
            // tabPageOptimierung
            // 
            this.tabPageOptimierung.Controls.Add(this._lstDoppelte);
            this.tabPageOptimierung.Controls.Add(this.chkDuplikate);
            this.tabPageOptimierung.Controls.Add(this.btnShowAllDuplicates);
            this.tabPageOptimierung.Controls.Add(this._imageDoppelt);
            this.tabPageOptimierung.Controls.Add(this.txtDatenbankInfos);
            this.tabPageOptimierung.Controls.Add(this.txtDateiInfos);
            this.tabPageOptimierung.Controls.Add(this.buttonWeiterZurAdministration);
            this.tabPageOptimierung.Name = "tabPageOptimierung";
            this.tabPageOptimierung.Text = "Duplikate";
            this.tabAnalysis.Controls.Add(this.tabPageOptimierung);
            // 
            // tabPageAdministration
            // 
            this.tabPageAdministration.Controls.Add(this.label5);
            this.tabPageAdministration.Controls.Add(this.label6);
            this.tabPageAdministration.Controls.Add(this.label7);
            this.tabPageAdministration.Controls.Add(this.label8);
            this.tabPageAdministration.Controls.Add(this.label9);
            this.tabPageAdministration.Controls.Add(this.label10);
            this.tabPageAdministration.Controls.Add(this.lstPathes);
            this.tabPageAdministration.Controls.Add(this.listBoxMB);
            this.tabPageAdministration.Controls.Add(this.listBoxThumbs);
            this.tabPageAdministration.Controls.Add(this.listBoxBilder);
            this.tabPageAdministration.Controls.Add(this.listBoxRaw);
            this.tabPageAdministration.Controls.Add(this.listBoxSpezial);
            this.tabPageAdministration.Controls.Add(this.newDbDirectory);
            this.tabPageAdministration.Controls.Add(this.btnDeletePath);
            this.tabPageAdministration.Controls.Add(this.btnOptimieren);
            this.tabPageAdministration.Controls.Add(this.btnRefresh);
            this.tabPageAdministration.Controls.Add(this.lblAnzahlMarkierteBilder);
            this.tabPageAdministration.Controls.Add(this.btnRefreshMarkedView);
            this.tabPageAdministration.Controls.Add(this.comboDirectoires);
            this.tabPageAdministration.Controls.Add(this.btnMoveMarked);
            this.tabPageAdministration.Controls.Add(this.txtDestinationFolder);
            this.tabPageAdministration.Controls.Add(this.btnChooseFolder);
            this.tabPageAdministration.Controls.Add(this.btnCopyMarked);
            this.tabPageAdministration.Name = "tabPageAdministration";
            this.tabPageAdministration.Text = "Bildverzeichnisse";
            this.tabAnalysis.Controls.Add(this.tabPageAdministration);
            // 
            // tabAnalysis
            // 
            this.tabAnalysis.Dock = DockStyle.Fill;
            this.tabAnalysis.Name = "tabAnalysis";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this._progressText, this._progressBar, this.btnAbbrechen });
            this.statusStrip1.Name = "statusStrip1";
            this._progressText.Spring = true;
            this._progressText.TextAlign = ContentAlignment.MiddleLeft;
            this._progressBar.Size = new Size(200, 16);
            this._progressBar.Visible = false;
            this.btnAbbrechen.Text = "Abbrechen";
            this.btnAbbrechen.Visible = false;
            this.btnAbbrechen.Click += new System.EventHandler(this.BtnAbbrechenClick);
            // 
            // DlgMain
            // 
            this.ClientSize = new Size(880, 560);
            this.Controls.Add(this.tabAnalysis);
            this.Controls.Add(this.statusStrip1);
            this.Name = "DlgMain";
            this.Text = "mivenia Datenbankprüfung";
            this.tabAnalysis.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
