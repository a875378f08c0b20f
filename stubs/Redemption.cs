// Stand-in for Redemption's SafeContactItem, which reads an Outlook contact's protected properties without Outlook's
// security prompt. Redemption can't be had here: this one gives the wrapped ContactItem's values.
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
	public class SafeContactItem
	{
		public object Item { get; set; }

		private ContactItem Contact { get { return (ContactItem)Item; } }

		public string Body { get { return Contact.Body; } }
		public string Email1Address { get { return Contact.Email1Address; } }
		public string Email1AddressType { get { return Contact.Email1AddressType; } }
		public string Email2Address { get { return Contact.Email2Address; } }
		public string Email2AddressType { get { return Contact.Email2AddressType; } }
		public string Email3Address { get { return Contact.Email3Address; } }
		public string Email3AddressType { get { return Contact.Email3AddressType; } }
		public string NetMeetingAlias { get { return Contact.NetMeetingAlias; } }
		public string ReferredBy { get { return Contact.ReferredBy; } }
	}
}
