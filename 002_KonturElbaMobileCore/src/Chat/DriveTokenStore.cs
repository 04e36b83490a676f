/*
 * Keeps the drive token under a single key in application key-value storage. HasToken checks only
 * whether the entry exists, not what it holds.
 */
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.Chat
{
	public class DriveTokenStore
	{
		private const string KEY = "drive_token";
		
		private readonly IApplicationKeyValueStorage keyValueStorage;

		public DriveTokenStore(IApplicationKeyValueStorage keyValueStorage)
		{
			this.keyValueStorage = keyValueStorage;
		}

		public bool HasToken => keyValueStorage.TryGet(KEY, out string _);

		public string DriveToken
		{
			get => keyValueStorage.GetStringOrNull(KEY);
			// Assigning null deletes the stored entry instead of saving null.
			set
			{
				if (value != null)
					keyValueStorage.Save(KEY, value);
				else
					keyValueStorage.Delete(KEY);
			}
		}
	}
}
