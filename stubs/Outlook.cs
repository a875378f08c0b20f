// Stand-in for Microsoft Outlook's object model (Microsoft.Office.Interop.Outlook): the host program that loads the
// add-in, which can't run here. Only the members the add-in and its host call. It does the work in memory and keeps
// each store added with AddStore in its .pst file (XML of this stand-in's own), and posts the Items events to the
// Windows Forms message loop, so that they arrive when the loop next runs, as Outlook's do, for the items still in the
// folder then.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlItemType { olContactItem = 2 }
	public enum OlDefaultFolders { olFolderContacts = 10 }
	public enum OlUserPropertyType { olText = 1, olNumber = 3, olYesNo = 6 }
	public enum OlGender { olUnspecified = 0, olFemale = 1, olMale = 2 }
	public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }
	public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
	public enum OlMailingAddress { olNone = 0, olHome = 1, olBusiness = 2, olOther = 3 }

	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public delegate void ItemsEvents_ItemChangeEventHandler(object Item);

	public class Application
	{
		private NameSpace session;
		private Explorer explorer = new Explorer();

		/// <summary>
		/// Gives the same explorer on every call, even before any window would exist; Outlook's
		/// ActiveExplorer gives null when no explorer window is open.
		/// </summary>
		public Explorer ActiveExplorer() { return explorer; }

		public NameSpace GetNamespace(string Type)
		{
			if (session == null) session = new NameSpace(new WindowsFormsSynchronizationContext());
			return session;
		}

		/// <summary>
		/// Outlook shuts down: the message loop it runs ends
		/// </summary>
		public void Quit()
		{
			System.Windows.Forms.Application.ExitThread();
		}
	}

	public class Explorer
	{
		public Microsoft.Office.Core.CommandBars CommandBars { get; private set; }

		internal Explorer() { CommandBars = new Microsoft.Office.Core.CommandBars(); }
	}

	public class NameSpace
	{
		internal SynchronizationContext loop;
		public Folders Folders { get; private set; }

		internal NameSpace(SynchronizationContext loop)
		{
			this.loop = loop;
			Folders = new Folders(null);
			MAPIFolder mailbox = Folders.Attach(new MAPIFolder("Mailbox", null));
			mailbox.ns = this;
			mailbox.id = Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// opens the .pst file at the path, creating it when missing
		/// </summary>
		public void AddStore(object Store)
		{
			string path = Path.GetFullPath(Store.ToString());
			if (Folders.list.Any(f => path.Equals(f.file))) return;
			MAPIFolder root;
			if (File.Exists(path))
			{
				XElement pst = XElement.Load(path);
				root = MAPIFolder.Read(pst.Element("folder"), null);
				root.id = (string)pst.Attribute("id");
			}
			else
			{
				root = new MAPIFolder("Personal Folders", null);
				root.id = Guid.NewGuid().ToString("N");
			}
			root.file = path;
			root.ns = this;
			Folders.Attach(root).Flush();
		}

		public void RemoveStore(MAPIFolder Folder)
		{
			Folders.list.Remove(Folder);
		}

		public object GetItemFromID(string EntryIDItem, object EntryIDStore)
		{
			foreach (MAPIFolder store in Folders.list)
				if (EntryIDStore == null || store.id.Equals(EntryIDStore))
				{
					ContactItem item = store.Find(EntryIDItem);
					if (item != null) return item;
				}
			throw new COMException("The operation failed.  An object could not be found.");
		}
	}

	public class Folders
	{
		internal List<MAPIFolder> list = new List<MAPIFolder>();
		private MAPIFolder parent;
		private int next;

		internal Folders(MAPIFolder parent) { this.parent = parent; }

		public int Count { get { return list.Count; } }
		public MAPIFolder GetFirst() { next = 0; return GetNext(); }
		public MAPIFolder GetNext() { return next < list.Count ? list[next++] : null; }

		public MAPIFolder Item(object Index)
		{
			// Matches by name only, so a number finds no folder and throws, unlike Outlook's
			// Folders.Item, which also takes a 1-based index.
			foreach (MAPIFolder f in list) if (f.Name.Equals(Index)) return f;
			throw new COMException("The operation failed.  An object could not be found.");
		}

		/// <summary>
		/// The Type argument is ignored, so every new folder here is alike; in Outlook it sets the
		/// kind of item the new folder holds.
		/// </summary>
		public MAPIFolder Add(string Name, object Type)
		{
			MAPIFolder f = Attach(new MAPIFolder(Name, parent.store));
			f.Flush();
			return f;
		}

		internal MAPIFolder Attach(MAPIFolder f)
		{
			f.owner = this;
			list.Add(f);
			return f;
		}
	}

	public class MAPIFolder
	{
		private string name;
		internal MAPIFolder store;
		internal Folders owner;
		internal NameSpace ns;		//store's top folder only
		internal string file, id;	//store's top folder only

		public Items Items { get; private set; }
		public Folders Folders { get; private set; }

		internal MAPIFolder(string name, MAPIFolder store)
		{
			this.name = name;
			this.store = store ?? this;
			Items = new Items(this);
			Folders = new Folders(this);
		}

		public string Name { get { return name; } set { name = value; Flush(); } }
		public string StoreID { get { return store.id; } }

		/// <summary>
		/// Removes the folder and its contents outright, whereas Outlook's Delete moves a folder to
		/// Deleted Items.
		/// </summary>
		public void Delete()
		{
			owner.list.Remove(this);
			Flush();
		}

		internal ContactItem Find(string entryID)
		{
			ContactItem found = Items.list.FirstOrDefault(c => c.EntryID == entryID);
			foreach (MAPIFolder f in Folders.list) if (found == null) found = f.Find(entryID);
			return found;
		}

		/// <summary>
		/// writes the whole store to its .pst file
		/// </summary>
		internal void Flush()
		{
			if (store.file != null) new XElement("pst", new XAttribute("id", store.id), store.Write()).Save(store.file);
		}

		private XElement Write()
		{
			return new XElement("folder", new XAttribute("name", name), Folders.list.Select(f => f.Write()), Items.list.Select(c => c.Write()));
		}

		internal static MAPIFolder Read(XElement x, MAPIFolder store)
		{
			MAPIFolder f = new MAPIFolder((string)x.Attribute("name"), store);
			foreach (XElement sub in x.Elements("folder")) f.Folders.Attach(Read(sub, f.store));
			foreach (XElement item in x.Elements("item")) f.Items.list.Add(new ContactItem(f, item));
			return f;
		}
	}

	public class Items
	{
		internal List<ContactItem> list = new List<ContactItem>();
		private MAPIFolder folder;
		private int next;

		public event ItemsEvents_ItemAddEventHandler ItemAdd;
		public event ItemsEvents_ItemChangeEventHandler ItemChange;

		internal Items(MAPIFolder folder) { this.folder = folder; }

		public int Count { get { return list.Count; } }
		public object GetFirst() { next = 0; return GetNext(); }
		public object GetNext() { return next < list.Count ? list[next++] : null; }

		/// <summary>
		/// a new, unsaved contact of this folder
		/// </summary>
		public object Add(object Type) { return new ContactItem(folder, null); }

		internal void Post(ContactItem item, bool added)
		{
			folder.store.ns.loop.Post(delegate
			{
				if (!list.Contains(item)) return;	// deleted or moved away before the loop ran: no event for this folder
				if (added) { if (ItemAdd != null) ItemAdd(item); }
				else if (ItemChange != null) ItemChange(item);
			}, null);
		}
	}

	public class ContactItem
	{
		private Dictionary<string, string> fields = new Dictionary<string, string>();
		private MAPIFolder folder;

		public string EntryID { get; private set; }
		public UserProperties UserProperties { get; private set; }

		internal ContactItem(MAPIFolder folder, XElement saved)
		{
			this.folder = folder;
			UserProperties = new UserProperties();
			MessageClass = "IPM.Contact";
			if (saved == null) return;
			EntryID = (string)saved.Attribute("id");
			foreach (XElement f in saved.Elements("f")) fields[(string)f.Attribute("n")] = f.Value;
			foreach (XElement u in saved.Elements("u")) UserProperties.Add((string)u.Attribute("n"), (OlUserPropertyType)(int)u.Attribute("t"), false, null).Value = u.Value;
		}

		internal XElement Write()
		{
			return new XElement("item", new XAttribute("id", EntryID),
				fields.Select(f => new XElement("f", new XAttribute("n", f.Key), f.Value)),
				UserProperties.list.Select(u => new XElement("u", new XAttribute("n", u.Name), new XAttribute("t", (int)u.Type), Convert.ToString(u.Value, CultureInfo.InvariantCulture))));
		}

		/// <summary>
		/// a new item gets its EntryID and joins its folder (ItemAdd); one already there raises ItemChange
		/// </summary>
		public void Save()
		{
			bool added = EntryID == null;
			if (added)
			{
				EntryID = Guid.NewGuid().ToString("N").ToUpper();
				Set(DateTime.Now.ToString("o"), "CreationTime");
				folder.Items.list.Add(this);
			}
			Set(DateTime.Now.ToString("o"), "LastModificationTime");
			folder.Flush();
			folder.Items.Post(this, added);
		}

		/// <summary>
		/// The item is dropped from its folder at once, while Outlook's ContactItem.Delete moves it
		/// to Deleted Items.
		/// </summary>
		public void Delete()
		{
			folder.Items.list.Remove(this);
			folder.Flush();
		}

		/// <summary>
		/// Returns this same object with its EntryID kept and posts no ItemAdd to the destination;
		/// Outlook's Move gives the item as it now is in the destination, whose EntryID can differ
		/// when the stores differ, and the destination folder raises ItemAdd.
		/// </summary>
		public object Move(MAPIFolder DestFldr)
		{
			Delete();
			folder = DestFldr;
			folder.Items.list.Add(this);
			folder.Flush();
			return this;
		}

		private string Get([CallerMemberName] string name = null)
		{
			string value;
			fields.TryGetValue(name, out value);
			return value;
		}

		private void Set(string value, [CallerMemberName] string name = null) { fields[name] = value; }

		//a date Outlook shows as None is 1/1/4501
		private DateTime Date(string value) { return value == null ? new DateTime(4501, 1, 1) : DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
		private int Number(string value) { return value == null ? 0 : Convert.ToInt32(value); }

		public DateTime Anniversary { get { return Date(Get()); } set { Set(value.ToString("o")); } }
		public DateTime Birthday { get { return Date(Get()); } set { Set(value.ToString("o")); } }
		public DateTime CreationTime { get { return Date(Get()); } }
		public DateTime LastModificationTime { get { return Date(Get()); } }
		public bool Journal { get { return Get() == "True"; } set { Set(value.ToString()); } }
		public bool UnRead { get { return Get() == "True"; } set { Set(value.ToString()); } }
		public bool NoAging { get { return Get() == "True"; } set { Set(value.ToString()); } }
		public OlGender Gender { get { return (OlGender)Number(Get()); } set { Set(((int)value).ToString()); } }
		public OlSensitivity Sensitivity { get { return (OlSensitivity)Number(Get()); } set { Set(((int)value).ToString()); } }
		public OlImportance Importance { get { return (OlImportance)Number(Get()); } set { Set(((int)value).ToString()); } }
		public OlMailingAddress SelectedMailingAddress { get { return (OlMailingAddress)Number(Get()); } set { Set(((int)value).ToString()); } }
		public string Account { get { return Get(); } set { Set(value); } }
		public string AssistantName { get { return Get(); } set { Set(value); } }
		public string AssistantTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string BillingInformation { get { return Get(); } set { Set(value); } }
		public string Body { get { return Get(); } set { Set(value); } }
		public string Business2TelephoneNumber { get { return Get(); } set { Set(value); } }
		public string BusinessAddress { get { return Get(); } set { Set(value); } }
		public string BusinessAddressCity { get { return Get(); } set { Set(value); } }
		public string BusinessAddressCountry { get { return Get(); } set { Set(value); } }
		public string BusinessAddressPostOfficeBox { get { return Get(); } set { Set(value); } }
		public string BusinessAddressPostalCode { get { return Get(); } set { Set(value); } }
		public string BusinessAddressState { get { return Get(); } set { Set(value); } }
		public string BusinessAddressStreet { get { return Get(); } set { Set(value); } }
		public string BusinessFaxNumber { get { return Get(); } set { Set(value); } }
		public string BusinessHomePage { get { return Get(); } set { Set(value); } }
		public string BusinessTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string CallbackTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string CarTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string Categories { get { return Get(); } set { Set(value); } }
		public string Children { get { return Get(); } set { Set(value); } }
		public string Companies { get { return Get(); } set { Set(value); } }
		public string CompanyMainTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string CompanyName { get { return Get(); } set { Set(value); } }
		public string ComputerNetworkName { get { return Get(); } set { Set(value); } }
		public string CustomerID { get { return Get(); } set { Set(value); } }
		public string Department { get { return Get(); } set { Set(value); } }
		public string Email1Address { get { return Get(); } set { Set(value); } }
		public string Email1AddressType { get { return Get(); } set { Set(value); } }
		public string Email2Address { get { return Get(); } set { Set(value); } }
		public string Email2AddressType { get { return Get(); } set { Set(value); } }
		public string Email3Address { get { return Get(); } set { Set(value); } }
		public string Email3AddressType { get { return Get(); } set { Set(value); } }
		public string FTPSite { get { return Get(); } set { Set(value); } }
		public string FirstName { get { return Get(); } set { Set(value); } }
		public string FullName { get { return Get(); } set { Set(value); } }
		public string GovernmentIDNumber { get { return Get(); } set { Set(value); } }
		public string Hobby { get { return Get(); } set { Set(value); } }
		public string Home2TelephoneNumber { get { return Get(); } set { Set(value); } }
		public string HomeAddress { get { return Get(); } set { Set(value); } }
		public string HomeAddressCity { get { return Get(); } set { Set(value); } }
		public string HomeAddressCountry { get { return Get(); } set { Set(value); } }
		public string HomeAddressPostOfficeBox { get { return Get(); } set { Set(value); } }
		public string HomeAddressPostalCode { get { return Get(); } set { Set(value); } }
		public string HomeAddressState { get { return Get(); } set { Set(value); } }
		public string HomeAddressStreet { get { return Get(); } set { Set(value); } }
		public string HomeFaxNumber { get { return Get(); } set { Set(value); } }
		public string HomeTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string ISDNNumber { get { return Get(); } set { Set(value); } }
		public string Initials { get { return Get(); } set { Set(value); } }
		public string InternetFreeBusyAddress { get { return Get(); } set { Set(value); } }
		public string JobTitle { get { return Get(); } set { Set(value); } }
		public string Language { get { return Get(); } set { Set(value); } }
		public string LastName { get { return Get(); } set { Set(value); } }
		public string MailingAddress { get { return Get(); } set { Set(value); } }
		public string MailingAddressCity { get { return Get(); } set { Set(value); } }
		public string MailingAddressCountry { get { return Get(); } set { Set(value); } }
		public string MailingAddressPostOfficeBox { get { return Get(); } set { Set(value); } }
		public string MailingAddressPostalCode { get { return Get(); } set { Set(value); } }
		public string MailingAddressState { get { return Get(); } set { Set(value); } }
		public string MailingAddressStreet { get { return Get(); } set { Set(value); } }
		public string ManagerName { get { return Get(); } set { Set(value); } }
		public string MessageClass { get { return Get(); } set { Set(value); } }
		public string MiddleName { get { return Get(); } set { Set(value); } }
		public string Mileage { get { return Get(); } set { Set(value); } }
		public string MobileTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string NetMeetingAlias { get { return Get(); } set { Set(value); } }
		public string NetMeetingServer { get { return Get(); } set { Set(value); } }
		public string NickName { get { return Get(); } set { Set(value); } }
		public string OfficeLocation { get { return Get(); } set { Set(value); } }
		public string OrganizationalIDNumber { get { return Get(); } set { Set(value); } }
		public string OtherAddress { get { return Get(); } set { Set(value); } }
		public string OtherAddressCity { get { return Get(); } set { Set(value); } }
		public string OtherAddressCountry { get { return Get(); } set { Set(value); } }
		public string OtherAddressPostOfficeBox { get { return Get(); } set { Set(value); } }
		public string OtherAddressPostalCode { get { return Get(); } set { Set(value); } }
		public string OtherAddressState { get { return Get(); } set { Set(value); } }
		public string OtherAddressStreet { get { return Get(); } set { Set(value); } }
		public string OtherFaxNumber { get { return Get(); } set { Set(value); } }
		public string OtherTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string PagerNumber { get { return Get(); } set { Set(value); } }
		public string PersonalHomePage { get { return Get(); } set { Set(value); } }
		public string PrimaryTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string Profession { get { return Get(); } set { Set(value); } }
		public string RadioTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string ReferredBy { get { return Get(); } set { Set(value); } }
		public string Spouse { get { return Get(); } set { Set(value); } }
		public string Subject { get { return Get(); } set { Set(value); } }
		public string Suffix { get { return Get(); } set { Set(value); } }
		public string TTYTDDTelephoneNumber { get { return Get(); } set { Set(value); } }
		public string TelexNumber { get { return Get(); } set { Set(value); } }
		public string User1 { get { return Get(); } set { Set(value); } }
		public string User2 { get { return Get(); } set { Set(value); } }
		public string User3 { get { return Get(); } set { Set(value); } }
		public string User4 { get { return Get(); } set { Set(value); } }
		public string UserCertificate { get { return Get(); } set { Set(value); } }
		public string WebPage { get { return Get(); } set { Set(value); } }
		public string YomiCompanyName { get { return Get(); } set { Set(value); } }
		public string YomiFirstName { get { return Get(); } set { Set(value); } }
		public string YomiLastName { get { return Get(); } set { Set(value); } }
	}

	public class UserProperties
	{
		internal List<UserProperty> list = new List<UserProperty>();

		/// <summary>
		/// the property with that name, or null when the item has none
		/// </summary>
		public UserProperty Item(object Index) { return list.FirstOrDefault(p => p.Name.Equals(Index)); }

		/// <summary>
		/// AddToFolderFields and DisplayFormat are ignored here; in Outlook, AddToFolderFields true
		/// also adds the property to the folder's fields.
		/// </summary>
		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
		{
			UserProperty p = new UserProperty(this, Name, Type);
			list.Add(p);
			return p;
		}
	}

	public class UserProperty
	{
		private UserProperties owner;
		private object value;
		public string Name { get; private set; }
		public OlUserPropertyType Type { get; private set; }

		internal UserProperty(UserProperties owner, string name, OlUserPropertyType type)
		{
			this.owner = owner;
			Name = name;
			Type = type;
			Value = null;
		}

		/// <summary>
		/// takes on the property's type: olYesNo a bool, olNumber a number, olText a string
		/// </summary>
		public object Value
		{
			get { return value; }
			set
			{
				if (Type == OlUserPropertyType.olYesNo) this.value = Convert.ToBoolean(value);
				else if (Type == OlUserPropertyType.olNumber) this.value = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				else this.value = Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}

		public void Delete() { owner.list.Remove(this); }
	}
}
