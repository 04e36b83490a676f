// Stand-in for the menus of Android.Views (Mono.Android): IMenu, IMenuItem, IContextMenu, MenuInflater from Resources/menu, and the menu objects a runner presses.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Java.Lang;

namespace Android.Views
{
	public interface IMenu : IJavaObject
	{
		IMenuItem Add(int groupId, int itemId, int order, ICharSequence title);

		IMenuItem FindItem(int id);

		IMenuItem GetItem(int index);

		int Size();

		void RemoveItem(int id);

		bool PerformIdentifierAction(int id, MenuPerformFlags flags);
	}

	public interface IContextMenu : IMenu
	{
	}

	public interface IContextMenuContextMenuInfo : IJavaObject
	{
	}

	public interface IMenuItemOnActionExpandListener : IJavaObject
	{
		bool OnMenuItemActionCollapse(IMenuItem item);

		bool OnMenuItemActionExpand(IMenuItem item);
	}

	public interface IMenuItem : IJavaObject
	{
		int ItemId { get; }

		int GroupId { get; }

		int Order { get; }

		ICharSequence TitleFormatted { get; }

		IMenuItem SetTitle(ICharSequence title);

		bool IsVisible { get; }

		IMenuItem SetVisible(bool visible);

		bool IsEnabled { get; }

		IMenuItem SetEnabled(bool enabled);

		bool IsChecked { get; }

		IMenuItem SetChecked(bool @checked);

		Drawable Icon { get; }

		IMenuItem SetIcon(int iconRes);

		View ActionView { get; }

		IMenuItem SetActionView(View view);

		void SetShowAsAction(ShowAsAction actionEnum);

		bool ExpandActionView();

		bool CollapseActionView();

		IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);
	}

	public static class IMenuExtensions
	{
		public static IMenuItem Add(this IMenu menu, int groupId, int itemId, int order, string title)
		{
			return menu.Add(groupId, itemId, order, title == null ? null : new Java.Lang.String(title));
		}
	}

	public static class IMenuItemExtensions
	{
		public static IMenuItem SetTitle(this IMenuItem menuItem, string title)
		{
			return menuItem.SetTitle(title == null ? null : new Java.Lang.String(title));
		}
	}

	// A menu as the framework builds it: items in order, kept for a runner that lists and presses them.
	public class MenuBuilder : Java.Lang.Object, IMenu
	{
		readonly List<MenuItemImpl> items = new List<MenuItemImpl>();

		public MenuBuilder(Context context)
		{
			Context = context;
		}

		public Context Context { get; }

		// Called when an item is pressed and its own listener did not take it (the activity's OnOptionsItemSelected, say).
		public Func<IMenuItem, bool> ItemSelected { get; set; }

		public IReadOnlyList<IMenuItem> Items
		{
			get { return items.OrderBy(i => i.Order).ToArray(); }
		}

		// Told when items are added or removed (a view that shows the menu rebuilds itself).
		internal Action Changed;

		public IMenuItem Add(int groupId, int itemId, int order, ICharSequence title)
		{
			var item = new MenuItemImpl(this, groupId, itemId, order, title);
			items.Add(item);
			Changed?.Invoke();
			return item;
		}

		public IMenuItem FindItem(int id)
		{
			return items.FirstOrDefault(i => i.ItemId == id);
		}

		public IMenuItem GetItem(int index)
		{
			return Items[index];
		}

		public int Size()
		{
			return items.Count;
		}

		public void RemoveItem(int id)
		{
			// Every item with this id is removed, whereas Android's MenuBuilder removes only the
			// first one it finds, so duplicate ids behave differently.
			items.RemoveAll(i => i.ItemId == id);
			Changed?.Invoke();
		}

		// Presses the item with this id, as a tap on it would.
		public bool PerformIdentifierAction(int id, MenuPerformFlags flags)
		{
			// The flags argument is ignored, so the menu stays shown; on Android the item's menu
			// closes unless FLAG_PERFORM_NO_CLOSE is passed.
			var item = FindItem(id) as MenuItemImpl;
			return item != null && item.Invoke();
		}

		internal bool Dispatch(IMenuItem item)
		{
			return ItemSelected != null && ItemSelected(item);
		}
	}

	// A context menu, filled by the views' listeners when a long press opens it.
	public class ContextMenuBuilder : MenuBuilder, IContextMenu
	{
		public ContextMenuBuilder(Context context) : base(context)
		{
		}

		// The context menu on screen, or null.
		public static ContextMenuBuilder Shown { get; internal set; }

		// Picks an item: the menu closes and the activity hears of it.
		public bool Pick(IMenuItem item)
		{
			Shown = null;
			return ((MenuItemImpl)item).Invoke();
		}
	}

	public class MenuItemImpl : Java.Lang.Object, IMenuItem
	{
		readonly MenuBuilder menu;
		ICharSequence title;
		bool visible = true;
		bool enabled = true;
		bool @checked;
		Drawable icon;
		View actionView;
		bool actionViewExpanded;
		IMenuItemOnActionExpandListener expandListener;

		internal MenuItemImpl(MenuBuilder menu, int groupId, int itemId, int order, ICharSequence title)
		{
			this.menu = menu;
			GroupId = groupId;
			ItemId = itemId;
			Order = order;
			this.title = title;
		}

		public int ItemId { get; }

		public int GroupId { get; }

		public int Order { get; }

		public ShowAsAction ShowAsAction { get; private set; }

		public ICharSequence TitleFormatted
		{
			get { return title; }
		}

		public IMenuItem SetTitle(ICharSequence title)
		{
			this.title = title;
			return this;
		}

		public bool IsVisible
		{
			get { return visible; }
		}

		public IMenuItem SetVisible(bool visible)
		{
			this.visible = visible;
			return this;
		}

		public bool IsEnabled
		{
			get { return enabled; }
		}

		public IMenuItem SetEnabled(bool enabled)
		{
			this.enabled = enabled;
			return this;
		}

		public bool IsChecked
		{
			get { return @checked; }
		}

		public IMenuItem SetChecked(bool @checked)
		{
			this.@checked = @checked;
			return this;
		}

		public Drawable Icon
		{
			get { return icon; }
		}

		public IMenuItem SetIcon(int iconRes)
		{
			icon = iconRes == 0 ? null : menu.Context.Resources.GetDrawable(iconRes);
			return this;
		}

		public View ActionView
		{
			get { return actionView; }
		}

		public IMenuItem SetActionView(View view)
		{
			actionView = view;
			return this;
		}

		public void SetShowAsAction(ShowAsAction actionEnum)
		{
			// Any combination is stored without a check, whereas Android's MenuItemImpl throws
			// IllegalArgumentException when the value combines more than one of never, ifRoom and
			// always.
			ShowAsAction = actionEnum;
		}

		public bool ExpandActionView()
		{
			// Only a missing view or an already expanded one stops this here. Android also returns
			// false unless showAsAction includes collapseActionView, so an item inflated without
			// that flag can expand here but not on a device.
			if (actionView == null || actionViewExpanded)
				return false;
			if (expandListener != null && !expandListener.OnMenuItemActionExpand(this))
				return false;
			actionViewExpanded = true;
			(actionView as ICollapsibleActionView)?.OnActionViewExpanded();
			Android.Support.V7.App.ActionBar.ShowActionView(menu.Context, this, true);
			return true;
		}

		public bool CollapseActionView()
		{
			if (actionView == null || !actionViewExpanded)
				return false;
			if (expandListener != null && !expandListener.OnMenuItemActionCollapse(this))
				return false;
			actionViewExpanded = false;
			(actionView as ICollapsibleActionView)?.OnActionViewCollapsed();
			Android.Support.V7.App.ActionBar.ShowActionView(menu.Context, this, false);
			return true;
		}

		public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener)
		{
			expandListener = listener;
			return this;
		}

		// A tap on the item: the menu's owner hears of it, and a collapsible action view expands.
		public bool Invoke()
		{
			if (!enabled || !visible)
				return false;
			bool handled = menu.Dispatch(this);
			if (actionView != null && (ShowAsAction & ShowAsAction.CollapseActionView) != 0)
				handled |= ExpandActionView();
			return handled;
		}

		public override string ToString()
		{
			return title == null ? "" : title.ToString();
		}
	}

	public interface ICollapsibleActionView : IJavaObject
	{
		void OnActionViewCollapsed();

		void OnActionViewExpanded();
	}

	public class MenuInflater : Java.Lang.Object
	{
		readonly Context context;

		public MenuInflater(Context context)
		{
			this.context = context;
		}

		// Adds the items of the menu resource to the menu.
		public virtual void Inflate(int menuRes, IMenu menu)
		{
			// Only direct item elements are read. Group elements and the items inside them are
			// skipped, and an item holding a nested menu gets no submenu, whereas Android's
			// MenuInflater reads both.
			foreach (var element in XmlResources.Load(context, menuRes, "menu").Root.Elements())
				if (element.Name.LocalName == "item")
					AddItem(AttributeValues.Of(XmlResources.AttributesOf(element, "menu")), menu);
		}

		void AddItem(Dictionary<string, string> values, IMenu menu)
		{
			string value;
			int id = values.TryGetValue("id", out value) ? AttributeValues.ResolveId(context, value) : 0;
			if (id == View.NoId)
				id = 0;
			int order = values.TryGetValue("orderInCategory", out value) ? AttributeValues.ParseInt(value, 0) : 0;
			string title = values.TryGetValue("title", out value) ? AttributeValues.ResolveString(context, value) : null;
			var item = menu.Add(0, id, order, title == null ? null : new Java.Lang.String(title));
			if (values.TryGetValue("icon", out value))
			{
				int icon = AttributeValues.ResolveReference(context, value, "drawable");
				if (icon != 0)
					item.SetIcon(icon);
			}
			if (values.TryGetValue("visible", out value))
				item.SetVisible(AttributeValues.ParseBoolean(value, true));
			if (values.TryGetValue("enabled", out value))
				item.SetEnabled(AttributeValues.ParseBoolean(value, true));
			if (values.TryGetValue("checked", out value))
				item.SetChecked(AttributeValues.ParseBoolean(value, false));
			if (values.TryGetValue("showAsAction", out value))
				item.SetShowAsAction(ParseShowAsAction(value));
			if (values.TryGetValue("actionViewClass", out value))
				item.SetActionView(CreateActionView(value));
		}

		View CreateActionView(string className)
		{
			string managed = LayoutInflater.JavaToManagedName(className);
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				var type = assembly.GetType(managed, false) ?? assembly.GetType(className, false);
				if (type == null || !typeof(View).IsAssignableFrom(type))
					continue;
				var constructor = type.GetConstructor(new[] { typeof(Context) });
				if (constructor != null)
					return (View)constructor.Invoke(new object[] { context });
			}
			throw new InflateException("Cannot instantiate the action view class " + className);
		}

		static ShowAsAction ParseShowAsAction(string value)
		{
			ShowAsAction result = ShowAsAction.Never;
			foreach (var part in value.Split('|'))
			{
				switch (part.Trim())
				{
					case "ifRoom": result |= ShowAsAction.IfRoom; break;
					case "always": result |= ShowAsAction.Always; break;
					case "withText": result |= ShowAsAction.WithText; break;
					case "collapseActionView": result |= ShowAsAction.CollapseActionView; break;
				}
			}
			return result;
		}
	}
}
