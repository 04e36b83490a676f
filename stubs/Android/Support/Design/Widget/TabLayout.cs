// Stand-in for Android.Support.Design.Widget.TabLayout and TabItem (Xamarin.Android.Support.Design): tabs with titles (a layout's TabItem children become tabs), one selected; selecting tells the listeners, and each tab has a view that a runner can tap.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Support.Design.Widget
{
	using View = Android.Views.View;

	public class TabLayout : FrameLayout
	{
		readonly List<Tab> tabs = new List<Tab>();
		readonly List<IOnTabSelectedListener> listeners = new List<IOnTabSelectedListener>();
		readonly LinearLayout strip;
		IOnTabSelectedListener setListener;
		Tab selected;

		public TabLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			strip = new LinearLayout(context) { Orientation = Orientation.Horizontal };
			base.AddView(strip, -1, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
		}

		public Android.Content.Res.ColorStateList TabTextColors { get; private set; }

		public void SetTabTextColors(int normalColor, int selectedColor)
		{
			// 16842913 is the framework's state_selected attribute.
			TabTextColors = new Android.Content.Res.ColorStateList(new[] { new[] { 16842913 }, new int[0] }, new[] { selectedColor, normalColor });
		}

		public Tab NewTab()
		{
			return new Tab(this);
		}

		public void AddTab(Tab tab)
		{
			AddTab(tab, tabs.Count == 0);
		}

		public void AddTab(Tab tab, bool setSelected)
		{
			AddTab(tab, tabs.Count, setSelected);
		}

		public void AddTab(Tab tab, int position, bool setSelected)
		{
			if (tab.Parent != this)
				throw new Java.Lang.IllegalArgumentException("Tab belongs to a different TabLayout.");
			tabs.Insert(position, tab);
			strip.AddView(tab.View, position, new LinearLayout.LayoutParams(0, LayoutParams.MatchParent, 1));
			if (setSelected)
				tab.Select();
		}

		/// <summary>A TabItem the layout puts in the tab layout becomes a tab with its text, as the real one does.</summary>
		public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
		{
			var item = child as TabItem;
			if (item == null)
			{
				// A child that is not a TabItem is added as a plain view here, while the real
				// TabLayout throws IllegalArgumentException because it accepts only TabItem
				// instances.
				base.AddView(child, index, @params);
				return;
			}
			var tab = NewTab().SetText(item.Text);
			AddTab(tab);
		}

		public Tab GetTabAt(int index)
		{
			return index < 0 || index >= tabs.Count ? null : tabs[index];
		}

		public int SelectedTabPosition
		{
			get { return selected == null ? -1 : selected.Position; }
		}

		[Obsolete("Use AddOnTabSelectedListener and RemoveOnTabSelectedListener.")]
		public void SetOnTabSelectedListener(IOnTabSelectedListener listener)
		{
			if (setListener != null)
				listeners.Remove(setListener);
			setListener = listener;
			if (listener != null)
				listeners.Add(listener);
		}

		public void AddOnTabSelectedListener(IOnTabSelectedListener listener)
		{
			if (!listeners.Contains(listener))
				listeners.Add(listener);
		}

		internal void SelectTab(Tab tab)
		{
			var current = selected;
			if (current == tab)
			{
				if (current != null)
					for (int i = listeners.Count - 1; i >= 0; i--)
						listeners[i].OnTabReselected(tab);
				return;
			}
			selected = tab;
			foreach (var t in tabs)
				t.View.Selected = t == tab;
			if (current != null)
				for (int i = listeners.Count - 1; i >= 0; i--)
					listeners[i].OnTabUnselected(current);
			if (tab != null)
				for (int i = listeners.Count - 1; i >= 0; i--)
					listeners[i].OnTabSelected(tab);
		}

		internal int IndexOf(Tab tab)
		{
			return tabs.IndexOf(tab);
		}

		public interface IOnTabSelectedListener : IJavaObject
		{
			void OnTabReselected(Tab tab);

			void OnTabSelected(Tab tab);

			void OnTabUnselected(Tab tab);
		}

		public sealed class Tab : Java.Lang.Object
		{
			internal readonly TabLayout Parent;
			internal readonly TabView View;
			ICharSequence text;

			internal Tab(TabLayout parent)
			{
				Parent = parent;
				View = new TabView(parent.Context, this);
			}

			public ICharSequence TextFormatted
			{
				get { return text; }
			}

			public Tab SetText(ICharSequence text)
			{
				this.text = text;
				View.Update();
				return this;
			}

			public Tab SetText(string text)
			{
				return SetText(text == null ? null : new Java.Lang.String(text));
			}

			/// <summary>
			/// Nothing sets this property in the stub, so a tab always shows its text; the real Tab
			/// has SetCustomView to replace its view.
			/// </summary>
			public View CustomView { get; private set; }

			public int Position
			{
				get { return Parent.IndexOf(this); }
			}

			public void Select()
			{
				Parent.SelectTab(this);
			}
		}

		// The view of one tab: its title (or custom view); a tap selects the tab.
		internal sealed class TabView : LinearLayout, View.IOnClickListener
		{
			readonly Tab tab;
			readonly TextView title;

			public TabView(Context context, Tab tab) : base(context)
			{
				this.tab = tab;
				Orientation = Android.Widget.Orientation.Vertical;
				Clickable = true;
				Focusable = true;
				title = new TextView(context);
				AddView(title);
				SetOnClickListener(this);
			}

			public void Update()
			{
				RemoveAllViews();
				if (tab.CustomView != null)
				{
					if (tab.CustomView.Parent is ViewGroup parent)
						parent.RemoveView(tab.CustomView);
					AddView(tab.CustomView);
				}
				else
				{
					title.TextFormatted = tab.TextFormatted;
					AddView(title);
				}
			}

			public void OnClick(View v)
			{
				tab.Select();
			}
		}
	}

	/// <summary>A tab declared in a layout: its text (android:text).</summary>
	public sealed class TabItem : View
	{
		public TabItem(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			string text;
			// Only android:text is read here; the real TabItem also takes an icon and a custom
			// layout from its attributes.
			Text = Android.Util.AttributeValues.Of(attrs).TryGetValue("text", out text) ? Android.Util.AttributeValues.ResolveString(context, text) : null;
		}

		internal string Text { get; }
	}
}
