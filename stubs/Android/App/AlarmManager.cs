// Stand-in for Android.App.AlarmManager and AlarmType (Mono.Android): alarms the app sets are kept; they go off when a runner lets their time come (Fire).
using System.Collections.Generic;
using Android.Content;

namespace Android.App
{
	public class AlarmManager : Java.Lang.Object
	{
		static readonly List<Alarm> alarms = new List<Alarm>();

		internal static void Reset()
		{
			lock (alarms)
				alarms.Clear();
		}

		internal AlarmManager()
		{
		}

		/// <summary>One alarm: when (milliseconds, by type's clock), how often (0 for once) and what it sends.</summary>
		public sealed class Alarm
		{
			internal Alarm(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
			{
				Type = type;
				TriggerAtMillis = triggerAtMillis;
				IntervalMillis = intervalMillis;
				Operation = operation;
			}

			public AlarmType Type { get; }

			public long TriggerAtMillis { get; }

			public long IntervalMillis { get; }

			public PendingIntent Operation { get; }
		}

		public static AlarmManager FromContext(Context context)
		{
			return (AlarmManager)context.GetSystemService(Context.AlarmService);
		}

		public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation)
		{
			Add(new Alarm(type, triggerAtMillis, 0, operation));
		}

		public void SetRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation)
		{
			Add(new Alarm(type, triggerAtMillis, intervalMillis, operation));
		}

		static void Add(Alarm alarm)
		{
			lock (alarms)
			{
				alarms.RemoveAll(a => a.Operation == alarm.Operation);
				alarms.Add(alarm);
			}
		}

		/// <summary>Every alarm set goes off, as if its time had come: its intent is sent; a one-time alarm is then gone, a repeating one stays. Returns those that went off.</summary>
		internal static Alarm[] Fire()
		{
			Alarm[] due;
			lock (alarms)
			{
				due = alarms.ToArray();
				alarms.RemoveAll(a => a.IntervalMillis == 0);
			}
			foreach (var alarm in due)
				alarm.Operation.Send();
			return due;
		}

		public void Cancel(PendingIntent operation)
		{
			lock (alarms)
				alarms.RemoveAll(a => a.Operation == operation);
		}
	}

	public enum AlarmType
	{
		RtcWakeup = 0,
		Rtc = 1,
		ElapsedRealtimeWakeup = 2,
		ElapsedRealtime = 3,
	}
}
