// Stand-in for Android.App.PendingIntent (Mono.Android): a service intent the app hands to the platform to start later (a notification tap, an alarm).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	public sealed class PendingIntent : Java.Lang.Object
	{
		static readonly List<PendingIntent> live = new List<PendingIntent>();

		internal static void Reset()
		{
			lock (live)
				live.Clear();
		}

		readonly Context context;
		readonly int requestCode;
		Intent intent;
		readonly PendingIntentFlags flags;
		bool canceled;

		PendingIntent(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			this.context = context;
			this.requestCode = requestCode;
			this.intent = intent;
			this.flags = flags;
		}

		static bool SameTarget(Intent a, Intent b)
		{
			// Package and categories are not compared here, whereas Android's Intent.filterEquals
			// counts them too when matching pending intents.
			return a.Action == b.Action && Equals(a.Data, b.Data) && a.Type == b.Type && Equals(a.Component, b.Component);
		}

		// As on Android: one pending intent per (request code, intent without extras); UpdateCurrent replaces the extras.
		public static PendingIntent GetService(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
		{
			lock (live)
			{
				var existing = live.Find(p => p.requestCode == requestCode && SameTarget(p.intent, intent));
				if (existing != null)
				{
					if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
						existing.intent = intent;
					return existing;
				}
				var created = new PendingIntent(context, requestCode, intent, flags);
				live.Add(created);
				return created;
			}
		}

		public void Cancel()
		{
			lock (live)
			{
				canceled = true;
				live.Remove(this);
			}
		}

		/// <summary>Starts the service as the platform does.</summary>
		public void Send()
		{
			if (canceled)
				throw new CanceledException();
			var toSend = new Intent(intent);
			if ((flags & PendingIntentFlags.OneShot) != 0)
				Cancel();
			(Application.Context ?? context).StartService(toSend);
		}

		public override bool Equals(object obj)
		{
			return ReferenceEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return requestCode;
		}

		public override string ToString()
		{
			return "PendingIntent{Service " + requestCode + " " + intent + "}";
		}

		public sealed class CanceledException : Java.Lang.Exception
		{
			public CanceledException() : base("PendingIntent was canceled")
			{
			}
		}
	}

	[Flags]
	public enum PendingIntentFlags
	{
		OneShot = 0x40000000,
		UpdateCurrent = 0x08000000,
	}
}
