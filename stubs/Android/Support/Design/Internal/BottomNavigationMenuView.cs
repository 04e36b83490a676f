// Stand-in for Android.Support.Design.Internal BottomNavigationMenuView and BottomNavigationItemView (Xamarin.Android.Support.Design): one item view per menu item, with the item's id, an icon and a label; a tap on it presses the item.
using Android.Content;
using Android.Support.Design.Widget;
using Android.Support.Transitions;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Internal
{
	using View = Android.Views.View;

	public class BottomNavigationMenuView : LinearLayout
	{
		MenuBuilder menu;
		int selectedItemId = View.NoId;

		// The transition played when the selection changes; read by name through reflection.
		readonly TransitionSet set;

		public BottomNavigationMenuView(Context context) : this(context, null)
		{
		}

		public BottomNavigationMenuView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Android.Widget.Orientation.Horizontal;
			set = new TransitionSet();
			set.SetOrdering(TransitionSet.OrderingTogether);
			set.AddTransition(new Fade());
		}

		public int LabelVisibilityMode { get; set; } = -1;

		internal void Attach(BottomNavigationView parent, MenuBuilder menu)
		{
			this.menu = menu;
		}

		// Makes the item views anew from the menu.
		public void BuildMenuView()
		{
			RemoveAllViews();
			if (menu == null)
				return;
			foreach (var item in menu.Items)
			{
				var itemView = new BottomNavigationItemView(Context);
				itemView.Initialize(item, menu);
				AddView(itemView, new LinearLayout.LayoutParams(0, LayoutParams.MatchParent, 1));
			}
			if (menu.Items.Count > 0 && (selectedItemId == View.NoId || menu.FindItem(selectedItemId) == null))
				selectedItemId = menu.Items[0].ItemId;
			UpdateChecked();
		}

		internal void Select(int itemId)
		{
			selectedItemId = itemId;
			UpdateChecked();
		}

		void UpdateChecked()
		{
			for (int i = 0; i < ChildCount; i++)
			{
				var itemView = GetChildAt(i) as BottomNavigationItemView;
				if (itemView != null)
					itemView.SetChecked(itemView.ItemData.ItemId == selectedItemId);
			}
		}
	}

	public class BottomNavigationItemView : FrameLayout, View.IOnClickListener
	{
		MenuBuilder menu;
		readonly TextView label;

		public BottomNavigationItemView(Context context) : this(context, null)
		{
		}

		public BottomNavigationItemView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			// The item's icon, under the id "icon" that the support library shares with the app's resources.
			AddView(new ImageView(context) { Id = Android.Runtime.ResourceReader.GetId("id", "icon") },
				new FrameLayout.LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent));
			label = new TextView(context);
			AddView(label);
		}

		public IMenuItem ItemData { get; private set; }

		public bool IsChecked { get; private set; }

		internal void Initialize(IMenuItem item, MenuBuilder menu)
		{
			ItemData = item;
			this.menu = menu;
			Id = item.ItemId;
			label.TextFormatted = item.TitleFormatted;
			Enabled = item.IsEnabled;
			Visibility = item.IsVisible ? ViewStates.Visible : ViewStates.Gone;
			SetOnClickListener(this);
		}

		public void SetChecked(bool @checked)
		{
			IsChecked = @checked;
			Selected = @checked;
		}

		public void OnClick(View v)
		{
			menu?.PerformIdentifierAction(ItemData.ItemId, 0);
		}
	}
}
