namespace com.mivenia.video.dialogs
{
	partial class DlgVideoconverterMain
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DlgVideoconverterMain));
			this.labelCurrentTime = new System.Windows.Forms.Label();
			this._statusBar = new System.Windows.Forms.StatusStrip();
			this.tsStateError = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsStateWarning = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsStateOK = new System.Windows.Forms.ToolStripStatusLabel();
			this._sbFilm = new System.Windows.Forms.ToolStripStatusLabel();
			this._sbSpacer = new System.Windows.Forms.ToolStripStatusLabel();
			this._sbProgress = new System.Windows.Forms.ToolStripProgressBar();
			this._tsCancelThread = new System.Windows.Forms.ToolStripStatusLabel();
			this._sbMode = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsSpacer2 = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsNetworkConnected = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsNetworkDisconnected = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsDiagnoseError = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsDiagnoseWarning = new System.Windows.Forms.ToolStripStatusLabel();
			this.tsDiagnose = new System.Windows.Forms.ToolStripStatusLabel();
			this.toolbarButtonMessagebox = new System.Windows.Forms.ToolStripStatusLabel();
			this._autoClickTimer = new System.Windows.Forms.Timer(this.components);
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.abspielenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.schnelldurchlaufToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.geheZuSceneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.anfangAbschneidenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.endeAbschneidenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.anfangUndEndeAbschneidenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.schneidenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.abbrechenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this._trackBar = new SelectionRangeSlider();
			this.btnProperties = new System.Windows.Forms.Button();
			this._btnExplode = new System.Windows.Forms.Button();
			this.buttonRun = new System.Windows.Forms.Button();
			this.btnAbout = new System.Windows.Forms.Button();
			this.btnInfo = new System.Windows.Forms.Button();
			this._btnRotateRight = new System.Windows.Forms.Button();
			this._btnRotateLeft = new System.Windows.Forms.Button();
			this._btnTrimLeft = new System.Windows.Forms.Button();
			this._btnSplit = new System.Windows.Forms.Button();
			this.buttonLastFrame = new System.Windows.Forms.Button();
			this.buttonFirstFrame = new System.Windows.Forms.Button();
			this.buttonPreviousFrame = new System.Windows.Forms.Button();
			this._btnSaveImage = new System.Windows.Forms.Button();
			this.buttonNextFrame = new System.Windows.Forms.Button();
			this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
			this.buttonPause = new System.Windows.Forms.Button();
			this._statusBar.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.contextMenuStrip2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
			this.SuspendLayout();
			// 
			// labelCurrentTime
			// 
			this.labelCurrentTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelCurrentTime.AutoSize = true;
			this.labelCurrentTime.Location = new System.Drawing.Point(12, 308);
			this.labelCurrentTime.Name = "labelCurrentTime";
			this.labelCurrentTime.Size = new System.Drawing.Size(70, 13);
			this.labelCurrentTime.TabIndex = 12;
			this.labelCurrentTime.Text = "00:00:00:000";
			// 
			// _statusBar
			// 
			this._statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.tsStateError,
			this.tsStateWarning,
			this.tsStateOK,
			this._sbFilm,
			this._sbSpacer,
			this._sbProgress,
			this._tsCancelThread,
			this._sbMode,
			this.tsSpacer2,
			this.tsNetworkConnected,
			this.tsNetworkDisconnected,
			this.tsDiagnoseError,
			this.tsDiagnoseWarning,
			this.tsDiagnose,
			this.toolbarButtonMessagebox});
			this._statusBar.Location = new System.Drawing.Point(0, 334);
			this._statusBar.Name = "_statusBar";
			this._statusBar.Size = new System.Drawing.Size(493, 22);
			this._statusBar.TabIndex = 46;
			this._statusBar.Text = "statusStrip1";
			// 
			// tsStateError
			// 
			this.tsStateError.Image = global::com.mivenia.video.Properties.Resources.Ampelrot;
			this.tsStateError.Name = "tsStateError";
			this.tsStateError.Size = new System.Drawing.Size(16, 17);
			this.tsStateError.ToolTipText = "Es gibt Fehler";
			this.tsStateError.Click += new System.EventHandler(this.TsStateErrorClick);
			// 
			// tsStateWarning
			// 
			this.tsStateWarning.Image = global::com.mivenia.video.Properties.Resources.Ampelgelb;
			this.tsStateWarning.Name = "tsStateWarning";
			this.tsStateWarning.Size = new System.Drawing.Size(16, 17);
			this.tsStateWarning.ToolTipText = "Es gibt Warnungen";
			this.tsStateWarning.Click += new System.EventHandler(this.TsStateWarningClick);
			// 
			// tsStateOK
			// 
			this.tsStateOK.Image = global::com.mivenia.video.Properties.Resources.Ampelgruen;
			this.tsStateOK.Name = "tsStateOK";
			this.tsStateOK.Size = new System.Drawing.Size(16, 17);
			this.tsStateOK.ToolTipText = "Keine Fehler und Warnungen";
			this.tsStateOK.Click += new System.EventHandler(this.TsStateOkClick);
			// 
			// _sbFilm
			// 
			this._sbFilm.Name = "_sbFilm";
			this._sbFilm.Size = new System.Drawing.Size(0, 17);
			// 
			// _sbSpacer
			// 
			this._sbSpacer.Name = "_sbSpacer";
			this._sbSpacer.Size = new System.Drawing.Size(89, 17);
			this._sbSpacer.Spring = true;
			// 
			// _sbProgress
			// 
			this._sbProgress.Name = "_sbProgress";
			this._sbProgress.Size = new System.Drawing.Size(100, 16);
			// 
			// _tsCancelThread
			// 
			this._tsCancelThread.Image = global::com.mivenia.video.Properties.Resources.cancel;
			this._tsCancelThread.Name = "_tsCancelThread";
			this._tsCancelThread.Size = new System.Drawing.Size(16, 17);
			this._tsCancelThread.ToolTipText = "Aktuelle Verarbeitung abbrechen";
			this._tsCancelThread.Click += new System.EventHandler(this.TsCancelThreadClick);
			// 
			// _sbMode
			// 
			this._sbMode.AutoToolTip = true;
			this._sbMode.Name = "_sbMode";
			this._sbMode.Size = new System.Drawing.Size(38, 17);
			this._sbMode.Text = "Mode";
			// 
			// tsSpacer2
			// 
			this.tsSpacer2.Name = "tsSpacer2";
			this.tsSpacer2.Size = new System.Drawing.Size(89, 17);
			this.tsSpacer2.Spring = true;
			this.tsSpacer2.Text = " ";
			// 
			// tsNetworkConnected
			// 
			this.tsNetworkConnected.Image = global::com.mivenia.video.Properties.Resources.Connected;
			this.tsNetworkConnected.Name = "tsNetworkConnected";
			this.tsNetworkConnected.Size = new System.Drawing.Size(16, 17);
			this.tsNetworkConnected.ToolTipText = "Es besteht eine Verbindung zum Internet";
			// 
			// tsNetworkDisconnected
			// 
			this.tsNetworkDisconnected.Image = global::com.mivenia.video.Properties.Resources.disconnected;
			this.tsNetworkDisconnected.Name = "tsNetworkDisconnected";
			this.tsNetworkDisconnected.Size = new System.Drawing.Size(16, 17);
			this.tsNetworkDisconnected.ToolTipText = "Es besteht keine Verbindung zum Internet";
			// 
			// tsDiagnoseError
			// 
			this.tsDiagnoseError.Image = global::com.mivenia.video.Properties.Resources.TracingError;
			this.tsDiagnoseError.Name = "tsDiagnoseError";
			this.tsDiagnoseError.Size = new System.Drawing.Size(16, 17);
			this.tsDiagnoseError.ToolTipText = "Die Diagnosedatei ist zu groß";
			this.tsDiagnoseError.Click += new System.EventHandler(this.TsDiagnoseErrorClick);
			// 
			// tsDiagnoseWarning
			// 
			this.tsDiagnoseWarning.Image = global::com.mivenia.video.Properties.Resources.TracingWarning;
			this.tsDiagnoseWarning.Name = "tsDiagnoseWarning";
			this.tsDiagnoseWarning.Size = new System.Drawing.Size(16, 17);
			this.tsDiagnoseWarning.ToolTipText = "Die Diagnosedatei ist groß";
			this.tsDiagnoseWarning.Click += new System.EventHandler(this.TsDiagnoseWarningClick);
			// 
			// tsDiagnose
			// 
			this.tsDiagnose.Image = global::com.mivenia.video.Properties.Resources.Tracing;
			this.tsDiagnose.Name = "tsDiagnose";
			this.tsDiagnose.Size = new System.Drawing.Size(16, 17);
			this.tsDiagnose.ToolTipText = "Der Programmlauf wird protokolliert";
			this.tsDiagnose.Click += new System.EventHandler(this.TsDiagnoseClick);
			// 
			// toolbarButtonMessagebox
			// 
			this.toolbarButtonMessagebox.Image = global::com.mivenia.video.Properties.Resources.Dialogs;
			this.toolbarButtonMessagebox.Name = "toolbarButtonMessagebox";
			this.toolbarButtonMessagebox.Size = new System.Drawing.Size(16, 17);
			this.toolbarButtonMessagebox.Click += new System.EventHandler(this.OnToolbarButtonMessageboxClick);
			// 
			// _autoClickTimer
			// 
			this._autoClickTimer.Interval = 5;
			this._autoClickTimer.Tick += new System.EventHandler(this.AutoClickTimerTick);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.abspielenToolStripMenuItem,
			this.schnelldurchlaufToolStripMenuItem,
			this.geheZuSceneToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(173, 70);
			// 
			// abspielenToolStripMenuItem
			// 
			this.abspielenToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.FormRunHS;
			this.abspielenToolStripMenuItem.Name = "abspielenToolStripMenuItem";
			this.abspielenToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
			this.abspielenToolStripMenuItem.Text = "Abspielen";
			this.abspielenToolStripMenuItem.Click += new System.EventHandler(this.AbspielenToolStripMenuItemClick);
			// 
			// schnelldurchlaufToolStripMenuItem
			// 
			this.schnelldurchlaufToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.RunFast;
			this.schnelldurchlaufToolStripMenuItem.Name = "schnelldurchlaufToolStripMenuItem";
			this.schnelldurchlaufToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
			this.schnelldurchlaufToolStripMenuItem.Text = "Schnelldurchlauf...";
			this.schnelldurchlaufToolStripMenuItem.Click += new System.EventHandler(this.FastPlayToolStripMenuItemClick);
			// 
			// geheZuSceneToolStripMenuItem
			// 
			this.geheZuSceneToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.GotoScene;
			this.geheZuSceneToolStripMenuItem.Name = "geheZuSceneToolStripMenuItem";
			this.geheZuSceneToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
			this.geheZuSceneToolStripMenuItem.Text = "Gehe zu Scene...";
			this.geheZuSceneToolStripMenuItem.Click += new System.EventHandler(this.GoToSceneToolStripMenuItemClick);
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.anfangAbschneidenToolStripMenuItem,
			this.endeAbschneidenToolStripMenuItem,
			this.anfangUndEndeAbschneidenToolStripMenuItem,
			this.schneidenToolStripMenuItem,
			this.abbrechenToolStripMenuItem});
			this.contextMenuStrip2.Name = "contextMenuStrip2";
			this.contextMenuStrip2.Size = new System.Drawing.Size(218, 114);
			// 
			// anfangAbschneidenToolStripMenuItem
			// 
			this.anfangAbschneidenToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.CutFront;
			this.anfangAbschneidenToolStripMenuItem.Name = "anfangAbschneidenToolStripMenuItem";
			this.anfangAbschneidenToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
			this.anfangAbschneidenToolStripMenuItem.Text = "Anfang festlegen";
			this.anfangAbschneidenToolStripMenuItem.Click += new System.EventHandler(this.AnfangAbschneidenToolStripMenuItemClick);
			// 
			// endeAbschneidenToolStripMenuItem
			// 
			this.endeAbschneidenToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.CutBack;
			this.endeAbschneidenToolStripMenuItem.Name = "endeAbschneidenToolStripMenuItem";
			this.endeAbschneidenToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
			this.endeAbschneidenToolStripMenuItem.Text = "Ende festlegen";
			this.endeAbschneidenToolStripMenuItem.Click += new System.EventHandler(this.EndeAbschneidenToolStripMenuItemClick);
			// 
			// anfangUndEndeAbschneidenToolStripMenuItem
			// 
			this.anfangUndEndeAbschneidenToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.CutFrontBack;
			this.anfangUndEndeAbschneidenToolStripMenuItem.Name = "anfangUndEndeAbschneidenToolStripMenuItem";
			this.anfangUndEndeAbschneidenToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
			this.anfangUndEndeAbschneidenToolStripMenuItem.Text = "Anfang und Ende festlegen";
			this.anfangUndEndeAbschneidenToolStripMenuItem.Click += new System.EventHandler(this.AnfangUndEndeAbschneidenToolStripMenuItemClick);
			// 
			// schneidenToolStripMenuItem
			// 
			this.schneidenToolStripMenuItem.Enabled = false;
			this.schneidenToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.Cut;
			this.schneidenToolStripMenuItem.Name = "schneidenToolStripMenuItem";
			this.schneidenToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
			this.schneidenToolStripMenuItem.Text = "Schneiden";
			this.schneidenToolStripMenuItem.Click += new System.EventHandler(this.SchneidenToolStripMenuItemClick);
			// 
			// abbrechenToolStripMenuItem
			// 
			this.abbrechenToolStripMenuItem.Enabled = false;
			this.abbrechenToolStripMenuItem.Image = global::com.mivenia.video.Properties.Resources.cancel;
			this.abbrechenToolStripMenuItem.Name = "abbrechenToolStripMenuItem";
			this.abbrechenToolStripMenuItem.Size = new System.Drawing.Size(217, 22);
			this.abbrechenToolStripMenuItem.Text = "Abbrechen";
			this.abbrechenToolStripMenuItem.Click += new System.EventHandler(this.AbbrechenToolStripMenuItemClick);
			// 
			// _trackBar
			// 
			this._trackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this._trackBar.Location = new System.Drawing.Point(88, 305);
			this._trackBar.Maximum = 100;
			this._trackBar.Minimum = 0;
			this._trackBar.MoveMode = 1;
			this._trackBar.Name = "_trackBar";
			this._trackBar.SelectedMaximum = 100;
			this._trackBar.SelectedMinimum = 0;
			this._trackBar.Size = new System.Drawing.Size(276, 18);
			this._trackBar.TabIndex = 11;
			this._trackBar.Value = 0;
			// 
			// btnProperties
			// 
			this.btnProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnProperties.FlatAppearance.BorderSize = 0;
			this.btnProperties.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnProperties.Image = global::com.mivenia.video.Properties.Resources.Properties;
			this.btnProperties.Location = new System.Drawing.Point(455, 3);
			this.btnProperties.Name = "btnProperties";
			this.btnProperties.Size = new System.Drawing.Size(22, 22);
			this.btnProperties.TabIndex = 51;
			this.btnProperties.TabStop = false;
			this.btnProperties.UseVisualStyleBackColor = true;
			this.btnProperties.Click += new System.EventHandler(this.btnProperties_Click);
			// 
			// _btnExplode
			// 
			this._btnExplode.FlatAppearance.BorderSize = 0;
			this._btnExplode.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._btnExplode.Image = global::com.mivenia.video.Properties.Resources.Explde;
			this._btnExplode.Location = new System.Drawing.Point(160, 3);
			this._btnExplode.Name = "_btnExplode";
			this._btnExplode.Size = new System.Drawing.Size(22, 22);
			this._btnExplode.TabIndex = 50;
			this._btnExplode.TabStop = false;
			this._btnExplode.UseVisualStyleBackColor = true;
			this._btnExplode.Click += new System.EventHandler(this.BtnExplodeClick);
			// 
			// buttonRun
			// 
			this.buttonRun.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonRun.Enabled = false;
			this.buttonRun.FlatAppearance.BorderSize = 0;
			this.buttonRun.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRun.Image = global::com.mivenia.video.Properties.Resources.FormRunHS;
			this.buttonRun.Location = new System.Drawing.Point(414, 303);
			this.buttonRun.Name = "buttonRun";
			this.buttonRun.Size = new System.Drawing.Size(22, 22);
			this.buttonRun.TabIndex = 47;
			this.buttonRun.TabStop = false;
			this.buttonRun.UseVisualStyleBackColor = true;
			this.buttonRun.Click += new System.EventHandler(this.ButtonRunClick);
			// 
			// btnAbout
			// 
			this.btnAbout.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAbout.FlatAppearance.BorderSize = 0;
			this.btnAbout.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnAbout.Image = global::com.mivenia.video.Properties.Resources.Help;
			this.btnAbout.Location = new System.Drawing.Point(429, 3);
			this.btnAbout.Name = "btnAbout";
			this.btnAbout.Size = new System.Drawing.Size(22, 22);
			this.btnAbout.TabIndex = 45;
			this.btnAbout.TabStop = false;
			this.btnAbout.UseVisualStyleBackColor = true;
			this.btnAbout.Click += new System.EventHandler(this.BtnAboutClick);
			// 
			// btnInfo
			// 
			this.btnInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnInfo.FlatAppearance.BorderSize = 0;
			this.btnInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.btnInfo.Image = global::com.mivenia.video.Properties.Resources.info;
			this.btnInfo.Location = new System.Drawing.Point(401, 3);
			this.btnInfo.Name = "btnInfo";
			this.btnInfo.Size = new System.Drawing.Size(22, 22);
			this.btnInfo.TabIndex = 44;
			this.btnInfo.TabStop = false;
			this.btnInfo.UseVisualStyleBackColor = true;
			this.btnInfo.Click += new System.EventHandler(this.BtnInfoClick);
			// 
			// _btnRotateRight
			// 
			this._btnRotateRight.FlatAppearance.BorderSize = 0;
			this._btnRotateRight.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._btnRotateRight.Image = ((System.Drawing.Image)(resources.GetObject("_btnRotateRight.Image")));
			this._btnRotateRight.Location = new System.Drawing.Point(132, 3);
			this._btnRotateRight.Name = "_btnRotateRight";
			this._btnRotateRight.Size = new System.Drawing.Size(22, 22);
			this._btnRotateRight.TabIndex = 39;
			this._btnRotateRight.TabStop = false;
			this._btnRotateRight.UseVisualStyleBackColor = true;
			this._btnRotateRight.Click += new System.EventHandler(this.BtnRotateRightClick);
			// 
			// _btnRotateLeft
			// 
			this._btnRotateLeft.FlatAppearance.BorderSize = 0;
			this._btnRotateLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._btnRotateLeft.Image = ((System.Drawing.Image)(resources.GetObject("_btnRotateLeft.Image")));
			this._btnRotateLeft.Location = new System.Drawing.Point(102, 3);
			this._btnRotateLeft.Name = "_btnRotateLeft";
			this._btnRotateLeft.Size = new System.Drawing.Size(22, 22);
			this._btnRotateLeft.TabIndex = 38;
			this._btnRotateLeft.TabStop = false;
			this._btnRotateLeft.UseVisualStyleBackColor = true;
			this._btnRotateLeft.Click += new System.EventHandler(this.BtnRotateLeftClick);
			// 
			// _btnTrimLeft
			// 
			this._btnTrimLeft.FlatAppearance.BorderSize = 0;
			this._btnTrimLeft.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._btnTrimLeft.Image = global::com.mivenia.video.Properties.Resources.Cut;
			this._btnTrimLeft.Location = new System.Drawing.Point(42, 3);
			this._btnTrimLeft.Name = "_btnTrimLeft";
			this._btnTrimLeft.Size = new System.Drawing.Size(22, 22);
			this._btnTrimLeft.TabIndex = 37;
			this._btnTrimLeft.TabStop = false;
			this._btnTrimLeft.UseVisualStyleBackColor = true;
			this._btnTrimLeft.Click += new System.EventHandler(this.BtnTrimClick);
			// 
			// _btnSplit
			// 
			this._btnSplit.FlatAppearance.BorderSize = 0;
			this._btnSplit.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._btnSplit.Image = global::com.mivenia.video.Properties.Resources.Split;
			this._btnSplit.Location = new System.Drawing.Point(72, 3);
			this._btnSplit.Name = "_btnSplit";
			this._btnSplit.Size = new System.Drawing.Size(22, 22);
			this._btnSplit.TabIndex = 36;
			this._btnSplit.TabStop = false;
			this._btnSplit.UseVisualStyleBackColor = true;
			this._btnSplit.Click += new System.EventHandler(this.ButtonSplitClick);
			// 
			// buttonLastFrame
			// 
			this.buttonLastFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonLastFrame.Enabled = false;
			this.buttonLastFrame.FlatAppearance.BorderSize = 0;
			this.buttonLastFrame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonLastFrame.Image = global::com.mivenia.video.Properties.Resources.MoveLast;
			this.buttonLastFrame.Location = new System.Drawing.Point(455, 303);
			this.buttonLastFrame.Name = "buttonLastFrame";
			this.buttonLastFrame.Size = new System.Drawing.Size(22, 22);
			this.buttonLastFrame.TabIndex = 17;
			this.buttonLastFrame.TabStop = false;
			this.buttonLastFrame.UseVisualStyleBackColor = true;
			this.buttonLastFrame.Click += new System.EventHandler(this.ButtonLastFrameClick);
			// 
			// buttonFirstFrame
			// 
			this.buttonFirstFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonFirstFrame.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.buttonFirstFrame.Enabled = false;
			this.buttonFirstFrame.FlatAppearance.BorderSize = 0;
			this.buttonFirstFrame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonFirstFrame.Image = global::com.mivenia.video.Properties.Resources.MoveFirst;
			this.buttonFirstFrame.Location = new System.Drawing.Point(370, 303);
			this.buttonFirstFrame.Name = "buttonFirstFrame";
			this.buttonFirstFrame.Size = new System.Drawing.Size(22, 22);
			this.buttonFirstFrame.TabIndex = 16;
			this.buttonFirstFrame.TabStop = false;
			this.buttonFirstFrame.UseVisualStyleBackColor = true;
			this.buttonFirstFrame.Click += new System.EventHandler(this.ButtonFirstFrameClick);
			// 
			// buttonPreviousFrame
			// 
			this.buttonPreviousFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPreviousFrame.Enabled = false;
			this.buttonPreviousFrame.FlatAppearance.BorderSize = 0;
			this.buttonPreviousFrame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonPreviousFrame.Image = global::com.mivenia.video.Properties.Resources.MovePrevious;
			this.buttonPreviousFrame.Location = new System.Drawing.Point(392, 303);
			this.buttonPreviousFrame.Name = "buttonPreviousFrame";
			this.buttonPreviousFrame.Size = new System.Drawing.Size(22, 22);
			this.buttonPreviousFrame.TabIndex = 15;
			this.buttonPreviousFrame.TabStop = false;
			this.buttonPreviousFrame.UseVisualStyleBackColor = true;
			this.buttonPreviousFrame.Click += new System.EventHandler(this.ButtonPreviousFrameClick);
			// 
			// _btnSaveImage
			// 
			this._btnSaveImage.Enabled = false;
			this._btnSaveImage.FlatAppearance.BorderSize = 0;
			this._btnSaveImage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this._btnSaveImage.Image = global::com.mivenia.video.Properties.Resources.Thumbnail;
			this._btnSaveImage.Location = new System.Drawing.Point(12, 3);
			this._btnSaveImage.Name = "_btnSaveImage";
			this._btnSaveImage.Size = new System.Drawing.Size(22, 22);
			this._btnSaveImage.TabIndex = 11;
			this._btnSaveImage.UseVisualStyleBackColor = true;
			this._btnSaveImage.Click += new System.EventHandler(this.BtnSaveClick);
			// 
			// buttonNextFrame
			// 
			this.buttonNextFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonNextFrame.Enabled = false;
			this.buttonNextFrame.FlatAppearance.BorderSize = 0;
			this.buttonNextFrame.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonNextFrame.Image = global::com.mivenia.video.Properties.Resources.MoveNext;
			this.buttonNextFrame.Location = new System.Drawing.Point(433, 303);
			this.buttonNextFrame.Name = "buttonNextFrame";
			this.buttonNextFrame.Size = new System.Drawing.Size(22, 22);
			this.buttonNextFrame.TabIndex = 6;
			this.buttonNextFrame.TabStop = false;
			this.buttonNextFrame.UseVisualStyleBackColor = true;
			this.buttonNextFrame.Click += new System.EventHandler(this.ButtonNextFrameClick);
			// 
			// pictureBoxPreview
			// 
			this.pictureBoxPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxPreview.BackColor = System.Drawing.SystemColors.Control;
			this.pictureBoxPreview.Location = new System.Drawing.Point(12, 31);
			this.pictureBoxPreview.Name = "pictureBoxPreview";
			this.pictureBoxPreview.Size = new System.Drawing.Size(467, 260);
			this.pictureBoxPreview.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
			this.pictureBoxPreview.TabIndex = 0;
			this.pictureBoxPreview.TabStop = false;
			// 
			// buttonPause
			// 
			this.buttonPause.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonPause.Enabled = false;
			this.buttonPause.FlatAppearance.BorderSize = 0;
			this.buttonPause.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonPause.Image = global::com.mivenia.video.Properties.Resources.PauseHS;
			this.buttonPause.Location = new System.Drawing.Point(416, 303);
			this.buttonPause.Name = "buttonPause";
			this.buttonPause.Size = new System.Drawing.Size(22, 22);
			this.buttonPause.TabIndex = 48;
			this.buttonPause.TabStop = false;
			this.buttonPause.UseVisualStyleBackColor = true;
			this.buttonPause.Visible = false;
			this.buttonPause.Click += new System.EventHandler(this.ButtonPauseClick);
			// 
			// DlgVideoconverterMain
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(493, 356);
			this.Controls.Add(this.btnProperties);
			this.Controls.Add(this._btnExplode);
			this.Controls.Add(this.buttonRun);
			this.Controls.Add(this._statusBar);
			this.Controls.Add(this.btnAbout);
			this.Controls.Add(this.btnInfo);
			this.Controls.Add(this._btnRotateRight);
			this.Controls.Add(this._btnRotateLeft);
			this.Controls.Add(this._btnTrimLeft);
			this.Controls.Add(this._btnSplit);
			this.Controls.Add(this.buttonLastFrame);
			this.Controls.Add(this.buttonFirstFrame);
			this.Controls.Add(this.buttonPreviousFrame);
			this.Controls.Add(this._btnSaveImage);
			this.Controls.Add(this.buttonNextFrame);
			this.Controls.Add(this.labelCurrentTime);
			this.Controls.Add(this.pictureBoxPreview);
			this.Controls.Add(this._trackBar);
			this.Controls.Add(this.buttonPause);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(390, 238);
			this.Name = "DlgVideoconverterMain";
			this.Text = "elbeLio";
			this._statusBar.ResumeLayout(false);
			this._statusBar.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.contextMenuStrip2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button buttonNextFrame;
		private System.Windows.Forms.PictureBox pictureBoxPreview;
		private System.Windows.Forms.Button _btnSaveImage;
		private System.Windows.Forms.Label labelCurrentTime;
		private SelectionRangeSlider _trackBar;
		private System.Windows.Forms.Button buttonPreviousFrame;
		private System.Windows.Forms.Button buttonFirstFrame;
		private System.Windows.Forms.Button buttonLastFrame;
		private System.Windows.Forms.Button _btnSplit;
		private System.Windows.Forms.Button _btnTrimLeft;
		private System.Windows.Forms.Button _btnRotateLeft;
		private System.Windows.Forms.Button _btnRotateRight;
		private System.Windows.Forms.Button btnInfo;
		private System.Windows.Forms.Button btnAbout;
		private System.Windows.Forms.StatusStrip _statusBar;
		private System.Windows.Forms.ToolStripStatusLabel _sbMode;
		private System.Windows.Forms.ToolStripStatusLabel _sbFilm;
		private System.Windows.Forms.ToolStripStatusLabel _sbSpacer;
		private System.Windows.Forms.ToolStripProgressBar _sbProgress;
		private System.Windows.Forms.ToolStripStatusLabel tsNetworkConnected;
		private System.Windows.Forms.ToolStripStatusLabel tsNetworkDisconnected;
		private System.Windows.Forms.ToolStripStatusLabel tsDiagnoseError;
		private System.Windows.Forms.ToolStripStatusLabel tsDiagnoseWarning;
		private System.Windows.Forms.ToolStripStatusLabel tsDiagnose;
		private System.Windows.Forms.ToolStripStatusLabel tsSpacer2;
		private System.Windows.Forms.ToolStripStatusLabel tsStateOK;
		private System.Windows.Forms.ToolStripStatusLabel tsStateWarning;
		private System.Windows.Forms.ToolStripStatusLabel tsStateError;
		private System.Windows.Forms.Timer _autoClickTimer;
		private System.Windows.Forms.Button buttonRun;
		private System.Windows.Forms.Button buttonPause;
		private System.Windows.Forms.ToolStripStatusLabel toolbarButtonMessagebox;
		private System.Windows.Forms.Button _btnExplode;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem abspielenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem schnelldurchlaufToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem geheZuSceneToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
		private System.Windows.Forms.ToolStripMenuItem anfangAbschneidenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem endeAbschneidenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem anfangUndEndeAbschneidenToolStripMenuItem;
		private System.Windows.Forms.ToolStripStatusLabel _tsCancelThread;
		private System.Windows.Forms.ToolStripMenuItem schneidenToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem abbrechenToolStripMenuItem;
		private System.Windows.Forms.Button btnProperties;
	}
}
