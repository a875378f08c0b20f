// Stand-in for Office's command bars (Microsoft.Office.Core), the menus of Outlook's explorer window, which can't run
// here. It keeps the bars and controls an add-in adds; a button's Execute() raises its Click, as a user's click does.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class CommandBars
	{
		private List<CommandBar> bars = new List<CommandBar> { new CommandBar("Menu Bar") };

		public CommandBar this[object Index] { get { return bars.Find(b => b.Name.Equals(Index)); } }
	}

	public class CommandBar
	{
		public string Name { get; private set; }
		public CommandBarControls Controls { get; private set; }

		internal CommandBar(string name)
		{
			Name = name;
			Controls = new CommandBarControls();
		}
	}

	public class CommandBarControls : IEnumerable
	{
		private List<CommandBarControl> list = new List<CommandBarControl>();

		public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
		{
			CommandBarControl control = MsoControlType.msoControlPopup.Equals(Type) ? (CommandBarControl)new CommandBarPopup() : new CommandBarButton();
			list.Add(control);
			return control;
		}

		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class CommandBarControl
	{
		public string Caption { get; set; }
	}

	public class CommandBarPopup : CommandBarControl
	{
		public CommandBarControls Controls { get; private set; }

		public CommandBarPopup() { Controls = new CommandBarControls(); }
	}

	public class CommandBarButton : CommandBarControl
	{
		public event _CommandBarButtonEvents_ClickEventHandler Click;

		public void Execute()
		{
			bool cancelDefault = false;
			if (Click != null) Click(this, ref cancelDefault);
		}
	}
}
