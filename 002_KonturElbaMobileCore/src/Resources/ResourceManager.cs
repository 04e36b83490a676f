using System.Reflection;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Resources
{
	public static class ResourceManager
	{
		private static readonly ConcurrentDictionary<string, string> cache = new ConcurrentDictionary<string, string>();
		
		public static string GetString(string fileName)
		{
			// Caches each resource's trimmed text by file name for the lifetime of the process.
			return cache.GetOrAdd(fileName, key =>
			{
				var type = typeof(SettingsNameSpaceAnchor);
				// The resource name is the anchor's namespace plus the file name, so moving or
				// renaming the anchor breaks every lookup.
				string name = type.Namespace + "." + key;
				return type.GetTypeInfo().Assembly.GetManifestResourceStream(name).ReadString().TrimSafe();	
			});
		}
	}

	/// <summary>
	/// При любых изменениях в данный класс (переименование)
	/// необходимо обновить ключи для ресурсов в каждой библиотеке
	/// иначе они перестанут находиться
	/// </summary>
	public class SettingsNameSpaceAnchor { }
}
