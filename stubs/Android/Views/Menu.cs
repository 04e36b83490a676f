// Stand-in for the menus of Android.Views (Mono.Android): IMenu, IMenuItem, ISubMenu, IContextMenu, MenuInflater from Resources/menu, and the menu objects a runner presses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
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

		ISubMenu AddSubMenu(int groupId, int itemId, int order, ICharSequence title);

		IMenuItem FindItem(int id);

		IMenuItem GetItem(int index);

		int Size();

		void RemoveItem(int id);

		void SetGroupVisible(int group, bool visible);

		void SetGroupEnabled(int group, bool enabled);

		bool PerformIdentifierAction(int id, MenuPerformFlags flags);
	}

	public interface ISubMenu : IMenu
	{
		IMenuItem Item { get; }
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

		IMenuItem SetTitleCondensed(ICharSequence title);

		bool IsVisible { get; }

		IMenuItem SetVisible(bool visible);

		bool IsEnabled { get; }

		IMenuItem SetEnabled(bool enabled);

		IMenuItem SetCheckable(bool checkable);

		bool IsChecked { get; }

		IMenuItem SetChecked(bool @checked);

		Drawable Icon { get; }

		IMenuItem SetIcon(int iconRes);

		View ActionView { get; }

		IMenuItem SetActionView(View view);

		IMenuItem SetActionView(int resId);

		void SetShowAsAction(ShowAsAction actionEnum);

		bool ExpandActionView();

		bool CollapseActionView();

		bool HasSubMenu { get; }

		ISubMenu SubMenu { get; }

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

		public static IMenuItem SetTitleCondensed(this IMenuItem menuItem, string title)
		{
			return menuItem.SetTitleCondensed(title == null ? null : new Java.Lang.String(title));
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

		internal MenuItemImpl AddInternal(int groupId, int itemId, int order, ICharSequence title)
		{
			var item = new MenuItemImpl(this, groupId, itemId, order, title);
			items.Add(item);
			Changed?.Invoke();
			return item;
		}

		public IMenuItem Add(int groupId, int itemId, int order, ICharSequence title)
		{
			return AddInternal(groupId, itemId, order, title);
		}

		public ISubMenu AddSubMenu(int groupId, int itemId, int order, ICharSequence title)
		{
			var item = AddInternal(groupId, itemId, order, title);
			var subMenu = new SubMenuBuilder(Context, item);
			subMenu.ItemSelected = i => ItemSelected != null && ItemSelected(i);
			item.SetSubMenu(subMenu);
			return subMenu;
		}

		public IMenuItem FindItem(int id)
		{
			foreach (var item in items)
			{
				if (item.ItemId == id)
					return item;
				if (item.HasSubMenu)
				{
					var found = item.SubMenu.FindItem(id);
					if (found != null)
						return found;
				}
			}
			return null;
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
			items.RemoveAll(i => i.ItemId == id);
			Changed?.Invoke();
		}

		public void SetGroupVisible(int group, bool visible)
		{
			foreach (var item in items.Where(i => i.GroupId == group))
				item.SetVisible(visible);
		}

		public void SetGroupEnabled(int group, bool enabled)
		{
			foreach (var item in items.Where(i => i.GroupId == group))
				item.SetEnabled(enabled);
		}

		// Presses the item with this id, as a tap on it would.
		public bool PerformIdentifierAction(int id, MenuPerformFlags flags)
		{
			var item = FindItem(id) as MenuItemImpl;
			return item != null && item.Invoke();
		}

		internal bool Dispatch(IMenuItem item)
		{
			return ItemSelected != null && ItemSelected(item);
		}
	}

	public class SubMenuBuilder : MenuBuilder, ISubMenu
	{
		readonly MenuItemImpl item;

		public SubMenuBuilder(Context context, MenuItemImpl item) : base(context)
		{
			this.item = item;
		}

		public IMenuItem Item
		{
			get { return item; }
		}
	}

	// A context menu opened by a long press; the last one opened is kept for a runner.
	public class ContextMenuBuilder : MenuBuilder, IContextMenu
	{
		public ContextMenuBuilder(Context context) : base(context)
		{
		}

		public static ContextMenuBuilder Current { get; private set; }

		public View View { get; private set; }

		internal void Show(View view)
		{
			View = view;
			var activity = ActivityOf(view.Context);
			if (activity != null)
				ItemSelected = item =>
				{
					Current = null;
					return activity.OnContextItemSelected(item);
				};
			Current = this;
		}

		public static void Dismiss()
		{
			Current = null;
		}

		static Android.App.Activity ActivityOf(Context context)
		{
			while (context != null)
			{
				var activity = context as Android.App.Activity;
				if (activity != null)
					return activity;
				var wrapper = context as ContextWrapper;
				if (wrapper == null)
					return null;
				context = wrapper.BaseContext;
			}
			return null;
		}
	}

	public class MenuItemImpl : Java.Lang.Object, IMenuItem
	{
		readonly MenuBuilder menu;
		ICharSequence title;
		ICharSequence titleCondensed;
		bool visible = true;
		bool enabled = true;
		bool checkable;
		bool @checked;
		Drawable icon;
		View actionView;
		bool actionViewExpanded;
		SubMenuBuilder subMenu;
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

		public IMenuItem SetTitleCondensed(ICharSequence title)
		{
			titleCondensed = title;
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

		public IMenuItem SetCheckable(bool checkable)
		{
			this.checkable = checkable;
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

		public IMenuItem SetActionView(int resId)
		{
			actionView = LayoutInflater.From(menu.Context).Inflate(resId, null, false);
			return this;
		}

		public void SetShowAsAction(ShowAsAction actionEnum)
		{
			ShowAsAction = actionEnum;
		}

		public bool ExpandActionView()
		{
			if (actionView == null || actionViewExpanded)
				return false;
			if (expandListener != null && !expandListener.OnMenuItemActionExpand(this))
				return false;
			actionViewExpanded = true;
			(actionView as ICollapsibleActionView)?.OnActionViewExpanded();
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
			return true;
		}

		public bool HasSubMenu
		{
			get { return subMenu != null; }
		}

		public ISubMenu SubMenu
		{
			get { return subMenu; }
		}

		internal void SetSubMenu(SubMenuBuilder subMenu)
		{
			this.subMenu = subMenu;
		}

		public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener)
		{
			expandListener = listener;
			return this;
		}

		// A tap on the item: the menu's owner hears of it; otherwise a collapsible action view expands.
		public bool Invoke()
		{
			if (!enabled || !visible)
				return false;
			if (menu.Dispatch(this))
				return true;
			if (actionView != null && (ShowAsAction & ShowAsAction.CollapseActionView) != 0)
				return ExpandActionView();
			return subMenu != null;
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

		// Adds the items of the menu resource to the menu, groups and sub-menus included.
		public virtual void Inflate(int menuRes, IMenu menu)
		{
			var document = XmlResources.Load(context, menuRes, "menu");
			AddItems(document.Root, menu, 0);
		}

		void AddItems(XElement parent, IMenu menu, int groupId)
		{
			foreach (var element in parent.Elements())
			{
				var values = element.Attributes().Where(a => !a.IsNamespaceDeclaration).GroupBy(a => a.Name.LocalName).ToDictionary(g => g.Key, g => g.Last().Value);
				string value;
				switch (element.Name.LocalName)
				{
					case "group":
					{
						int group = values.TryGetValue("id", out value) ? AttributeValues.ResolveId(context, value) : 0;
						AddItems(element, menu, group);
						bool visible = !values.TryGetValue("visible", out value) || AttributeValues.ParseBoolean(value, true);
						bool enabled = !values.TryGetValue("enabled", out value) || AttributeValues.ParseBoolean(value, true);
						if (!visible)
							menu.SetGroupVisible(group, false);
						if (!enabled)
							menu.SetGroupEnabled(group, false);
						break;
					}
					case "item":
						AddItem(element, values, menu, groupId);
						break;
				}
			}
		}

		void AddItem(XElement element, Dictionary<string, string> values, IMenu menu, int groupId)
		{
			string value;
			int id = values.TryGetValue("id", out value) ? AttributeValues.ResolveId(context, value) : 0;
			if (id == View.NoId)
				id = 0;
			int order = values.TryGetValue("orderInCategory", out value) ? AttributeValues.ParseInt(value, 0) : 0;
			string title = values.TryGetValue("title", out value) ? AttributeValues.ResolveString(context, value) : null;
			var titleSequence = title == null ? null : new Java.Lang.String(title);
			var subMenuElement = element.Element(element.Name.Namespace + "menu") ?? element.Elements().FirstOrDefault(e => e.Name.LocalName == "menu");
			IMenuItem item;
			if (subMenuElement != null)
			{
				var subMenu = menu.AddSubMenu(groupId, id, order, titleSequence);
				item = subMenu.Item;
				AddItems(subMenuElement, subMenu, 0);
			}
			else
				item = menu.Add(groupId, id, order, titleSequence);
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
			if (values.TryGetValue("checkable", out value))
				item.SetCheckable(AttributeValues.ParseBoolean(value, false));
			if (values.TryGetValue("checked", out value))
				item.SetChecked(AttributeValues.ParseBoolean(value, false));
			if (values.TryGetValue("titleCondensed", out value))
				item.SetTitleCondensed(AttributeValues.ResolveString(context, value));
			if (values.TryGetValue("showAsAction", out value))
				item.SetShowAsAction(ParseShowAsAction(value));
			if (values.TryGetValue("actionLayout", out value))
			{
				int layout = AttributeValues.ResolveReference(context, value, "layout");
				if (layout != 0)
					item.SetActionView(layout);
			}
			else if (values.TryGetValue("actionViewClass", out value))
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
