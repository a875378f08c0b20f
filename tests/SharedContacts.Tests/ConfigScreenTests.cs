/*
 * Drives ConfigScreen's OK handler by reflection, filling its private text boxes and invoking the
 * private click method, while one Boxes instance answers every message box. The three screens
 * share that Boxes, so Seen accumulates: the empty form's message is at index 0, the missing
 * folder's at 1. Folders sit under a random temporary root deleted in finally.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace TorteVel.Tests
{
	public class ConfigScreenTests
	{
		static object Field(ConfigScreen screen, string name)
		{
			return typeof(ConfigScreen).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
		}

		static void Click(ConfigScreen screen, string handler)
		{
			typeof(ConfigScreen).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(screen, new object[] { screen, System.EventArgs.Empty });
		}

		[Fact]
		public void FirstStartOkNeedsBothFoldersAndTrimsTheTrailingBackslash()
		{
			string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(root + "/pst");
			Directory.CreateDirectory(root + "/db\\");
			try
			{
				using (Boxes boxes = new Boxes())
				{
					ConfigScreen screen = new ConfigScreen();
					Click(screen, "fileOk_Click");
					// With both paths empty only the pst message comes, so the pst path is
					// expected to be checked first.
					Assert.Equal(new[] { "Please enter a path to store the .pst file" }, boxes.Seen);
					Assert.False(screen.IsValid());

					//a folder the user declines to create keeps the screen open with what was entered
					screen = new ConfigScreen();
					((TextBox)Field(screen, "pstpath")).Text = root + "/missing";
					boxes.Answer = "No";
					Click(screen, "fileOk_Click");
					Assert.Equal("Directory does not exist.  Create directory?", boxes.Seen[1]);
					Assert.False(screen.IsDisposed);
					Assert.Equal(root + "/missing", ((TextBox)Field(screen, "pstpath")).Text);

					screen = new ConfigScreen();
					((TextBox)Field(screen, "pstpath")).Text = root + "/pst";
					((TextBox)Field(screen, "dbpath")).Text = root + "/db\\";
					Click(screen, "fileOk_Click");
					Assert.True(screen.IsValid());
					Assert.Equal(root + "/pst", screen.pst);
					// The trailing backslash is expected trimmed from db, root/db\ becoming
					// root/db, while pst comes back as entered.
					Assert.Equal(root + "/db", screen.db);
					Assert.True(screen.fileChange);
				}
			}
			finally { Directory.Delete(root, true); }
		}
	}
}
