// Stand-in for the platform's system service registry (Context.GetSystemService): one manager per service name for the app.
using System;
using System.Collections.Generic;

namespace Android.Content
{
	internal static class SystemServices
	{
		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object>();

		internal static void Reset()
		{
			lock (services)
				services.Clear();
		}

		static readonly Dictionary<Type, string> namesByType = new Dictionary<Type, string>
		{
			{ typeof(ClipboardManager), Context.ClipboardService },
			{ typeof(Android.App.NotificationManager), Context.NotificationService },
			{ typeof(Android.App.AlarmManager), Context.AlarmService },
			{ typeof(Android.App.Job.JobScheduler), Context.JobSchedulerService },
			{ typeof(Android.Hardware.Fingerprints.FingerprintManager), Context.FingerprintService },
			{ typeof(Android.Net.ConnectivityManager), Context.ConnectivityService },
			{ typeof(Android.Views.InputMethods.InputMethodManager), Context.InputMethodService },
			{ typeof(Android.Views.Autofill.AutofillManager), Context.AutofillService },
		};

		public static Java.Lang.Object Get(Context context, string name)
		{
			switch (name)
			{
				case Context.LayoutInflaterService:
					return Android.Views.LayoutInflater.From(context);
				case Context.WindowService:
					return new Android.Views.WindowManagerImpl(context);
			}
			// Any name not listed in namesByType gives null here, although Android serves many
			// more services, such as audio or vibrator.
			if (name == null || !namesByType.ContainsValue(name))
				return null;
			lock (services)
			{
				Java.Lang.Object service;
				if (!services.TryGetValue(name, out service))
					services[name] = service = Create(name, Android.App.Application.Context ?? context);
				return service;
			}
		}

		public static Java.Lang.Object Get(Context context, Type type)
		{
			string name;
			return type != null && namesByType.TryGetValue(type, out name) ? Get(context, name) : null;
		}

		static Java.Lang.Object Create(string name, Context applicationContext)
		{
			switch (name)
			{
				case Context.ClipboardService: return new ClipboardManager();
				case Context.NotificationService: return new Android.App.NotificationManager();
				case Context.AlarmService: return new Android.App.AlarmManager();
				case Context.JobSchedulerService: return new Android.App.Job.JobScheduler();
				case Context.FingerprintService: return new Android.Hardware.Fingerprints.FingerprintManager();
				case Context.ConnectivityService: return new Android.Net.ConnectivityManager();
				case Context.InputMethodService: return new Android.Views.InputMethods.InputMethodManager(applicationContext);
				case Context.AutofillService: return new Android.Views.Autofill.AutofillManager(applicationContext);
				default: return null;
			}
		}
	}
}
