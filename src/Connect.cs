using System;
using Extensibility;
using Microsoft.Office.Core;

using Outlook = Microsoft.Office.Interop.Outlook;
namespace TorteVel
{
	/// <summary>
	/// The SCPC Addin: the class Outlook loads.  Starts Shared Contacts, asking for a configuration on the first start,
	/// and puts the configuration screen on the BrivaRix menu
	/// </summary>
	public class Connect : IDTExtensibility2
	{
		private Outlook.Application applicationObject;
		private SharedContact sc;
		private bool loaded = false;
		private CommandBarButton configButton;

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			applicationObject = (Outlook.Application)application;
		}

		public void OnStartupComplete(ref Array custom)
		{
			sc = new SharedContact(applicationObject);
			ConfigScreen screen = null;
			if (!sc.ValidConfig())
			{
				//first start: ask for the file locations, and do nothing more this session if the user cancels
				screen = new ConfigScreen();
				screen.ShowDialog();
				if (!screen.IsValid()) return;
				sc.SetConfig(screen.db, screen.pst, "Shared Contacts", screen.licChange ? screen.license : "");
			}
			sc.LoadPST();
			loaded = true;
			if (screen != null && screen.syncChange) sc.SetClock(screen.minutes);
			sc.Sync();

			CommandBar menuBar = applicationObject.ActiveExplorer().CommandBars["Menu Bar"];
			CommandBarPopup menu = (CommandBarPopup)menuBar.Controls.Add(MsoControlType.msoControlPopup, Type.Missing, Type.Missing, Type.Missing, true);
			menu.Caption = "BrivaRix";
			configButton = (CommandBarButton)menu.Controls.Add(MsoControlType.msoControlButton, Type.Missing, Type.Missing, Type.Missing, true);
			configButton.Caption = "Shared Contacts Configuration";
			configButton.Click += new _CommandBarButtonEvents_ClickEventHandler(configButton_Click);
		}

		public void OnBeginShutdown(ref Array custom)
		{
			if (loaded) sc.CleanUp();
			loaded = false;
		}

		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
			if (loaded) sc.CleanUp();
			loaded = false;
		}

		/// <summary>
		/// Shows the configuration screen and applies what the user changed.  A change of files unloads, last, since it quits Outlook
		/// </summary>
		private void configButton_Click(CommandBarButton Ctrl, ref bool CancelDefault)
		{
			ConfigScreen screen = new ConfigScreen(sc.GetPstPath(), sc.GetDbPath(), sc.aSynch, sc.GetLicense(), sc);
			screen.ShowDialog();
			if (screen.licChange) sc.SetLicense(screen.license);
			if (screen.syncChange) sc.SetClock(screen.minutes);
			if (screen.fileChange) sc.Unload(screen.db, screen.pst, "Shared Contacts");
		}
	}
}
