/*
 * Exercises SharedContact through the Users helpers: each test starts users' add-ins on separate
 * Outlook applications sharing one database folder, changes contacts or settings, syncs, and
 * checks the folder, database rows and columns, registry and the texts Boxes recorded. The tests
 * expect the nth user to hold licence evaln and columns suffixed n, such as eval2 with Changed2.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace TorteVel.Tests
{
	public class SharedContactTests : Users
	{
		[Fact]
		public void FirstUserCreatesTheDatabaseAndEachUserRegistersOnAnEvaluationLicence()
		{
			Start(new Outlook.Application());
			// Used <> '0' selects the taken licence rows; after one start only eval1 is taken.
			Assert.Equal(new[] { "eval1" }, Rows("SELECT License FROM SConfig WHERE Used <> '0'"));
			Assert.Contains("EntryID1", Columns());
			Assert.Contains("Changed1", Columns());

			Start(new Outlook.Application(), "SecondUser");
			// Ordering by Used puts the first user's row first, so the second user is expected on
			// eval2 with its own Changed2 column.
			Assert.Equal(new[] { "eval1", "eval2" }, Rows("SELECT License FROM SConfig WHERE Used <> '0' ORDER BY Used"));
			Assert.Contains("Changed2", Columns());
			Assert.Empty(boxes.Seen);
		}

		[Fact]
		public void ContactSavedInTheFolderIsExportedWhenItsItemAddArrives()
		{
			Outlook.Application app = new Outlook.Application();
			Start(app);
			Add(app, "Ada", "Lovelace");
			Assert.Equal(new[] { "Ada Lovelace" }, Rows("SELECT FullName FROM contacts"));
			Assert.Empty(boxes.Seen);
		}

		[Fact]
		public void SyncBringsAnotherUsersContactIntoTheFolder()
		{
			Outlook.Application first = new Outlook.Application(), second = new Outlook.Application();
			Start(first);
			SharedContact other = Start(second, "SecondUser");
			Add(first, "Ada", "Lovelace");
			// The second user's sync pulls the contact in; afterwards no handle on the database
			// file may remain open in this process.
			Sync(other);
			Assert.Equal(new[] { "Ada Lovelace" }, Names(second));
			Assert.False(DatabaseOpen());
			Assert.Empty(boxes.Seen);
		}

		[Fact]
		public void ChangeSavedByOneUserReachesTheOtherOnSync()
		{
			Outlook.Application first = new Outlook.Application(), second = new Outlook.Application();
			Start(first);
			SharedContact other = Start(second, "SecondUser");
			Outlook.ContactItem contact = Add(first, "Ada", "Lovelace");
			Sync(other);

			contact.Email1Address = "ada@example.org";
			contact.Save();
			// Idle lets the posted change event arrive, so the edit is exported before the check
			// and the second user's sync.
			Idle();
			Assert.False(DatabaseOpen());
			Sync(other);
			Assert.Equal("ada@example.org", Contacts(second)[0].Email1Address);
			Assert.Empty(boxes.Seen);
		}

		[Fact]
		public void ContactDeletedByOneUserLeavesTheOthersFolderAfterTheirSyncs()
		{
			Outlook.Application first = new Outlook.Application(), second = new Outlook.Application();
			SharedContact sc = Start(first);
			SharedContact other = Start(second, "SecondUser");
			Outlook.ContactItem contact = Add(first, "Ada", "Lovelace");
			Sync(other);

			contact.Delete();
			// The deleting user syncs first so the delete is in the database before the other
			// user's sync applies it.
			Sync(sc);
			Sync(other);
			Assert.Empty(Names(second));
			Assert.Empty(boxes.Seen);
		}

		[Fact]
		public void ContactMovedBackAfterItsDeleteIsRestoredWithoutMarkingItChanged()
		{
			Outlook.Application first = new Outlook.Application(), second = new Outlook.Application();
			SharedContact sc = Start(first);
			SharedContact other = Start(second, "SecondUser");
			Outlook.ContactItem contact = Add(first, "Ada", "Lovelace");
			Sync(other);

			contact.Delete();
			Sync(sc);
			//the user moves it back from Deleted Items
			contact.Move(first.GetNamespace("MAPI").Folders.Item("Shared Contacts").Folders.Item("Contacts"));
			Sync(sc);
			// The query joins both users' Changed columns per row, so "none/none" means the only
			// row is marked changed for neither user after the move back.
			Assert.Equal(new[] { "none/none" }, Rows("SELECT Changed1 || '/' || Changed2 FROM contacts"));
			Sync(other);
			Assert.Equal(new[] { "Ada Lovelace" }, Names(second));
			Assert.Empty(boxes.Seen);
		}

		[Fact]
		public void SyncIntervalIsKeptForTheNextStart()
		{
			Start(new Outlook.Application()).SetClock(5);
			// A fresh default-key instance is expected to read back the interval SetClock stored.
			Assert.Equal(5, new SharedContact(new Outlook.Application()).aSynch);
		}

		[Fact]
		public void BlankLicencePutsTheUserBackOnAnEvaluationLicence()
		{
			SharedContact sc = Start(new Outlook.Application());
			// Rows also runs statements: this UPDATE returns nothing but gives the row with
			// Used='1' a non-evaluation licence before SetLicense clears it.
			Rows("UPDATE SConfig SET License='ABCDE-FGHIJ' WHERE Used='1'");
			sc.SetLicense("");
			Assert.Equal(new[] { "eval1" }, Rows("SELECT License FROM SConfig WHERE Used='1'"));
			Assert.Equal("", Registry.CurrentUser.OpenSubKey("Software\\PC Dot Com Inc.\\SharedContact").GetValue("license"));
			Assert.Empty(boxes.Seen);
		}

		[Fact]
		public void UnregisterDropsTheUsersColumnsAndRow()
		{
			Start(new Outlook.Application()).Unregister();
			Assert.DoesNotContain("EntryID1", Columns());
			Assert.DoesNotContain("Changed1", Columns());
			Assert.Empty(Rows("SELECT Used FROM SConfig WHERE Used <> '0'"));
		}

		[Fact]
		public void UnloadRewritesTheLocationsAndQuitsOutlook()
		{
			Outlook.Application app = new Outlook.Application();
			SharedContact sc = Start(app);
			string newDb = Dir("newdb"), newPst = Dir("newpst");
			bool quit = true;
			// Unload runs from a 1 ms timer on the live loop of Application.Run. Something else
			// must end that loop within 20 seconds, or giveUp clears quit and exits it, failing
			// the first assertion.
			Timer unload = new Timer { Interval = 1 }, giveUp = new Timer { Interval = 20000 };
			unload.Tick += delegate { unload.Stop(); sc.Unload(newDb, newPst, "Shared Contacts"); };
			giveUp.Tick += delegate { giveUp.Stop(); quit = false; Application.ExitThread(); };
			unload.Start();
			giveUp.Start();
			Application.Run();
			giveUp.Stop();

			Assert.True(quit);
			RegistryKey key = Registry.CurrentUser.OpenSubKey("Software\\PC Dot Com Inc.\\SharedContact");
			Assert.Equal(newDb, key.GetValue("dblocation"));
			Assert.Equal(newPst, key.GetValue("pstlocation"));
			Assert.Equal("ZZZ", key.GetValue("oID"));
			Assert.Equal(1, app.GetNamespace("MAPI").Folders.Count);
			// Assert.Single also proves the closing notice was the only box.
			Assert.StartsWith("Outlook will now close.", Assert.Single(boxes.Seen));
		}

		[Fact]
		public void ThirdEvaluationUserIsRefusedAndTheAddinDisabled()
		{
			// Two users take the evaluation licences; the third is expected disabled and told so
			// in one box, leaving two taken rows.
			Start(new Outlook.Application());
			Start(new Outlook.Application(), "SecondUser");
			SharedContact third = Start(new Outlook.Application(), "ThirdUser");
			Assert.True(third.disabled);
			Assert.Contains("All licenses are currently in use", Assert.Single(boxes.Seen));
			Assert.Equal(2, Rows("SELECT Used FROM SConfig WHERE Used <> '0'").Count);
		}

		[Theory]
		[InlineData("Yes")]
		[InlineData("No")]
		public void ContactsAlreadyInTheFolderAreImportedOrRemovedAsTheUserAnswers(string answer)
		{
			Outlook.NameSpace earlier = new Outlook.Application().GetNamespace("MAPI");
			// Dir returns the pst folder Start will use, so the store created here already holds
			// two contacts when the add-in starts.
			earlier.AddStore(Path.Combine(Dir("pst"), "Shared Contacts.pst"));
			Outlook.MAPIFolder contacts = earlier.Folders.Item("Personal Folders").Folders.Add("Contacts", Outlook.OlDefaultFolders.olFolderContacts);
			string[] names = { "Grace Hopper", "Alan Turing" };
			foreach (string name in names)
			{
				Outlook.ContactItem contact = (Outlook.ContactItem)contacts.Items.Add(Outlook.OlItemType.olContactItem);
				contact.FullName = name;
				contact.Save();
			}

			// Yes is expected to keep both contacts in the folder and the database, in the order
			// added; No to remove them from both.
			boxes.Answer = answer;
			Outlook.Application app = new Outlook.Application();
			Start(app);
			Assert.StartsWith("There are already items in your Shared Contacts folder.", Assert.Single(boxes.Seen));
			string[] kept = answer == "Yes" ? names : new string[0];
			Assert.Equal(kept, Names(app));
			Assert.Equal(kept, Rows("SELECT FullName FROM contacts"));
		}
	}
}
