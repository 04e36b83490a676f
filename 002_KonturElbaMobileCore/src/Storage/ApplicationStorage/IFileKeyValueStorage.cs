namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
	/// <summary>
	/// Values of any type by key, kept in files rather than in the database.
	/// </summary>
	public interface IFileKeyValueStorage
	{
		void Save<T>(string key, T value);
		T GetOrNull<T>(string key);
	}
}
