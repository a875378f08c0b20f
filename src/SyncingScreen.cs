using System;
using System.Windows.Forms;

namespace TorteVel
{
	/// <summary>
	/// The progress window shown while Shared Contacts syncs with the database
	/// </summary>
	public class SyncingScreen : System.Windows.Forms.Form
	{
		public System.Windows.Forms.ProgressBar progressBar;
		public System.Windows.Forms.Label SyncText;

		public SyncingScreen()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.SyncText = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 32);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(280, 16);
			this.progressBar.TabIndex = 0;
			// 
			// SyncText
			// 
			this.SyncText.Location = new System.Drawing.Point(8, 8);
			this.SyncText.Name = "SyncText";
			this.SyncText.Size = new System.Drawing.Size(280, 16);
			this.SyncText.TabIndex = 1;
			this.SyncText.Text = "Syncing";
			// 
			// SyncingScreen
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(296, 56);
			this.Controls.Add(this.SyncText);
			this.Controls.Add(this.progressBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SyncingScreen";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Shared Contacts";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
