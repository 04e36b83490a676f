using System;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
	/// <summary>
	/// String values by key for one organization: the given one, else the current one.
	/// </summary>
	public interface IOrganizationKeyValueStorage
	{
		void Save(string key, string value, Guid? customOrganization = null);
		bool TryGet(string key, out string value, Guid? customOrganization = null);
		void Delete(string key, Guid? customOrganization = null);
	}
}
