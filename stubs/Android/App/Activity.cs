// Stand-in for Android.App.Activity (Mono.Android): a screen with its window, options menu and lifecycle, driven by the activity stack.
using System;
using System.Collections.Generic;
using System.Linq;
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

		protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
			Attach(new ContextImpl());
		}

		internal State LifecycleState { get; set; }

		internal Activity ResultTo { get; set; }

		internal int RequestCode { get; set; } = -1;

		internal Result ResultCode { get; private set; } = Result.Canceled;

		internal Intent ResultData { get; private set; }

		public Intent Intent { get; set; }

		public Application Application
		{
			get { return Application.Instance; }
		}

		public bool IsFinishing { get; internal set; }

		public bool IsDestroyed
		{
			get { return LifecycleState == State.Destroyed; }
		}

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

		public virtual void SetContentView(View view)
		{
			Window.SetContentView(view);
		}

		public virtual void SetContentView(View view, ViewGroup.LayoutParams @params)
		{
			Window.SetContentView(view, @params);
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

		public void SetTitle(int titleId)
		{
			Title = GetString(titleId);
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

		public void RunOnUiThread(Java.Lang.IRunnable action)
		{
			if (action != null)
				RunOnUiThread(action.Run);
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

		public void SetResult(Result resultCode)
		{
			ResultCode = resultCode;
			ResultData = null;
		}

		public void SetResult(Result resultCode, Intent data)
		{
			ResultCode = resultCode;
			ResultData = data;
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

		internal virtual void DispatchActivityResult(int requestCode, Result resultCode, Intent data)
		{
			OnActivityResult(requestCode, resultCode, data);
		}

		protected virtual void OnNewIntent(Intent intent)
		{
		}

		internal void DispatchNewIntent(Intent intent)
		{
			OnNewIntent(intent);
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

		protected virtual void OnRestart()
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
			if (savedInstanceState != null)
				OnRestoreInstanceState(savedInstanceState);
		}

		internal virtual void PerformStart()
		{
			if (LifecycleState == State.Stopped)
				OnRestart();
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

		internal void PerformConfigurationChanged(Configuration newConfig)
		{
			OnConfigurationChanged(newConfig);
		}

		// --- keys ---

		public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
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

		public virtual bool OnPrepareOptionsMenu(IMenu menu)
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
			optionsMenu = show && OnPrepareOptionsMenu(menu) ? menu : null;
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

		public virtual void RegisterForContextMenu(View view)
		{
			view.SetOnCreateContextMenuListener(this);
		}

		public override string ToString()
		{
			return GetType().FullName;
		}
	}
}
