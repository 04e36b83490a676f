/*
 * Runs background chat polling through AlarmManager and an IntentService, the path the scheduler
 * uses on Android versions up to 26. Schedule sets or cancels one alarm whose pending intent
 * starts this service. Each delivery hands the work to the shared ChatBackgroundScheduler on the
 * service's worker thread.
 */
using System.Threading;
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure;

namespace Kontur.Elba.Mobile.AndroidElba.Chat
{
	[Service(Exported = false)]
	public class ChatBackgroundMessagesListener : IntentService
	{
		private const int PENDING_INTENT_ID = 0b1110000;
		private static readonly object cancellationTokenResetSync = new object();
		private static CancellationTokenSource cancellationTokenSource = null;

		/// <summary>
		/// Cancels and disposes the held source under a lock before storing the new value, so only
		/// one source is live at a time.
		/// </summary>
		private static void ResetCancellationTokenSource(CancellationTokenSource newValue)
		{
			lock (cancellationTokenResetSync)
			{
				cancellationTokenSource?.Cancel();
				cancellationTokenSource?.Dispose();
				cancellationTokenSource = newValue;
			}
		}

		public static void Schedule(Context context, ChatBackgroundScheduler.Delay delay, long delayMillis)
		{
			DiagLog.Log($"ChatBackgroundMessagesListener.Schedule(delay: {delay} {delayMillis})");

			var manager = (AlarmManager)context.GetSystemService(Context.AlarmService);

			var intent = new Intent(context, Java.Lang.Class.FromType(typeof(ChatBackgroundMessagesListener)));
			// The same request code, intent and UpdateCurrent flag yield a matching pending
			// intent, so a new alarm replaces the old one and Cancel removes it.
			var pendingIntent = PendingIntent.GetService(
				context,
				PENDING_INTENT_ID,
				intent,
				PendingIntentFlags.UpdateCurrent);

			if (delay == ChatBackgroundScheduler.Delay.None)
			{
				ResetCancellationTokenSource(null);
				manager.Cancel(pendingIntent);
				return;
			}

			manager.Set(AlarmType.Rtc, Java.Lang.JavaSystem.CurrentTimeMillis() + delayMillis, pendingIntent);
		}

		protected override void OnHandleIntent(Intent intent)
		{
			GetChangeBackgroundScheduler().DoWork(this);
		}

		private ChatBackgroundScheduler GetChangeBackgroundScheduler()
		{
			//При запуске из нотификации, если апп убит некорректно, то DI контейнер остается в старом состоянии, и в нем не оказывается контекста
			if (Core.Shared.ElbaApplication.Container == null)
			{
				ContainerBuilder.Build(this, true);
			}

			return Core.Shared.ElbaApplication.Container.Get<ChatBackgroundScheduler>();
		}
	}
}
