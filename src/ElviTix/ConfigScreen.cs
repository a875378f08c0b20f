/*
 * Shows a tabbed settings dialog for a local .pst folder, a shared database folder, an automatic
 * sync interval, a license string and a reset action. The constructor with arguments fills the
 * controls from the caller's current values and keeps copies in the old* fields. Each OK button
 * runs cOK, which checks both folders through CheckDir and compares the new values with the old
 * copies. It then sets the public fileChange, syncChange and licChange flags along with pst, db,
 * minutes and license, which the caller reads after the form closes. Each Cancel button only
 * closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Windows.Forms;

namespace TorteVel
{
	public class ConfigScreen : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox pstpath;
		private System.Windows.Forms.Button BrowsePST;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox dbpath;
		private System.Windows.Forms.Button BrowseDB;
		/// <summary>
		/// Becomes true only when both folders pass CheckDir inside cOK, and is exposed through
		/// IsValid.
		/// </summary>
		private bool validated;
		private SharedContact sc;
		public bool fileChange;
		public bool syncChange;
		public bool licChange;
		public string pst;
		public string db;
		public string license;
		/// <summary>
		/// Snapshot of the values the form opened with; cOK compares against these to decide which
		/// change flags to raise.
		/// </summary>
		private string oldpst;
		private string olddb;
		private int oldsync;
		private slz.Maybe lic;
		private string oldLic;
		/// <summary>
		/// Read only when syncChange is true; 0 means automatic sync was switched off.
		/// </summary>
		public int minutes;
		private System.Windows.Forms.FolderBrowserDialog pstBrowser;
		private System.Windows.Forms.FolderBrowserDialog dbBrowser;
		private System.Windows.Forms.Button fileOk;
		private System.Windows.Forms.Button fileCancel;
		private System.Windows.Forms.Button syncOk;
		private System.Windows.Forms.Button syncCancel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.NumericUpDown syncMinutes;
		private System.Windows.Forms.CheckBox autoSyncBox;
		private System.Windows.Forms.Label lNumUsers;
		private System.Windows.Forms.Label lCompanyName;
		private System.Windows.Forms.TabPage licenseTab;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button lChangeLicenseBut;
		private System.Windows.Forms.Button lOKBut;
		private System.Windows.Forms.Button lCancelBut;
		private System.Windows.Forms.TextBox licBox;
		private System.Windows.Forms.Label lUserNum;
		private System.Windows.Forms.Button lImportLicense;
		private System.Windows.Forms.OpenFileDialog licBrowser;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label rPstPath;
		private System.Windows.Forms.Label rDbPath;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// This constructor leaves sc unset, so the reset button is disabled here because its
		/// handler calls methods on sc.
		/// </summary>
		public ConfigScreen()
		{
			oldsync = 0;
			InitializeComponent();
			button1.Enabled = false;
			
			oldpst = "";
			olddb = "";
			oldLic = "";
			lic = new slz.Maybe(oldLic);
				
			validated = false;
			fileChange = false;
			syncChange = false;
			licChange = false;

			// Appends the running assembly's version to the header, so version 1.2.3 shows "Shared
			// Contacts v.1.2.3"; label4 copies it so the Reset tab shows the same header.
			System.Version asmVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			label5.Text = label5.Text+" v."+asmVersion.Major+"."+asmVersion.Minor+"."+asmVersion.Build;
			label4.Text = label5.Text;
		}


		public ConfigScreen(string pstPath,string dbPath,int oldMinutes,string license, SharedContact Sc)
		{
			sc = Sc;
			oldsync = oldMinutes;
			InitializeComponent();
			
			oldpst = pstPath;
			olddb = dbPath;
			oldLic = license;
			// Reset stays disabled unless both stored paths are non-empty; a null path throws
			// inside Equals and is caught, which also disables it.
			try{
				if(oldpst.Equals("")||olddb.Equals(""))
					button1.Enabled = false;
			}catch(Exception){button1.Enabled=false;}

			pstpath.Text = oldpst;
			rPstPath.Text = oldpst;
			dbpath.Text = olddb;
			rDbPath.Text = olddb;

			validated = false;
			fileChange = false;
			syncChange = false;
			licChange = false;
			// Values at or above the spinner's maximum of 10000000 are not applied, so the spinner
			// keeps its default.
			if(oldMinutes<syncMinutes.Maximum)
				syncMinutes.Value = oldMinutes;
			// A positive stored interval means auto sync was on, so the box is checked and the
			// interval controls are enabled.
			if(oldsync>0)
			{
				syncMinutes.Enabled = true;
				label3.Enabled = true;
				autoSyncBox.Checked = true;
			}

			System.Version asmVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			label5.Text = label5.Text+" v."+asmVersion.Major+"."+asmVersion.Minor+"."+asmVersion.Build;
			label4.Text = label5.Text;

			// With an empty license the designer's evaluation labels stay as they are; the labels
			// are replaced only when aaaaa() accepts the string.
			if(!oldLic.Equals(""))
			{
				lic = new slz.Maybe(oldLic);
				if(lic.aaaaa())
				{
					licBox.Text = lic.ToString();
					lCompanyName.Text = "Registered To: "+lic.bbbbb();
					label7.Text = lCompanyName.Text;
					lUserNum.Text = "License #"+lic.ddddd();
					lNumUsers.Text = lic.ccccc()+" User Licenses";
				}
			}

		}




		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TorteVel.ConfigScreen));
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.fileOk = new System.Windows.Forms.Button();
			this.fileCancel = new System.Windows.Forms.Button();
			this.BrowseDB = new System.Windows.Forms.Button();
			this.dbpath = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.BrowsePST = new System.Windows.Forms.Button();
			this.pstpath = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.label3 = new System.Windows.Forms.Label();
			this.syncMinutes = new System.Windows.Forms.NumericUpDown();
			this.autoSyncBox = new System.Windows.Forms.CheckBox();
			this.syncCancel = new System.Windows.Forms.Button();
			this.syncOk = new System.Windows.Forms.Button();
			this.licenseTab = new System.Windows.Forms.TabPage();
			this.lImportLicense = new System.Windows.Forms.Button();
			this.lCancelBut = new System.Windows.Forms.Button();
			this.lOKBut = new System.Windows.Forms.Button();
			this.lChangeLicenseBut = new System.Windows.Forms.Button();
			this.label5 = new System.Windows.Forms.Label();
			this.lUserNum = new System.Windows.Forms.Label();
			this.licBox = new System.Windows.Forms.TextBox();
			this.lCompanyName = new System.Windows.Forms.Label();
			this.lNumUsers = new System.Windows.Forms.Label();
			this.pstBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.dbBrowser = new System.Windows.Forms.FolderBrowserDialog();
			this.licBrowser = new System.Windows.Forms.OpenFileDialog();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.label4 = new System.Windows.Forms.Label();
			this.label7 = new System.Windows.Forms.Label();
			this.button1 = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.rPstPath = new System.Windows.Forms.Label();
			this.rDbPath = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.syncMinutes)).BeginInit();
			this.licenseTab.SuspendLayout();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.licenseTab);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl1.Location = new System.Drawing.Point(0, 0);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(466, 216);
			this.tabControl1.TabIndex = 0;
			// 
			// tabPage1
			// 
			this.tabPage1.Controls.Add(this.fileOk);
			this.tabPage1.Controls.Add(this.fileCancel);
			this.tabPage1.Controls.Add(this.BrowseDB);
			this.tabPage1.Controls.Add(this.dbpath);
			this.tabPage1.Controls.Add(this.label2);
			this.tabPage1.Controls.Add(this.BrowsePST);
			this.tabPage1.Controls.Add(this.pstpath);
			this.tabPage1.Controls.Add(this.label1);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Size = new System.Drawing.Size(458, 190);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "File Locations";
			// 
			// fileOk
			// 
			this.fileOk.Location = new System.Drawing.Point(176, 152);
			this.fileOk.Name = "fileOk";
			this.fileOk.Size = new System.Drawing.Size(40, 24);
			this.fileOk.TabIndex = 21;
			this.fileOk.Text = "OK";
			this.fileOk.Click += new System.EventHandler(this.fileOk_Click);
			// 
			// fileCancel
			// 
			this.fileCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.fileCancel.Location = new System.Drawing.Point(224, 152);
			this.fileCancel.Name = "fileCancel";
			this.fileCancel.Size = new System.Drawing.Size(72, 24);
			this.fileCancel.TabIndex = 22;
			this.fileCancel.Text = "Cancel";
			this.fileCancel.Click += new System.EventHandler(this.fileCancel_Click);
			// 
			// BrowseDB
			// 
			this.BrowseDB.Location = new System.Drawing.Point(304, 112);
			this.BrowseDB.Name = "BrowseDB";
			this.BrowseDB.TabIndex = 20;
			this.BrowseDB.Text = "Browse";
			this.BrowseDB.Click += new System.EventHandler(this.BrowseDB_Click);
			// 
			// dbpath
			// 
			this.dbpath.Location = new System.Drawing.Point(80, 112);
			this.dbpath.Name = "dbpath";
			this.dbpath.Size = new System.Drawing.Size(216, 20);
			this.dbpath.TabIndex = 19;
			this.dbpath.Text = "";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(80, 96);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(264, 16);
			this.label2.TabIndex = 18;
			this.label2.Text = "Path to shared database location:";
			// 
			// BrowsePST
			// 
			this.BrowsePST.Location = new System.Drawing.Point(304, 64);
			this.BrowsePST.Name = "BrowsePST";
			this.BrowsePST.TabIndex = 15;
			this.BrowsePST.Text = "Browse";
			this.BrowsePST.Click += new System.EventHandler(this.BrowsePST_Click);
			// 
			// pstpath
			// 
			this.pstpath.Location = new System.Drawing.Point(80, 64);
			this.pstpath.Name = "pstpath";
			this.pstpath.Size = new System.Drawing.Size(216, 20);
			this.pstpath.TabIndex = 14;
			this.pstpath.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(80, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(264, 14);
			this.label1.TabIndex = 13;
			this.label1.Text = "Path to store local .pst file:";
			// 
			// tabPage2
			// 
			this.tabPage2.Controls.Add(this.label3);
			this.tabPage2.Controls.Add(this.syncMinutes);
			this.tabPage2.Controls.Add(this.autoSyncBox);
			this.tabPage2.Controls.Add(this.syncCancel);
			this.tabPage2.Controls.Add(this.syncOk);
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Size = new System.Drawing.Size(458, 190);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Synchronization";
			// 
			// label3
			// 
			this.label3.Enabled = false;
			this.label3.Location = new System.Drawing.Point(192, 112);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(128, 16);
			this.label3.TabIndex = 26;
			this.label3.Text = "Minutes between Synch";
			// 
			// syncMinutes
			// 
			this.syncMinutes.Enabled = false;
			this.syncMinutes.Location = new System.Drawing.Point(144, 112);
			this.syncMinutes.Maximum = new System.Decimal(new int[] {
																		10000000,
																		0,
																		0,
																		0});
			this.syncMinutes.Name = "syncMinutes";
			this.syncMinutes.Size = new System.Drawing.Size(48, 20);
			this.syncMinutes.TabIndex = 25;
			// 
			// autoSyncBox
			// 
			this.autoSyncBox.Location = new System.Drawing.Point(96, 80);
			this.autoSyncBox.Name = "autoSyncBox";
			this.autoSyncBox.Size = new System.Drawing.Size(200, 24);
			this.autoSyncBox.TabIndex = 24;
			this.autoSyncBox.Text = "Enable Automatic Synchornization";
			this.autoSyncBox.CheckedChanged += new System.EventHandler(this.autoSyncBox_CheckedChanged);
			// 
			// syncCancel
			// 
			this.syncCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.syncCancel.Location = new System.Drawing.Point(224, 152);
			this.syncCancel.Name = "syncCancel";
			this.syncCancel.Size = new System.Drawing.Size(72, 24);
			this.syncCancel.TabIndex = 23;
			this.syncCancel.Text = "Cancel";
			this.syncCancel.Click += new System.EventHandler(this.syncCancel_Click);
			// 
			// syncOk
			// 
			this.syncOk.Location = new System.Drawing.Point(176, 152);
			this.syncOk.Name = "syncOk";
			this.syncOk.Size = new System.Drawing.Size(40, 24);
			this.syncOk.TabIndex = 22;
			this.syncOk.Text = "OK";
			this.syncOk.Click += new System.EventHandler(this.syncOk_Click);
			// 
			// licenseTab
			// 
			this.licenseTab.Controls.Add(this.lImportLicense);
			this.licenseTab.Controls.Add(this.lCancelBut);
			this.licenseTab.Controls.Add(this.lOKBut);
			this.licenseTab.Controls.Add(this.lChangeLicenseBut);
			this.licenseTab.Controls.Add(this.label5);
			this.licenseTab.Controls.Add(this.lUserNum);
			this.licenseTab.Controls.Add(this.licBox);
			this.licenseTab.Controls.Add(this.lCompanyName);
			this.licenseTab.Controls.Add(this.lNumUsers);
			this.licenseTab.Location = new System.Drawing.Point(4, 22);
			this.licenseTab.Name = "licenseTab";
			this.licenseTab.Size = new System.Drawing.Size(458, 190);
			this.licenseTab.TabIndex = 2;
			this.licenseTab.Text = "License";
			// 
			// lImportLicense
			// 
			this.lImportLicense.Location = new System.Drawing.Point(360, 56);
			this.lImportLicense.Name = "lImportLicense";
			this.lImportLicense.Size = new System.Drawing.Size(88, 23);
			this.lImportLicense.TabIndex = 9;
			this.lImportLicense.Text = "Import License";
			this.lImportLicense.Click += new System.EventHandler(this.lImportLicense_Click);
			// 
			// lCancelBut
			// 
			this.lCancelBut.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.lCancelBut.Location = new System.Drawing.Point(224, 152);
			this.lCancelBut.Name = "lCancelBut";
			this.lCancelBut.Size = new System.Drawing.Size(72, 24);
			this.lCancelBut.TabIndex = 8;
			this.lCancelBut.Text = "Cancel";
			this.lCancelBut.Click += new System.EventHandler(this.lCancelBut_Click);
			// 
			// lOKBut
			// 
			this.lOKBut.Location = new System.Drawing.Point(176, 152);
			this.lOKBut.Name = "lOKBut";
			this.lOKBut.Size = new System.Drawing.Size(40, 24);
			this.lOKBut.TabIndex = 7;
			this.lOKBut.Text = "OK";
			this.lOKBut.Click += new System.EventHandler(this.lOKBut_Click);
			// 
			// lChangeLicenseBut
			// 
			this.lChangeLicenseBut.Location = new System.Drawing.Point(352, 88);
			this.lChangeLicenseBut.Name = "lChangeLicenseBut";
			this.lChangeLicenseBut.Size = new System.Drawing.Size(96, 24);
			this.lChangeLicenseBut.TabIndex = 6;
			this.lChangeLicenseBut.Text = "Change License";
			this.lChangeLicenseBut.Click += new System.EventHandler(this.lChangeLicenseBut_Click);
			// 
			// label5
			// 
			this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label5.Location = new System.Drawing.Point(88, 8);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(352, 32);
			this.label5.TabIndex = 5;
			this.label5.Text = "Shared Contacts";
			// 
			// lUserNum
			// 
			this.lUserNum.Location = new System.Drawing.Point(168, 72);
			this.lUserNum.Name = "lUserNum";
			this.lUserNum.Size = new System.Drawing.Size(160, 16);
			this.lUserNum.TabIndex = 4;
			this.lUserNum.Text = "License: Eval";
			// 
			// licBox
			// 
			this.licBox.Location = new System.Drawing.Point(8, 120);
			this.licBox.Name = "licBox";
			this.licBox.ReadOnly = true;
			this.licBox.Size = new System.Drawing.Size(440, 20);
			this.licBox.TabIndex = 3;
			this.licBox.Text = "";
			// 
			// lCompanyName
			// 
			this.lCompanyName.Location = new System.Drawing.Point(96, 48);
			this.lCompanyName.Name = "lCompanyName";
			this.lCompanyName.Size = new System.Drawing.Size(264, 16);
			this.lCompanyName.TabIndex = 2;
			this.lCompanyName.Text = "Registered To: Evaluation Copy";
			// 
			// lNumUsers
			// 
			this.lNumUsers.Location = new System.Drawing.Point(168, 96);
			this.lNumUsers.Name = "lNumUsers";
			this.lNumUsers.Size = new System.Drawing.Size(160, 16);
			this.lNumUsers.TabIndex = 0;
			this.lNumUsers.Text = "2 User Licenses";
			this.lNumUsers.Visible = false;
			// 
			// pstBrowser
			// 
			this.pstBrowser.Description = "Select a location to store the .pst file unique for each user";
			// 
			// dbBrowser
			// 
			this.dbBrowser.Description = "Select the shared folder where the database is stored.  If this is the first us" +
				"er a database will be created in the selected folder.";
			// 
			// licBrowser
			// 
			this.licBrowser.Filter = "License File|License*.reg";
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.rDbPath);
			this.tabPage3.Controls.Add(this.rPstPath);
			this.tabPage3.Controls.Add(this.label8);
			this.tabPage3.Controls.Add(this.label6);
			this.tabPage3.Controls.Add(this.button2);
			this.tabPage3.Controls.Add(this.button1);
			this.tabPage3.Controls.Add(this.label4);
			this.tabPage3.Controls.Add(this.label7);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(458, 190);
			this.tabPage3.TabIndex = 3;
			this.tabPage3.Text = "Reset";
			this.tabPage3.Click += new System.EventHandler(this.tabPage3_Click);
			// 
			// label4
			// 
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label4.Location = new System.Drawing.Point(88, 8);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(352, 32);
			this.label4.TabIndex = 9;
			this.label4.Text = "Shared Contacts";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(96, 48);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(264, 16);
			this.label7.TabIndex = 7;
			this.label7.Text = "Registered To: Evaluation Copy";
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(96, 160);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(104, 23);
			this.button1.TabIndex = 10;
			this.button1.Text = "Reset All Settings";
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(208, 160);
			this.button2.Name = "button2";
			this.button2.TabIndex = 11;
			this.button2.Text = "Cancel";
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(80, 72);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 16);
			this.label6.TabIndex = 12;
			this.label6.Text = "Local .pst path:";
			this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(80, 96);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(88, 16);
			this.label8.TabIndex = 13;
			this.label8.Text = "Shared db path:";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// rPstPath
			// 
			this.rPstPath.Location = new System.Drawing.Point(168, 72);
			this.rPstPath.Name = "rPstPath";
			this.rPstPath.Size = new System.Drawing.Size(272, 16);
			this.rPstPath.TabIndex = 14;
			this.rPstPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// rDbPath
			// 
			this.rDbPath.Location = new System.Drawing.Point(168, 96);
			this.rDbPath.Name = "rDbPath";
			this.rDbPath.Size = new System.Drawing.Size(280, 16);
			this.rDbPath.TabIndex = 15;
			this.rDbPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ConfigScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(466, 216);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Shared Contacts Configuration";
			this.TopMost = true;
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.syncMinutes)).EndInit();
			this.licenseTab.ResumeLayout(false);
			this.tabPage3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/* ************************* Event Handlers for a bunch of buttons ********************************/
		/* ************************* Event Handlers for a bunch of buttons ********************************/
		/* ************************* Event Handlers for a bunch of buttons ********************************/

		private void cOK()
		{
			// Any failed check sets noClose so the form stays open and the user can correct the
			// input.
			bool noClose = false;
			// CheckDir returns 1 when the folder exists or was created, 2 when the path is empty,
			// and 0 when creation was declined or failed.
			switch(CheckDir(pstpath.Text))
			{
					//valid pst path
				case 1:
					
					pst = pstpath.Text;
					// A trailing backslash is dropped, so "C:\Data\" is stored as "C:\Data".
					if(pst.EndsWith("\\"))
						pst = pst.Remove(pst.Length-1,1);
					switch(CheckDir(dbpath.Text))
					{
							// valid db path
						case 1:
							db = dbpath.Text;
							if(db.EndsWith("\\"))
								db = db.Remove(db.Length-1,1);
							validated = true;
							break;
							// invalid db path
						case 2:
							MessageBox.Show("Please enter a path to store the db file");
							noClose = true;
							break;
							// db folder not created
						case 0:
							noClose = true;
							break;
					}
					break;
					// invalid pst path
				case 2:
					MessageBox.Show("Please enter a path to store the .pst file");
					noClose = true;
					break;
					// pst folder not created
				case 0:
					noClose = true;
					break;
			}
			// A path change is reported only after both folders validated.
			if(validated)
			{	if(!pst.Equals(oldpst)||!db.Equals(olddb))
					fileChange = true;
			}
			// Sync cases: old 0 with box checked at 15 gives minutes 15; old 10 with box cleared
			// gives 0; old 10 with box checked at 20 gives 20. These run even when the folder
			// checks failed.
			if(oldsync == 0 &&autoSyncBox.Checked == true)
			{
				minutes = Convert.ToInt32(syncMinutes.Value);
				syncChange = true;
			}
			if(oldsync > 0 && autoSyncBox.Checked == false)
			{
				minutes = 0;
				syncChange = true;
			}
			if((autoSyncBox.Checked == true) && oldsync != Convert.ToInt32(syncMinutes.Value))
			{
				minutes = Convert.ToInt32(syncMinutes.Value);
				syncChange = true;
			}
			// An unchanged license string raises no flag. A changed one is accepted if aaaaa()
			// passes. If it parses to empty, license is cleared, which reverts to evaluation;
			// otherwise the form stays open.
			if(!licBox.Text.Equals(oldLic))
			{
				lic = new slz.Maybe(licBox.Text);
				if(lic.aaaaa())
				{
					license = lic.ToString();
					licChange = true;
				}
				else if(lic.ToString().Equals(""))
				{
					license = "";
					licChange = true;
				}
				else
				{
					MessageBox.Show("Invalid license entered.  Please enter a valid license or leave blank to revert to 2 user evaluation version",
						"Invalid License");
					noClose = true;
				}
			}
			if(!noClose)
				this.Close();
		}
		private void cCancel()
		{
			this.Close();
		}
		/// <summary>
		/// Asks the user before creating a missing folder; a failed creation reports the error and
		/// counts as declined.
		/// </summary>
		private int CheckDir(string dir)
		{
			if(dir.Equals(""))
				return 2;
			if(Directory.Exists(dir))
				return 1;
			else
			{
				
				DialogResult result = MessageBox.Show("Directory does not exist.  Create directory?","Create Directory",MessageBoxButtons.YesNo);
				if(result == DialogResult.Yes)
				{
					try
					{
						Directory.CreateDirectory(dir);
					}
					catch(Exception)
					{
						MessageBox.Show("Could not create directory");
						return 0;
					}
					return 1;
				}
				else
					return 0;
			}
		}

		public bool IsValid()
		{
			return validated;
		}

		private void BrowsePST_Click(object sender, System.EventArgs e)
		{
			if(pstBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				pstpath.Text = pstBrowser.SelectedPath;
		}

		private void BrowseDB_Click(object sender, System.EventArgs e)
		{
			if(dbBrowser.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				dbpath.Text = dbBrowser.SelectedPath;
		}

		private void fileOk_Click(object sender, System.EventArgs e)
		{
			cOK();
		}

		private void fileCancel_Click(object sender, System.EventArgs e)
		{
			cCancel();
		}

		private void syncOk_Click(object sender, System.EventArgs e)
		{
			cOK();
		}

		private void syncCancel_Click(object sender, System.EventArgs e)
		{
			cCancel();
		}

		private void autoSyncBox_CheckedChanged(object sender, System.EventArgs e)
		{
			if(autoSyncBox.Checked == true)
			{
				syncMinutes.Enabled = true;
				label3.Enabled = true;
			}
			else
			{
				syncMinutes.Enabled = false;
				label3.Enabled = false;
			}
		}

		/// <summary>
		/// Unlocks the license box so a typed license can reach cOK's comparison.
		/// </summary>
		private void lChangeLicenseBut_Click(object sender, System.EventArgs e)
		{
			if(licBox.ReadOnly == true)
				licBox.ReadOnly = false;
		}

		private void lOKBut_Click(object sender, System.EventArgs e)
		{
			cOK();
		}

		private void lCancelBut_Click(object sender, System.EventArgs e)
		{
			cCancel();
		}

		/// <summary>
		/// Any dialog result other than Cancel proceeds.
		/// </summary>
		private void lImportLicense_Click(object sender, System.EventArgs e)
		{
			if(licBrowser.ShowDialog()!= DialogResult.Cancel)
			{
				string file4 = "";
				try
				{
					StreamReader r = new StreamReader(licBrowser.FileName);
					// Only the fourth line of the file is kept; the earlier lines are skipped.
					for(int i = 0;i<4;i++)
					{
						if(i==3)
							file4 = r.ReadLine();
						else
							r.ReadLine();
					}
					// Strips the first 11 characters and the last character of that line. A file
					// with fewer lines yields null, and the exception this raises is caught and
					// reported below.
					file4 = file4.Remove(0,11);
					file4 = file4.Remove(file4.Length-1,1);
					slz.Maybe newLic = new slz.Maybe(file4);
					// An empty result is rejected even if aaaaa() passes. Only licBox and the
					// labels change here; the license is applied when an OK button runs cOK.
					if(newLic.aaaaa()&&!file4.Equals(""))
					{
						licBox.Text = file4;
						lCompanyName.Text = "Registered To: "+newLic.bbbbb();
						lUserNum.Text = "License #"+newLic.ddddd();
						lNumUsers.Text = newLic.ccccc()+" User Licenses";
					}
					else
					{
						MessageBox.Show("Invalid license");
					}
				}
				catch(Exception ex)
				{
					MessageBox.Show("Cannot open file:"+licBrowser.FileName+" :\r\n"+ex.ToString());
				}
			}
		}

		private void tabPage3_Click(object sender, System.EventArgs e)
		{
		
		}

		private void button2_Click(object sender, System.EventArgs e)
		{
			cCancel();
		}

		/// <summary>
		/// Runs only on OK in the warning box. The form is closed first, then sc unregisters and
		/// resets the stored settings.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			if(DialogResult.OK==
				MessageBox.Show("Warning:  This will remove all settings from Shared Contacts including: file locations, synchronization settings, and license key information.  An attempt will be made to unregister you from the database.  Neither the local .pst nor the database files will be deleted and both can be re-used.  Upon restarting Outlook you will be prompted for new configuration settings.",
				"Warning",MessageBoxButtons.OKCancel))
			{
				this.Close();
				sc.Unregister();
				sc.regReset();
			}
		}
	}
}
