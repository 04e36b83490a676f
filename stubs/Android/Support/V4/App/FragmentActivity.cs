// Stand-in for Android.Support.V4.App.FragmentActivity (Xamarin.Android.Support.Fragment): an activity that hosts support fragments.
using Android.App;
using Android.OS;
using Android.Views;

namespace Android.Support.V4.App
{
	public partial class FragmentActivity : Android.App.Activity
	{
		FragmentManager fragments;

		public FragmentActivity()
		{
		}

		public virtual FragmentManager SupportFragmentManager
		{
			get { return fragments ?? (fragments = new FragmentManager(this)); }
		}

		internal override void PerformCreate(Bundle savedInstanceState)
		{
			base.PerformCreate(savedInstanceState);
			SupportFragmentManager.MoveAll(Fragment.State.ActivityCreated);
		}

		internal override void PerformStart()
		{
			base.PerformStart();
			// As the platform's onStart does: transactions committed in OnCreate are carried out now, before the start.
			SupportFragmentManager.ExecutePendingTransactions();
			SupportFragmentManager.MoveAll(Fragment.State.Started);
		}

		internal override void PerformResume()
		{
			base.PerformResume();
			SupportFragmentManager.MoveAll(Fragment.State.Resumed);
		}

		internal override void PerformPause()
		{
			SupportFragmentManager.MoveAll(Fragment.State.Started);
			base.PerformPause();
		}

		internal override void PerformStop()
		{
			SupportFragmentManager.MoveAll(Fragment.State.ActivityCreated);
			base.PerformStop();
		}

		internal override void PerformDestroy()
		{
			SupportFragmentManager.MoveAll(Fragment.State.Initializing);
			base.PerformDestroy();
		}

		/// <summary>Back: pops the fragment back stack first, else finishes.</summary>
		public override void OnBackPressed()
		{
			if (!SupportFragmentManager.PopBackStackImmediate())
				base.OnBackPressed();
		}

		// --- options menu: the activity's items, then those of fragments with HasOptionsMenu ---

		internal override bool CreateOptionsMenuCore(IMenu menu)
		{
			bool show = base.CreateOptionsMenuCore(menu);
			foreach (var fragment in SupportFragmentManager.Active)
			{
				if (fragment.HasOptionsMenu)
				{
					fragment.OnCreateOptionsMenu(menu, MenuInflater);
					show = true;
				}
			}
			return show;
		}

		internal override bool PerformOptionsItemSelected(IMenuItem item)
		{
			if (base.PerformOptionsItemSelected(item))
				return true;
			foreach (var fragment in SupportFragmentManager.Active)
			{
				if (fragment.HasOptionsMenu && fragment.OnOptionsItemSelected(item))
					return true;
			}
			return false;
		}
	}
}
