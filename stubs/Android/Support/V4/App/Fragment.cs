// Stand-in for Android.Support.V4.App.Fragment (Xamarin.Android.Support.Fragment): a part of a screen with its own view and lifecycle, run by a FragmentManager.
using System;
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

		protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		internal State LifecycleState { get; set; }

		internal FragmentManager Manager { get; set; }

		internal FragmentManager ChildManager { get; set; }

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

		public FragmentManager ChildFragmentManager
		{
			get { return ChildManager ?? (ChildManager = new FragmentManager(this)); }
		}

		public Fragment ParentFragment
		{
			get { return Manager == null ? null : Manager.ParentFragment; }
		}

		public Android.Views.View View { get; internal set; }

		public Bundle Arguments { get; set; }

		public string Tag { get; internal set; }

		public int Id { get; internal set; }

		public bool IsAdded
		{
			get { return Manager != null && !Removing; }
		}

		public bool IsHidden { get; internal set; }

		public bool IsDetached { get; internal set; }

		public bool IsVisible
		{
			get { return IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible; }
		}

		public bool IsResumed
		{
			get { return LifecycleState == State.Resumed; }
		}

		public bool RetainInstance { get; set; }

		bool hasOptionsMenu;

		public bool HasOptionsMenu
		{
			get { return hasOptionsMenu; }
			set
			{
				hasOptionsMenu = value;
				if (Activity != null)
					Activity.InvalidateOptionsMenu();
			}
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public void StartActivity(Intent intent)
		{
			Activity.StartActivity(intent);
		}

		public void StartActivityForResult(Intent intent, int requestCode)
		{
			Activity.StartActivityFromFragment(this, intent, requestCode);
		}

		public void RequestPermissions(string[] permissions, int requestCode)
		{
			Activity.RequestPermissionsFromFragment(this, permissions, requestCode);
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

		public virtual void OnActivityCreated(Bundle savedInstanceState)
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

		public virtual void OnDestroyView()
		{
		}

		public virtual void OnDestroy()
		{
		}

		public virtual void OnDetach()
		{
		}

		public virtual void OnHiddenChanged(bool hidden)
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
			return OnCreateView(LayoutInflater.From(Activity), container, null);
		}

		internal virtual void PerformStart()
		{
			OnStart();
			LifecycleState = State.Started;
			if (ChildManager != null)
				ChildManager.MoveAll(State.Started);
		}

		internal virtual void PerformResume()
		{
			OnResume();
			LifecycleState = State.Resumed;
			if (ChildManager != null)
				ChildManager.MoveAll(State.Resumed);
		}

		internal virtual void PerformPause()
		{
			if (ChildManager != null)
				ChildManager.MoveAll(State.Started);
			OnPause();
			LifecycleState = State.Started;
		}

		internal virtual void PerformStop()
		{
			if (ChildManager != null)
				ChildManager.MoveAll(State.ActivityCreated);
			OnStop();
			LifecycleState = State.ActivityCreated;
		}

		internal virtual void PerformDestroyView()
		{
			if (ChildManager != null)
				ChildManager.MoveAll(State.Created);
			OnDestroyView();
		}

		public override string ToString()
		{
			return GetType().Name + "{" + (Tag ?? Id.ToString()) + "}";
		}
	}
}
