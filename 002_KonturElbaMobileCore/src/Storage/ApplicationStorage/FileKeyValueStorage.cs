/*
 * Persists values as JSON, one app-private file per key. Save overwrites that key's file.
 * GetOrNull reads it back and deserializes it to T.
 */
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Properties;
using Kontur.Elba.Mobile.Core.Serialization;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
	internal class FileKeyValueStorage : IFileKeyValueStorage
	{
		private readonly IFilesService filesService;

		public FileKeyValueStorage([Properties.NotNull] IFilesService filesService)
		{
			this.filesService = filesService;
		}

		public void Save<T>(string key, T value)
		{
			using(var stream = filesService.Create(GetFileName(key), FileStorageMode.AppPrivate))
			{
				stream.WriteUTF8String(JsonSerializer.SerializeToString(value));
			}
		}
		
		public T GetOrNull<T>(string key)
		{
			if(!filesService.Exist(GetFileName(key), FileStorageMode.AppPrivate))
			{
				// A missing file gives default(T), which is null for reference types and 0 for
				// numbers.
				return default(T);
			}
			using(var stream = filesService.Open(GetFileName(key), FileStorageMode.AppPrivate))
			{
				return JsonSerializer.Deserialize<T>(stream);
			}
		}
		
		private static string GetFileName(string key)
		{
			// For example, key "token" maps to file "token_keyvalue.data".
			return key + "_keyvalue.data";
		}
	}
}
