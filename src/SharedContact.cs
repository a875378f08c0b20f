/*
 * Keeps the contacts folder of a mounted Outlook PST in step with a shared Access database reached
 * through Jet OLE DB. Each registered user has an index, oID, and owns the columns EntryID<oID>
 * and Changed<oID>; the Changed column holds that user's pending action, and Mark writes such
 * flags into the other users' columns after each local edit. InitializeReg reads settings from the
 * registry, then LoadPST opens or creates the database, mounts the PST, registers the user if
 * needed and starts the timer. Sync and SyncActions exchange changes in bulk, and the ItemAdd and
 * ItemChange handlers handle one item at a time. Most failures go through Error, which sets
 * disabled and stops further work.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.Win32;


using System.Data.OleDb;
using slz;
using System.Security.Principal;

using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;
namespace TorteVel
{
	
	/// <summary>
	/// Holds all Outlook, registry and database state for one user's session. Every database method
	/// shares the single connection myConnection and the single command sqlCom. Each method opens
	/// the connection only if it is closed, and closes it again only if it opened it itself (the
	/// connectionTurnedOn pattern). A caller that opens the connection first can therefore run a
	/// chain of helpers without each one reopening it.
	/// </summary>
	public class SharedContact
	{
		//objects and variables necesary to keep track of the objects in Outlook
		private Microsoft.Office.Interop.Outlook.Application objApp = null;
		/// <summary>
		/// The MAPI namespace, set in LoadPST. GetItemFromID is called on it to find items by
		/// EntryID, and it is used to add and remove stores.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.NameSpace objNS = null;
		/// <summary>
		/// The top-level folders of the namespace. One top-level folder is listed for each loaded
		/// store, and LoadPST, UnloadPST and VerifyPst reread it before walking it.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.Folders objFolders;
		/// <summary>
		/// The Items collection of the shared Contacts folder. The ItemAdd and ItemChange handlers
		/// are attached to it in LoadPST, and the sync loops walk it with GetFirst and GetNext.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.Items contactItems;
        /// <summary>
        /// The Contacts folder inside the mounted PST. Restore moves items back into it, and
        /// VerifyPst takes a fresh Items collection from it after deleting items.
        /// </summary>
        private Microsoft.Office.Interop.Outlook.MAPIFolder contactFolder;
        /// <summary>
        /// The StoreID of the mounted PST. It is passed with each EntryID to GetItemFromID so that
        /// the lookup is made in that store.
        /// </summary>
        private object storeID;


		/// <summary>
		/// The progress window. A new one is created on each Sync call and on each ItemChange that
		/// touches the database, and SyncActions writes to it, so it must exist before SyncActions
		/// runs.
		/// </summary>
		private SyncingScreen syncScr;

		//objects and variables to handle configuration, licensing and database access
		private OleDbConnection myConnection;
		/// <summary>
		/// The one command object shared by all queries. Every method overwrites CommandText, so
		/// once a method calls another database method, it cannot rely on the text it set earlier
		/// still being there.
		/// </summary>
		private OleDbCommand sqlCom;
		/// <summary>
		/// The registry path under HKEY_CURRENT_USER that the constructors set and InitializeReg
		/// opens. SetLicense, regReset, Unload and the four-argument SetConfig open a fixed
		/// SharedContact subkey instead.
		/// </summary>
		private string regKeyString;
		private Microsoft.Win32.RegistryKey regKey;
		/// <summary>
		/// existingConfig is true only when InitializeReg counted four settings. isNewUser stays
		/// true while the registry oID is the ZZZ marker, and until RegisterNewUser completes.
		/// </summary>
		private bool existingConfig,isNewUser;
		/// <summary>
		/// These three flags record whether eval1, eval2 or this user's own license already sit in
		/// an SConfig user row. GetLicFromDB fills them, and GetIndex sets the one it claims.
		/// </summary>
		private bool evalLic1InUse=false;
		private bool evalLic2InUse=false;
		private bool licInUse=false;
		/// <summary>
		/// Set to true by Error, and to false only by the constructors. Once it is true, most
		/// methods return at once, so a single failure stops syncing for the rest of the session.
		/// </summary>
		public bool disabled;
		/// <summary>
		/// Guards Sync against running again while a sync is in progress, for example when a timer
		/// tick arrives during a long sync.
		/// </summary>
		bool syncing;
		/// <summary>
		/// skipGetOIDs stops GetOIDs from rebuilding its lists while it adds a column through
		/// AddIndexCol, which calls GetOIDs itself. skipSyncActions limits the first SyncActions
		/// pass in Sync to new and restore rows.
		/// </summary>
		bool skipGetOIDs=false,skipSyncActions=false;
		/// <summary>
		/// The number of SConfig user rows (Used other than '0') that GetLicFromDB counted.
		/// RegisterNewUser compares it with numUsers.
		/// </summary>
		int registered=0;
		/// <summary>
		/// dbstring is the OLE DB connection string built by InitializeReg. dblocation, pstlocation
		/// and storename come from the registry, and license is the registry value, where an empty
		/// string means evaluation.
		/// </summary>
		string dbstring,dblocation,pstlocation,storename,license;
		/// <summary>
		/// The number of minutes between timed syncs, read from the registry value synch. A value
		/// of 0 leaves the timer stopped.
		/// </summary>
		public int aSynch;
		bool isEval;
		/// <summary>
		/// Set by Unload so that the ItemChange handler ignores the saves RemoveUIDs makes while it
		/// strips properties.
		/// </summary>
		bool fromUnload=false;

		//Variables to keep track of users
		int numUsers, userNum;
		/// <summary>
		/// companyName and userNum come from the license, or are set to evaluation defaults. oIDstr
		/// is the raw registry text of oID.
		/// </summary>
		string companyName, oIDstr;
		/// <summary>
		/// This user's index. It is the suffix of this user's EntryID and Changed columns and the
		/// Used value of this user's SConfig row.
		/// </summary>
		int oID;
		/// <summary>
		/// oIDs holds the indices found as Changed&lt;n&gt; columns. used holds the Used values of
		/// SConfig user rows. ouIDs holds the uIDs seen in Outlook during the current pass. dbuIDs
		/// holds the uIDs that the database says should exist in this user's folder. All four hold
		/// strings.
		/// </summary>
		ArrayList oIDs, used, ouIDs, dbuIDs;

		//Variables to ocassionally sync
		Timer clock;

		/// <summary> 
		/// Initializes a new instance of SharedContacts
		/// </summary>
		public SharedContact(Outlook.Application objApplication)
		{
			// Outlook objects are not touched here; they are only created when LoadPST runs.
			// InitializeReg at the end loads settings, license and the connection string, so
			// ValidConfig can be asked right after construction.
			objApp = objApplication;

			//Initialize Variables
			regKeyString = "Software\\PC Dot Com Inc.\\" + "SharedContact";
			disabled = false;
			isNewUser = true;
			syncing = false;
			skipGetOIDs = false;
			skipSyncActions = false;
			isEval = false;
			// A Windows Forms timer. Its Tick handler is attached only in LoadPST, and SetClock
			// starts it.
			clock = new Timer();

			//finish initializing
			InitializeReg();
		}

		/// <summary> 
		/// Initializes a new instance of SharedContacts of the specified version
		/// </summary>
		public SharedContact(Outlook.Application objApplication, string subkey)
		{
			// Same as the first constructor, but the registry path ends in the given subkey
			// instead of SharedContact.
			objApp = objApplication;

			//Initialize Variables
			regKeyString = "Software\\PC Dot Com Inc.\\" + subkey;
			disabled = false;
			isNewUser = true;
			syncing = false;
			skipGetOIDs = false;
			skipSyncActions = false;
			isEval = false;
			clock = new Timer();

			//finish initializing
			InitializeReg();
		}

		/// <summary>
		/// Destructor, releases objects and cleans up memory before deletion
		/// </summary>
		~SharedContact()
		{
			// The finalizer releases the COM references and forces a collection through CleanUp.
			CleanUp();
		}

		/// <summary>
		/// Safely releases the COM object passed
		/// </summary>
		private void Release(object o)
		{
			// Releases one RCW reference through ReleaseComObject. Null is skipped, and any
			// exception, such as the one raised for a non-COM object like a string, is caught and
			// ignored.
			try
			{
				if (o != null)
				{
					Marshal.ReleaseComObject(o);
					o = null;
				}
			}
			catch (Exception e)
			{
			   o = null;
			}
		}
		/// <summary>
		/// Cleans up memory and attempts to release objects which are stagnent in memory
		/// </summary>
		public void CleanUp()
		{
			//if there are extra objects around, get rid of them
			Release(contactItems);
			// If objFolders was never fetched but the namespace exists, the folders collection is
			// fetched first so it can be released along with the rest. Items are released before
			// folders, folders before the namespace, and the namespace before the application.
			if (objFolders == null && objNS != null) { objFolders = objNS.Folders; }
			Release(objFolders);
			Release(contactFolder);
			Release(objNS);
			Release(objApp);
			Release(storeID);

			//if there are still objects hanging around, get rid of them
			try
			{
				// Waiting for pending finalizers and then collecting lets runtime-callable
				// wrappers that no longer have references finalize and drop their COM references.
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
			catch (Exception e)
			{
			}

			//final cleanup stuff
			try
			{
				// If regKey is already null, the exception is swallowed, and clock and companyName
				// are then left as they were.
				regKey.Close();
				regKey = null;
				clock = null;
				companyName = null;
			}
			catch (Exception e){}
		}

		/// <summary>
		/// Return to the SCPC Addin weither or not this user is configures
		/// </summary>
		/// <returns> True if the registry key was found, else false </returns>
		public bool ValidConfig()
		{
			// True only when InitializeReg found non-empty dblocation, pstlocation and storename
			// values and an oID value. The ZZZ marker counts as an oID value.
			return existingConfig;
		}

		/// <summary>
		/// reads the license from the database into a private variable
		/// </summary>
		private void GetLicFromDB()
		{
			// Scans the SConfig user rows (Used <> '0'; the Used = '0' row holds the next
			// UserIndex). It counts them in registered and sets the in-use flags. If the same eval
			// license, or this user's license, appears twice, it shows a message and disables.
			// Example: rows eval1, eval1 set evalLic1InUse on the first row and disable on the
			// second.
			if (!disabled)
			{
				registered=0;
				bool connectionTurnedOn = false;
				try
				{
					if (myConnection.State==ConnectionState.Closed) { myConnection.Open(); connectionTurnedOn=true; }

					//initialize checking variables
					evalLic1InUse = false; evalLic2InUse = false; licInUse = false;

                    // The License column is matched as plain text, and eval1 and eval2 are the two
                    // fixed evaluation names.
                    sqlCom.CommandText = "SELECT License FROM SConfig WHERE Used <> '0'";
                    OleDbDataReader myReader = sqlCom.ExecuteReader();
                    // Stops reading once a duplicate has disabled the instance.
                    while (myReader.Read() && !disabled)
                    {
                        string temp = myReader["License"].ToString();
                        switch (temp)
                        {
                            case "eval1":
                                if (evalLic1InUse) { print("A license has been registered by more than one user.  You must run license administrator and remove the duplicate entry."); disabled = true; }
                                evalLic1InUse = true;
                                break;
                            case "eval2":
                                if (evalLic2InUse) { print("A license has been registered by more than one user.  You must run license administrator and remove the duplicate entry."); disabled = true; }
                                evalLic2InUse = true;
                                break;
                            default:
                                // A non-evaluation license is only tracked when it equals this
                                // user's license. Other customers' keys are only counted toward
                                // registered.
                                if (temp.Equals(license))
                                {
                                    if (licInUse) { print("A license has been registered by more than one user.  You must run license administrator and remove the duplicate entry."); disabled = true; }
                                    licInUse = true;
                                }
                                break;
                        }

                        // Every row read is counted, including the eval rows and rows holding
                        // other licenses.
                        registered++;
                    }
                    if (!myReader.IsClosed) myReader.Close();
                    // The connection is closed only if this method opened it, so a caller's open
                    // connection survives.
                    if (connectionTurnedOn) myConnection.Close();

				}
				catch (Exception e) { Error(e); }
			}
		}

		/// <summary>
		/// registers this user with the database.  Assumes an invalid configuration should be verified
		/// successfully and that a config file needs to be created in the pst.  All rows must also be
		/// upated with the new column
		/// </summary>
		private void RegisterNewUser()
		{
			// The order matters: GetLicFromDB runs first so that registered and the in-use flags
			// are current before the capacity and license checks. Example: numUsers 2 with two
			// user rows gives registered 2, which is at least 2, so Error disables and the
			// registration block below is skipped.
			if (!disabled)
			{
				GetLicFromDB();
				try
				{
					 // Error sets disabled, which is what makes the following if blocks skip the
					 // rest.
					 if (registered >= numUsers) Error("Cannot register with the database.  All licenses are currently in use.  Please use the license administrator to manage the licenses or purchase an upgrade license pack from http://www.contacts-vendor.example.");
					 if (!disabled)
					 {
						 // An evaluation user needs eval1 or eval2 to be free, while a licensed
						 // user needs this exact key to be absent from the user rows.
						 if (isEval)
						 {
							 if (evalLic1InUse && evalLic2InUse) Error("Both evaluation licenses are currently in use.  Please use the license manager to unregister one of the evaluation licenses and restart outlook or contact http://www.contacts-vendor.example to purchase licenses.");
						 }
						 else if (licInUse) Error("This license is already in use.  Please use the license manager to unregister this license from the database and restart outlook.");
					 }
					 if (!disabled)
					 {
						 // Runs before the new index is created, so items already in the folder
						 // lose their stale uID and scEntryID properties, or are deleted, before
						 // this user's columns exist.
						 VerifyPst();
						 // GetIndex inserts this user's SConfig row and returns its index. Writing
						 // the index to the registry replaces the ZZZ marker, so InitializeReg
						 // treats the user as registered on the next start.
						 oID = GetIndex();
						 regKey.SetValue("oID", oID.ToString());
						 // Adds EntryID<oID> and Changed<oID>, seeding Changed<oID> with new or
						 // deleted so that the next SyncActions imports the shared contacts.
						 AddIndexCol(oID);
						 isNewUser = false;
					 }
					 // Closes the connection if it is open, whether or not this method opened it.
					 if (myConnection.State==ConnectionState.Open) myConnection.Close();
				}
				catch (Exception e) { Error(e); }
			}
		}

		/// <summary>
		/// this function asks the user whether the items already in the shared folder should be imported into the database,
		/// removes all user properties which refference stuff in the database and, if the items are not imported, deletes them
		/// and points the contact items to the contact folder
		/// </summary>
		private void VerifyPst()
		{
			// dontmove false means the existing items are kept and stripped of uID and scEntryID,
			// so the next Sync exports them as new rows. true means each one is deleted. The
			// question is asked only when the folder's first item is a contact.
			bool dontmove = false;
			objFolders = objNS.Folders;
			objFolders.GetFirst();

			Outlook.ContactItem contactItem;
			try
			{
				// A first item that cannot be cast to ContactItem throws, which leaves contactItem
				// null and skips the whole loop.
				contactItem = (Outlook.ContactItem)contactItems.GetFirst();
				if(contactItem!=null)
					if (MessageBox.Show("There are already items in your Shared Contacts folder.  Would you like to import these items into the database?  Warning clicking yes may result in duplicate entries if the items already exist in the database.  Clicking no will permanently remove these items from your folder.  If they exist in the database they will be added following this process.", "Confirm Import of Existing Entries", MessageBoxButtons.YesNo) == DialogResult.Yes) dontmove = false; else dontmove = true;
			}
			catch
			{
				contactItem = null;
			}
			if (contactItem != null) 
			{
				// The count is taken once before the loop. In delete mode each pass takes GetFirst
				// again because the previous first item has just been deleted, while keep mode
				// walks forward with GetNext.
				for (int i = 0, count = contactItems.Count; i < count; i++) 
				{
					if (i != 0)
					{
						try
						{
							contactItem = (Outlook.ContactItem)(dontmove ? contactItems.GetFirst() : contactItems.GetNext());
						}
						catch
						{
							contactItem = null;
						}
					}
					if (contactItem != null) 
					{
						// A null result means the property is absent. Each removal is saved
						// separately.
						if (contactItem.UserProperties.Item("uID") != null)
						{
							contactItem.UserProperties.Item("uID").Delete();
							contactItem.Save();
						}
						if (contactItem.UserProperties.Item("scEntryID") != null)
						{
							contactItem.UserProperties.Item("scEntryID").Delete();
							contactItem.Save();
						}
						if (dontmove) contactItem.Delete();
					}
				}
			}
			// After deletions the shared Items collection is fetched again from the folder.
			if (dontmove) contactItems = contactFolder.Items;
		}

		/// <summary>
		/// fills the instance's arrays with oIDs and #udentifiers of other users
		/// </summary>	
		private void GetOIDs()
		{
			// Reconciles the user columns in contacts with the user rows in SConfig, in four
			// steps. It collects column indices, collects registered indices, reads the next free
			// index, then adds or drops whatever is unmatched. Finally it makes sure this user's
			// own index is among the columns, offering registration if not.
			if (!disabled && !skipGetOIDs)
			{
				oIDs = new ArrayList();
				used = new ArrayList();

				bool connectionTurnedOn = false;
				// Only the schema of this query is read below, so the select list does not matter.
				sqlCom.CommandText = "Select * From contacts";

				try
				{
					if (myConnection.State==ConnectionState.Closed)
					{
						connectionTurnedOn = true;
						myConnection.Open(); 
					}

					// SchemaOnly returns column metadata without fetching rows. That is enough to
					// list the column names.
					OleDbDataReader myReader = sqlCom.ExecuteReader(CommandBehavior.SchemaOnly);

					//finds all oID
					for (int x=0;x<myReader.FieldCount;x++)
						if (myReader.GetName(x).StartsWith("Changed"))
						{
							// Keeps the trailing digits of each Changed column name. Example:
							// Changed12 gives "12".
							Regex r = new Regex(@"(\d+$)");
							oIDs.Add(r.Match(myReader.GetName(x)).ToString());
						}
					myReader.Close();

					sqlCom.CommandText = "SELECT Used FROM SConfig";
					myReader = sqlCom.ExecuteReader();
					while (myReader.Read())
						if (!myReader["Used"].ToString().Equals("0"))
						used.Add(myReader["Used"].ToString());
					myReader.Close();

					// The single row with Used = '0' is a counter. Its UserIndex is the next index
					// GetIndex will hand out.
					sqlCom.CommandText = "SELECT UserIndex FROM Sconfig WHERE Used='0'";
					myReader = sqlCom.ExecuteReader();
					myReader.Read();
					int userIndex = Convert.ToInt32(myReader["UserIndex"].ToString());
					myReader.Close();

					//deletes columns which have no reference in the config file and for whom remembed oIDs done reference an active user
					for (int i=0;i<used.Count;i++)
						if (!oIDs.Contains(used[i].ToString()))
						{
							int addIndex = Convert.ToInt32(used[i].ToString());
							// A registered index without columns is repaired when it is below the
							// counter and deleted otherwise. Example: with UserIndex 5, Used 3
							// gets its columns re-added, while Used 7 has its SConfig row deleted.
							if (addIndex<userIndex)
							{
								// While AddIndexCol runs, its inner GetOIDs call is skipped, so
								// the oIDs and used lists being iterated here are not rebuilt
								// mid-loop.
								skipGetOIDs=true;
								AddIndexCol(addIndex);
								skipGetOIDs=false;
								oIDs.Add(used[i].ToString());
							}
							else
							{
								sqlCom.CommandText = "DELETE FROM SConfig WHERE Used = '"+addIndex+"'";
								sqlCom.ExecuteNonQuery();
								oIDs.Remove(used[i].ToString());
							}
						}

					// Columns whose index has no SConfig row are dropped, EntryID first and then
					// Changed.
					for (int i=0;i<oIDs.Count;i++)
						if (!used.Contains(oIDs[i].ToString()))
						{
							sqlCom.CommandText = "ALTER TABLE contacts DROP EntryID"+oIDs[i].ToString();
							sqlCom.ExecuteNonQuery();
							sqlCom.CommandText = "ALTER TABLE contacts DROP Changed"+oIDs[i].ToString();
							sqlCom.ExecuteNonQuery();
							used.Remove(oIDs[i].ToString());
							// While isNewUser is false, the registration prompt is shown for each
							// orphaned column dropped, whichever index that column had.
							if (!isNewUser)
								 if (MessageBox.Show("You are not currently configured properly to access the existing shared database.  Would you like to register with this database?", "Invalid Configuration", MessageBoxButtons.YesNo) == DialogResult.Yes)
								{
									RegisterNewUser();
									oIDs.Add(oID.ToString());
									used.Add(oID.ToString());
								}
								else throw new Exception("Invalid Configuration");
						}

					// Final check that this user's own Changed column exists. Declining again ends
					// in Error.
					if (!oIDs.Contains(oID.ToString()))
					{
						if (MessageBox.Show("You are not currently configured properly to access the existing shared database.  Would you like to register with this database?", "Invalid Configuration", MessageBoxButtons.YesNo) == DialogResult.Yes)
						{
							RegisterNewUser();
							oIDs.Add(oID.ToString());
							used.Add(oID.ToString());
						}
						else throw new Exception("Invalid Configuration");
					}
					
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e) { Error(e); }
			}
		}
		/// <summary>
		/// Syncs Outlok to the database
		/// </summary>
		public void Sync()
		{
			// If a sync is already running, the call returns without doing anything. The flag is
			// cleared at the end even when the instance was disabled partway through.
			if (!syncing) 
			{
				syncing = true;
				syncScr = new SyncingScreen();

				ouIDs = new ArrayList();
				try
				{
					// A failure to show the progress window is only reported, and the sync
					// continues.
					syncScr.Show();
				}
				catch (Exception e)
				{print(e.ToString());}

				//handle the odd cases where one user is deleting an item while another is chaning it
				skipSyncActions = true;
				// skipSyncActions is true during this first pass, so SyncActions only imports new
				// rows and applies restore rows, while change and remove rows wait for the final
				// pass. The pass also fills dbuIDs, which the deletion step below relies on.
				if (!disabled)
				{
					GetOIDs();
					SyncActions();
				}
				skipSyncActions = false;
				//3 steps
				//first upload changes from outlook
				if(!disabled)
				{
					Outlook.ContactItem contactItem;
					try
					{
						// Starts the walk over the folder. A first item that is not a contact
						// leaves contactItem null, and that index is skipped.
						contactItem = (Outlook.ContactItem)contactItems.GetFirst();
					}
					catch(Exception e)
					{
						contactItem = null;
					}
					// One progress step per item in the folder.
					syncScr.progressBar.Maximum = contactItems.Count;
					syncScr.progressBar.Step = 1;
					syncScr.SyncText.Text = "Syncing to database";
					syncScr.Refresh();
					try
					{
						// Opening the connection here lets Export and Mark see it already open, so
						// they do not close it between items.
						if (myConnection.State==ConnectionState.Closed) myConnection.Open(); 
					}
					catch (Exception e) { Error(e); }
					if (!disabled)
					{
						// contactItems.Count is reread on each pass. The loop stops as soon as an
						// Error disables the instance.
						for (int i=0;i<contactItems.Count && !disabled;i++)//for every item in outlook
						{
							syncScr.progressBar.PerformStep();
							if (i != 0)
							{
								try
								{
									// Items that fail the ContactItem cast become null and are
									// skipped.
									contactItem = (Outlook.ContactItem)contactItems.GetNext();
								}
								catch(Exception e)
								{
									contactItem = null;
								}
							}
							if (contactItem != null) //if theres an acutal item
							{
								// An item without a uID has never been shared, so Export inserts
								// it and tags it.
								if (contactItem.UserProperties.Item("uID") == null) Export(contactItem); //if its new, export it
								else //else it is an existing item
								{
									try
									{
										//Make sure it hasn't been deleted in the data and if it has restore it
										sqlCom.CommandText = "SELECT Changed" + oID + " FROM contacts WHERE uID=" + UIDOf(contactItem);
										// If this user's column says deleted, the contact was
										// removed from this user's share but still exists locally.
										// The column is reset to none, the other users get restore
										// flags through Mark, and Changing writes the local fields
										// with restore set, so no change flag is added on top.
										OleDbDataReader myReader = sqlCom.ExecuteReader();
										myReader.Read();
										if (myReader["Changed" + oID].ToString().Equals("deleted"))
										{
											myReader.Close();
											sqlCom.CommandText="UPDATE contacts SET Changed" + oID + "='none' WHERE uID=" + UIDOf(contactItem);
											sqlCom.ExecuteNonQuery();
											Mark(UIDOf(contactItem),"restore");
											Changing(contactItem,true);
										}
										else myReader.Close();
										// Records every uID present locally. Export adds the uIDs
										// it creates as well, so ouIDs ends up holding all local
										// shared items.
										ouIDs.Add(contactItem.UserProperties.Item("uID").Value.ToString());
									}
									catch (Exception e) { Error(e);}
								}
							}
						}
					}
					try
					{
						// Closes the connection after the upload loop. A failure here goes to
						// Error.
						myConnection.Close();
					}
					catch (Exception e) { Error(e); }
					//next remove acutal entries for things in the DB which be deleted
					if(!disabled)
					{
						// Any uID the database expects here (dbuIDs) but that was not found in the
						// folder (ouIDs) was deleted locally, so RemoveDb flags it. Example:
						// dbuIDs {4, 7} and ouIDs {4} lead to RemoveDb("7").
						myConnection.Open();
						syncScr.SyncText.Text = "Deleting accts from db";
						syncScr.Refresh();
						syncScr.progressBar.Maximum = dbuIDs.Count;
						syncScr.progressBar.Step = 1;
						for (int i=0;i<dbuIDs.Count;i++) 
						{
							syncScr.progressBar.PerformStep();
							// Both lists hold strings, so Contains compares the uID text.
							if (!ouIDs.Contains(dbuIDs[i])) RemoveDb(dbuIDs[i].ToString());
						}
						myConnection.Close();
					}
				}
				//Make changes from database to outlook
				if(!disabled) SyncActions();

				// The final SyncActions call above runs with skipSyncActions false, so pending
				// change and remove rows are applied there. The window is then closed and the
				// syncing flag cleared.
				syncScr.Close();
				syncing = false;
			}
		}

		/// <summary>
		/// Walks the folder and returns the first item whose uID property text equals the argument,
		/// or null when none matches.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.ContactItem GetuID(string uID)
		{
			Outlook.ContactItem contactItem = (Outlook.ContactItem)contactItems.GetFirst();
			for (int i=0; i < contactItems.Count;i++)
			{
				if (i != 0) contactItem = (Outlook.ContactItem)contactItems.GetNext();
				if (contactItem.UserProperties.Item("uID").Value.ToString().Equals(uID)) return contactItem;
			}
			return null;
		}
		/// <summary>
		/// Set the minutes between syncinc with the database
		/// </summary>
		public void SetClock(int minutes)
		{
			// Stores the interval in the registry and in aSynch, stops the timer, and restarts it
			// only for a positive number of minutes. Example: 15 minutes becomes an interval of
			// 900000 ms, while 0 or a negative value leaves the timer stopped.
			if (!disabled)
			{
				try
				{
					regKey.SetValue("synch",minutes);
					aSynch = minutes;

					clock.Stop();
					if (minutes>0)
					{
						// The timer interval is in milliseconds.
						clock.Interval = minutes * 60000;
						clock.Start();
					}
				}
				catch(Exception e){Error(e);}
			}
		}
		/// <summary>
		/// Loads the PST holding the shared folder and opens the database, creating it for the first user, then registers a
		/// new user and starts the sync clock.  Called by the SCPC Addin once ValidConfig() is true
		/// </summary>
		public void LoadPST()
		{
			try
			{
				// The connection string comes from InitializeReg. LoadPST must therefore run after
				// the configuration is valid, and every other database method relies on
				// myConnection and sqlCom created here.
				myConnection = new OleDbConnection(dbstring);
				myConnection.InfoMessage += new OleDbInfoMessageEventHandler(myConnection_InfoMessage);
				sqlCom = new OleDbCommand("", myConnection);
				// The first user creates the database. Each piece of the embedded script
				// TorteVel.PCShared.sql, split on semicolons, is executed as its own command.
				if (!File.Exists(Path.Combine(dblocation, "PCShared.mdb")))
				{
					//first user: create the database from the schema shipped with the addin
					myConnection.Open();
					foreach (string sql in new StreamReader(GetType().Assembly.GetManifestResourceStream("TorteVel.PCShared.sql")).ReadToEnd().Split(';'))
					{
						sqlCom.CommandText = sql;
						sqlCom.ExecuteNonQuery();
					}
					myConnection.Close();
				}

				objNS = objApp.GetNamespace("MAPI");
				// The store is added from pstlocation and storename. The loop below assumes the
				// newly added store is the last top-level folder: it steps GetNext Count minus 1
				// times from the first folder and renames that folder to storename.
				objNS.AddStore(Path.Combine(pstlocation, storename + ".pst"));
				objFolders = objNS.Folders;
				Outlook.MAPIFolder store = objFolders.GetFirst();
				for (int i=1;i<objFolders.Count;i++) store = objFolders.GetNext();
				store.Name = storename;
				// The existing Contacts folder is reused if present, and created as a contacts
				// folder otherwise.
				contactFolder = GetFolder("Contacts", store.Folders);
				if (contactFolder == null) contactFolder = store.Folders.Add("Contacts", Outlook.OlDefaultFolders.olFolderContacts);
				contactItems = contactFolder.Items;
				storeID = store.StoreID;
				// These handlers fire for items added to or changed in the shared folder. Both
				// skip items that carry a true FromSync property, which is how edits made by the
				// sync itself are kept from echoing back.
				contactItems.ItemAdd += new Outlook.ItemsEvents_ItemAddEventHandler(contactItems_ItemAdd);
				contactItems.ItemChange += new Outlook.ItemsEvents_ItemChangeEventHandler(contactItems_ItemChange);
			}
			catch (Exception e) { Error(e); }
			// This runs outside the try block, so it also runs after a failed load.
			// RegisterNewUser then returns at once because Error has set disabled.
			if (isNewUser) RegisterNewUser();
			// The tick handler is attached here, and SetClock starts the timer with the interval
			// from the registry.
			clock.Tick += new EventHandler(clock_Tick);
			SetClock(aSynch);
		}

		/// <summary>
		/// unload PST with the specified storename
		/// </summary>
		/// <remarks>
		/// If unloadPST fails to remove the PST because it is locked by outlook it completely removes it from teh file system
		/// </remarks>
		private void UnloadPST(string name)
		{
			// Compares the names of the top-level folders after the first one against name. The
			// first match is passed to RemoveStore, and if that throws, the folder itself is
			// deleted and both errors are shown.
			objFolders = objNS.Folders;
			objFolders.GetFirst();
			for (int i=1;i<objFolders.Count;i++)
				if (objFolders.GetNext().Name.Equals(name))
				{
					try
					{
						objNS.RemoveStore(objFolders.Item(name));
					}
					catch (Exception e)
					{
						try
						{
							objFolders.Item(name).Delete();
						}
						catch (Exception ex)
						{
							print(ex.ToString());
						}
						print(e.ToString());
					}
				}
		}
		/// <summary>
		/// removes all the uID property flags from users contacts
		/// </summary>
		private void RemoveUIDs()
		{
			// Strips only the uID property from every item, leaving scEntryID. Items therefore
			// look unshared, and a later registration exports them again.
			if (!disabled)
			{
				Outlook.ContactItem contactItem;
				for (int i=0;i<contactItems.Count;i++)
				{
					if (i != 0)
					{
						try
						{
							contactItem = (Outlook.ContactItem)contactItems.GetNext();
						}
						catch(Exception e)
						{
							contactItem = null;
						}
					}
					else
					{
						try
						{
							contactItem = (Outlook.ContactItem)contactItems.GetFirst();
						}
						catch(Exception e)
						{
							contactItem = null;
						}
					}
					if (contactItem != null)
					{
						if (contactItem.UserProperties.Item("uID") != null)
						{
							contactItem.UserProperties.Item("uID").Delete();
							contactItem.Save();
						}
					}
				}
			}
		}

		/// <summary>
		/// Set the license, must be a valid license or will be rejected
		/// </summary>
		public void SetLicense(string lic)
		{
			// clearLic selects evaluation mode. otherExists means the license is already held by
			// someone else, or in evaluation mode that both evaluation slots are taken.
			bool clearLic = false,otherExists=false,eval1Used=false,eval2Used=false;
			int numCurrentUsers = 0;
			if (lic.Equals("")) clearLic = true;//if a blank license was passed to SetLicense we know the user wants to set.  Just becareful if they use 2 blanks in a area using more than 2 users

			//check the licenses already registered in the database when the incoming license verifies or is blank
			Maybe maybeLicense = new Maybe(lic);
			// The existing rows are only inspected when Maybe's aaaaa() accepts the key or the key
			// is blank.
			if (maybeLicense.aaaaa() || clearLic)
			{
				try
				{
					//first check for other registrations
					bool connectionTurnedOn = false;
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					//get license from db
					sqlCom.CommandText="SELECT License FROM SConfig WHERE Used <> '0'";
					OleDbDataReader myReader = sqlCom.ExecuteReader();

					while (myReader.Read())
					{
						string temp = myReader["License"].ToString();
						switch (temp)
						{
							case "eval1":
								eval1Used=true;
								break;
							case "eval2":
								eval2Used=true;
								break;
							default:
								if (temp.Equals(lic)) otherExists=true;
								break;
						}
						numCurrentUsers++;
					}
					
					//clean up connection
					if (!myReader.IsClosed) myReader.Close();
					if (connectionTurnedOn) myConnection.Close();


					// A blank license is turned into the first free evaluation name. Example:
					// eval1 used and eval2 free gives lic "eval2"; both used sets otherExists, so
					// the request is refused below.
					if (clearLic)
					{	//if a clear lic was given verify the db license is really blank and if it isnt try to set it to something usable
						if (eval1Used) 
							if (eval2Used)
								otherExists=true;//this variable becomes pointless in this mode, so can be used to let user know they can only set it to those two 
							else 
								lic="eval2";	//if someone tries to use blank licenses in the db they will recive eval2 or
						else 
							lic="eval1";		//eval1 until all lics are used
					}					
				}
				catch (Exception e)	{ Error(e); }
			}

			if (otherExists) print("This license is already in use.  Please run the License Administrator to delete the record of this license before using it on the current system");
			else
			{
				int maxUsers=0; 
				// An evaluation database allows 2 users. A licensed one allows the value from the
				// key's ccccc().
				if (clearLic) maxUsers=2; else maxUsers = maybeLicense.ccccc();

				// The row count includes this user's own row. Example: a maximum of 5 with 5 rows
				// is accepted, while 6 rows are refused.
				if (numCurrentUsers>maxUsers) print("The license you are trying to use is only valid for databases consisting of "+maxUsers+" users.  You will need to run the license administrator to remove existing users or contact http://www.contacts-vendor.example to purchase a license upgrade");
				else
				{
					//Registration is OK put it in the DB, the registry and make all fields reflect the new stuff then clean up
					try
					{
						bool connectionTurnedOn=false;
						if (myConnection.State==ConnectionState.Closed) 
						{
							myConnection.Open(); 
							connectionTurnedOn=true;
						}
						// Writes the license into this user's own SConfig row (Used = oID). In
						// evaluation mode this is the chosen eval name.
						sqlCom.CommandText="UPDATE SConfig SET License='"+FormatSql(lic)+"' WHERE Used = '"+oID+"'";
						sqlCom.ExecuteNonQuery();
						if (connectionTurnedOn) myConnection.Close();
					}
					catch (Exception e)
					{
						Error(e);
					}
					try
					{
						regKey = Registry.CurrentUser.CreateSubKey("Software\\PC Dot Com Inc."+"\\"+"SharedContact");
						// In evaluation mode the registry gets an empty string rather than the
						// eval name, so InitializeReg keeps treating this user as an evaluation
						// user.
						if (clearLic)	//if blank works for license key store it otherwise store null
						{
							regKey.SetValue("license","");
							license="";
						}
						else 
						{
							regKey.SetValue("license",lic);
							license=lic;
						}
					}
					catch (Exception e)
					{
						print("Error writing license to registry:\n"+e.ToString());
					}

					//if the addin needs to be reinitialized, dont initialize it
					if (disabled) 
					{ 
						print("Outlook will now close.  You will need to manually restart Outlook to make the changes");
						objApp.Quit();
					}
				}
			}
		}

		/// <summary>
		/// resets registry settings and all shared contact of the user by deleting the sharedcontact tree in the registry.  Shuts down outlook
		/// </summary>
		public void regReset()
		{
			try
			{
				// Deleting the whole subkey tree leaves ValidConfig false on the next start, so
				// the user must configure again.
				Registry.CurrentUser.DeleteSubKeyTree("Software\\PC Dot Com Inc."+"\\"+"SharedContact");
				MessageBox.Show("Outlook will now close.  You will need to manually restart Outlook to make the changes");
				objApp.Quit();
			}
			catch (Exception e)	{	Error(e);	}
		}

		/// <summary>
		/// unregisters the current user from the database
		/// </summary>
		public void Unregister()
		{
			// Drops this user's two columns and deletes this user's SConfig row. On failure it
			// only closes the connection and does not set disabled.
			if (!disabled)
			{
				try
				{
					bool connectionTurnedOn=false;
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					sqlCom.CommandText="ALTER TABLE contacts DROP EntryID"+oID;
					sqlCom.ExecuteNonQuery();
					sqlCom.CommandText="ALTER TABLE contacts DROP Changed"+oID;
					sqlCom.ExecuteNonQuery();
					sqlCom.CommandText="DELETE FROM SConfig WHERE Used='"+oID+"'";
					sqlCom.ExecuteNonQuery();
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{
					if (myConnection.State==ConnectionState.Open) myConnection.Close();
				}
			}
		}

		/// <summary>
		/// Unregisters and unloads and removed config details from registry then configures TorteVel to reinitialize with a new configuration
		/// </summary>
		public void Unload(string dbloc, string pstloc, string name	)
		{
			// Sets isNewUser so that SetConfig writes the ZZZ marker and synch 0. fromUnload stops
			// the ItemChange handler from reacting to the saves RemoveUIDs makes.
			isNewUser = true;
			fromUnload = true;
			regKey = Registry.CurrentUser.CreateSubKey("Software\\PC Dot Com Inc."+"\\"+"SharedContact");
			// uIDs are stripped before this user's columns are dropped, so the local items no
			// longer point at rows this user is leaving.
			RemoveUIDs();
			bool connectionTurnedOn = false;
			if (!disabled)
			{
				try
				{
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					// The same column and row removal as Unregister.
					sqlCom.CommandText="ALTER TABLE contacts DROP EntryID"+oID;
					sqlCom.ExecuteNonQuery();
					sqlCom.CommandText="ALTER TABLE contacts DROP Changed"+oID;
					sqlCom.ExecuteNonQuery();
					sqlCom.CommandText="DELETE FROM SConfig WHERE Used='"+oID+"'";
					sqlCom.ExecuteNonQuery();
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{	if (myConnection.State==ConnectionState.Open) myConnection.Close();				}
			}
			bool copyPst=false;
			// copyPst is true when the database moves but the PST location stays. The old PST file
			// would then still hold the old items at the next start, which the message below warns
			// about.
			if (!dblocation.Equals(dbloc) && pstlocation.Equals(pstloc)) copyPst=true;
			
			try
			{
				regKey = Registry.CurrentUser.CreateSubKey(regKeyString);
				// SetConfig ends in InitializeReg, so pstlocation and storename in the messages
				// below already hold the new values.
				SetConfig(dbloc,pstloc,name);
				if (pstlocation.Equals("")) print("Outlook will now close.  The next time you start Outlook the configuration changes will be made.","Configuration Change");
				else if (copyPst) print("Outlook will now close.  The next time you start Outlook the configuration changes will be made.  "+pstloc+@"\"+storename+".pst must be deleted manually.  If it is not deleted before you restart Outlook all entries currently existing in shared folder before this change will be imported into the new database.  Duplicate entries will be created if they exist.  You may rename the file if you would prefer to keep it as a backup.","Configuration Change");
				else print("Outlook will now close.  The next time you start Outlook the configuration changes will be made.  "+pstloc+@"\"+storename+".pst must be deleted manually","Configuration Change");
			}
			catch (Exception e)
			{
				print(regKey.ToString()+"There was an error modifying the registry key H_KEY_CURRENT_USER\\Software\\Pc Dot Com Inc.\\SharedContact\nError:"+e.ToString());
			}
			// Unloads the store and closes Outlook, so the new configuration takes effect on the
			// next start.
			if(!disabled) UnloadPST(storename);
			objApp.Quit();
		}

		/// <summary>
		/// This function is called when an item is changed. It exports the item to the database
		/// and marks it changed
		/// </summary>
		private void Changing( Outlook.ContactItem contactItem, bool restore)
		{
			// An item without a uID is exported instead. Otherwise every column of its row is
			// overwritten from the item and, unless restore is true, the other users are flagged
			// with change through Mark.
			if (!disabled)
				if (contactItem.UserProperties.Item("uID") == null) Export(contactItem);
				else
				{

					//make a safe contact item to start running properties on
					SafeContactItem safeContactItem = new SafeContactItem();
					safeContactItem.Item = contactItem;

					string sql;		//start building SQL command
					sql = "UPDATE contacts SET ";

					//go through every field in the db and write it iwth the acutal value
					sql = sql + "Account = '" + FormatSql(contactItem.Account) + "',";
					sql = sql + "AssistantName = '" + FormatSql(contactItem.AssistantName) + "',";
					sql = sql + "AssistantTelephoneNumber = '" + FormatSql(contactItem.AssistantTelephoneNumber) + "',";
					sql = sql + "BillingInformation = '" + FormatSql(contactItem.BillingInformation) + "',";
					sql = sql + "Body = '" + FormatSql(safeContactItem.Body) + "',";
					sql = sql + "Business2TelephoneNumber = '" + FormatSql(contactItem.Business2TelephoneNumber) + "',";
					sql = sql + "BusinessAddress = '" + FormatSql(contactItem.BusinessAddress) + "',";
					sql = sql + "BusinessAddressCity = '" + FormatSql(contactItem.BusinessAddressCity) + "',";
					sql = sql + "BusinessAddressCountry = '" + FormatSql(contactItem.BusinessAddressCountry) + "',";
					sql = sql + "BusinessAddressPostalCode = '" + FormatSql(contactItem.BusinessAddressPostalCode) + "',";
					sql = sql + "BusinessAddressPostOfficeBox = '" + FormatSql(contactItem.BusinessAddressPostOfficeBox) + "',";
					sql = sql + "BusinessAddressState = '" + FormatSql(contactItem.BusinessAddressState) + "',";
					sql = sql + "BusinessAddressStreet = '" + FormatSql(contactItem.BusinessAddressStreet) + "',";
					sql = sql + "BusinessFaxNumber = '" + FormatSql(contactItem.BusinessFaxNumber) + "',";
					sql = sql + "BusinessHomePage = '" + FormatSql(contactItem.BusinessHomePage) + "',";
					sql = sql + "BusinessTelephoneNumber = '" + FormatSql(contactItem.BusinessTelephoneNumber) + "',";
					sql = sql + "CallbackTelephoneNumber = '" + FormatSql(contactItem.CallbackTelephoneNumber) + "',";
					sql = sql + "CarTelephoneNumber = '" + FormatSql(contactItem.CarTelephoneNumber) + "',";
					sql = sql + "Categories = '" + FormatSql(contactItem.Categories) + "',";
					sql = sql + "Children = '" + FormatSql(contactItem.Children) + "',";
					sql = sql + "Companies = '" + FormatSql(contactItem.Companies) + "',";
					sql = sql + "CompanyMainTelephoneNumber = '" + FormatSql(contactItem.CompanyMainTelephoneNumber) + "',";
					sql = sql + "CompanyName = '" + FormatSql(contactItem.CompanyName) + "',";
					sql = sql + "ComputerNetworkName = '" + FormatSql(contactItem.ComputerNetworkName) + "',";
					sql = sql + "CustomerID = '" + FormatSql(contactItem.CustomerID) + "',";
					sql = sql + "Department = '" + FormatSql(contactItem.Department) + "',";
					sql = sql + "Email1Address = '" + FormatSql(safeContactItem.Email1Address) + "',";
					sql = sql + "Email1AddressType = '" + FormatSql(safeContactItem.Email1AddressType) + "',";
					sql = sql + "Email2Address = '" + FormatSql(safeContactItem.Email2Address) + "',";
					sql = sql + "Email2AddressType = '" + FormatSql(safeContactItem.Email2AddressType) + "',";
					sql = sql + "Email3Address = '" + FormatSql(safeContactItem.Email3Address) + "',";
					sql = sql + "Email3AddressType = '" + FormatSql(safeContactItem.Email3AddressType) + "',";
					sql = sql + "FirstName = '" + FormatSql(contactItem.FirstName) + "',";
					sql = sql + "FTPSite = '" + FormatSql(contactItem.FTPSite) + "',";
					sql = sql + "FullName = '" + FormatSql(contactItem.FullName) + "',";
					sql = sql + "GovernmentIDNumber = '" + FormatSql(contactItem.GovernmentIDNumber) + "',";
					sql = sql + "Hobby = '" + FormatSql(contactItem.Hobby) + "',";
					sql = sql + "Home2TelephoneNumber = '" + FormatSql(contactItem.Home2TelephoneNumber) + "',";
					sql = sql + "HomeAddress = '" + FormatSql(contactItem.HomeAddress) + "',";
					sql = sql + "HomeAddressCity = '" + FormatSql(contactItem.HomeAddressCity) + "',";
					sql = sql + "HomeAddressCountry = '" + FormatSql(contactItem.HomeAddressCountry) + "',";
					sql = sql + "HomeAddressPostalCode = '" + FormatSql(contactItem.HomeAddressPostalCode) + "',";
					sql = sql + "HomeAddressPostOfficeBox = '" + FormatSql(contactItem.HomeAddressPostOfficeBox) + "',";
					sql = sql + "HomeAddressState = '" + FormatSql(contactItem.HomeAddressState) + "',";
					sql = sql + "HomeAddressStreet = '" + FormatSql(contactItem.HomeAddressStreet) + "',";
					sql = sql + "HomeFaxNumber = '" + FormatSql(contactItem.HomeFaxNumber) + "',";
					sql = sql + "HomeTelephoneNumber = '" + FormatSql(contactItem.HomeTelephoneNumber) + "',";
					sql = sql + "Initials = '" + FormatSql(contactItem.Initials) + "',";
					sql = sql + "InternetFreeBusyAddress = '" + FormatSql(contactItem.InternetFreeBusyAddress) + "',";
					sql = sql + "ISDNNumber = '" + FormatSql(contactItem.ISDNNumber) + "',";
					sql = sql + "JobTitle = '" + FormatSql(contactItem.JobTitle) + "',";
					sql = sql + "LanguageX = '" + FormatSql(contactItem.Language) + "',";
					sql = sql + "LastName = '" + FormatSql(contactItem.LastName) + "',";
					sql = sql + "MailingAddress = '" + FormatSql(contactItem.MailingAddress) + "',";
					sql = sql + "MailingAddressCity = '" + FormatSql(contactItem.MailingAddressCity) + "',";
					sql = sql + "MailingAddressCountry = '" + FormatSql(contactItem.MailingAddressCountry) + "',";
					sql = sql + "MailingAddressPostalCode = '" + FormatSql(contactItem.MailingAddressPostalCode) + "',";
					sql = sql + "MailingAddressPostOfficeBox = '" + FormatSql(contactItem.MailingAddressPostOfficeBox) + "',";
					sql = sql + "MailingAddressState = '" + FormatSql(contactItem.MailingAddressState) + "',";
					sql = sql + "MailingAddressStreet = '" + FormatSql(contactItem.MailingAddressStreet) + "',";
					sql = sql + "ManagerName = '" + FormatSql(contactItem.ManagerName) + "',";
					sql = sql + "MessageClass = '" + FormatSql(contactItem.MessageClass) + "',";
					sql = sql + "MiddleName = '" + FormatSql(contactItem.MiddleName) + "',";
					sql = sql + "Mileage = '" + FormatSql(contactItem.Mileage) + "',";
					sql = sql + "MobileTelephoneNumber = '" + FormatSql(contactItem.MobileTelephoneNumber) + "',";
					sql = sql + "NetMeetingAlias = '" + FormatSql(safeContactItem.NetMeetingAlias) + "',";
					sql = sql + "NetMeetingServer = '" + FormatSql(contactItem.NetMeetingServer) + "',";
					sql = sql + "NickName = '" + FormatSql(contactItem.NickName) + "',";
					sql = sql + "OfficeLocation = '" + FormatSql(contactItem.OfficeLocation) + "',";
					sql = sql + "OrganizationalIDNumber = '" + FormatSql(contactItem.OrganizationalIDNumber) + "',";
					sql = sql + "OtherAddress = '" + FormatSql(contactItem.OtherAddress) + "',";
					sql = sql + "OtherAddressCity = '" + FormatSql(contactItem.OtherAddressCity) + "',";
					sql = sql + "OtherAddressCountry = '" + FormatSql(contactItem.OtherAddressCountry) + "',";
					sql = sql + "OtherAddressPostalCode = '" + FormatSql(contactItem.OtherAddressPostalCode) + "',";
					sql = sql + "OtherAddressPostOfficeBox = '" + FormatSql(contactItem.OtherAddressPostOfficeBox) + "',";
					sql = sql + "OtherAddressState = '" + FormatSql(contactItem.OtherAddressState) + "',";
					sql = sql + "OtherAddressStreet = '" + FormatSql(contactItem.OtherAddressStreet) + "',";
					sql = sql + "OtherFaxNumber = '" + FormatSql(contactItem.OtherFaxNumber) + "',";
					sql = sql + "OtherTelephoneNumber = '" + FormatSql(contactItem.OtherTelephoneNumber) + "',";
					sql = sql + "PagerNumber = '" + FormatSql(contactItem.PagerNumber) + "',";
					sql = sql + "PersonalHomePage = '" + FormatSql(contactItem.PersonalHomePage) + "',";
					sql = sql + "PrimaryTelephoneNumber = '" + FormatSql(contactItem.PrimaryTelephoneNumber) + "',";
					sql = sql + "Profession = '" + FormatSql(contactItem.Profession) + "',";
					sql = sql + "RadioTelephoneNumber = '" + FormatSql(contactItem.RadioTelephoneNumber) + "',";
					sql = sql + "ReferredBy = '" + FormatSql(safeContactItem.ReferredBy) + "',";
					sql = sql + "Spouse = '" + FormatSql(contactItem.Spouse) + "',";
					sql = sql + "Subject = '" + FormatSql(contactItem.Subject) + "',";
					sql = sql + "Suffix = '" + FormatSql(contactItem.Suffix) + "',";
					sql = sql + "TelexNumber = '" + FormatSql(contactItem.TelexNumber) + "',";
					sql = sql + "TTYTDDTelephoneNumber = '" + FormatSql(contactItem.TTYTDDTelephoneNumber) + "',";
					sql = sql + "User1 = '" + FormatSql(contactItem.User1) + "',";
					sql = sql + "User2 = '" + FormatSql(contactItem.User2) + "',";
					sql = sql + "User3 = '" + FormatSql(contactItem.User3) + "',";
					sql = sql + "User4 = '" + FormatSql(contactItem.User4) + "',";
					sql = sql + "UserCertificate = '" + FormatSql(contactItem.UserCertificate) + "',";
					sql = sql + "WebPage = '" + FormatSql(contactItem.WebPage) + "',";
					sql = sql + "YomiCompanyName = '" + FormatSql(contactItem.YomiCompanyName) + "',";
					sql = sql + "YomiFirstName = '" + FormatSql(contactItem.YomiFirstName) + "',";
					sql = sql + "YomiLastName = '" + FormatSql(contactItem.YomiLastName) + "',";
					// Booleans are appended as their .NET text, True or False, without quotes.
					sql = sql + "Journal = " + contactItem.Journal + ", ";
					sql = sql + "UnRead = " + contactItem.UnRead + ", ";
					sql = sql + "NoAging = " + contactItem.NoAging + ", ";
					// Dates are stored as text in the hyphenated format of DateToString, which
					// StringToDate reads back.
					sql = sql + "Anniversary = '" + DateToString(contactItem.Anniversary) + "', ";
					sql = sql + "CreationTime = '" + DateToString(contactItem.CreationTime) + "', ";
					sql = sql + "Birthday = '" + DateToString(contactItem.Birthday) + "', ";
					sql = sql + "LastModificationTime = '" + DateToString(contactItem.LastModificationTime) + "', ";
					// Enums are stored as the text of their integer value, which Change and Import
					// cast back.
					sql = sql + "Gender = '" + Convert.ToInt32(contactItem.Gender).ToString() + "', ";
					sql = sql + "Sensitivity = '" + Convert.ToInt32(contactItem.Sensitivity).ToString() + "', ";
					sql = sql + "Importance = '" + Convert.ToInt32(contactItem.Importance).ToString() + "', ";
					sql = sql + "SelectedMailingAddress = '" + Convert.ToInt32(contactItem.SelectedMailingAddress).ToString() + "'";
					// The row is matched by the item's uID, so the item must already carry one.
					sql = sql + " WHERE uID = " + UIDOf(contactItem);
					sqlCom.CommandText = sql;

					try
					{
						bool connectionTurnedOn=false;
						if (myConnection.State==ConnectionState.Closed) 
						{
							myConnection.Open(); 
							connectionTurnedOn=true;
						}
						sqlCom.ExecuteNonQuery();
						// The branch taken always has a uID here. restore is true when the caller
						// has already run Mark with restore and must not add change flags on top.
						if (contactItem.UserProperties.Item("uID") != null) { if (!restore) Mark(UIDOf(contactItem),"change"); }
						else
						{
							sqlCom.CommandText="SELECT uID FROM contacts WHERE EntryID"+oID+" = '"+ FormatSql(contactItem.EntryID) +"'";
							OleDbDataReader myReader = sqlCom.ExecuteReader();
							myReader.Read();
							string uID = myReader["uID"].ToString();
							myReader.Close();
							if (!restore) Mark(uID,"change");
						}
						if (connectionTurnedOn) myConnection.Close();
					}
					catch (Exception e)
					{
						Error(e);
					}
				}
		}

		/// <summary>
		/// This function exports the contact item to the database
		/// </summary>
		private void Export(Outlook.ContactItem contactItem)
		{
			//begin building SQL string
			if (!disabled)
			{
				// Inserts a new row with this user's EntryID column set, then reads back the uID
				// the database assigned, looking it up by that EntryID, and writes it onto the
				// item. Finally it marks the row as new for everyone else.
				SafeContactItem safeContactItem = new SafeContactItem();
				safeContactItem.Item = contactItem;


				string sql;		//start building SQL command
				// Only this user's EntryID column is filled. The other users get theirs when
				// Import creates their copy.
				sql = "INSERT INTO contacts (EntryID" + oID.ToString() + ", Account, AssistantName, AssistantTelephoneNumber, BillingInformation, Body, Business2TelephoneNumber, BusinessAddress, BusinessAddressCity, BusinessAddressCountry, BusinessAddressPostalCode, BusinessAddressPostOfficeBox, BusinessAddressState, BusinessAddressStreet, BusinessFaxNumber, BusinessHomePage, BusinessTelephoneNumber, ";
				sql = sql + "CallbackTelephoneNumber, CarTelephoneNumber, Categories, Children, Companies, CompanyMainTelephoneNumber, CompanyName, ComputerNetworkName, CustomerID, Department, ";
				sql = sql + "EMail1Address, EMail1AddressType, EMail2Address, EMail2AddressType, EMail3Address, Email3AddressType, ";
				sql = sql + "FirstName, FTPSite, FullName, GovernmentIDNumber, Hobby, Home2TelephoneNumber, HomeAddress, HomeAddressCity, HomeAddressCountry, HomeAddressPostalCode, HomeAddressPostOfficeBox, HomeAddressState, HomeAddressStreet, HomeFaxNumber, HomeTelephoneNumber, ";
				sql = sql + "Initials, InternetFreeBusyAddress, ISDNNumber, JobTitle, LanguageX,";
				sql = sql + "LastName, MailingAddress, MailingAddressCity, MailingAddressCountry, MailingAddressPostalCode, MailingAddressPostOfficeBox, MailingAddressState, MailingAddressStreet, ManagerName, MessageClass, MiddleName, Mileage, MobileTelephoneNumber, ";
				sql = sql + "NetMeetingAlias, NetMeetingServer, NickName, OfficeLocation, OrganizationalIDNumber, OtherAddress, OtherAddressCity, OtherAddressCountry, OtherAddressPostalCode, OtherAddressPostOfficeBox, OtherAddressState, OtherAddressStreet, OtherFaxNumber, OtherTelephoneNumber, ";
				sql = sql + "PagerNumber, PersonalHomePage, PrimaryTelephoneNumber, Profession, RadioTelephoneNumber, ReferredBy, Spouse, Subject, Suffix, TelexNumber, TTYTDDTelephoneNumber, ";
				sql = sql + "User1, User2, User3, User4, UserCertificate, WebPage, YomiCompanyName, YomiFirstName, YomiLastName, ";
				sql = sql + "Journal, Unread, NoAging, Anniversary, CreationTime, Birthday, LastModificationTime, Gender, Sensitivity, Importance, SelectedMailingAddress";
				sql = sql + ") ";
				sql = sql + " VALUES (";
				// The EntryID written here is the key used right after the insert to find the new
				// row and its uID.
				sql = sql + "'" + FormatSql(contactItem.EntryID) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Account) + "', ";
				sql = sql + "'" + FormatSql(contactItem.AssistantName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.AssistantTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BillingInformation) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.Body) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Business2TelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessAddress) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessAddressCity) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessAddressCountry) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessAddressPostalCode) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessAddressPostOfficeBox) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessAddressState) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessAddressStreet) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessFaxNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessHomePage) + "', ";
				sql = sql + "'" + FormatSql(contactItem.BusinessTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.CallbackTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.CarTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Categories) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Children) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Companies) + "', ";
				sql = sql + "'" + FormatSql(contactItem.CompanyMainTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.CompanyName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.ComputerNetworkName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.CustomerID) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Department) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.Email1Address) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.Email1AddressType) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.Email2Address) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.Email2AddressType) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.Email3Address) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.Email3AddressType) + "', ";
				sql = sql + "'" + FormatSql(contactItem.FirstName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.FTPSite) + "', ";
				sql = sql + "'" + FormatSql(contactItem.FullName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.GovernmentIDNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Hobby) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Home2TelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeAddress) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeAddressCity) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeAddressCountry) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeAddressPostalCode) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeAddressPostOfficeBox) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeAddressState) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeAddressStreet) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeFaxNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.HomeTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Initials) + "', ";
				sql = sql + "'" + FormatSql(contactItem.InternetFreeBusyAddress) + "', ";
				sql = sql + "'" + FormatSql(contactItem.ISDNNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.JobTitle) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Language) + "', ";
				sql = sql + "'" + FormatSql(contactItem.LastName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MailingAddress) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MailingAddressCity) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MailingAddressCountry) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MailingAddressPostalCode) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MailingAddressPostOfficeBox) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MailingAddressState) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MailingAddressStreet) + "', ";
				sql = sql + "'" + FormatSql(contactItem.ManagerName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MessageClass) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MiddleName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Mileage) + "', ";
				sql = sql + "'" + FormatSql(contactItem.MobileTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.NetMeetingAlias) + "', ";
				sql = sql + "'" + FormatSql(contactItem.NetMeetingServer) + "', ";
				sql = sql + "'" + FormatSql(contactItem.NickName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OfficeLocation) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OrganizationalIDNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherAddress) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherAddressCity) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherAddressCountry) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherAddressPostalCode) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherAddressPostOfficeBox) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherAddressState) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherAddressStreet) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherFaxNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.OtherTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.PagerNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.PersonalHomePage) + "', ";
				sql = sql + "'" + FormatSql(contactItem.PrimaryTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Profession) + "', ";
				sql = sql + "'" + FormatSql(contactItem.RadioTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(safeContactItem.ReferredBy) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Spouse) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Subject) + "', ";
				sql = sql + "'" + FormatSql(contactItem.Suffix) + "', ";
				sql = sql + "'" + FormatSql(contactItem.TelexNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.TTYTDDTelephoneNumber) + "', ";
				sql = sql + "'" + FormatSql(contactItem.User1) + "', ";
				sql = sql + "'" + FormatSql(contactItem.User2) + "', ";
				sql = sql + "'" + FormatSql(contactItem.User3) + "', ";
				sql = sql + "'" + FormatSql(contactItem.User4) + "', ";
				sql = sql + "'" + FormatSql(contactItem.UserCertificate) + "', ";
				sql = sql + "'" + FormatSql(contactItem.WebPage) + "', ";
				sql = sql + "'" + FormatSql(contactItem.YomiCompanyName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.YomiFirstName) + "', ";
				sql = sql + "'" + FormatSql(contactItem.YomiLastName) + "', ";
				sql = sql + contactItem.Journal + ", ";
				sql = sql + contactItem.UnRead + ", ";
				sql = sql + contactItem.NoAging + ", ";
				sql = sql + "'" + DateToString(contactItem.Anniversary) + "', ";
				sql = sql + "'" + DateToString(contactItem.CreationTime) + "', ";
				sql = sql + "'" + DateToString(contactItem.Birthday) + "', ";
				sql = sql + "'" + DateToString(contactItem.LastModificationTime) + "', ";
				sql = sql + "'" + FormatSql(Convert.ToInt32(contactItem.Gender).ToString()) + "', ";
				sql = sql + "'" + FormatSql(Convert.ToInt32(contactItem.Sensitivity).ToString()) + "', ";
				sql = sql + "'" + FormatSql(Convert.ToInt32(contactItem.Importance).ToString()) + "', ";
				sql = sql + "'" + FormatSql(Convert.ToInt32(contactItem.SelectedMailingAddress).ToString()) + "'";
				sql = sql + ")";

				try
				{
					bool connectionTurnedOn=false;
					sqlCom.CommandText = sql;
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open();
						connectionTurnedOn=true;
					}
					sqlCom.ExecuteNonQuery();

					//properly identify new row in database and update changed varibales
					sqlCom.CommandText="SELECT uID FROM contacts WHERE EntryID"+oID+" = '"+ FormatSql(contactItem.EntryID) +"'";
					OleDbDataReader myReader = sqlCom.ExecuteReader();
					myReader.Read();
					string tuID = myReader["uID"].ToString();

					// FromSync = 1 tells the ItemChange and ItemAdd handlers that the saves below
					// come from the sync. The handler then clears the flag instead of exporting or
					// changing the item again.
					if (contactItem.UserProperties.Item("FromSync") == null) contactItem.UserProperties.Add("FromSync", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo,false,1);
					contactItem.UserProperties.Item("FromSync").Value = 1;

					if (contactItem.UserProperties.Item("uID") == null) contactItem.UserProperties.Add("uID", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olNumber,false,1);
					if (contactItem.UserProperties.Item("scEntryID") == null) contactItem.UserProperties.Add("scEntryID", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText,false,1);

					contactItem.UserProperties.Item("uID").Value = myReader["uID"];
					ouIDs.Add(myReader["uID"].ToString());
					
					// The first Save makes sure the item has its EntryID, and the second Save
					// stores that EntryID in scEntryID.
					contactItem.Save();
					contactItem.UserProperties.Item("scEntryID").Value = contactItem.EntryID;
					contactItem.Save();

					myReader.Close();
					// Sets this user's own column to none, so this user does not import a row it
					// already holds.
					sqlCom.CommandText="UPDATE contacts SET Changed"+oID+" = 'none' WHERE uID = "+ tuID;
					sqlCom.ExecuteNonQuery();

					// With new, Mark matches none of its special branches. With more than one user
					// it sets every other user's column to new. Example: oIDs {1, 2, 3} and oID 2
					// set Changed1 and Changed3 to new.
					Mark(tuID,"new");
					
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{Error(e);}
			}
		}

		//returns true if the db bit is a 0
		private bool DBBoolToOLBool(string input)
		{
			// "0" or "False" gives false, and any other text gives true. Example: "-1" gives true.
			if (input.Equals("0") || input.Equals("False")) return false; else return true;
		}

		//returns the numeric uID stored on the contact item as text for use in the database
		private string UIDOf(Outlook.ContactItem contactItem)
		{
			// Converts the uID property to a whole number and back to text for use in SQL. The
			// item must carry a uID property.
			return Convert.ToInt64(contactItem.UserProperties.Item("uID").Value).ToString();
		}

		//turns dates in the access to dates used to place in the access DB
		private string DateToString(DateTime date)
		{
			// No zero padding is added. Example: 7 March 2004 09:05:00 becomes "2004-3-7-9-5-0".
			return date.Year.ToString()+"-"+date.Month.ToString()+"-"+date.Day.ToString()+"-"+date.Hour.ToString()+"-"+date.Minute.ToString()+"-"+date.Second.ToString();
		}

		//turns the strings representing dates in the access database into DateTime values
		private DateTime StringToDate(string input)
		{
			// This exact literal returns 1 January 2000. Any other text is parsed as six
			// hyphen-separated numbers.
			if (input.Equals("450111000"))
			{
				return new DateTime(2000,1,1);
			}
			else
			{
				// Reads year, month, day, hour, minute and second from the format written by
				// DateToString. Example: "2004-3-7-9-5-0" gives 7 March 2004 09:05:00.
				Regex r = new Regex(@"(\d+)-(\d+)-(\d+)-(\d+)-(\d+)-(\d+)");
				GroupCollection c = r.Match(input).Groups;
				if (c.Count==7)
				{
					return new DateTime(Convert.ToInt32(c[1].ToString()),Convert.ToInt32(c[2].ToString()),Convert.ToInt32(c[3].ToString()),Convert.ToInt32(c[4].ToString()),Convert.ToInt32(c[5].ToString()),Convert.ToInt32(c[6].ToString()));
				}
				else
				{
					return new DateTime(2000,1,1);
				}
			}
		}

		/// <summary>
		/// This function Gets licence attribute
		/// </summary>
		public string GetLicense()
		{
			return license;
		}

		/// <summary>
		/// PRIVATE this function was added in to clean up calls which use SQL functions the access db doesnt use.
		/// this function turns nulls into "" and replaces the "'" character with a non delimiting ' character.
		/// </summary>
		private string FormatSql(string str)
		{
			// Null becomes an empty string. Each single quote is doubled so the text can sit
			// inside a quoted SQL literal. Example: it's becomes it''s.
			if (str==null)
				return "";
			else
			{
				try
				{
					Regex r = new Regex("'");
					return r.Replace(str,("''"));
				}
				catch (Exception e)
				{
					print(e.ToString());
					return "";
				}
			}
		}


		/// <summary>
		/// this function applies the actions recorded in the database to outlook
		/// </summary>
		private void SyncActions()
		{
			// Reads uID and this user's Changed value for every row and sorts the uIDs by pending
			// action. It then imports new rows and applies restores, and, unless skipSyncActions
			// is set, applies changes and removals. The progress maximum counts every row,
			// including rows with nothing to do.
			int size = 0;
			// dbuIDs is rebuilt on each call. It lists every row this user should hold, which is
			// every row except those marked remove or deleted.
			dbuIDs = new ArrayList();
			ArrayList newArr = new ArrayList();//arraylist of uIDs representing new items
			ArrayList chgArr = new ArrayList();//arraylist of uIDs representing changed items
			ArrayList remArr = new ArrayList();//arraylist of uIDs representing items to be removed
			ArrayList resArr = new ArrayList();//arraylist of uIDs representing items to be restored
			//populate teh arrayLists by checking the database
			sqlCom.CommandText = "SELECT uID, Changed"+oID+" FROM contacts";

			if (!disabled)
			{
				syncScr.SyncText.Text = "Syncing from database";
				syncScr.Refresh();
				try
				{
					bool connectionTurnedOn=false;
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					OleDbDataReader myReader = sqlCom.ExecuteReader();
					while (myReader.Read()) 
					{
						size++;
						switch (myReader["Changed"+oID].ToString())
						{
							case "new":
								newArr.Add(myReader["uID"].ToString());
								dbuIDs.Add(myReader["uID"].ToString());
								break;
							case "change":
								chgArr.Add(myReader["uID"].ToString());
								dbuIDs.Add(myReader["uID"].ToString());
								break;
							case "remove":
								remArr.Add(myReader["uID"].ToString());
								break;
							case "restore":
								resArr.Add(myReader["uID"].ToString());
								dbuIDs.Add(myReader["uID"].ToString());
								break;
							case "deleted":
								break;
							// Covers none and any other value, including an empty one. Such rows
							// are already in step but must still exist locally.
							default:
								dbuIDs.Add(myReader["uID"].ToString());
								break;
						}
					}

					//close the connection
					myReader.Close();
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{
					Error(e); 
				}
			}
			if(!disabled)
			{
				syncScr.progressBar.Maximum = size;
				syncScr.progressBar.Step = 1;
				//do all the actions
				try
				{
						// Opening the connection here keeps Import, Restore, Change and Remove
						// from closing it between items.
						if (myConnection.State==ConnectionState.Closed) myConnection.Open(); 
				}
				catch (Exception e) { Error(e); }

				if (!disabled)
				{
					for (int i=0;i<newArr.Count;i++)
					{
						syncScr.progressBar.PerformStep();
						Import(newArr[i].ToString());
					}

					for (int i=0;i<resArr.Count;i++)
					{
						syncScr.progressBar.PerformStep();
						Restore(resArr[i].ToString());
					}
					if (!skipSyncActions)
					{
						for (int i=0;i<chgArr.Count;i++)
						{
							syncScr.progressBar.PerformStep();
							Change(chgArr[i].ToString());
						}
				
						for (int i=0;i<remArr.Count;i++)
						{
							syncScr.progressBar.PerformStep();
							Remove(remArr[i].ToString());
						}
					}
				}

				//close the connection if types are right
				try
				{
					if (myConnection.State==ConnectionState.Open) myConnection.Close();
				}
				catch (Exception e) { Error(e); }		
			}
		}

		/// <summary>
		/// This codes sets an item in dB to be "restored" between computers 
		/// </summary>
		private void Restore(string uID)
		{
			// Reads this user's EntryID for the row. An empty one means this user never had a
			// copy, so the row is imported. Otherwise the item is looked up in the shared store
			// and moved into the Contacts folder, and its fields are written back to the row with
			// restore set. A failed lookup or move falls back to Import, and the row is then set
			// to none.
			bool connectionTurnedOn=false;
			try
			{
				if (myConnection.State==ConnectionState.Closed) 
				{
					connectionTurnedOn=true;
					myConnection.Open(); 
				}
				sqlCom.CommandText = "SELECT EntryID"+oID+" FROM contacts WHERE uID="+uID;
				OleDbDataReader myReader = sqlCom.ExecuteReader();
				myReader.Read();
				string entryid = myReader["EntryID"+oID].ToString();
				myReader.Close();
				if (entryid.Equals("")) Import(uID);
				else
				{
					bool doImport=false;
					Outlook.ContactItem contactItem;
					try
					{
						// Looks the item up by EntryID in the mounted store. If the lookup throws,
						// the row is imported instead.
						contactItem = (Outlook.ContactItem)objNS.GetItemFromID(entryid, storeID);
					}
					catch (Exception e)
					{
						contactItem = null;
						doImport=true;
					}
					if (contactItem != null)
					{
						try
						{
							// Moves the item into the shared Contacts folder from wherever it
							// currently is in the store.
							contactItem.Move(contactFolder);
						}
						catch (Exception e)
						{
							doImport=true;
						}
						if (!doImport) Changing(contactItem,true);
					}
					if (doImport) Import(uID);
					sqlCom.CommandText="UPDATE contacts SET Changed"+oID+"='none' WHERE uID="+uID;
					sqlCom.ExecuteNonQuery();
					if (connectionTurnedOn) myConnection.Close();
				}
			}
			catch (Exception e)
			{Error(e);}
		}
		
		/// <summary>
		/// This codes sets items in the DB to be "changed" between computers 
		/// </summary>
		private void Change(string uID)
		{
			// Loads the row, finds this user's copy by EntryID, overwrites every field from the
			// database, saves, and sets this user's column to none.
			bool connectionTurnedOn=false;
			sqlCom.CommandText = "SELECT * FROM contacts WHERE uID = "+uID;
			if (!disabled)
			{
				try
				{
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}

					OleDbDataReader myReader = sqlCom.ExecuteReader();
					myReader.Read();
					// Locates the item through this user's EntryID column in the mounted store. If
					// it is not found, the catch passes the error to Error, which disables the
					// instance.
					Outlook.ContactItem contactItem = (Outlook.ContactItem)objNS.GetItemFromID(myReader["EntryID"+oID].ToString(), storeID);
					contactItem.Account = myReader["Account"].ToString();
					contactItem.AssistantName = myReader["AssistantName"].ToString();
					contactItem.AssistantTelephoneNumber = myReader["AssistantTelephoneNumber"].ToString();
					contactItem.BillingInformation = myReader["BillingInformation"].ToString();
					contactItem.Body = myReader["Body"].ToString();
					contactItem.Business2TelephoneNumber = myReader["Business2TelephoneNumber"].ToString();
					contactItem.BusinessAddress = myReader["BusinessAddress"].ToString();
					contactItem.BusinessAddressCity = myReader["BusinessAddressCity"].ToString();
					contactItem.BusinessAddressCountry = myReader["BusinessAddressCountry"].ToString();
					contactItem.BusinessAddressPostalCode = myReader["BusinessAddressPostalCode"].ToString();
					contactItem.BusinessAddressPostOfficeBox = myReader["BusinessAddressPostOfficeBox"].ToString();
					contactItem.BusinessAddressState = myReader["BusinessAddressState"].ToString();
					contactItem.BusinessAddressStreet = myReader["BusinessAddressStreet"].ToString();
					contactItem.BusinessFaxNumber = myReader["BusinessFaxNumber"].ToString();
					contactItem.BusinessHomePage = myReader["BusinessHomePage"].ToString();
					contactItem.BusinessTelephoneNumber = myReader["BusinessTelephoneNumber"].ToString();
					contactItem.CallbackTelephoneNumber = myReader["CallbackTelephoneNumber"].ToString();
					contactItem.CarTelephoneNumber = myReader["CarTelephoneNumber"].ToString();
					contactItem.Categories = myReader["Categories"].ToString();
					contactItem.Children = myReader["Children"].ToString();
					contactItem.Companies = myReader["Companies"].ToString();
					contactItem.CompanyMainTelephoneNumber = myReader["CompanyMainTelephoneNumber"].ToString();
					contactItem.CompanyName = myReader["CompanyName"].ToString();
					contactItem.ComputerNetworkName = myReader["ComputerNetworkName"].ToString();
					contactItem.CustomerID = myReader["CustomerID"].ToString();
					contactItem.Department = myReader["Department"].ToString();
					contactItem.Email1Address = myReader["EMail1Address"].ToString();
					contactItem.Email1AddressType = myReader["EMail1AddressType"].ToString();
					contactItem.Email2Address = myReader["EMail2Address"].ToString();
					contactItem.Email2AddressType = myReader["EMail2AddressType"].ToString();
					contactItem.Email3Address = myReader["EMail3Address"].ToString();
					contactItem.Email3AddressType = myReader["Email3AddressType"].ToString();
					contactItem.FirstName = myReader["FirstName"].ToString();
					contactItem.FTPSite = myReader["FTPSite"].ToString();
					contactItem.FullName = myReader["FullName"].ToString();
					contactItem.GovernmentIDNumber = myReader["GovernmentIDNumber"].ToString();
					contactItem.Hobby = myReader["Hobby"].ToString();
					contactItem.Home2TelephoneNumber = myReader["Home2TelephoneNumber"].ToString();
					contactItem.HomeAddress = myReader["HomeAddress"].ToString();
					contactItem.HomeAddressCity = myReader["HomeAddressCity"].ToString();
					contactItem.HomeAddressCountry = myReader["HomeAddressCountry"].ToString();
					contactItem.HomeAddressPostalCode = myReader["HomeAddressPostalCode"].ToString();
					contactItem.HomeAddressPostOfficeBox = myReader["HomeAddressPostOfficeBox"].ToString();
					contactItem.HomeAddressState = myReader["HomeAddressState"].ToString();
					contactItem.HomeAddressStreet = myReader["HomeAddressStreet"].ToString();
					contactItem.HomeFaxNumber = myReader["HomeFaxNumber"].ToString();
					contactItem.HomeTelephoneNumber = myReader["HomeTelephoneNumber"].ToString();
					contactItem.Initials = myReader["Initials"].ToString();
					contactItem.InternetFreeBusyAddress = myReader["InternetFreeBusyAddress"].ToString();
					contactItem.ISDNNumber = myReader["ISDNNumber"].ToString();
					contactItem.JobTitle = myReader["JobTitle"].ToString();
					contactItem.Language = myReader["LanguageX"].ToString();
					contactItem.LastName = myReader["LastName"].ToString();
					contactItem.MailingAddress = myReader["MailingAddress"].ToString();
					contactItem.MailingAddressCity = myReader["MailingAddressCity"].ToString();
					contactItem.MailingAddressCountry = myReader["MailingAddressCountry"].ToString();
					contactItem.MailingAddressPostalCode = myReader["MailingAddressPostalCode"].ToString();
					contactItem.MailingAddressPostOfficeBox = myReader["MailingAddressPostOfficeBox"].ToString();
					contactItem.MailingAddressState = myReader["MailingAddressState"].ToString();
					contactItem.MailingAddressStreet = myReader["MailingAddressStreet"].ToString();
					contactItem.ManagerName = myReader["ManagerName"].ToString();
					contactItem.MessageClass = myReader["MessageClass"].ToString();
					contactItem.MiddleName = myReader["MiddleName"].ToString();
					contactItem.Mileage = myReader["Mileage"].ToString();
					contactItem.MobileTelephoneNumber = myReader["MobileTelephoneNumber"].ToString();
					contactItem.NetMeetingAlias = myReader["NetMeetingAlias"].ToString();
					contactItem.NetMeetingServer = myReader["NetMeetingServer"].ToString();
					contactItem.NickName = myReader["NickName"].ToString();
					contactItem.OfficeLocation = myReader["OfficeLocation"].ToString();
					contactItem.OrganizationalIDNumber = myReader["OrganizationalIDNumber"].ToString();
					contactItem.OtherAddress = myReader["OtherAddress"].ToString();
					contactItem.OtherAddressCity = myReader["OtherAddressCity"].ToString();
					contactItem.OtherAddressCountry = myReader["OtherAddressCountry"].ToString();
					contactItem.OtherAddressPostalCode = myReader["OtherAddressPostalCode"].ToString();
					contactItem.OtherAddressPostOfficeBox = myReader["OtherAddressPostOfficeBox"].ToString();
					contactItem.OtherAddressState = myReader["OtherAddressState"].ToString();
					contactItem.OtherAddressStreet = myReader["OtherAddressStreet"].ToString();
					contactItem.OtherFaxNumber = myReader["OtherFaxNumber"].ToString();
					contactItem.OtherTelephoneNumber = myReader["OtherTelephoneNumber"].ToString();
					contactItem.PagerNumber = myReader["PagerNumber"].ToString();
					contactItem.PersonalHomePage = myReader["PersonalHomePage"].ToString();
					contactItem.PrimaryTelephoneNumber = myReader["PrimaryTelephoneNumber"].ToString();
					contactItem.Profession = myReader["Profession"].ToString();
					contactItem.RadioTelephoneNumber = myReader["RadioTelephoneNumber"].ToString();
					contactItem.ReferredBy = myReader["ReferredBy"].ToString();
					contactItem.Spouse = myReader["Spouse"].ToString();
					contactItem.Subject = myReader["Subject"].ToString();
					contactItem.Suffix = myReader["Suffix"].ToString();
					contactItem.TelexNumber = myReader["TelexNumber"].ToString();
					contactItem.TTYTDDTelephoneNumber = myReader["TTYTDDTelephoneNumber"].ToString();
					contactItem.User1 = myReader["User1"].ToString();
					contactItem.User2 = myReader["User2"].ToString();
					contactItem.User3 = myReader["User3"].ToString();
					contactItem.User4 = myReader["User4"].ToString();
					contactItem.UserCertificate = myReader["UserCertificate"].ToString();
					contactItem.WebPage = myReader["WebPage"].ToString();
					contactItem.YomiCompanyName = myReader["YomiCompanyName"].ToString();
					contactItem.YomiFirstName = myReader["YomiFirstName"].ToString();
					contactItem.YomiLastName = myReader["YomiLastName"].ToString();

					// Only Anniversary and Birthday are written back. The other date columns are
					// not copied into Outlook.
					contactItem.Anniversary = StringToDate(myReader["Anniversary"].ToString());
					contactItem.Birthday = StringToDate(myReader["Birthday"].ToString());

					// The integer text stored by Changing or Export is cast back to the Outlook
					// enum.
					contactItem.Gender = (Outlook.OlGender)Convert.ToInt32(myReader["Gender"].ToString());
					contactItem.Sensitivity = (Outlook.OlSensitivity)Convert.ToInt32(myReader["Sensitivity"].ToString());
					contactItem.Importance = (Outlook.OlImportance)Convert.ToInt32(myReader["Importance"].ToString());
					contactItem.SelectedMailingAddress = (Outlook.OlMailingAddress)Convert.ToInt32(myReader["SelectedMailingAddress"].ToString());

					// Setting FromSync makes the ItemChange raised by the Save below clear the
					// flag instead of calling Changing, so the change is not flagged back to the
					// other users.
					if (contactItem.UserProperties.Item("FromSync") == null) contactItem.UserProperties.Add("FromSync", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo,false,1);
					// The sig property is added when absent and deleted when present, so it flips
					// on every Change.
					if (contactItem.UserProperties.Item("sig") == null) contactItem.UserProperties.Add("sig", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo,false,1);
					else contactItem.UserProperties.Item("sig").Delete();

					contactItem.UserProperties.Item("FromSync").Value = 1;

					
					//close off the odac connection and get the data into the saving mood

					contactItem.Save();
					myReader.Close();

					sqlCom.CommandText="UPDATE contacts SET Changed"+oID+"='none' WHERE uID = "+uID;
					sqlCom.ExecuteNonQuery();
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{Error(e);}
			}
		}

		/// <summary>
		/// This code sets an item in the DB to be "removed" on the next syncing.  Safely deletes the item from Outlook
		/// </summary>
		private void RemoveDb(string uID)
		{
			//do db stuff
			if (!disabled)
			{
				bool connectionTurnedOn=false;
				// Sets this user's own column to deleted because the local copy is gone, then asks
				// Mark to flag the row as remove for the other users.
				sqlCom.CommandText = "UPDATE contacts SET Changed"+oID+"='deleted' WHERE uID = "+uID;
				try
				{
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					sqlCom.ExecuteNonQuery();
					Mark(uID,"remove");
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{Error(e);}
			}
		}
		/// <summary>
		/// Finds this user's copy by EntryID, deletes it from Outlook, and records deleted in this
		/// user's column so the row is not expected locally any more.
		/// </summary>
		private void Remove(string uID)
		{
			//get from db and delete
			if (!disabled)
			{
				bool connectionTurnedOn=false;
				try
				{
					sqlCom.CommandText = "SELECT EntryID"+oID+" FROM contacts WHERE uID = "+uID;
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					OleDbDataReader myReader = sqlCom.ExecuteReader();
					myReader.Read();
					Outlook.ContactItem contactItem = (Outlook.ContactItem)objNS.GetItemFromID(myReader["EntryID"+oID].ToString(), storeID);
					contactItem.Delete();
					myReader.Close();
					sqlCom.CommandText="UPDATE contacts SET Changed"+oID+"='deleted' WHERE uID = "+uID;
					sqlCom.ExecuteNonQuery();
					if (connectionTurnedOn) myConnection.Close();
					Release(contactItem);
				}
				catch (Exception e)
				{Error(e);}
			}
		}
		/// <summary>
		/// This code is used to get the next index.  If an index is already taken this function returns the next available index
		/// </summary>
		private int GetIndex()
		{			

			//get index from db
			sqlCom.CommandText = "SELECT * FROM SConfig WHERE Used = '0'";
			// Returns the UserIndex counter from the Used = '0' row, inserts this user's row with
			// that index, a license name and the Windows account name, then increments the
			// counter. Example: a counter of 3 inserts Used '3', sets the counter to 4, and
			// returns 3.
			int index = 0;
			if (!disabled)
			{
				bool connectionTurnedOn=false;
				try
				{
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}

					OleDbDataReader myReader = sqlCom.ExecuteReader();
					myReader.Read();
					index = Convert.ToInt32(myReader["UserIndex"]);

					//clean up index
					myReader.Close();
					int uIndex = index + 1;

					//register user
					string uName = WindowsIdentity.GetCurrent().Name;
					// An evaluation user takes eval1 if it is free, otherwise eval2. With both
					// taken it throws, and the catch passes the error to Error.
					if (isEval)
						if (evalLic1InUse) 
							if (evalLic2InUse) 
								throw new Exception("Both evaluation licenses are currently in use.  Please use the license manager to unregister one of the evaluation licenses and restart outlook or contact http://www.contacts-vendor.example to purchase licenses.");
							else
							{
								sqlCom.CommandText="INSERT INTO SConfig (Used,License,uName) VALUES ('"+index.ToString()+"','eval2','"+FormatSql(uName)+"')";
								evalLic2InUse=true;
							}
						else
						{
							sqlCom.CommandText="INSERT INTO SConfig (Used,License,uName) VALUES ('"+index.ToString()+"','eval1','"+FormatSql(uName)+"')";
							evalLic1InUse=true;
						}
					else
					{
						// A licensed user whose key is already in a user row is refused.
						if (licInUse) throw new Exception("Your license is currently registered to another user.  Please run license administrator to unregister this license to the existing user.");
						sqlCom.CommandText = "INSERT INTO SConfig (Used,License,uName) VALUES ('"+index.ToString()+"','"+FormatSql(license)+"','"+FormatSql(uName)+"')";
						licInUse=true;
					}
					sqlCom.ExecuteNonQuery();					
					sqlCom.CommandText = "UPDATE SConfig SET UserIndex = " + uIndex.ToString() + " WHERE Used = '0'";
					sqlCom.ExecuteNonQuery();
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{Error(e);}
			}
			return index;
		}
		/// <summary>
		/// This code adds the schema nessasary for the new index to all tables
		/// </summary>
		private void AddIndexCol(int i)
		{
			// Adds the EntryID<i> and Changed<i> columns, then seeds Changed<i> so that the first
			// sync imports everything the other users still hold. Rows that another user has
			// marked remove or deleted are marked deleted instead. Example: oIDs {1, 2} and i = 2
			// set Changed2 = 'new' where Changed1 is neither remove nor deleted, and Changed2 =
			// 'deleted' where it is either.
			if (!disabled)
			{
				try
				{
					bool connectionTurnedOn=false;
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					sqlCom.CommandText="ALTER TABLE contacts ADD EntryID"+i+" varchar";
					sqlCom.ExecuteNonQuery();
					sqlCom.CommandText="ALTER TABLE contacts ADD Changed"+i+" varchar";
					sqlCom.ExecuteNonQuery();
					// Refreshes oIDs so the WHERE clauses below cover every other user column.
					// While skipGetOIDs is set, the list prepared by the calling GetOIDs is used
					// as it stands.
					GetOIDs();
					sqlCom.CommandText="UPDATE contacts SET Changed"+i+" = 'new'";
					string sql2 = "UPDATE contacts SET Changed"+i+" = 'deleted'";
					bool viaChange=false;
					// With only one user column, no filter is added and every row becomes new.
					if (oIDs.Count>1)
					{
						sqlCom.CommandText+=" WHERE ";
						sql2+=" WHERE ";
						for (int l = 0; l < oIDs.Count; l++)
						{
							if(!oIDs[l].ToString().Equals(i.ToString()))
							{
								sqlCom.CommandText+="Changed"+oIDs[l]+"<>'remove'";
								sqlCom.CommandText+=" AND ";
								sqlCom.CommandText+="Changed"+oIDs[l]+"<>'deleted'";
								sqlCom.CommandText+=" AND ";
								sql2+="Changed"+oIDs[l]+"='remove'";
								sql2+=" OR ";
								sql2+="Changed"+oIDs[l]+"='deleted'";
								sql2+=" OR ";
							}
						}
						// Trims the trailing connector left after the last term: " AND" from the
						// first clause and " OR" from the second.
						sqlCom.CommandText=sqlCom.CommandText.Remove(sqlCom.CommandText.Length-4,4);
						sql2=sql2.Remove(sql2.Length-3,3);
						viaChange=true;
					}
					sqlCom.ExecuteNonQuery();	
					if (viaChange)
					{
						sqlCom.CommandText=sql2;
						sqlCom.ExecuteNonQuery();
					}
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{ Error(e);}
			}
		}
		/// <summary>
		/// Import a contact from sql into Outlook
		/// </summary>
		/// <param ID = uID of the row in the DB we are talking about> <description></description>
		private void Import(string ID)
		{
			// Creates a new contact in the shared folder and fills it from the row. It sets
			// FromSync so ItemAdd ignores the item, tags the item with the row's uID and its own
			// EntryID, and writes that EntryID and none into this user's columns.
			bool connectionTurnedOn=false;
			if (!disabled)
			{
				//get database info
				sqlCom.CommandText = "SELECT * FROM contacts WHERE uID = "+ID;

				try
				{
					// The item is created before the row is read, so it is added to the folder
					// even if the read then fails.
					Outlook.ContactItem contactItem = (Outlook.ContactItem)contactItems.Add(Outlook.OlItemType.olContactItem);

					if (myConnection.State==ConnectionState.Closed)
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}
					OleDbDataReader myReader = sqlCom.ExecuteReader();	

					myReader.Read();

					contactItem.Account = myReader["Account"].ToString();
					contactItem.AssistantName = myReader["AssistantName"].ToString();
					contactItem.AssistantTelephoneNumber = myReader["AssistantTelephoneNumber"].ToString();
					contactItem.BillingInformation = myReader["BillingInformation"].ToString();
					contactItem.Body = myReader["Body"].ToString();
					contactItem.Business2TelephoneNumber = myReader["Business2TelephoneNumber"].ToString();
					contactItem.BusinessAddress = myReader["BusinessAddress"].ToString();
					contactItem.BusinessAddressCity = myReader["BusinessAddressCity"].ToString();
					contactItem.BusinessAddressCountry = myReader["BusinessAddressCountry"].ToString();
					contactItem.BusinessAddressPostalCode = myReader["BusinessAddressPostalCode"].ToString();
					contactItem.BusinessAddressPostOfficeBox = myReader["BusinessAddressPostOfficeBox"].ToString();
					contactItem.BusinessAddressState = myReader["BusinessAddressState"].ToString();
					contactItem.BusinessAddressStreet = myReader["BusinessAddressStreet"].ToString();
					contactItem.BusinessFaxNumber = myReader["BusinessFaxNumber"].ToString();
					contactItem.BusinessHomePage = myReader["BusinessHomePage"].ToString();
					contactItem.BusinessTelephoneNumber = myReader["BusinessTelephoneNumber"].ToString();
					contactItem.CallbackTelephoneNumber = myReader["CallbackTelephoneNumber"].ToString();
					contactItem.CarTelephoneNumber = myReader["CarTelephoneNumber"].ToString();
					contactItem.Categories = myReader["Categories"].ToString();
					contactItem.Children = myReader["Children"].ToString();
					contactItem.Companies = myReader["Companies"].ToString();
					contactItem.CompanyMainTelephoneNumber = myReader["CompanyMainTelephoneNumber"].ToString();
					contactItem.CompanyName = myReader["CompanyName"].ToString();
					contactItem.ComputerNetworkName = myReader["ComputerNetworkName"].ToString();
					contactItem.CustomerID = myReader["CustomerID"].ToString();
					contactItem.Department = myReader["Department"].ToString();
					contactItem.Email1Address = myReader["EMail1Address"].ToString();
					contactItem.Email1AddressType = myReader["EMail1AddressType"].ToString();
					contactItem.Email2Address = myReader["EMail2Address"].ToString();
					contactItem.Email2AddressType = myReader["EMail2AddressType"].ToString();
					contactItem.Email3Address = myReader["EMail3Address"].ToString();
					contactItem.Email3AddressType = myReader["Email3AddressType"].ToString();
					contactItem.FirstName = myReader["FirstName"].ToString();
					contactItem.FTPSite = myReader["FTPSite"].ToString();
					contactItem.FullName = myReader["FullName"].ToString();
					contactItem.GovernmentIDNumber = myReader["GovernmentIDNumber"].ToString();
					contactItem.Hobby = myReader["Hobby"].ToString();
					contactItem.Home2TelephoneNumber = myReader["Home2TelephoneNumber"].ToString();
					contactItem.HomeAddress = myReader["HomeAddress"].ToString();
					contactItem.HomeAddressCity = myReader["HomeAddressCity"].ToString();
					contactItem.HomeAddressCountry = myReader["HomeAddressCountry"].ToString();
					contactItem.HomeAddressPostalCode = myReader["HomeAddressPostalCode"].ToString();
					contactItem.HomeAddressPostOfficeBox = myReader["HomeAddressPostOfficeBox"].ToString();
					contactItem.HomeAddressState = myReader["HomeAddressState"].ToString();
					contactItem.HomeAddressStreet = myReader["HomeAddressStreet"].ToString();
					contactItem.HomeFaxNumber = myReader["HomeFaxNumber"].ToString();
					contactItem.HomeTelephoneNumber = myReader["HomeTelephoneNumber"].ToString();
					contactItem.Initials = myReader["Initials"].ToString();
					contactItem.InternetFreeBusyAddress = myReader["InternetFreeBusyAddress"].ToString();
					contactItem.ISDNNumber = myReader["ISDNNumber"].ToString();
					contactItem.JobTitle = myReader["JobTitle"].ToString();
					contactItem.Language = myReader["LanguageX"].ToString();
					contactItem.LastName = myReader["LastName"].ToString();
					contactItem.MailingAddress = myReader["MailingAddress"].ToString();
					contactItem.MailingAddressCity = myReader["MailingAddressCity"].ToString();
					contactItem.MailingAddressCountry = myReader["MailingAddressCountry"].ToString();
					contactItem.MailingAddressPostalCode = myReader["MailingAddressPostalCode"].ToString();
					contactItem.MailingAddressPostOfficeBox = myReader["MailingAddressPostOfficeBox"].ToString();
					contactItem.MailingAddressState = myReader["MailingAddressState"].ToString();
					contactItem.MailingAddressStreet = myReader["MailingAddressStreet"].ToString();
					contactItem.ManagerName = myReader["ManagerName"].ToString();
					contactItem.MessageClass = myReader["MessageClass"].ToString();
					contactItem.MiddleName = myReader["MiddleName"].ToString();
					contactItem.Mileage = myReader["Mileage"].ToString();
					contactItem.MobileTelephoneNumber = myReader["MobileTelephoneNumber"].ToString();
					contactItem.NetMeetingAlias = myReader["NetMeetingAlias"].ToString();
					contactItem.NetMeetingServer = myReader["NetMeetingServer"].ToString();
					contactItem.NickName = myReader["NickName"].ToString();
					contactItem.OfficeLocation = myReader["OfficeLocation"].ToString();
					contactItem.OrganizationalIDNumber = myReader["OrganizationalIDNumber"].ToString();
					contactItem.OtherAddress = myReader["OtherAddress"].ToString();
					contactItem.OtherAddressCity = myReader["OtherAddressCity"].ToString();
					contactItem.OtherAddressCountry = myReader["OtherAddressCountry"].ToString();
					contactItem.OtherAddressPostalCode = myReader["OtherAddressPostalCode"].ToString();
					contactItem.OtherAddressPostOfficeBox = myReader["OtherAddressPostOfficeBox"].ToString();
					contactItem.OtherAddressState = myReader["OtherAddressState"].ToString();
					contactItem.OtherAddressStreet = myReader["OtherAddressStreet"].ToString();
					contactItem.OtherFaxNumber = myReader["OtherFaxNumber"].ToString();
					contactItem.OtherTelephoneNumber = myReader["OtherTelephoneNumber"].ToString();
					contactItem.PagerNumber = myReader["PagerNumber"].ToString();
					contactItem.PersonalHomePage = myReader["PersonalHomePage"].ToString();
					contactItem.PrimaryTelephoneNumber = myReader["PrimaryTelephoneNumber"].ToString();
					contactItem.Profession = myReader["Profession"].ToString();
					contactItem.RadioTelephoneNumber = myReader["RadioTelephoneNumber"].ToString();
					contactItem.ReferredBy = myReader["ReferredBy"].ToString();
					contactItem.Spouse = myReader["Spouse"].ToString();
					contactItem.Subject = myReader["Subject"].ToString();
					contactItem.Suffix = myReader["Suffix"].ToString();
					contactItem.TelexNumber = myReader["TelexNumber"].ToString();
					contactItem.TTYTDDTelephoneNumber = myReader["TTYTDDTelephoneNumber"].ToString();
					contactItem.User1 = myReader["User1"].ToString();
					contactItem.User2 = myReader["User2"].ToString();
					contactItem.User3 = myReader["User3"].ToString();
					contactItem.User4 = myReader["User4"].ToString();
					contactItem.UserCertificate = myReader["UserCertificate"].ToString();
					contactItem.WebPage = myReader["WebPage"].ToString();
					contactItem.YomiCompanyName = myReader["YomiCompanyName"].ToString();
					contactItem.YomiFirstName = myReader["YomiFirstName"].ToString();
					contactItem.YomiLastName = myReader["YomiLastName"].ToString();

					contactItem.Anniversary = StringToDate(myReader["Anniversary"].ToString());
					contactItem.Birthday = StringToDate(myReader["Birthday"].ToString());

					contactItem.Gender = (Outlook.OlGender)Convert.ToInt32(myReader["Gender"].ToString());
					contactItem.Sensitivity = (Outlook.OlSensitivity)Convert.ToInt32(myReader["Sensitivity"].ToString());
					contactItem.Importance = (Outlook.OlImportance)Convert.ToInt32(myReader["Importance"].ToString());
					contactItem.SelectedMailingAddress = (Outlook.OlMailingAddress)Convert.ToInt32(myReader["SelectedMailingAddress"].ToString());

					// FromSync tells the ItemAdd and ItemChange handlers that the saves come from
					// the sync, so the item is not exported back as a new row.
					if (contactItem.UserProperties.Item("FromSync") == null) contactItem.UserProperties.Add("FromSync", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olYesNo,false,1);
					
					contactItem.UserProperties.Item("FromSync").Value = 1;

					if (contactItem.UserProperties.Item("uID") == null) contactItem.UserProperties.Add("uID", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olNumber,false,1);
					if (contactItem.UserProperties.Item("scEntryID") == null) contactItem.UserProperties.Add("scEntryID", Microsoft.Office.Interop.Outlook.OlUserPropertyType.olText,false,1);

					contactItem.UserProperties.Item("uID").Value = myReader["uID"];
					
					// The first Save gives the new item its EntryID, and the second Save stores
					// that EntryID in scEntryID.
					contactItem.Save();
					contactItem.UserProperties.Item("scEntryID").Value = contactItem.EntryID;
					contactItem.Save();
					ouIDs.Add(myReader["uID"].ToString());
					
					myReader.Close();
					//close up odac connection and start thinking about saving

					if	(connectionTurnedOn)	myConnection.Close();
					// Records where this user's copy lives. Restore, Change and Remove later find
					// the item through this EntryID.
					sqlCom.CommandText="UPDATE contacts SET EntryID"+oID+" = '"+ FormatSql(contactItem.EntryID) +"', Changed"+oID+" = 'none' WHERE uID = " +ID;

					sqlCom.ExecuteNonQuery();
					Release(contactItem);
				}
				catch (Exception e)
				{
					Error(e);			
				}
			}
		}
		/// <summary>
		/// This codes marks items in the DB to be "changed" on either "remove" or "restore"
		/// </summary>
		private void Mark(string uID, string changeType)
		{
			// create SQL statement based on size of enumerated oIDs such that "Changed"+oID with oID set to anything other
			// than the first row in the database is changed to change type.  If there is only one user "SELECT Changed"+oID+" FROM contacts WHERE uID = " + uID;
			if (!disabled)
			{
				// Writes changeType, or a flag derived from it, into the other users' Changed
				// columns for one row, reading their current values first. change leaves users on
				// new or restore alone. restore and remove translate each user's current value.
				// Any other type, such as new, overwrites all other users.
				bool viaCommands=false;
				ArrayList newChanged = new ArrayList();
				try
				{
					bool connectionTurnedOn=false;
					if (myConnection.State==ConnectionState.Closed) 
					{
						myConnection.Open(); 
						connectionTurnedOn=true;
					}	
					// Reads every user's Changed value for the row. If all other users are on new
					// or restore, nothing is written, because they will fetch the whole row
					// anyway. Example: oIDs {1, 2, 3}, oID 1, Changed2 new and Changed3 none give
					// a count of 2 out of 3, so only Changed3 becomes change.
					if (changeType.Equals("change"))
					{
						string sql = "SELECT ";
						for (int i=0;i<oIDs.Count;i++)
						{
							sql = sql+"Changed"+oIDs[i].ToString();
							if (i == oIDs.Count - 1) sql = sql + " FROM contacts WHERE uID = " + uID;
							else sql = sql + ", ";
						}
						sqlCom.CommandText = sql;
						OleDbDataReader myReader = sqlCom.ExecuteReader();
						myReader.Read();

						//if all users only allow changes on the new or restore lines then set to change leave it alone
						//otherwise if all the other users are on new or restore turn this users line into change.  
						int count = 0;
						for (int i = 0;i<oIDs.Count;i++)
							if (oIDs[i].ToString().Equals(oID.ToString())) count++;
							else
								if (myReader["Changed"+oIDs[i].ToString()].Equals("new") || myReader["Changed"+oIDs[i].ToString()].Equals("restore")) 
								{
									newChanged.Add(oIDs[i].ToString());
									count ++;
								}
						myReader.Close();
						if (count == oIDs.Count) viaCommands=true;
						myReader.Close();
					}
					//takes all rows which aren't currently deleted and marks them as such so the deleted user can restore them
					if (changeType.Equals("restore"))
					{
						string sql = "SELECT ";
						for (int i=0;i<oIDs.Count;i++)
						{
							sql = sql+"Changed"+oIDs[i].ToString();
							if (i == oIDs.Count - 1) sql = sql + " FROM contacts WHERE uID = " + uID;
							else sql = sql + ", ";
						}
						sqlCom.CommandText = sql;
						OleDbDataReader myReader = sqlCom.ExecuteReader();
						myReader.Read();
						string sql2 = "UPDATE contacts SET ";
						bool changes = false;
						for (int i = 0;i<oIDs.Count;i++)
							if (!oIDs[i].ToString().Equals(oID.ToString())) 
							{
								switch (myReader["Changed"+oIDs[i]].ToString())
								{
									case "deleted":
										sql2=sql2+"Changed"+oIDs[i].ToString()+"='restore',";
										changes=true;
										break;
									case "remove":
										sql2=sql2+"Changed"+oIDs[i].ToString()+"='none',";
										changes=true;
										break;
								}
							}
						myReader.Close();
						viaCommands=true;
						if (changes)
						{
							sql2=sql2.Remove(sql2.Length-1,1);
							sql2=sql2+" WHERE uID = "+uID;
							sqlCom.CommandText=sql2;
							sqlCom.ExecuteNonQuery();
						}
					}
					//takes all rowes which havent been marked as new and both local and already updated are marked as remove
					if (changeType.Equals("remove"))
					{
						string sql = "SELECT ";
						for (int i=0;i<oIDs.Count;i++)
						{
							sql = sql+"Changed"+oIDs[i].ToString();
							if (i == oIDs.Count - 1) sql = sql + " FROM contacts WHERE uID = " + uID;
							else sql = sql + ", ";
						}
						sqlCom.CommandText = sql;
						OleDbDataReader myReader = sqlCom.ExecuteReader();
						myReader.Read();
						string sql2 = "UPDATE contacts SET ";
						bool changes = false;
						for (int i = 0;i<oIDs.Count;i++)
							if (!oIDs[i].ToString().Equals(oID.ToString())) 
							{
								switch (myReader["Changed"+oIDs[i]].ToString())
								{
									case "new":
										sql2=sql2+"Changed"+oIDs[i].ToString()+"='deleted',";
										changes=true;
										break;
									case "restore":
										sql2=sql2+"Changed"+oIDs[i].ToString()+"='deleted',";
										changes=true;
										break;
									case "change":
										sql2=sql2+"Changed"+oIDs[i].ToString()+"='remove',";
										changes=true;
										break;
									case "none":
										sql2=sql2+"Changed"+oIDs[i].ToString()+"='remove',";
										changes=true;
										break;
								}
							}
						myReader.Close();
						viaCommands=true;
						if (changes)
						{
							sql2=sql2.Remove(sql2.Length-1,1);
							sql2=sql2+" WHERE uID = "+uID;
							sqlCom.CommandText=sql2;
							sqlCom.ExecuteNonQuery();
						}
					}
					// With a single user there are no other columns to update, so the generic
					// update is skipped.
					if (oIDs.Count<=1) viaCommands=true;
					if (!viaCommands)
					{
						// The generic case writes changeType into every other user's column,
						// except users already on new or restore when changeType is change.
						string sql = "UPDATE contacts SET ";
						bool first = true;
						for (int i=0;i<oIDs.Count;i++)
						{
							if (!oID.ToString().Equals(oIDs[i].ToString()) && !newChanged.Contains(oIDs[i].ToString()))
							{
								if (!first) sql +=","; else first =false;
								sql=sql+"Changed"+oIDs[i].ToString()+ " = '" + changeType + "'";		
							}
						}
						sql = sql+" WHERE uID = " + uID;
						sqlCom.CommandText = sql;
						sqlCom.ExecuteNonQuery();
					}
					if (connectionTurnedOn) myConnection.Close();
				}
				catch (Exception e)
				{Error(e);}
			}
		}
		/// <summary>
		/// This code reports any errors Encountered to the user
		/// </summary>
		private void Error(Exception e)
		{
			// Every error is reported in a modal message box. The connection is closed so it is
			// not left open, and the instance is disabled for the rest of the session.
			print("Your shared contacts folder has been disabled because of the following error:\n" + e.ToString());
			if (myConnection.State==ConnectionState.Open) myConnection.Close();
			disabled = true;
		}
		private void Error(string e)
		{
			print("Your shared contacts folder has been disabled because of the following error:\n" + e);
			if (myConnection.State==ConnectionState.Open) myConnection.Close();
			disabled = true;
		}
		/// <summary>
		/// This code is used to set the configuration values during install or configuration by the user
		/// </summary>
		public void SetConfig(string dbloc, string pstloc, string name, string lic)
		{
			try
			{
				// Writes the license to the fixed SharedContact key and keeps it in license, then
				// stores the locations through the three-argument overload.
				regKey = Registry.CurrentUser.CreateSubKey("Software\\PC Dot Com Inc."+"\\"+"SharedContact");
				
				regKey.SetValue("license",lic);
				license = lic;

				SetConfig(dbloc, pstloc, name);
			}
			catch (Exception e)
			{Error(e);}
		}

		/// <summary>
		/// This code is used to set the configuration values during unregistration by the user
		/// </summary>
		public void SetConfig(string dbloc, string pstloc, string name)
		{
			try
			{
				// Writes the locations to regKey, which must already be open. For a user who is
				// not registered yet it also writes the ZZZ marker and a zero sync interval, and
				// then InitializeReg reloads every field from the registry.
				regKey.SetValue("dblocation",dbloc);
				regKey.SetValue("pstlocation",pstloc);
				regKey.SetValue("storename",name);
				if (isNewUser)
				{
					regKey.SetValue("oID","ZZZ");
					regKey.SetValue("synch",0);
				}
			}
			catch (Exception e)
			{Error(e);}
			InitializeReg();//if any info changed then we need to base everything off what the registry says
		}

		/// <summary>
		/// Reads the configuration and license settings from the registry and builds the database connection string
		/// </summary>
		private void InitializeReg()
		{
			// Reads every value under the key and counts the non-empty dblocation, pstlocation and
			// storename values plus any oID value. Four counted values set existingConfig. The
			// license value decides between licensed and evaluation settings, and the connection
			// string is rebuilt at the end. Example: all three paths set and oID ZZZ give 4, so
			// the configuration is valid and the user is new.
			string[] userKeys = null;
			try
			{
				regKey = Registry.CurrentUser.CreateSubKey(regKeyString);
				userKeys = regKey.GetValueNames();
			}
			catch (Exception e)
			{Error(e);}
			int i = 0;
			bool isLicenseSet = false;
			if (!disabled)
			{
				try
				{
					aSynch=0;
					for (int j = 0; j < userKeys.Length; j++)
					{
						switch(userKeys[j])
						{
							case("dblocation"):
								dblocation = regKey.GetValue("dblocation").ToString();
								if (!dblocation.Equals("")) i++;
								break;
							case("pstlocation"):
								pstlocation = regKey.GetValue("pstlocation").ToString();
								if (!pstlocation.Equals("")) i++;
								break;
							case("storename"):
								storename = regKey.GetValue("storename").ToString();
								if (!storename.Equals("")) i++;
								break;
							case("oID"):
								oIDstr = regKey.GetValue("oID").ToString();
								i++;
								// ZZZ marks a user who is configured but not yet registered. Any
								// other value is parsed as the index.
								if (regKey.GetValue("oID").ToString().Equals("ZZZ")) isNewUser = true;
								else
								{
									oID = Convert.ToInt32(regKey.GetValue("oID").ToString());
									isNewUser = false;
								}
								break;
							case("synch"):
								// The value is read back as an int, which matches the way SetClock
								// and SetConfig store it.
								aSynch=(int)regKey.GetValue("synch");
								break;
							case("license"):

								isLicenseSet = true;
								license = regKey.GetValue("license").ToString();
								// An empty license means the two-user evaluation mode.
								if (license.Equals(""))
								{
									numUsers = 2;
									userNum = oID;
									companyName = "Evaluation Version";
									isEval = true;
								}
								else
								{
									// When Maybe's aaaaa() accepts the key, the user limit and the
									// userNum and companyName values come from ccccc(), ddddd()
									// and bbbbb(). Otherwise the user is warned and falls back to
									// evaluation mode.
									Maybe valid = new Maybe(license);
									if (valid.aaaaa())
									{
										numUsers = valid.ccccc();
										userNum = valid.ddddd();
										companyName = valid.bbbbb();
										isEval = false;
									}
									else
									{
										print("Warning:  You are using an invalid license.  Shared Contacts will be limited to the 2 user evaluation version.  Please verify the license in the menu under BrivaRix->Shared Contacts Configuration in the license tab.  If you are trying to use the evaluation version please clear the \"license\" specified in the configuration menu to disable this message.", "Invalid License");
										numUsers = 2;
										userNum = oID;
										companyName = "Evaluation Version";
										isEval = true;
									}
								}
								break;
							default: break;
						}
					}
				}
				catch (Exception e)
				{Error(e);
					// After a read error the fields are cleared and oID is set to 9999.
					dblocation ="";
					pstlocation ="";
					storename = "";
					oID = 9999;
					aSynch = 0;
				}
			}
			// When no license value exists, an empty one is written, so the next start finds
			// evaluation mode explicitly.
			if (!isLicenseSet)	//if no value set, set it now
			{
				try
				{
					regKey.SetValue("license","");
					numUsers = 2;
					userNum = oID;
					companyName = "Evaluation Version";
					isEval = true;
				}
				catch(Exception e)
				{Error(e);}
			}
			//double database password is required to use global bulk transactions
			dbstring ="Jet OLEDB:Global Partial Bulk Ops=2;Jet OLEDB:Registry Path=;Jet OLEDB:Database Locking Mode=1;Jet OLEDB:Database Password=;Data Source="+dblocation+"\\PCShared.mdb;Password=;Jet OLEDB:Engine Type=5;Jet OLEDB:Global Bulk Transactions=1;Provider=\"Microsoft.Jet.OLEDB.4.0\";Jet OLEDB:System database=;Jet OLEDB:SFP=False;Extended Properties=;Mode=Share Deny None;Jet OLEDB:New Database Password=;Jet OLEDB:Database Password=DATABASE_PASSWORD;Jet OLEDB:Create System Database=False;Jet OLEDB:Don't Copy Locale on Compact=False;Jet OLEDB:Compact Without Replica Repair=False;User ID=Admin;Jet OLEDB:Encrypt Database=False";
			// The connection string above points the Jet 4.0 provider at PCShared.mdb inside
			// dblocation, which is the same file LoadPST checks for before creating the database.
			if (i ==4) {existingConfig = true;}
			else {existingConfig = false;}
		}

		/// <summary>
		/// This code is used to get the config setting for pst location.  called by the configuration form.
		/// </summary>
		public string GetPstPath()
		{
			// Returns the value last read by InitializeReg.
			return pstlocation;
		}

		/// <summary>
		/// This code is used to get the config setting for db location.  called by the configuration form.
		/// </summary>
		public string GetDbPath()
		{
			// Returns the value last read by InitializeReg.
			return dblocation;
		}

		/// <summary>
		/// Returns a Microsoft.outlook.MapiFolder object representing the folder with the specified name
		/// </summary>
		public Outlook.MAPIFolder GetFolder(string name, Outlook.Folders rootFolders)
		{
			// Compares the folder names in order using exact, case-sensitive string equality, and
			// returns the first match, or null when nothing matches or the collection is empty.
			Outlook.MAPIFolder temp = rootFolders.GetFirst();
			for ( int i =0; i < rootFolders.Count ; i++)
			{
				if (i != 0) temp = rootFolders.GetNext();
				if (temp.Name.Equals(name)) return temp;
			}
			return null;
		}

		/// <summary>
		/// This code is used to print stuff for debugging
		/// </summary>
		public static void print(string str) { MessageBox.Show(str); }
		/// <summary>
		/// Both overloads show a modal message box. Every warning and error in this class uses
		/// them, so each one blocks until the user dismisses it.
		/// </summary>
		public static void print(string str, string caption) { MessageBox.Show(str,caption); }

		/// <summary>
		/// informational messages from the database connection are ignored
		/// </summary>
		private void myConnection_InfoMessage(object sender, System.Data.OleDb.OleDbInfoMessageEventArgs e)
		{

		}

		/// <summary>
		/// This code handles any contactItem being added
		/// </summary>
		private void contactItems_ItemAdd( object Item )
		{
			// Refreshes the user columns first, so that Export and Mark build their SQL from the
			// current set of users.
			GetOIDs();
			if (!disabled)
			{
				Outlook.ContactItem contactItem;
				try
				{	contactItem = (Outlook.ContactItem)Item; }
				catch(Exception e)
				{ contactItem = null; }
				if (contactItem == null) return;
				// The local FromSync starts true and turns false when the item carries a true
				// FromSync property. In that case the property is reset and the add is ignored,
				// because the sync created the item itself.
				bool FromSync = true;
				if (contactItem.UserProperties.Item("FromSync") != null)
					if ((bool)contactItem.UserProperties.Item("FromSync").Value)
					{
						FromSync = false;
						contactItem.UserProperties.Item("FromSync").Value = 0;
						contactItem.Save();
					}

				if (FromSync)
				{
					try
					{
						// A new item without a uID is exported. An item arriving with a uID whose
						// row is deleted for this user is restored. Any other item with a uID is
						// exported as a new row, and its uID property is overwritten.
						if (contactItem.UserProperties.Item("uID") == null) Export(contactItem);
						else
						{
							#region Sync Contact Item
							bool connectionTurnedOn=false;
							if (myConnection.State==ConnectionState.Closed) 
							{
								myConnection.Open(); 
								connectionTurnedOn=true;
							}
							sqlCom.CommandText="SELECT Changed"+oID+" FROM contacts WHERE uID="+UIDOf(contactItem);
							OleDbDataReader myReader = sqlCom.ExecuteReader();
							myReader.Read();
							if (myReader["Changed"+oID].ToString().Equals("deleted"))
							{
								myReader.Close();
								sqlCom.CommandText="UPDATE contacts SET Changed"+oID+"='none' WHERE uID="+UIDOf(contactItem);
								sqlCom.ExecuteNonQuery();
								Mark(UIDOf(contactItem),"restore");
								Changing(contactItem,true);
								ouIDs.Add(contactItem.UserProperties.Item("uID").Value.ToString());
							}
							else 
							{
								myReader.Close();
								Export(contactItem);
							}
							if (connectionTurnedOn) myConnection.Close();
							#endregion
						}
					}
					catch (Exception e)
					{Error(e);}
				}
			}
		}

		/// <summary>
		/// This code handles any contactItem being modified
		/// </summary>
		private void contactItems_ItemChange(object Item)
		{
			// Skipped while Unload runs. Edits made by the sync are recognised by the FromSync
			// property in the same way as in the add handler.
			if (!disabled && !fromUnload)
			{
				GetOIDs();

				Outlook.ContactItem contactItem;
				try
				{	contactItem = (Outlook.ContactItem)Item; }
				catch(Exception e)
				{ contactItem = null; }
				if (contactItem == null) return;
				bool FromSync = true;
				if (contactItem.UserProperties.Item("FromSync") != null)
					if ((bool)contactItem.UserProperties.Item("FromSync").Value)
					{
						FromSync = false;
						contactItem.UserProperties.Item("FromSync").Value = 0;
						contactItem.Save();
					}

				if (FromSync)
				{
					try
					{
						// An item without a uID is exported. An item whose row is deleted for this
						// user is restored and its fields are written back. Otherwise Changing
						// updates the row and flags change for the other users.
						if (contactItem.UserProperties.Item("uID") == null) Export(contactItem);
						else
						{
							#region Sync Contact Item

							// A one-step progress window is shown while the edit is written to the
							// database.
							syncScr = new SyncingScreen();
							syncScr.progressBar.Maximum = 1;
							syncScr.progressBar.Step = 1;
							syncScr.SyncText.Text = "Updating Database";
							syncScr.Refresh();
							syncScr.Show();

							bool connectionTurnedOn=false;
							if (myConnection.State==ConnectionState.Closed) 
							{
								myConnection.Open(); 
								connectionTurnedOn=true;
							}
							sqlCom.CommandText="SELECT Changed"+oID+" FROM contacts WHERE uID="+UIDOf(contactItem);
							OleDbDataReader myReader = sqlCom.ExecuteReader();
							myReader.Read();
							if (myReader["Changed"+oID].ToString().Equals("deleted"))
							{
								myReader.Close();
								sqlCom.CommandText="UPDATE contacts SET Changed"+oID+"='none' WHERE uID="+UIDOf(contactItem);
								sqlCom.ExecuteNonQuery();
								Mark(UIDOf(contactItem),"restore");
								Changing(contactItem,true);
								ouIDs.Add(contactItem.UserProperties.Item("uID").Value.ToString());
							}
							else 
							{
								myReader.Close();
								Changing(contactItem,false);
							}
							if (connectionTurnedOn) myConnection.Close();

							syncScr.progressBar.PerformStep();
							syncScr.Close();
							#endregion
						}
					}
					catch (Exception e)
					{Error(e);}
				}
			}
		}

		#region Sync Clock
		private void clock_Tick(object sender, EventArgs e)
		{
			// Only ticks from this instance's own timer start a sync. Sync itself ignores a tick
			// while a sync is still running.
			if (sender==clock) Sync();
		}
		#endregion
	}
}
