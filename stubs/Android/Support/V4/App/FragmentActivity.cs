// Stand-in for Android.Support.V4.App.FragmentActivity (Xamarin.Android.Support.Fragment): an activity that hosts support fragments.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
	public partial class FragmentActivity : Android.App.Activity
	{
		FragmentManager fragments;
		readonly Dictionary<int, Fragment> requestOwners = new Dictionary<int, Fragment>();
		int nextRequestIndex = 1;

		public FragmentActivity()
		{
		}

		protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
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

		public override void OnConfigurationChanged(Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			foreach (var fragment in SupportFragmentManager.Active.ToList())
				fragment.OnConfigurationChanged(newConfig);
		}

		// --- options menu: the activity's items, then those of fragments with HasOptionsMenu ---

		internal override bool CreateOptionsMenuCore(IMenu menu)
		{
			bool show = base.CreateOptionsMenuCore(menu);
			foreach (var fragment in SupportFragmentManager.Active.ToList())
			{
				if (fragment.HasOptionsMenu && !fragment.IsHidden)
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
			foreach (var fragment in SupportFragmentManager.Active.ToList())
			{
				if (fragment.HasOptionsMenu && !fragment.IsHidden && fragment.OnOptionsItemSelected(item))
					return true;
			}
			return false;
		}

		// --- results and permissions asked by fragments come back to them ---

		int RequestIndexOf(Fragment fragment)
		{
			foreach (var pair in requestOwners)
			{
				if (pair.Value == fragment)
					return pair.Key;
			}
			int index = nextRequestIndex++;
			requestOwners[index] = fragment;
			return index;
		}

		internal void StartActivityFromFragment(Fragment fragment, Intent intent, int requestCode)
		{
			if (requestCode == -1)
			{
				StartActivity(intent);
				return;
			}
			if ((requestCode & 0xffff0000) != 0)
				throw new Java.Lang.IllegalArgumentException("Can only use lower 16 bits for requestCode");
			StartActivityForResult(intent, (RequestIndexOf(fragment) << 16) + (requestCode & 0xffff));
		}

		internal void RequestPermissionsFromFragment(Fragment fragment, string[] permissions, int requestCode)
		{
			int code = (RequestIndexOf(fragment) << 16) + (requestCode & 0xffff);
			Android.Runtime.Platform.RequestPermissions(this, permissions, code, (c, p, g) => DeliverPermissionsResult(c, p, g));
		}

		internal void DeliverPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
		{
			int index = requestCode >> 16;
			Fragment fragment;
			if (index != 0 && requestOwners.TryGetValue(index, out fragment))
			{
				fragment.OnRequestPermissionsResult(requestCode & 0xffff, permissions, grantResults);
				return;
			}
			OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}

		internal override void DispatchActivityResult(int requestCode, Result resultCode, Intent data)
		{
			int index = requestCode >> 16;
			Fragment fragment;
			if (index != 0 && requestOwners.TryGetValue(index, out fragment))
			{
				fragment.OnActivityResult(requestCode & 0xffff, (int)resultCode, data);
				return;
			}
			base.DispatchActivityResult(requestCode, resultCode, data);
		}
	}
}
