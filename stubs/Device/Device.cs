// Stand-in for the phone that runs the app: starts the app process and its backend, and acts for the user (taps, typing, back, pushes).
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using StubServer;

namespace DeviceRunner
{
	/// <summary>The app threw on the UI thread: on a phone it would have crashed.</summary>
	public sealed class AppCrashException : Exception
	{
		public AppCrashException(string screen, Exception crash) : base("The app crashed: " + crash.GetType().Name + ": " + crash.Message + "\n" + screen, crash)
		{
			Screen = screen;
		}

		/// <summary>The screen after the crash.</summary>
		public string Screen { get; }
	}

	/// <summary>A command the device cannot carry out (an unknown command, no such view, a disabled button ...).</summary>
	public sealed class CommandException : Exception
	{
		public CommandException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// A phone with the app installed, in this process. <see cref="Launch"/> starts it as the launcher icon does; <see cref="Do"/>
	/// runs one user command (see <see cref="Commands"/>) and returns what the screen shows afterwards. One device at a time:
	/// the Android stand-in and the app keep static state, so a launch resets them and a second launch waits for Dispose.
	/// Call it from one thread: the thread that launches becomes the UI thread.
	/// </summary>
	public sealed partial class Device : IDisposable
	{
		public const string AppAssemblyName = "Kontur.Elba.Mobile.AndroidElba";
		public const string MessagingEventAction = "com.google.firebase.MESSAGING_EVENT";

		public const string Commands =
			"show                 print the screen\n" +
			"tap ID               touch a view (by id name, else by its exact text, else a field by its hint)\n" +
			"longtap ID           long-press a view\n" +
			"type ID TEXT         put TEXT into a text field (empty TEXT clears it)\n" +
			"item ID N            touch item N (as numbered on screen) of a list, recycler, spinner or layout\n" +
			"scroll ID N          swipe a list or pager until item N shows first, and let go\n" +
			"menu ID              press an options-menu item (by id name or title); 'menu up' presses the toolbar's back arrow\n" +
			"context ITEM         pick an item (by title or id name) of the context menu a long press opened\n" +
			"dialog BUTTON        press a dialog button: positive, negative, neutral or the button's text (or a list row's text); 'dialog outside' touches outside it\n" +
			"back                 press the back button\n" +
			"home                 press the home button (the app goes to the background)\n" +
			"open                 touch the app's launcher icon (the app comes back from the background, or starts)\n" +
			"push TYPE DATA       deliver a push message (TYPE: MobilePushNotificationType name or number; DATA: the rest of the line)\n" +
			"notification ID [ACTION]  tap a notification (or its action button by title)\n" +
			"pull ID              pull down the refresh frame around a view (pull-to-refresh)\n" +
			"pick [PATH|cancel]   answer the app's request for a file or photo: pick the file at PATH (none: a blank photo), or cancel\n" +
			"link URL             follow a link: the web page on the screen goes to URL (a redirect); else another app opens URL in the app\n" +
			"install PACKAGE [SCHEME ...]  install another app on the phone (that opens links of these schemes)\n" +
			"share FILE [TYPE]    another app shares FILE (a path on this machine) into the app (ACTION_SEND)\n" +
			"alarm                the alarms the app set go off (as if their time had come)\n" +
			"job                  the jobs the app scheduled run (as if their time had come)\n" +
			"boot                 the phone restarts: the app's process ends, then BOOT_COMPLETED reaches its receivers\n" +
			"network wifi|mobile  the phone moves to Wi-Fi or to mobile data\n" +
			"token                the push service gives the app a new push token (the token refresh event)\n" +
			"wait                 wait until the app is idle (UI queue, background work, HTTP calls), up to a minute\n" +
			"quit                 stop the device\n";

		static readonly object gate = new object();
		static Device current;

		readonly List<string> recentToasts = new List<string>();
		readonly List<Platform.ExternalIntent> recentExternal = new List<Platform.ExternalIntent>();
		readonly List<Exception> recentCrashes = new List<Exception>();
		int externalSeen;
		bool disposed;

		Device(string dataDirectory)
		{
			DataDirectory = dataDirectory;
		}

		/// <summary>The app's data folder (files, databases, shared_prefs).</summary>
		public string DataDirectory { get; }

		/// <summary>The backend stand-in this device started, or null (not asked for, or the port was taken).</summary>
		public BackendServer Server { get; private set; }

		/// <summary>The endpoint the app talks to, from its settings.txt.</summary>
		public ElbaEndpointSettings Endpoint { get; private set; }

		/// <summary>What happened to the server at launch, for a user.</summary>
		public string ServerNote { get; private set; }

		/// <summary>When true (the default) a crash of the app makes Launch and Do throw AppCrashException; when false it is written into the output.</summary>
		public bool ThrowOnCrash { get; set; } = true;

		/// <summary>How long a command waits for the app to settle.</summary>
		public TimeSpan CommandTimeout { get; set; } = TimeSpan.FromSeconds(15);

		/// <summary>How long 'wait' waits.</summary>
		public TimeSpan WaitTimeout { get; set; } = TimeSpan.FromSeconds(60);

		internal IReadOnlyList<string> RecentToasts
		{
			get { return recentToasts; }
		}

		internal IReadOnlyList<Platform.ExternalIntent> RecentExternalIntents
		{
			get { return recentExternal; }
		}

		/// <summary>The top activity, or null.</summary>
		public Activity TopActivity
		{
			get { return Platform.TopActivity; }
		}

		/// <summary>The screen as text (see ScreenText).</summary>
		public string Screen
		{
			get { return ScreenText.Render(this); }
		}

		/// <summary>
		/// Starts the app as the phone would: a data folder (a new one under the temp folder when none is given), the backend
		/// stand-in on the port the app's settings name (unless startServer is false or something listens there already),
		/// the app process, then the launcher activity; returns once the app has settled. A profile other than null starts the
		/// app as a build whose settings.txt names that profile would (any but "Production" opens the server picker first).
		/// </summary>
		public static Device Launch(string dataDirectory = null, bool startServer = true, TextWriter serverLog = null, bool throwOnCrash = true, string profile = null)
		{
			lock (gate)
			{
				if (current != null)
					throw new InvalidOperationException("A device is running already: dispose it first (one device at a time).");
				dataDirectory = Path.GetFullPath(dataDirectory ?? Path.Combine(Path.GetTempPath(), "android-device", "run-" + Guid.NewGuid().ToString("N")));
				Directory.CreateDirectory(dataDirectory);
				var device = new Device(dataDirectory) { ThrowOnCrash = throwOnCrash };
				current = device;
				try
				{
					AppSettings.UseProfile(profile);
					device.Start(startServer, serverLog);
					return device;
				}
				catch
				{
					device.Dispose();
					throw;
				}
			}
		}

		void Start(bool startServer, TextWriter serverLog)
		{
			Endpoint = ResourceSettingsLoader.Instance.Get<ElbaEndpointSettings>();
			int port = Endpoint.Port ?? (Endpoint.Protocol == "https" ? 443 : 80);
			if (!startServer)
				ServerNote = "backend stand-in not started (--no-server)";
			else if (Endpoint.Host != "127.0.0.1" && Endpoint.Host != "localhost")
				ServerNote = "backend stand-in not started: the app talks to " + Endpoint.Host;
			else if (ListeningWithoutUiContext(port))
				ServerNote = "backend stand-in not started: something listens on 127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + " already";
			else
			{
				WithoutUiContext(() => Server = BackendServer.Start(port, serverLog));
				ServerNote = "backend stand-in on " + Server.BaseUrl;
			}

			StartProcess();
			OnUiThread(Platform.LaunchMainActivity);
			Settle(CommandTimeout, TimeSpan.FromMilliseconds(150), 1000);
			ThrowIfCrashed();
		}

		/// <summary>The app's process starts afresh: the platform forgets the one before, the app's static state is as a new process has it, and its Application is created.</summary>
		void StartProcess()
		{
			var app = Assembly.Load(AppAssemblyName);
			Platform.Reset();
			Platform.DataDirectory = DataDirectory;
			MapHosts();
			var applicationType = app.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(Application).IsAssignableFrom(t));
			AppProcess.Restart(app);
			var caller = SynchronizationContext.Current;
			Platform.Start(app, applicationType);
			SynchronizationContext.SetSynchronizationContext(caller);
		}

		static bool ListeningWithoutUiContext(int port)
		{
			bool listening = false;
			WithoutUiContext(() => listening = Listening(port));
			return listening;
		}

		static bool Listening(int port)
		{
			using (var client = new TcpClient())
			{
				try
				{
					return client.ConnectAsync("127.0.0.1", port).Wait(300) && client.Connected;
				}
				catch (AggregateException)
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Runs a user action as the UI thread: with the UI queue's SynchronizationContext, so that the app's awaits come back
		/// to the UI queue, whatever context the calling thread (a test's, say) has.
		/// </summary>
		static void OnUiThread(Action action)
		{
			WithContext(Looper.MainLooper.SynchronizationContext, action);
		}

		/// <summary>Runs a blocking call into the backend stand-in without the UI queue's context: its awaits must not wait for the UI queue.</summary>
		static void WithoutUiContext(Action action)
		{
			WithContext(null, action);
		}

		/// <summary>Runs the action with that SynchronizationContext on this thread, then puts back the one the thread had.</summary>
		static void WithContext(SynchronizationContext context, Action action)
		{
			var caller = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(context);
			try
			{
				action();
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(caller);
			}
		}

		// --- settling ---

		void RunUi()
		{
			while (true)
			{
				try
				{
					Platform.RunUiQueue();
					return;
				}
				catch (Exception e)
				{
					recentCrashes.Add(e);
				}
			}
		}

		/// <summary>
		/// Runs the UI queue until the app is idle: no UI message due (nor one due within delayHorizonMillis), no background work
		/// the platform started, no HTTP call in flight (but those the backend stand-in holds for news) and no queued thread-pool work, for the quiet time in a row; false when the
		/// timeout came first.
		/// </summary>
		public bool Settle(TimeSpan timeout, TimeSpan quiet, long delayHorizonMillis = 1000)
		{
			var clock = Stopwatch.StartNew();
			long quietSince = -1;
			while (true)
			{
				RunUi();
				CollectOutputs();
				long next = Looper.MainLooper.NextDueIn;
				bool soon = next >= 0 && next <= delayHorizonMillis;
				bool busy = soon || Platform.BackgroundWorkCount > 0 || Platform.HttpRequestsInFlight > CallsWaitingForNews || ThreadPool.PendingWorkItemCount > 0;
				if (busy)
					quietSince = -1;
				else if (quietSince < 0)
					quietSince = clock.ElapsedMilliseconds;
				else if (clock.ElapsedMilliseconds - quietSince >= quiet.TotalMilliseconds)
					return true;
				if (clock.Elapsed >= timeout)
					return false;
				if (soon && next > 0)
					Thread.Sleep((int)Math.Min(next, 10));
				else if (!soon)
					Looper.MainLooper.WaitForMessage(10);
			}
		}

		void CollectOutputs()
		{
			foreach (var toast in Toast.TakeShown())
				recentToasts.Add(toast.ToString());
			var external = Platform.ExternalIntents;
			for (int i = externalSeen; i < external.Count; i++)
				recentExternal.Add(external[i]);
			externalSeen = external.Count;
		}

		string BusyNote()
		{
			return "(the app is still busy: UI messages " + Looper.MainLooper.PendingCount.ToString(CultureInfo.InvariantCulture)
				+ ", background work " + Platform.BackgroundWorkCount.ToString(CultureInfo.InvariantCulture)
				+ ", HTTP calls " + Platform.HttpRequestsInFlight.ToString(CultureInfo.InvariantCulture) + ")\n";
		}

		void ThrowIfCrashed()
		{
			if (recentCrashes.Count > 0 && ThrowOnCrash)
			{
				var crash = recentCrashes[0];
				recentCrashes.Clear();
				throw new AppCrashException(Screen, crash);
			}
		}

		// --- commands ---

		/// <summary>Runs one command line (see Commands), lets the app settle and returns any error or crash lines followed by the screen.</summary>
		public string Do(string command)
		{
			return Run(output => Execute((command ?? "").Trim(), output));
		}

		/// <summary>Delivers a push message with the given data keys (e.g. the backend stand-in's PushMessage.ToData()), lets the app settle and returns the screen, as Do does.</summary>
		public string Push(IDictionary<string, string> data)
		{
			return Run(output =>
			{
				Deliver(data);
				return true;
			});
		}

		/// <summary>Runs a user action on the UI thread (it returns false when it waited for the app itself), lets the app settle, and writes errors, crashes and the screen.</summary>
		string Run(Func<StringBuilder, bool> action)
		{
			if (disposed)
				throw new ObjectDisposedException(nameof(Device));
			recentToasts.Clear();
			recentExternal.Clear();
			var output = new StringBuilder();
			bool settled = true;
			try
			{
				OnUiThread(() => settled = action(output));
			}
			catch (CommandException e)
			{
				output.Append("error: ").Append(e.Message).Append('\n');
			}
			catch (Exception e)
			{
				// The app threw while handling the user's action on the UI thread.
				recentCrashes.Add(e);
			}
			if (settled && !Settle(CommandTimeout, TimeSpan.FromMilliseconds(150)))
				output.Append(BusyNote());
			if (!ThrowOnCrash)
			{
				foreach (var crash in recentCrashes)
					output.Append("!! the app crashed: ").Append(crash).Append('\n');
				recentCrashes.Clear();
			}
			ThrowIfCrashed();
			output.Append(Screen);
			return output.ToString();
		}

		static string Split(string text, out string rest)
		{
			text = text.Trim();
			// An ID with spaces (a text or a hint) is given in double quotes.
			int quote = text.StartsWith("\"") ? text.IndexOf('"', 1) : -1;
			if (quote > 0)
			{
				rest = text.Substring(quote + 1).TrimStart();
				return text.Substring(1, quote - 1);
			}
			int space = text.IndexOf(' ');
			if (space < 0)
			{
				rest = "";
				return text;
			}
			rest = text.Substring(space + 1).TrimStart();
			return text.Substring(0, space);
		}

		/// <summary>Runs a command; false when it already waited for the app (wait).</summary>
		bool Execute(string line, StringBuilder output)
		{
			string rest;
			var name = Split(line, out rest).ToLowerInvariant();
			switch (name)
			{
				case "":
				case "show":
					return true;
				case "tap":
					Tap(FindView(Required(rest, "tap ID")));
					return true;
				case "longtap":
					LongTap(FindView(Required(rest, "longtap ID")));
					return true;
				case "type":
				{
					string text;
					var id = Split(Required(rest, "type ID TEXT"), out text);
					TypeText(FindView(id), text);
					return true;
				}
				case "item":
				{
					string number;
					var id = Split(Required(rest, "item ID N"), out number);
					int n;
					if (!int.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
						throw new CommandException("item needs a number: item ID N");
					Item(FindView(id), n);
					return true;
				}
				case "scroll":
					Scroll(Required(rest, "scroll ID N"));
					return true;
				case "menu":
					Menu(Required(rest, "menu ID"));
					return true;
				case "dialog":
					DialogButton(Required(rest, "dialog BUTTON"));
					return true;
				case "context":
					PickContextMenuItem(Required(rest, "context ITEM"));
					return true;
				case "back":
					Platform.PressBack();
					return true;
				case "home":
					Platform.PressHome();
					return true;
				case "open":
					Platform.OpenFromLauncher();
					return true;
				case "push":
				{
					string data;
					var type = Split(Required(rest, "push TYPE DATA"), out data);
					Push(type, data);
					return true;
				}
				case "notification":
					TapNotification(Required(rest, "notification ID [ACTION]"));
					return true;
				case "pull":
					Pull(Required(rest, "pull ID"));
					return true;
				case "pick":
					Pick(rest);
					return true;
				case "share":
					Share(Required(rest, "share FILE [TYPE]"));
					return true;
				case "alarm":
					FireAlarms(output);
					return true;
				case "job":
					RunJobs(output);
					return true;
				case "boot":
					Boot(output);
					return true;
				case "network":
					SetNetwork(Required(rest, "network wifi|mobile"));
					return true;
				case "token":
					RefreshPushToken();
					return true;
				case "link":
					OpenLink(Required(rest, "link URL"));
					return true;
				case "install":
					InstallApp(Required(rest, "install PACKAGE [SCHEME ...]"));
					return true;
				case "wait":
					if (!Settle(WaitTimeout, TimeSpan.FromSeconds(1), 3000))
						output.Append(BusyNote());
					return false;
				case "quit":
					return true;
				case "help":
					output.Append(Commands);
					return true;
				default:
					throw new CommandException("unknown command '" + name + "'; the commands are:\n" + Commands.TrimEnd('\n'));
			}
		}

		static string Required(string argument, string usage)
		{
			if (string.IsNullOrWhiteSpace(argument))
				throw new CommandException("usage: " + usage);
			return argument;
		}

		/// <summary>The root the user can touch: the top dialog when one is open, else the top activity's window.</summary>
		static View TouchRoot()
		{
			var dialog = Platform.Dialogs.LastOrDefault();
			if (dialog != null)
				return dialog.Window.DecorView;
			var activity = Platform.TopActivity;
			if (activity == null)
				throw new CommandException("the app shows no screen");
			return activity.Window.DecorView;
		}

		static IEnumerable<View> ShownViews(View root)
		{
			if (root == null || root.Visibility != ViewStates.Visible || Platform.IsOffScreen(root))
				yield break;
			yield return root;
			var group = root as ViewGroup;
			if (group == null)
				yield break;
			for (int i = 0; i < group.ChildCount; i++)
				foreach (var view in ShownViews(group.GetChildAt(i)))
					yield return view;
		}

		/// <summary>The first shown view (of the top dialog, else of the top activity) with that id name, else the first whose text is exactly that, else a text field with that hint; CommandException when there is none.</summary>
		public View FindView(string idOrText)
		{
			var views = ShownViews(TouchRoot()).ToList();
			var found = views.FirstOrDefault(v => ScreenText.IdName(v.Id) == idOrText)
				?? views.FirstOrDefault(v => string.Equals(ScreenText.IdName(v.Id), idOrText, StringComparison.OrdinalIgnoreCase))
				?? views.FirstOrDefault(v => v is TextView && ((TextView)v).Text == idOrText)
				?? views.FirstOrDefault(v => (v as Android.Support.Design.Widget.TextInputLayout)?.Hint == idOrText || (v as EditText)?.Hint == idOrText);
			if (found == null)
				throw new CommandException("no view '" + idOrText + "' on the screen");
			return found;
		}

		static int[] Center(View view)
		{
			var location = new int[2];
			view.GetLocationInWindow(location);
			return new[] { location[0] + view.Width / 2, location[1] + view.Height / 2 };
		}

		static MotionEvent TouchEvent(View view, int[] at, long down, long time, MotionEventActions action)
		{
			var e = MotionEvent.Obtain(down, time, action, at[0], at[1], 0);
			var location = new int[2];
			view.GetLocationInWindow(location);
			e.OffsetLocation(-location[0], -location[1]);
			return e;
		}

		/// <summary>The view as an error names it: its id name, else its type.</summary>
		static string Name(View view)
		{
			return ScreenText.IdName(view.Id) ?? view.GetType().Name;
		}

		/// <summary>A finger's press and release on the view: the view under the finger that takes the touch (it, or the nearest parent that does) gets both.</summary>
		void Tap(View view)
		{
			if (!view.Enabled)
				throw new CommandException("'" + Name(view) + "' is disabled");
			var at = Center(view);
			long down = Looper.UptimeMillis;
			for (var target = view; target != null; target = target.Parent as View)
			{
				if (target.DispatchTouchEvent(TouchEvent(target, at, down, down, MotionEventActions.Down)))
				{
					target.DispatchTouchEvent(TouchEvent(target, at, down, down + 50, MotionEventActions.Up));
					return;
				}
			}
			throw new CommandException("'" + Name(view) + "' does not respond to touch");
		}

		/// <summary>A long press: the view, or the nearest parent that takes long presses.</summary>
		void LongTap(View view)
		{
			for (var target = view; target != null; target = target.Parent as View)
			{
				if (target.LongClickable && target.Enabled)
				{
					target.PerformLongClick();
					return;
				}
			}
			throw new CommandException("'" + Name(view) + "' does not respond to a long press");
		}

		/// <summary>Focuses a text field and replaces its text, as typing over it would.</summary>
		void TypeText(View view, string text)
		{
			var field = view as EditText;
			// A labelled field (a layout around one text field) passes the touch to its text field, as on a phone.
			if (field == null && view is ViewGroup)
			{
				var fields = ShownViews(view).OfType<EditText>().Take(2).ToList();
				field = fields.Count == 1 ? fields[0] : null;
			}
			if (field == null)
				throw new CommandException("'" + Name(view) + "' is a " + view.GetType().Name + ", not a text field");
			if (!field.Enabled)
				throw new CommandException("'" + Name(view) + "' is disabled");
			field.RequestFocus();
			field.Text = text ?? "";
		}

		/// <summary>Touches item n of a list: a recycler's item view at adapter position n, a spinner's choice, or the n-th shown child of another layout.</summary>
		void Item(View view, int n)
		{
			var recycler = view as RecyclerView;
			var spinner = view as Spinner;
			var group = view as ViewGroup;
			if (recycler != null)
			{
				for (int i = 0; i < recycler.ChildCount; i++)
				{
					var child = recycler.GetChildAt(i);
					if (recycler.GetChildAdapterPosition(child) == n)
					{
						Tap(child);
						return;
					}
				}
			}
			else if (spinner != null)
			{
				if (n >= 0 && n < spinner.Count)
				{
					spinner.SetSelection(n);
					return;
				}
			}
			else if (group != null)
			{
				var children = Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).Where(c => c.Visibility == ViewStates.Visible).ToList();
				if (n >= 0 && n < children.Count)
				{
					Tap(children[n]);
					return;
				}
			}
			else
				throw new CommandException("'" + Name(view) + "' is not a list");
			throw new CommandException("'" + Name(view) + "' has no item " + n.ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>Presses an options-menu item by id name or title ('up' or 'home': the toolbar's back arrow).</summary>
		void Menu(string idOrTitle)
		{
			var activity = Platform.TopActivity;
			if (activity == null)
				throw new CommandException("the app shows no screen");
			if (idOrTitle == "up" || idOrTitle == "home")
			{
				Platform.PressUp(activity);
				return;
			}
			// An action mode's bar (a list's selection) stands over the toolbar: its items are the ones to press.
			var menu = Android.Support.V7.View.StandaloneActionMode.Current?.Menu ?? Platform.GetOptionsMenu(activity);
			var item = FindMenuItem(menu, idOrTitle) ?? throw new CommandException("no menu item '" + idOrTitle + "'");
			if (!item.IsEnabled)
				throw new CommandException("menu item '" + idOrTitle + "' is disabled");
			Platform.SelectOptionsItem(activity, item);
		}

		/// <summary>The first shown item of the menu (an options or a context menu) with that id name or title, or null.</summary>
		static IMenuItem FindMenuItem(IMenu menu, string idOrTitle)
		{
			for (int i = 0; menu != null && i < menu.Size(); i++)
			{
				var item = menu.GetItem(i);
				if (item.IsVisible && (ScreenText.IdName(item.ItemId) == idOrTitle || item.TitleFormatted?.ToString() == idOrTitle))
					return item;
			}
			return null;
		}

		/// <summary>Presses a button of the top dialog: positive, negative, neutral, or a button's (or list row's) text; 'outside' touches outside it.</summary>
		void DialogButton(string button)
		{
			var dialog = Platform.Dialogs.LastOrDefault();
			if (dialog == null)
				throw new CommandException("no dialog is open");
			if (button == "outside")
			{
				Platform.TouchOutsideDialog(dialog);
				return;
			}
			var alert = dialog as AlertDialog;
			DialogButtonType which;
			if (alert != null && Enum.TryParse(button, true, out which) && Enum.IsDefined(typeof(DialogButtonType), which))
			{
				if (!Platform.PressDialogButton(alert, which))
					throw new CommandException("the dialog has no " + button.ToLowerInvariant() + " button");
				return;
			}
			var view = ShownViews(dialog.Window.DecorView).FirstOrDefault(v => v is TextView && ((TextView)v).Text == button && (v.Clickable || v.Parent is ViewGroup))
				?? ShownViews(dialog.Window.DecorView).FirstOrDefault(v => ScreenText.IdName(v.Id) == button);
			if (view == null)
				throw new CommandException("the dialog has no button '" + button + "'");
			Tap(view);
		}

		/// <summary>Delivers a push message to the app's messaging service, as the push service would: the data keys Type (a number), Data, and Caption (the type's name).</summary>
		void Push(string type, string data)
		{
			int number;
			MobilePushNotificationType value;
			if (int.TryParse(type, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
				value = (MobilePushNotificationType)number;
			else if (!Enum.TryParse(type, true, out value))
				throw new CommandException("no MobilePushNotificationType '" + type + "'; the names are: " + string.Join(", ", Enum.GetNames(typeof(MobilePushNotificationType))));
			Deliver(new Dictionary<string, string>
			{
				{ "Type", ((int)value).ToString(CultureInfo.InvariantCulture) },
				{ "Data", data ?? "" },
				{ "Caption", value.ToString() },
			});
		}

		void Deliver(IDictionary<string, string> data)
		{
			var intent = new Intent(MessagingEventAction);
			foreach (var pair in data)
			{
				if (pair.Value != null)
					intent.PutExtra(pair.Key, pair.Value);
			}
			if (Application.Context.StartService(intent) == null)
				throw new CommandException("the app has no service for " + MessagingEventAction);
		}

		/// <summary>Taps a shown notification (by its number), or one of its action buttons (by title).</summary>
		void TapNotification(string argument)
		{
			string action;
			var idText = Split(argument, out action);
			int id;
			Notification notification;
			if (!int.TryParse(idText, NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || !Platform.Notifications.TryGetValue(id, out notification))
				throw new CommandException("no notification " + idText);
			PendingIntent pending;
			if (action.Length > 0)
			{
				var match = notification.Actions.FirstOrDefault(a => a.Key == action);
				if (match.Value == null)
					throw new CommandException("notification " + idText + " has no action '" + action + "'");
				pending = match.Value;
			}
			else
				pending = notification.ContentIntent;
			if (pending == null)
				throw new CommandException("notification " + idText + " does nothing when tapped");
			if (notification.AutoCancel && action.Length == 0)
				((NotificationManager)Application.Context.GetSystemService(Context.NotificationService)).Cancel(id);
			pending.Send();
		}

		/// <summary>Lets the app settle, stops the backend stand-in and frees the device for the next launch; the data folder stays.</summary>
		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			try
			{
				Settle(TimeSpan.FromSeconds(5), TimeSpan.FromMilliseconds(100));
			}
			finally
			{
				recentCrashes.Clear();
				if (Server != null)
					WithoutUiContext(() => Server.Dispose());
				lock (gate)
				{
					if (current == this)
						current = null;
				}
			}
		}
	}
}
