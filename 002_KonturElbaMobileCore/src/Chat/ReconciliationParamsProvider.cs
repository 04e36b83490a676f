/*
 * Persists two reconciliation notification settings in application key-value storage: a flag for
 * showing the notification on the list and a counter.
 */
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.Chat
{
	public class ReconciliationParamsProvider
	{
		private const string NeedShowNotificationOnListKey = "reconciliation_NeedShowNotificationOnList_key";
		private const string NotificationOnListCounterKey = "reconciliation_NotificationOnListCounter_key";
		
		private readonly IApplicationKeyValueStorage keyValueStorage;

		public ReconciliationParamsProvider(IApplicationKeyValueStorage keyValueStorage)
		{
			this.keyValueStorage = keyValueStorage;
		}

		public bool NeedShowNotificationOnList
		{
			get => keyValueStorage.GetBoolOrFalse(NeedShowNotificationOnListKey);
			set => keyValueStorage.Save(NeedShowNotificationOnListKey, value);
		}

		public long NotificationOnListCounter
		{
			// A null stored counter reads as 0, and the counter is written back as a nullable
			// long.
			get => keyValueStorage.GetNullableLong(NotificationOnListCounterKey).GetValueOrDefault();
			set => keyValueStorage.Save(NotificationOnListCounterKey, (long?)value);
		}
	}
}
