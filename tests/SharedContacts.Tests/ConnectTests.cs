/*
 * Starts the add-in through its OnConnection and OnStartupComplete on a configuration written
 * beforehand: a second user's instance adds a contact, then a default-key instance sets the
 * locations and is cleaned up. The new Outlook is expected to show that contact and the menu with
 * no message box.
 */
using System;
using System.Linq;
using Microsoft.Office.Core;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TorteVel.Tests
{
	public class ConnectTests : Users
	{
		[Fact]
		public void StartOnAnExistingConfigurationLoadsTheFolderSyncsAndAddsTheMenu()
		{
			Outlook.Application other = new Outlook.Application();
			Start(other, "OtherUser");
			Add(other, "Ada", "Lovelace");
			SharedContact earlier = new SharedContact(new Outlook.Application());
			earlier.SetConfig(db, Dir("pst"), "Shared Contacts", "");
			earlier.CleanUp();

			Outlook.Application outlook = new Outlook.Application();
			Array custom = new object[0];
			Connect addin = new Connect();
			addin.OnConnection(outlook, Extensibility.ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);

			Assert.Equal(new[] { "Ada Lovelace" }, Names(outlook));
			// Single fails unless exactly one top-level menu popup carries that caption.
			CommandBarPopup menu = outlook.ActiveExplorer().CommandBars["Menu Bar"].Controls.OfType<CommandBarPopup>().Single(p => p.Caption == "BrivaRix");
			Assert.Contains(menu.Controls.OfType<CommandBarButton>(), b => b.Caption == "Shared Contacts Configuration");
			Assert.Empty(boxes.Seen);
		}
	}
}
