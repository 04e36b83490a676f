// Stand-in for Android.Support.V4.App.FragmentPagerAdapter (Xamarin.Android.Support.Fragment): pages of a ViewPager that are fragments, kept in the fragment manager.
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
	public abstract class FragmentPagerAdapter : Android.Support.V4.View.PagerAdapter
	{
		readonly FragmentManager manager;
		FragmentTransaction transaction;

		protected FragmentPagerAdapter(FragmentManager fm)
		{
			manager = fm;
		}

		public abstract Fragment GetItem(int position);

		public virtual long GetItemId(int position)
		{
			return position;
		}

		static string Name(int viewId, long id)
		{
			return "android:switcher:" + viewId + ":" + id;
		}

		/// <summary>The page's fragment: the one added before for this position (attached again), else GetItem's, added to the pager.</summary>
		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			if (transaction == null)
				transaction = manager.BeginTransaction();
			long itemId = GetItemId(position);
			var name = Name(container.Id, itemId);
			var fragment = manager.FindFragmentByTag(name);
			if (fragment != null)
				transaction.Attach(fragment);
			else
			{
				fragment = GetItem(position);
				transaction.Add(container.Id, fragment, name);
			}
			// Unlike the support library, this stub never hides the menus of off-screen pages (no
			// SetMenuVisibility(false) here, no SetPrimaryItem override), so every added page
			// fragment's options menu stays visible.
			return fragment;
		}

		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			if (transaction == null)
				transaction = manager.BeginTransaction();
			transaction.Detach((Fragment)@object);
		}

		public override void FinishUpdate(ViewGroup container)
		{
			if (transaction != null)
			{
				var pending = transaction;
				transaction = null;
				pending.CommitNowAllowingStateLoss();
			}
		}

		public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
		{
			return ((Fragment)@object).View == view;
		}
	}
}
