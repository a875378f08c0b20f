using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Mono.Data.Sqlite;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TorteVel.Tests
{
	/// <summary>
	/// SharedContact on the Outlook stand-in, each test with its own folders; the registry keys go afterwards
	/// </summary>
	public abstract class Users : IDisposable
	{
		/// <summary>
		/// A fresh random folder per instance. Since xUnit builds one instance per test, no two
		/// tests share a database or PST folder.
		/// </summary>
		protected string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		protected string db;
		internal Boxes boxes = new Boxes();

		protected Users()
		{
			db = Dir("db");
		}

		public void Dispose()
		{
			//each user's Outlook handles the events it still holds before it closes
			Idle();
			boxes.Dispose();
			//the add-ins close their registry keys before the keys go
			GC.Collect();
			GC.WaitForPendingFinalizers();
			// Runs only after the finalizers, so no add-in still holds a key under this tree. With
			// false, a missing key does not throw.
			Registry.CurrentUser.DeleteSubKeyTree("Software\\PC Dot Com Inc.", false);
			// Recursive, and after boxes is disposed, so nothing should still hold a file under
			// root.
			Directory.Delete(root, true);
		}

		protected string Dir(string name)
		{
			return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
		}

		/// <summary>
		/// a user's add-in as the SCPC Addin starts it once configured: the first user's on the default key, the others'
		/// on a subkey of their own
		/// </summary>
		internal SharedContact Start(Outlook.Application app, string subkey = null)
		{
			SharedContact sc;
			if (subkey == null)
			{
				sc = new SharedContact(app);
				sc.SetConfig(db, Dir("pst"), "Shared Contacts", "");
			}
			else
			{
				sc = new SharedContact(app, subkey);
				// Each subkey user gets a PST folder named after its subkey.
				sc.SetConfig(db, Dir(subkey), "Shared Contacts");
			}
			sc.LoadPST();
			Sync(sc);
			return sc;
		}

		//the message loop runs a while: Mono posts to it through the X server, so a posted event arrives a moment later
		protected static void Idle()
		{
			for (int i = 0; i < 20; i++)
			{
				System.Threading.Thread.Sleep(5);
				Application.DoEvents();
			}
		}

		//the user's Outlook handles its events as soon as the add-in is done
		protected static void Sync(SharedContact sc)
		{
			sc.Sync();
			Idle();
		}

		protected static Outlook.Items Folder(Outlook.Application app)
		{
			return app.GetNamespace("MAPI").Folders.Item("Shared Contacts").Folders.Item("Contacts").Items;
		}

		protected static Outlook.ContactItem Add(Outlook.Application app, string first, string last)
		{
			Outlook.ContactItem contact = (Outlook.ContactItem)Folder(app).Add(Outlook.OlItemType.olContactItem);
			contact.FirstName = first;
			contact.LastName = last;
			contact.FullName = first + " " + last;
			contact.Save();
			//until its ItemAdd has come and the add-in has exported it
			for (int i = 0; i < 100 && contact.UserProperties.Item("uID") == null; i++) Idle();
			return contact;
		}

		protected static List<Outlook.ContactItem> Contacts(Outlook.Application app)
		{
			List<Outlook.ContactItem> contacts = new List<Outlook.ContactItem>();
			Outlook.Items items = Folder(app);
			for (object item = items.GetFirst(); item != null; item = items.GetNext()) contacts.Add((Outlook.ContactItem)item);
			return contacts;
		}

		protected static List<string> Names(Outlook.Application app)
		{
			return Contacts(app).ConvertAll(c => c.FullName);
		}

		//the first column of each row
		protected List<string> Rows(string sql)
		{
			List<string> rows = new List<string>();
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(db, "PCShared.mdb")))
			{
				connection.Open();
				using (SqliteCommand command = new SqliteCommand(sql, connection))
				using (SqliteDataReader reader = command.ExecuteReader())
					while (reader.Read()) rows.Add(reader[0].ToString());
			}
			return rows;
		}

		[DllImport("libc")]
		static extern int readlink(string path, byte[] buffer, int size);

		//whether this process still holds the database file open, as it does while a connection to it is open
		protected bool DatabaseOpen()
		{
			byte[] target = new byte[4096];
			// Reads /proc, so this works only on Linux.
			foreach (string fd in Directory.GetFiles("/proc/self/fd"))
			{
				int length = readlink(fd, target, target.Length);
				// readlink does not null-terminate, so only length bytes are decoded. The match is
				// exact, which works because db is the full path from CreateDirectory.
				if (length > 0 && Encoding.UTF8.GetString(target, 0, length) == Path.Combine(db, "PCShared.mdb")) return true;
			}
			return false;
		}

		protected List<string> Columns()
		{
			// No rows if the contacts table does not exist.
			return Rows("SELECT name FROM pragma_table_info('contacts')");
		}
	}
}
