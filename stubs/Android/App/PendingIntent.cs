// Stand-in for Android.App.PendingIntent (Mono.Android): an intent the app hands to the platform to send later (a notification tap, an alarm).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	public sealed class PendingIntent : Java.Lang.Object
	{
		enum Kind
		{
			Activity,
			Service,
			Broadcast,
		}

		static readonly List<PendingIntent> live = new List<PendingIntent>();

		internal static void Reset()
		{
			lock (live)
				live.Clear();
		}

		readonly Kind kind;
		readonly Context context;
		readonly int requestCode;
		Intent intent;
		readonly PendingIntentFlags flags;
		bool canceled;

		PendingIntent(Kind kind, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			this.kind = kind;
			this.context = context;
			this.requestCode = requestCode;
			this.intent = intent;
			this.flags = flags;
		}

		/// <summary>The intent it sends (a copy is not taken: Android keeps what the app gave).</summary>
		internal Intent Intent
		{
			get { return intent; }
		}

		static bool SameTarget(Intent a, Intent b)
		{
			return a.Action == b.Action && Equals(a.Data, b.Data) && a.Type == b.Type && Equals(a.Component, b.Component);
		}

		// As on Android: one pending intent per (kind, request code, intent without extras); UpdateCurrent replaces the extras.
		static PendingIntent Get(Kind kind, Context context, int requestCode, Intent intent, PendingIntentFlags flags)
		{
			lock (live)
			{
				var existing = live.Find(p => p.kind == kind && p.requestCode == requestCode && !p.canceled && SameTarget(p.intent, intent));
				if (existing != null)
				{
					if ((flags & PendingIntentFlags.NoCreate) != 0)
						return existing;
					if ((flags & PendingIntentFlags.CancelCurrent) != 0)
					{
						existing.canceled = true;
						live.Remove(existing);
					}
					else
					{
						if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
							existing.intent = intent;
						return existing;
					}
				}
				if ((flags & PendingIntentFlags.NoCreate) != 0)
					return null;
				var created = new PendingIntent(kind, context, requestCode, intent, flags);
				live.Add(created);
				return created;
			}
		}

		public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
		{
			return Get(Kind.Activity, context, requestCode, intent, flags);
		}

		public static PendingIntent GetService(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
		{
			return Get(Kind.Service, context, requestCode, intent, flags);
		}

		public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, [GeneratedEnum] PendingIntentFlags flags)
		{
			return Get(Kind.Broadcast, context, requestCode, intent, flags);
		}

		public void Cancel()
		{
			lock (live)
			{
				canceled = true;
				live.Remove(this);
			}
		}

		public void Send()
		{
			Send(null);
		}

		/// <summary>Sends the intent as the platform does; fillIn adds its extras (a direct reply's results, say).</summary>
		public void Send(Intent fillIn)
		{
			if (canceled)
				throw new CanceledException();
			var toSend = new Intent(intent);
			if (fillIn != null && fillIn.Extras != null)
				toSend.PutExtras(fillIn.Extras);
			if ((flags & PendingIntentFlags.OneShot) != 0)
				Cancel();
			var from = Application.Context ?? context;
			switch (kind)
			{
				case Kind.Activity:
					from.StartActivity(toSend.AddFlags(ActivityFlags.NewTask));
					break;
				case Kind.Service:
					from.StartService(toSend);
					break;
				case Kind.Broadcast:
					from.SendBroadcast(toSend);
					break;
			}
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
			return "PendingIntent{" + kind + " " + requestCode + " " + intent + "}";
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
		NoCreate = 0x20000000,
		CancelCurrent = 0x10000000,
		UpdateCurrent = 0x08000000,
		Immutable = 0x04000000,
	}
}
