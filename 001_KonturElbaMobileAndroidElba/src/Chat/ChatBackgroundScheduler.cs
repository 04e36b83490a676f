/*
 * Drives the periodic background refresh of chat messages. Schedule maps a Delay to milliseconds
 * and passes it to the JobScheduler service above API 26, or to the AlarmManager listener
 * otherwise; both entry points later call DoWork. DoWork runs one update, schedules the next run
 * from the updater's answer, and falls back to short retries after errors.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Shared;
using static Kontur.Elba.Mobile.Core.Chat.ChatBackgroundMessagesUpdater;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	public class ChatBackgroundScheduler
	{
		public enum Delay
		{
			Long,
			Short,
			Immediate,
			None,
			Error
		}

		private const long ERROR_TIMEOUT = 10 * 1000;
		private const long SHORT_TIMEOUT = 3 * 1000;
		private const long LONG_TIMEOUT = 120 * 1000;
		private const long IMMEDIATE_TIMEOUT = 500;

		private int ErrorCounter = 0;

		private static readonly object cancellationTokenResetSync = new object();
		private static CancellationTokenSource cancellationTokenSource = null;

		public static void Schedule(Context context, Delay delay)
		{
			DiagLog.Log($"ChangeBackgroundScheduler.Schedule(delay: {delay})");

			// None still gets a time, but both scheduling paths cancel instead of using it.
			var time = delay switch
			{
				Delay.Short => SHORT_TIMEOUT,
				Delay.Immediate => IMMEDIATE_TIMEOUT,
				Delay.Long => LONG_TIMEOUT,
				Delay.Error => ERROR_TIMEOUT,
				Delay.None => ERROR_TIMEOUT,
				_ => throw new ArgumentOutOfRangeException(nameof(delay), delay, null)
			};

			if ((int)Build.VERSION.SdkInt > 26)
			{
				ChatBackgroundMessagesJobService.Schedule(context, delay, time);
			}
			else
			{
				ChatBackgroundMessagesListener.Schedule(context, delay, time);
			}
		}

		public void DoWork(Context context)
		{
			try
			{
				ContextKeeper.Instance.Save(context, ContextSave.Service);
				DiagLog.Log("ChatBackgroundMessagesListener.OnHandleIntent");

				// Any update still running from an earlier call is cancelled before the new one
				// starts.
				ResetCancellationTokenSource(new CancellationTokenSource());
				// A long run is queued before the blocking update, so a run stays scheduled if the
				// update fails; the next Schedule call replaces it.
				Schedule(context, Delay.Long);
				NextScheduleType nextType = GetUpdater(context).UpdateMessagesAsync(cancellationTokenSource.Token, true).Result;
				Schedule(context, Convert(nextType));
				// The counter tracks consecutive failures on this instance and resets after each
				// successful update.
				ErrorCounter = 0;
			}
			catch (TaskCanceledException)
			{
				/*ignore*/
			}
			catch (Exception e)
			{
				ErrorCounter++;
				GetLogger(context)?.Warning("ChatBackgroundMessagesListener handle error", e);
				DiagLog.Error("ChatBackgroundMessagesListener handle error", e);
				// Errors retry every 10 seconds while the counter is below 10. On the 10th
				// consecutive failure no error retry is set, leaving only the long run queued
				// earlier, if it was set.
				if (ErrorCounter < 10)
				{
					Schedule(context, Delay.Error);
				}
			}
		}

		private static void ResetCancellationTokenSource(CancellationTokenSource newValue)
		{
			lock (cancellationTokenResetSync)
			{
				cancellationTokenSource?.Cancel();
				cancellationTokenSource?.Dispose();
				cancellationTokenSource = newValue;
			}
		}

		private ChatBackgroundMessagesUpdater GetUpdater(Context context)
		{
			//При запуске из нотификации, если апп убит некорректно, то DI контейнер остается в старом состоянии, и в нем не оказывается контекста
			if (ElbaApplication.Container == null)
			{
				ContainerBuilder.Build(context, true);
			}
			return ElbaApplication.Container.Get<ChatBackgroundMessagesUpdater>();
		}

		private ILog GetLogger(Context context)
		{
			//При запуске из нотификации, если апп убит некорректно, то DI контейнер остается в старом состоянии, и в нем не оказывается контекста
			if (ElbaApplication.Container == null)
			{
				ContainerBuilder.Build(context, true);
			}
			return ElbaApplication.Container.Get<ILog>();
		}

		/// <summary>
		/// Fast maps to 3 seconds, SlowTime maps to 120 seconds, and None stops polling.
		/// </summary>
		private Delay Convert(NextScheduleType type)
		{
			switch (type)
			{
				case NextScheduleType.None:
					return Delay.None;
				case NextScheduleType.Fast:
					return Delay.Short;
				case NextScheduleType.SlowTime:
					return Delay.Long;
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}
}
