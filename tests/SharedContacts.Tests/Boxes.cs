using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TorteVel.Tests
{
	/// <summary>
	/// Answers each message box that comes up while it runs, as the user would: with the given answer where the box has
	/// that button, else OK. Keeps the texts of the boxes it answered.
	/// </summary>
	class Boxes : IDisposable
	{
		public List<string> Seen = new List<string>();
		public string Answer;
		/// <summary>
		/// A Windows Forms timer ticks on the UI thread whenever a message loop runs, and a showing
		/// message box's modal loop is one.
		/// </summary>
		private Timer timer = new Timer { Interval = 200 };

		public Boxes(string answer = "OK")
		{
			Answer = answer;
			timer.Tick += Tick;
			timer.Start();
		}

		private void Tick(object sender, EventArgs e)
		{
			// Copied first, since clicking closes the box and changes OpenForms while it is being
			// walked.
			foreach (Form box in new ArrayList(Application.OpenForms))
			{
				if (box.GetType().Name != "MessageBoxForm") continue;
				Button ok = null, answer = null;
				foreach (Control c in box.Controls)
					if (c is Button && c.Text.Replace("&", "") == Answer) answer = (Button)c;
					else if (c is Button && c.Text.Replace("&", "") == "OK") ok = (Button)c;
				Seen.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
				(answer ?? ok).PerformClick();
			}
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}
}
