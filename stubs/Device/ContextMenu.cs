// Stand-in for the phone's context menus: the items a long press shows, and the user's pick of one.
using System.Collections.Generic;
using Android.Runtime;

namespace DeviceRunner
{
	public sealed partial class Device
	{
		/// <summary>Picks an item of the open context menu by its title or id name.</summary>
		void PickContextMenuItem(string idOrTitle)
		{
			var menu = Platform.ContextMenu as Android.Views.ContextMenuBuilder;
			if (menu == null)
				throw new CommandException("no context menu is open (a long press opens one: longtap ID)");
			var item = FindMenuItem(menu, idOrTitle) ?? throw new CommandException("the context menu has no item '" + idOrTitle + "'");
			if (!item.IsEnabled)
				throw new CommandException("context menu item '" + idOrTitle + "' is disabled");
			menu.Pick(item);
		}

		/// <summary>The open context menu's line of the screen: its items' titles, or nothing.</summary>
		internal string ContextMenuText()
		{
			var menu = Platform.ContextMenu as Android.Views.ContextMenuBuilder;
			if (menu == null)
				return "";
			var items = new List<string>();
			foreach (var item in menu.Items)
				if (item.IsVisible)
					items.Add(ScreenText.Quote(item.TitleFormatted?.ToString() ?? "") + (item.IsEnabled ? "" : " disabled"));
			return "Context menu: " + string.Join(", ", items) + "\n";
		}
	}
}
