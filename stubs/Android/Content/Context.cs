// Stand-in for Android.Content.Context (Mono.Android): the app's environment (resources, services, files, activities).
using System;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content
{
	public abstract partial class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string InputMethodService = "input_method";
		public const string ClipboardService = "clipboard";
		public const string NotificationService = "notification";
		public const string AlarmService = "alarm";
		public const string JobSchedulerService = "jobscheduler";
		public const string FingerprintService = "fingerprint";
		public const string ConnectivityService = "connectivity";
		public const string WindowService = "window";
		public const string AutofillService = "autofill";

		protected Context()
		{
		}

		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		Resources.Theme theme;

		// --- resources ---

		public virtual Resources Resources
		{
			get { return Resources.Application; }
		}

		public virtual AssetManager Assets
		{
			get { return Resources.Application.Assets; }
		}

		public virtual string PackageName
		{
			get { return ResourceReader.PackageName; }
		}

		public virtual Resources.Theme Theme
		{
			get { return theme ?? (theme = new Resources.Theme(Resources, DefaultThemeId)); }
		}

		/// <summary>The theme a context starts with: the application's Theme from its [Application] attribute, if any.</summary>
		internal virtual int DefaultThemeId
		{
			get { return Android.App.Application.ApplicationThemeId; }
		}

		public virtual void SetTheme(int resid)
		{
			Theme.ApplyStyle(resid, true);
		}

		public string GetString(int resId)
		{
			return Resources.GetString(resId);
		}

		public TypedArray ObtainStyledAttributes(int[] attrs)
		{
			return Theme.ObtainStyledAttributes(attrs);
		}

		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs)
		{
			return Theme.ObtainStyledAttributes(set, attrs, 0, 0);
		}

		// --- the app ---

		public virtual Context ApplicationContext
		{
			get { return (Context)Android.App.Application.Instance ?? this; }
		}

		public virtual ApplicationInfo ApplicationInfo
		{
			get { return PackageManager.GetApplicationInfo(PackageName, 0); }
		}

		public virtual PackageManager PackageManager
		{
			get { return PackageManager.Instance; }
		}

		public virtual ContentResolver ContentResolver
		{
			get { return ContentResolver.Instance; }
		}

		public virtual Java.Util.Concurrent.IExecutor MainExecutor
		{
			get { return new Java.Util.Concurrent.LooperExecutor(Looper.MainLooper); }
		}

		// --- files ---

		public virtual Java.IO.File FilesDir
		{
			get { return Platform.Directory("files"); }
		}

		public virtual Java.IO.File GetExternalFilesDir(string type)
		{
			var dir = Platform.Directory("external-files");
			return type == null ? dir : Platform.Directory(System.IO.Path.Combine("external-files", type));
		}

		public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
		{
			// mode is ignored here, whereas current Android throws SecurityException for the
			// world-readable and world-writable modes.
			return SharedPreferences.Open(name);
		}

		// --- services and components ---

		public virtual Java.Lang.Object GetSystemService(string name)
		{
			return SystemServices.Get(this, name);
		}

		public Java.Lang.Object GetSystemService(Java.Lang.Class serviceClass)
		{
			return SystemServices.Get(this, serviceClass == null ? null : serviceClass.Type);
		}

		public virtual void StartActivity(Intent intent)
		{
			ActivityStack.Start(this, intent, -1, null);
		}

		public virtual ComponentName StartService(Intent service)
		{
			return ServiceManager.Start(this, service);
		}

		public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			Broadcasts.Register(this, receiver, filter);
			// Always null here, whereas Android returns the current sticky broadcast that matches
			// the filter, if there is one.
			return null;
		}

		public virtual Permission CheckSelfPermission(string permission)
		{
			return Platform.IsPermissionGranted(permission) ? Permission.Granted : Permission.Denied;
		}
	}
}
