// Stand-in for the phone's display: what the app shows, written out as text (the top activity, its views, lists, dialogs, toasts, menu, notifications).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;

namespace DeviceRunner
{
	/// <summary>
	/// Writes a screen as text. Each shown view is one line, indented under the views above it, in tree order:
	/// its id name ("-" when it has none), its type, then its state: "text", hint="…", error="…", [x]/[ ] when checkable,
	/// "disabled", "selected". Framework layouts (and views with no id) that show nothing of their own and take no touch are
	/// left out (their children are not).
	/// List and recycler items are numbered by adapter position (#0, #1, …) with their item views under them.
	/// </summary>
	internal static class ScreenText
	{
		public static string IdName(int id)
		{
			if (id == View.NoId || id == 0)
				return null;
			string type, name;
			if (!ResourceReader.TryGetName(id, out type, out name) || type != "id")
				return null;
			return ResourceReader.IsFrameworkId(id) ? "android:" + name : name;
		}

		internal static string Quote(string text)
		{
			return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n") + "\"";
		}

		/// <summary>
		/// Unlike Android's View.isShown, which also needs every ancestor to be visible, this
		/// checks only the view's own Visibility. WriteTree gets the same effect because it stops
		/// descending at the first hidden view. WriteDialogTree does too.
		/// </summary>
		static bool IsShown(View view)
		{
			return view.Visibility == ViewStates.Visible;
		}

		/// <summary>The view's state as the user sees it; empty when it shows nothing of its own.</summary>
		static string State(View view)
		{
			var parts = new List<string>();
			var toolbar = view as Toolbar;
			if (toolbar != null)
			{
				if (!string.IsNullOrEmpty(toolbar.Title))
					parts.Add(Quote(toolbar.Title));
				if (!string.IsNullOrEmpty(toolbar.Subtitle))
					parts.Add("subtitle=" + Quote(toolbar.Subtitle));
			}
			var layout = view as TextInputLayout;
			if (layout != null)
			{
				if (!string.IsNullOrEmpty(layout.Hint))
					parts.Add("hint=" + Quote(layout.Hint));
				if (!string.IsNullOrEmpty(layout.Error))
					parts.Add("error=" + Quote(layout.Error));
			}
			var text = view as TextView;
			if (text != null)
			{
				var value = text.Text ?? "";
				if (value.Length > 0 || view is EditText)
					parts.Add(Quote(value));
				if (!string.IsNullOrEmpty(text.Hint) && (value.Length == 0 || view is EditText))
					parts.Add("hint=" + Quote(text.Hint));
				if (!string.IsNullOrEmpty(text.Error))
					parts.Add("error=" + Quote(text.Error));
			}
			var web = view as Android.Webkit.WebView;
			if (web != null && web.Url != null)
				parts.Add("url=" + Quote(web.Url));
			var checkable = view as ICheckable;
			if (checkable != null)
				parts.Add(checkable.Checked ? "[x]" : "[ ]");
			var spinner = view as Spinner;
			if (spinner != null)
				parts.Add("selected=#" + spinner.SelectedItemPosition.ToString(CultureInfo.InvariantCulture));
			if (!view.Enabled && (text != null || view.Clickable || IdName(view.Id) != null))
				parts.Add("disabled");
			if (view.Selected)
				parts.Add("selected");
			return string.Join(" ", parts);
		}

		static bool IsList(View view)
		{
			return view is RecyclerView || view is AdapterView;
		}

		public static void WriteTree(StringBuilder output, View view, int depth, string prefix = null)
		{
			if (view == null || !IsShown(view) || Platform.IsOffScreen(view))
				return;
			var id = IdName(view.Id);
			var state = State(view);
			var group = view as ViewGroup;
			// Plain framework layouts are left out even with an id; the app's own views, lists and anything with state or a click are shown.
			bool frameworkLayout = group != null && view.GetType().Namespace != null && view.GetType().Namespace.StartsWith("Android.", StringComparison.Ordinal);
			bool print = prefix != null || (id != null && !frameworkLayout) || state.Length > 0 || IsList(view) || view.Clickable;
			int childDepth = depth;
			if (print)
			{
				output.Append(' ', 2 * depth);
				if (prefix != null)
					output.Append(prefix).Append(' ');
				output.Append(id ?? "-").Append(' ').Append(view.GetType().Name);
				if (IsList(view))
					output.Append(" (").Append(ItemCount(view).ToString(CultureInfo.InvariantCulture)).Append(" items)");
				if (state.Length > 0)
					output.Append(' ').Append(state);
				output.Append('\n');
				childDepth = depth + 1;
			}
			if (group == null)
				return;
			var recycler = view as RecyclerView;
			for (int i = 0; i < group.ChildCount; i++)
			{
				var child = group.GetChildAt(i);
				string itemPrefix = null;
				if (recycler != null)
					itemPrefix = "#" + recycler.GetChildAdapterPosition(child).ToString(CultureInfo.InvariantCulture);
				else if (view is AdapterView)
					itemPrefix = "#" + (view is Spinner ? ((Spinner)view).SelectedItemPosition : i).ToString(CultureInfo.InvariantCulture);
				WriteTree(output, child, childDepth, itemPrefix);
			}
		}

		public static int ItemCount(View view)
		{
			var recycler = view as RecyclerView;
			if (recycler != null)
				return recycler.GetAdapter() == null ? 0 : recycler.GetAdapter().ItemCount;
			var adapterView = view as AdapterView;
			try
			{
				return adapterView == null ? 0 : adapterView.Count;
			}
			catch (NullReferenceException)
			{
				// An adapter the app has not filled yet (a phone would not lay such a list out until it is).
				return 0;
			}
		}

		static string ButtonRole(View view)
		{
			var tag = view.Tag as Java.Lang.Integer;
			if (!(view is Button) || tag == null || view.Id != View.NoId)
				return null;
			switch (tag.IntValue())
			{
				case (int)DialogButtonType.Positive: return "[positive]";
				case (int)DialogButtonType.Negative: return "[negative]";
				case (int)DialogButtonType.Neutral: return "[neutral]";
			}
			return null;
		}

		static void WriteDialogTree(StringBuilder output, View view, int depth)
		{
			if (view == null || !IsShown(view))
				return;
			var role = ButtonRole(view);
			if (role != null)
			{
				output.Append(' ', 2 * depth).Append(role).Append(" Button ").Append(State(view)).Append('\n');
				return;
			}
			var group = view as ViewGroup;
			if (group == null || IsList(view) || IdName(view.Id) != null || State(view).Length > 0)
			{
				WriteTree(output, view, depth);
				return;
			}
			for (int i = 0; i < group.ChildCount; i++)
				WriteDialogTree(output, group.GetChildAt(i), depth);
		}

		public static string Render(Device device)
		{
			var output = new StringBuilder();
			var activity = Platform.TopActivity;
			if (activity == null)
				output.Append("Screen: (no activity: the app shows nothing)\n");
			else if (Platform.InBackground)
				output.Append("Screen: (home screen: the app is in the background, ").Append(activity.GetType().Name).Append(" on top of it)\n");
			else
			{
				output.Append("Screen: ").Append(activity.GetType().Name);
				if (!string.IsNullOrEmpty(activity.Title))
					output.Append(' ').Append(Quote(activity.Title));
				output.Append('\n');
				var stack = Platform.Activities.Where(a => !a.IsFinishing).Select(a => a.GetType().Name).ToArray();
				if (stack.Length > 1)
					output.Append("Back stack: ").Append(string.Join(" > ", stack)).Append('\n');
				WriteTree(output, activity.Window.DecorView, 1);
				var mode = Android.Support.V7.View.StandaloneActionMode.Current;
				if (mode != null)
					output.Append("Action mode: ").Append(Quote(mode.Title ?? "")).Append('\n');
				var menu = mode?.Menu ?? Platform.GetOptionsMenu(activity);
				if (menu != null)
				{
					var items = new List<string>();
					for (int i = 0; i < menu.Size(); i++)
					{
						var item = menu.GetItem(i);
						if (!item.IsVisible)
							continue;
						var title = item.TitleFormatted == null ? "" : item.TitleFormatted.ToString();
						items.Add((IdName(item.ItemId) ?? "-") + " " + Quote(title) + (item.IsEnabled ? "" : " disabled") + (item.IsChecked ? " [x]" : ""));
					}
					if (items.Count > 0)
						output.Append("Menu: ").Append(string.Join(", ", items)).Append('\n');
				}
			}
			output.Append(device.ContextMenuText());
			foreach (var dialog in Platform.Dialogs)
			{
				output.Append("Dialog: ").Append(dialog.GetType().Name).Append('\n');
				WriteDialogTree(output, dialog.Window.DecorView, 1);
			}
			foreach (var toast in device.RecentToasts)
				output.Append("Toast: ").Append(Quote(toast)).Append('\n');
			foreach (var pair in Platform.Notifications.OrderBy(p => p.Key))
			{
				var notification = pair.Value;
				output.Append("Notification ").Append(pair.Key.ToString(CultureInfo.InvariantCulture)).Append(": ")
					.Append(Quote(notification.ContentTitle ?? "")).Append(' ').Append(Quote(notification.ContentText ?? ""));
				if (notification.Actions.Count > 0)
					output.Append(" actions: ").Append(string.Join(", ", notification.Actions.Select(a => Quote(a.Key))));
				output.Append('\n');
			}
			foreach (var intent in device.RecentExternalIntents)
				output.Append("Left the app: ").Append(Device.Describe(intent.Intent)).Append('\n');
			if (Device.PendingPick() != null)
				output.Append("Waiting for a pick: ").Append(Device.PendingPick()).Append('\n');
			return output.ToString();
		}
	}
}
