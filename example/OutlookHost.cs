// Example host: plays Outlook's part for the Shared Contacts add-in, on the Outlook stand-in, and no more. It loads
// Connect as Outlook does, runs the Windows Forms message loop and takes the user's actions from standard input, one
// a line, while that loop runs:
//   add FIRST LAST [EMAIL]   a new contact in the Shared Contacts folder, saved
//   set N PROPERTY VALUE     sets a property of contact N (numbered as list shows them) and saves it
//   delete N                 deletes contact N
//   list                     prints each contact of that folder: N, FullName, Email1Address
//   click CAPTION            clicks the add-in's menu button with that caption
//   quit                     shuts down; the end of input and Outlook's Quit do too
using System;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TorteVel
{
	static class OutlookHost
	{
		static Outlook.Application outlook;

		[STAThread]
		static void Main()
		{
			outlook = new Outlook.Application();
			Array custom = new object[0];
			Connect addin = new Connect();
			addin.OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);

			SynchronizationContext loop = new WindowsFormsSynchronizationContext();
			Thread input = new Thread(delegate()
			{
				string line;
				while ((line = Console.ReadLine()) != null && line.Trim() != "quit") loop.Send(delegate { Do(line.Trim()); }, null);
				loop.Post(delegate { Application.ExitThread(); }, null);
			});
			input.IsBackground = true;
			input.Start();
			Application.Run();

			addin.OnBeginShutdown(ref custom);
			addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		}

		static void Do(string line)
		{
			string[] words = line.Split(new[] { ' ' }, 4);
			try
			{
				switch (words[0])
				{
					case "add":
						Outlook.ContactItem contact = (Outlook.ContactItem)Folder().Items.Add(Outlook.OlItemType.olContactItem);
						contact.FirstName = words[1];
						contact.LastName = words[2];
						contact.FullName = words[1] + " " + words[2];
						if (words.Length > 3) contact.Email1Address = words[3];
						contact.Save();
						break;
					case "set":
						contact = Contact(words[1]);
						typeof(Outlook.ContactItem).GetProperty(words[2]).SetValue(contact, words.Length > 3 ? words[3] : "", null);
						contact.Save();
						break;
					case "delete":
						Contact(words[1]).Delete();
						break;
					case "list":
						Outlook.Items items = Folder().Items;
						int n = 0;
						for (object item = items.GetFirst(); item != null; item = items.GetNext())
							Console.WriteLine(++n + ", " + ((Outlook.ContactItem)item).FullName + ", " + ((Outlook.ContactItem)item).Email1Address);
						break;
					case "click":
						Button(outlook.ActiveExplorer().CommandBars["Menu Bar"].Controls, line.Substring(6)).Execute();
						break;
					default:
						Console.WriteLine("commands: add FIRST LAST [EMAIL], set N PROPERTY VALUE, delete N, list, click CAPTION, quit");
						break;
				}
			}
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		}

		static Outlook.MAPIFolder Folder()
		{
			return outlook.GetNamespace("MAPI").Folders.Item("Shared Contacts").Folders.Item("Contacts");
		}

		static Outlook.ContactItem Contact(string number)
		{
			Outlook.Items items = Folder().Items;
			object item = items.GetFirst();
			for (int i = 1; i < Convert.ToInt32(number); i++) item = items.GetNext();
			return (Outlook.ContactItem)item;
		}

		static CommandBarButton Button(CommandBarControls controls, string caption)
		{
			foreach (CommandBarControl control in controls)
			{
				if (control is CommandBarButton && control.Caption == caption) return (CommandBarButton)control;
				CommandBarButton button = control is CommandBarPopup ? Button(((CommandBarPopup)control).Controls, caption) : null;
				if (button != null) return button;
			}
			throw new Exception("no menu button " + caption);
		}
	}
}
