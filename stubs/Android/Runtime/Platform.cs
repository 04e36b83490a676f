// Stand-in for the Android device itself (process start, activity manager, permissions, storage): the entry points a device runner drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Android.Runtime
{
	/// <summary>
	/// The device for a runner: start the app process (<see cref="Start"/>), launch its launcher activity, drain the UI queue,
	/// press back, read the activity stack, dialogs, notifications and intents that left the app.
	/// Views are read from each activity's <c>Window.DecorView</c> (and each dialog's).
	/// </summary>
	public static partial class Platform
	{
		static string dataDirectory;
		static readonly HashSet<string> granted = new HashSet<string>();
		static readonly List<ExternalIntent> external = new List<ExternalIntent>();
		static int backgroundWork;
		static int process;
		static readonly AsyncLocal<int> processOfWork = new AsyncLocal<int>();

		/// <summary>
		/// True for work that an app process started before the last Reset (it flows with the work, as the process would
		/// own its threads): that process has ended, so its work sends nothing more.
		/// </summary>
		internal static bool FromEndedProcess
		{
			get { return processOfWork.Value != 0 && processOfWork.Value != Volatile.Read(ref process); }
		}
		static int httpRequests;

		/// <summary>The app's private storage root (files, cache, shared_prefs, external-files below it). Settable by a runner before the app uses it; defaults to a folder under the temp folder.</summary>
		public static string DataDirectory
		{
			get { return dataDirectory ?? (dataDirectory = Path.Combine(Path.GetTempPath(), "android-device", ResourceReader.PackageName)); }
			set { dataDirectory = value; }
		}

		internal static Java.IO.File Directory(string name)
		{
			var path = Path.Combine(DataDirectory, name);
			System.IO.Directory.CreateDirectory(path);
			return new Java.IO.File(path);
		}

		/// <summary>
		/// Starts the app process on the calling thread, which becomes the UI thread: reads the app's resources from appAssembly (when given),
		/// creates the application object (applicationType, else a plain Application), publishes Application.Context and calls OnCreate.
		/// </summary>
		public static Application Start(Assembly appAssembly = null, Type applicationType = null)
		{
			Looper.PrepareMainLooper();
			processOfWork.Value = Volatile.Read(ref process);
			if (appAssembly != null)
				ResourceReader.Initialize(appAssembly);
			var application = applicationType == null ? new Application() : (Application)Activator.CreateInstance(applicationType);
			Application.Instance = application;
			application.OnCreate();
			return application;
		}

		/// <summary>
		/// Takes the app process down as if the device were restarted, before a new Start: activities, dialogs, toasts, the UI queue,
		/// services, receivers, notifications, alarms, jobs, pending intents, open preferences, permissions, the network (Wi-Fi again), intents that left the app
		/// and the data folder setting are forgotten. Nothing of the app runs; files on disk stay.
		/// </summary>
		public static void Reset()
		{
			Interlocked.Increment(ref process);
			ActivityStack.Reset();
			Dialog.Reset();
			Android.Views.ContextMenuBuilder.Shown = null;
			Android.Widget.Toast.TakeShown();
			Android.Support.V7.View.StandaloneActionMode.Reset();
			ServiceManager.Reset();
			PendingIntent.Reset();
			NotificationManager.Reset();
			AlarmManager.Reset();
			Android.App.Job.JobScheduler.Reset();
			Broadcasts.Reset();
			SharedPreferences.Reset();
			SystemServices.Reset();
			ContentResolver.Reset();
			Android.Content.PM.PackageManager.Reset();
			Android.Content.Res.Resources.Reset();
			Android.Provider.Settings.Secure.Reset();
			Looper.ResetMain();
			Application.Instance = null;
			lock (granted)
				granted.Clear();
			lock (external)
				external.Clear();
			GrantRequestedPermissions = true;
			Android.Net.ConnectivityManager.Current = Android.Net.ConnectivityType.Wifi;
			dataDirectory = null;
		}

		/// <summary>Starts the [Activity(MainLauncher = true)] activity as the home screen would (ACTION_MAIN, CATEGORY_LAUNCHER, NEW_TASK); it runs when the UI queue is drained.</summary>
		public static void LaunchMainActivity()
		{
			var type = Components.MainLauncher();
			if (type == null)
				throw new InvalidOperationException("The app has no activity with MainLauncher = true.");
			var context = Application.Context;
			var intent = new Intent(context, type).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
			ActivityStack.Start(context, intent, -1, null);
		}

		// --- the UI thread ---

		/// <summary>Runs the UI messages that are due (and those due within includeDelayedUpToMillis); returns how many ran.</summary>
		public static int RunUiQueue(long includeDelayedUpToMillis = 0)
		{
			return Looper.MainLooper.RunPending(includeDelayedUpToMillis);
		}

		/// <summary>The number of background jobs the platform started (intent services, jobs) still running.</summary>
		public static int BackgroundWorkCount
		{
			get { return Volatile.Read(ref backgroundWork); }
		}

		/// <summary>The HTTP requests the app has sent through the platform's handler (AndroidClientHandler) that have not been answered yet.</summary>
		public static int HttpRequestsInFlight
		{
			get { return Volatile.Read(ref httpRequests); }
		}

		internal static void HttpRequestStarted()
		{
			Interlocked.Increment(ref httpRequests);
		}

		internal static void HttpRequestEnded()
		{
			Interlocked.Decrement(ref httpRequests);
		}

		/// <summary>Runs platform-started work (intent services, async tasks, messaging) on the thread pool, counted in BackgroundWorkCount.</summary>
		public static void RunInBackground(Action work)
		{
			Interlocked.Increment(ref backgroundWork);
			Task.Run(() =>
			{
				try
				{
					work();
				}
				finally
				{
					Interlocked.Decrement(ref backgroundWork);
				}
			});
		}

		// --- activities ---

		/// <summary>The activity task, bottom first.</summary>
		public static IReadOnlyList<Activity> Activities
		{
			get { return ActivityStack.Activities; }
		}

		/// <summary>The top (shown) activity, or null when the app shows none.</summary>
		public static Activity TopActivity
		{
			get { return ActivityStack.Top; }
		}

		/// <summary>Presses the device's back button: cancels the top dialog when it is cancelable, else ends an open action mode, else tells the top activity.</summary>
		public static void PressBack()
		{
			var dialog = Dialogs.LastOrDefault();
			if (dialog != null)
			{
				dialog.OnBackPressed();
				return;
			}
			if (Android.Views.ContextMenuBuilder.Shown != null)
			{
				Android.Views.ContextMenuBuilder.Shown = null;
				return;
			}
			var mode = Android.Support.V7.View.StandaloneActionMode.Current;
			if (mode != null)
			{
				mode.Finish();
				return;
			}
			var activity = TopActivity;
			var menu = activity?.OptionsMenu;
			for (int i = 0; menu != null && i < menu.Size(); i++)
				if (menu.GetItem(i).CollapseActionView())
					return;
			if (activity != null && !activity.OnKeyDown(Android.Views.Keycode.Back, new Android.Views.KeyEvent(Android.Views.KeyEventActions.Down, Android.Views.Keycode.Back)))
				activity.OnBackPressed();
		}

		/// <summary>Presses the device's home button: the app goes to the background.</summary>
		public static void PressHome()
		{
			ActivityStack.MoveTaskToBack();
		}

		/// <summary>True while the app's task is in the background (its top activity stopped, as after the home button).</summary>
		public static bool InBackground
		{
			get
			{
				var top = ActivityStack.Top;
				return top != null && top.LifecycleState == Activity.State.Stopped;
			}
		}

		/// <summary>Touches the app's launcher icon: a task in the background comes back as it was, else the launcher activity starts.</summary>
		public static void OpenFromLauncher()
		{
			if (!ActivityStack.MoveTaskToFront())
				LaunchMainActivity();
		}

		/// <summary>Pulls down the refresh frame around the view (or the view itself, when it is one); false when there is none.</summary>
		public static bool PullToRefresh(Android.Views.View view)
		{
			for (; view != null; view = view.Parent as Android.Views.View)
			{
				var frame = view as Android.Support.V4.Widget.SwipeRefreshLayout;
				if (frame != null && frame.Enabled)
				{
					frame.Pull();
					return true;
				}
			}
			return false;
		}

		/// <summary>True for a view the user cannot see although it is visible: a pager's page beside the current one.</summary>
		public static bool IsOffScreen(Android.Views.View view)
		{
			var pager = view.Parent as Android.Support.V4.View.ViewPager;
			return pager != null && pager.IsOffScreenPage(view);
		}

		/// <summary>The options menu the activity built (null when it shows none).</summary>
		public static Android.Views.IMenu GetOptionsMenu(Activity activity)
		{
			return activity == null ? null : activity.OptionsMenu;
		}

		/// <summary>The context menu a long press opened (null when none is open).</summary>
		public static Android.Views.IContextMenu ContextMenu
		{
			get { return Android.Views.ContextMenuBuilder.Shown; }
		}

		/// <summary>Presses an options-menu item of the activity (Android.Resource.Id.Home for the toolbar's up button): the activity hears of it, and a collapsible action view (a search box) expands.</summary>
		public static bool SelectOptionsItem(Activity activity, Android.Views.IMenuItem item)
		{
			var impl = item as Android.Views.MenuItemImpl;
			return impl != null ? impl.Invoke() : activity.PerformOptionsItemSelected(item);
		}

		/// <summary>Presses the up (back arrow) button of the activity's support action bar: OnOptionsItemSelected with Android.Resource.Id.Home.</summary>
		public static void PressUp(Activity activity)
		{
			var compat = activity as Android.Support.V7.App.AppCompatActivity;
			if (compat != null)
				compat.SupportActionBar.NavigateUp();
		}

		// --- dialogs ---

		/// <summary>The dialogs on screen, oldest first.</summary>
		public static IReadOnlyList<Dialog> Dialogs
		{
			get { return Dialog.Showing; }
		}

		/// <summary>Presses a button of an alert dialog (Positive, Negative or Neutral).</summary>
		public static bool PressDialogButton(AlertDialog dialog, DialogButtonType which)
		{
			var button = dialog.GetButton((int)which);
			return button != null && button.PerformClick();
		}

		/// <summary>Touches the screen outside the dialog: it is cancelled when it allows that.</summary>
		public static void TouchOutsideDialog(Dialog dialog)
		{
			dialog.TouchOutside();
		}

		// --- intents that leave the app ---

		/// <summary>An intent no activity of the app handles (a browser, share sheet, camera, file picker ...), as the app sent it.</summary>
		public sealed class ExternalIntent
		{
			internal ExternalIntent(Intent intent, Activity caller, int requestCode)
			{
				Intent = intent;
				Caller = caller;
				RequestCode = requestCode;
			}

			public Intent Intent { get; }

			/// <summary>The activity that started it for a result (StartActivityForResult), or null.</summary>
			public Activity Caller { get; }

			public int RequestCode { get; }

			/// <summary>True once the other app has answered (AnswerExternalIntent).</summary>
			public bool Answered { get; internal set; }
		}

		/// <summary>The intents the app sent outside itself, oldest first.</summary>
		public static IReadOnlyList<ExternalIntent> ExternalIntents
		{
			get
			{
				lock (external)
					return external.ToArray();
			}
		}

		internal static void RecordExternalIntent(Intent intent, Activity caller = null, int requestCode = -1)
		{
			lock (external)
				external.Add(new ExternalIntent(intent, caller, requestCode));
		}

		/// <summary>The request for a result that the app sent outside itself last and that is not answered yet (its caller still alive), or null.</summary>
		public static ExternalIntent PendingRequest
		{
			get
			{
				lock (external)
					return external.LastOrDefault(e => e.Caller != null && !e.Answered && e.Caller.LifecycleState != Activity.State.Destroyed);
			}
		}

		/// <summary>The other app's answer to a request for a result: the caller gets it (OnActivityResult) on the UI queue.</summary>
		public static void AnswerExternalIntent(ExternalIntent request, Result resultCode, Intent data)
		{
			request.Answered = true;
			new Handler(Looper.MainLooper).Post(() => request.Caller.DispatchActivityResult(request.RequestCode, resultCode, data));
		}

		/// <summary>A content:// URI, as a document provider of the phone gives, that opens the file at path.</summary>
		public static Android.Net.Uri ContentUriForFile(string path)
		{
			var uri = Android.Net.Uri.Parse("content://com.android.externalstorage.documents/document/" + System.Uri.EscapeDataString(Path.GetFullPath(path)));
			ContentResolver.MapContent(uri, Path.GetFullPath(path));
			return uri;
		}

		/// <summary>The local file behind a file:// or a mapped content:// URI, or null.</summary>
		public static string LocalPath(Android.Net.Uri uri)
		{
			return ContentResolver.LocalPath(uri);
		}

		/// <summary>Installs another app on the device (say the signing app): the app sees its package, and links of the given schemes open in it (they leave the app).</summary>
		public static void InstallApp(string packageName, params string[] schemes)
		{
			Android.Content.PM.PackageManager.Install(packageName, schemes);
		}

		/// <summary>
		/// Follows a link as the phone would: the page the web view shows goes to it (a redirect: the view's client may take it
		/// over, else the page loads); without a web view another app opens it (ACTION_VIEW), so the app's activity whose
		/// intent filter takes it starts, or it goes on to another app.
		/// </summary>
		public static void OpenLink(string url, Android.Webkit.WebView webView = null)
		{
			if (webView != null)
			{
				webView.FollowLink(url);
				return;
			}
			var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)).AddFlags(ActivityFlags.NewTask);
			ActivityStack.Start(Application.Context, intent, -1, null);
		}

		// --- permissions ---

		/// <summary>When true (the default) a permission request is granted as if the user allowed it; when false it is denied.</summary>
		public static bool GrantRequestedPermissions { get; set; } = true;

		internal static bool IsPermissionGranted(string permission)
		{
			lock (granted)
				return granted.Contains(permission);
		}

		/// <summary>The platform's answer to a permission request: each is granted or denied per GrantRequestedPermissions, then the activity is told.</summary>
		internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
		{
			var results = permissions.Select(p =>
			{
				if (GrantRequestedPermissions)
					lock (granted)
						granted.Add(p);
				return IsPermissionGranted(p) ? Android.Content.PM.Permission.Granted : Android.Content.PM.Permission.Denied;
			}).ToArray();
			new Handler(Looper.MainLooper).Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
		}

		// --- notifications ---

		/// <summary>The notifications the app shows, by id.</summary>
		public static IReadOnlyDictionary<int, Notification> Notifications
		{
			get { return NotificationManager.Posted; }
		}
	}
}
