// Stand-in for Android.App.Activity (Mono.Android): a screen with its window, options menu and lifecycle, driven by the activity stack.
using System;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public partial class Activity : ContextThemeWrapper, View.IOnCreateContextMenuListener
	{
		internal enum State
		{
			New,
			Created,
			Started,
			Resumed,
			Paused,
			Stopped,
			Destroyed,
		}

		Window window;
		string title;
		MenuBuilder optionsMenu;
		bool optionsMenuInvalid = true;

		public Activity() : base(new ContextImpl(), 0)
		{
		}

		internal State LifecycleState { get; set; }

		internal Activity ResultTo { get; set; }

		internal int RequestCode { get; set; } = -1;

		public Intent Intent { get; set; }

		public bool IsFinishing { get; internal set; }

		/// <summary>The [Activity] attribute of this screen's class (the manifest entry), or null.</summary>
		internal ActivityAttribute ManifestEntry
		{
			get { return GetType().GetCustomAttribute<ActivityAttribute>(false); }
		}

		internal override int DefaultThemeId
		{
			get
			{
				var theme = ManifestEntry == null ? null : ManifestEntry.Theme;
				if (!string.IsNullOrEmpty(theme))
				{
					int id = ResourceReader.ResolveReference(theme, "style");
					if (id != 0)
						return id;
				}
				return base.DefaultThemeId;
			}
		}

		// --- window and views ---

		public virtual Window Window
		{
			get
			{
				if (window == null)
				{
					window = new Window(this);
					var manifest = ManifestEntry;
					if (manifest != null)
						window.SetSoftInputMode(manifest.WindowSoftInputMode);
				}
				return window;
			}
		}

		public virtual IWindowManager WindowManager
		{
			get { return (IWindowManager)GetSystemService(WindowService); }
		}

		public virtual LayoutInflater LayoutInflater
		{
			get { return LayoutInflater.From(this); }
		}

		public virtual MenuInflater MenuInflater
		{
			get { return new MenuInflater(this); }
		}

		public virtual void SetContentView(int layoutResID)
		{
			Window.SetContentView(layoutResID);
		}

		public virtual View FindViewById(int id)
		{
			return Window.FindViewById(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)FindViewById(id);
		}

		public View CurrentFocus
		{
			get { return Window.CurrentFocus; }
		}

		/// <summary>The title: set by the app, else the [Activity] Label.</summary>
		public string Title
		{
			get
			{
				if (title != null)
					return title;
				var manifest = ManifestEntry;
				return manifest == null ? null : manifest.Label;
			}
			set
			{
				title = value;
				OnTitleChanged(new Java.Lang.String(value ?? ""), default(Android.Graphics.Color));
			}
		}

		protected virtual void OnTitleChanged(Java.Lang.ICharSequence title, Android.Graphics.Color color)
		{
		}

		public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

		public void RunOnUiThread(Action action)
		{
			if (action == null)
				return;
			if (Looper.MainLooper.IsCurrentThread)
				action();
			else
				new Handler(Looper.MainLooper).Post(action);
		}

		// --- navigation ---

		public override void StartActivity(Intent intent)
		{
			ActivityStack.Start(this, intent, -1, null);
		}

		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			ActivityStack.Start(this, intent, requestCode, this);
		}

		public virtual void Finish()
		{
			ActivityStack.Finish(this);
		}

		public void FinishAffinity()
		{
			ActivityStack.FinishAffinity(this);
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
		{
		}

		// A finished activity of the app set no result (none does), so it comes back canceled, without data; another app's answer carries its own.
		internal void DispatchActivityResult(int requestCode, Result resultCode = Result.Canceled, Intent data = null)
		{
			OnActivityResult(requestCode, resultCode, data);
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
		}

		// --- lifecycle ---

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnPause()
		{
		}

		protected virtual void OnStop()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void OnSaveInstanceState(Bundle outState)
		{
		}

		protected virtual void OnRestoreInstanceState(Bundle savedInstanceState)
		{
		}

		public virtual void OnConfigurationChanged(Configuration newConfig)
		{
		}

		internal virtual void PerformCreate(Bundle savedInstanceState)
		{
			OnCreate(savedInstanceState);
			LifecycleState = State.Created;
			// State is restored right after OnCreate, before OnStart; Android calls
			// OnRestoreInstanceState after OnStart.
			if (savedInstanceState != null)
				OnRestoreInstanceState(savedInstanceState);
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
			if (optionsMenuInvalid)
				CreateOptionsMenu();
		}

		internal virtual void PerformPause()
		{
			OnPause();
			LifecycleState = State.Paused;
		}

		internal virtual void PerformStop()
		{
			OnStop();
			LifecycleState = State.Stopped;
		}

		internal virtual void PerformDestroy()
		{
			OnDestroy();
			LifecycleState = State.Destroyed;
		}

		// --- keys ---

		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			// Back acts on key down here; Android's Activity tracks the Back down event and calls
			// OnBackPressed on key up instead, which this OnKeyUp never does.
			if (keyCode == Keycode.Back)
			{
				OnBackPressed();
				return true;
			}
			return false;
		}

		public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			return false;
		}

		// --- options menu ---

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return true;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		public virtual void InvalidateOptionsMenu()
		{
			optionsMenuInvalid = true;
			// When resumed, the menu is rebuilt at once; Android only marks it and calls
			// OnCreateOptionsMenu again the next time the menu is needed.
			if (LifecycleState == State.Resumed)
				CreateOptionsMenu();
		}

		/// <summary>The options menu as the app built it (null when OnCreateOptionsMenu declined to show one).</summary>
		internal IMenu OptionsMenu
		{
			get { return optionsMenu; }
		}

		internal virtual void CreateOptionsMenu()
		{
			optionsMenuInvalid = false;
			var menu = new MenuBuilder(this);
			menu.ItemSelected = PerformOptionsItemSelected;
			bool show = CreateOptionsMenuCore(menu);
			optionsMenu = show ? menu : null;
		}

		internal virtual bool CreateOptionsMenuCore(IMenu menu)
		{
			return OnCreateOptionsMenu(menu);
		}

		/// <summary>What happens when an options item (or the Home button with Android.Resource.Id.Home) is pressed.</summary>
		internal virtual bool PerformOptionsItemSelected(IMenuItem item)
		{
			return OnOptionsItemSelected(item);
		}

		// --- context menu ---

		public virtual void OnCreateContextMenu(IContextMenu menu, View v, IContextMenuContextMenuInfo menuInfo)
		{
		}

		public virtual bool OnContextItemSelected(IMenuItem item)
		{
			return false;
		}

		public override string ToString()
		{
			return GetType().FullName;
		}
	}
}
