// Stand-in for Extensibility, the interface through which Outlook starts an add-in. It is not served here; the
// example host calls it as Outlook does.
using System;

namespace Extensibility
{
	/// <summary>
	/// Holds only the startup value; the library's enum has more modes.
	/// </summary>
	public enum ext_ConnectMode { ext_cm_Startup = 1 }
	public enum ext_DisconnectMode { ext_dm_HostShutdown = 0 }

	public interface IDTExtensibility2
	{
		void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
		void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
	}
}
