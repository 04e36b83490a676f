// Stand-in for Android.Support.V4.App.Fragment (Xamarin.Android.Support.Fragment): a part of a screen with its own view and lifecycle, run by a FragmentManager.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.App
{
	public partial class Fragment : Java.Lang.Object
	{
		internal enum State
		{
			Initializing,
			Created,
			ActivityCreated,
			Started,
			Resumed,
		}

		public Fragment()
		{
		}

		internal State LifecycleState { get; set; }

		internal FragmentManager Manager { get; set; }

		internal bool Removing { get; set; }

		public FragmentActivity Activity
		{
			get { return Manager == null ? null : Manager.HostActivity; }
		}

		public Context Context
		{
			get { return Activity; }
		}

		public Resources Resources
		{
			get
			{
				var context = Context;
				if (context == null)
					throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to Activity");
				return context.Resources;
			}
		}

		public LayoutInflater LayoutInflater
		{
			get { return LayoutInflater.From(Context); }
		}

		public FragmentManager FragmentManager
		{
			get { return Manager; }
		}

		public Android.Views.View View { get; internal set; }

		public string Tag { get; internal set; }

		public int Id { get; internal set; }

		public bool IsAdded
		{
			get { return Manager != null && !Removing; }
		}

		public bool IsDetached { get; internal set; }

		public bool RetainInstance { get; set; }

		bool hasOptionsMenu;

		public bool HasOptionsMenu
		{
			get { return hasOptionsMenu; }
			set
			{
				hasOptionsMenu = value;
				// This runs on every set while a host is reachable, even when the value is
				// unchanged; the real fragment invalidates the menu only on a change, and only
				// while it is added and not hidden.
				if (Activity != null)
					Activity.InvalidateOptionsMenu();
			}
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		// --- lifecycle ---

		public virtual void OnAttach(Context context)
		{
		}

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnViewCreated(Android.Views.View view, Bundle savedInstanceState)
		{
		}

		public virtual void OnStart()
		{
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnActivityResult(int requestCode, int resultCode, Intent data)
		{
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}

		public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		/// <summary>Creates the fragment's view (the manager adds it to its container).</summary>
		internal virtual Android.Views.View PerformCreateView(ViewGroup container)
		{
			// The bundle is always null because the stub saves no state; the real fragment passes
			// back the state saved before it was recreated.
			return OnCreateView(LayoutInflater.From(Activity), container, null);
		}

		internal virtual void PerformStart()
		{
			OnStart();
			LifecycleState = State.Started;
		}

		internal virtual void PerformResume()
		{
			OnResume();
			LifecycleState = State.Resumed;
		}

		internal virtual void PerformPause()
		{
			OnPause();
			LifecycleState = State.Started;
		}

		internal virtual void PerformStop()
		{
			OnStop();
			LifecycleState = State.ActivityCreated;
		}

		internal virtual void PerformDestroyView()
		{
		}

		public override string ToString()
		{
			return GetType().Name + "{" + (Tag ?? Id.ToString()) + "}";
		}
	}
}
