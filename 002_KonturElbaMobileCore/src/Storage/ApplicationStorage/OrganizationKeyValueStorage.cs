/*
 * Stores strings per organization under string keys, as OrganizationStateItem rows reached through
 * a shared organization scope, and adds typed helpers on top. Each storage method first resolves
 * the organization: the explicit argument, else the current one. It then switches the shared scope
 * to that organization and reads, writes or deletes through GetSingleItem. One lock spans both the
 * scope switch and the data access, so calls on this instance cannot interleave their scope
 * changes. The typed helpers write null as an empty string and read an empty string back as null.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Properties;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
	internal class OrganizationKeyValueStorage : IOrganizationKeyValueStorage
	{
		private readonly IOrganizationContext context;
		private readonly SelectedOrganizationScopeSingleton selectedOrganizationScopeSingleton;
		private readonly ILog log;
		private readonly object lockObject = new object();

		public OrganizationKeyValueStorage(IOrganizationContext context, SelectedOrganizationScopeSingleton selectedOrganizationScopeSingleton, ILog log)
		{
			this.context = context;
			this.selectedOrganizationScopeSingleton = selectedOrganizationScopeSingleton;
			this.log = log;
		}
		
		public void Save(string key, string value, Guid? customOrganization = null)
		{
			// Null is refused; the helpers below store a null Guid, long or DateTime as an empty
			// string instead.
			if(value == null) throw new InvalidOperationException();
			
			// The lock keeps the read-then-insert below from creating duplicate rows from two
			// concurrent saves.
			lock (lockObject)
			{
				var organizationContext = GetOrganizationIdOrCurrent(customOrganization);
				// The scope must be switched before any Select so that the lookup and the Save
				// both act on the chosen organization's rows.
				selectedOrganizationScopeSingleton.ChangeOrganization(organizationContext);
				
				var alreadyExist = GetSingleItem(key);
				if(alreadyExist == null)
				{
					// A new row gets the current time in Created, which GetSingleItem later uses
					// to keep the newest of any duplicates.
					alreadyExist = new OrganizationStateItem()
					{
						Created = DateTimeHelpers.Now,
						Key = key
					};
				}
				// An existing row is updated in place and keeps its original Created time.
				alreadyExist.Value = value;
				selectedOrganizationScopeSingleton.Save(alreadyExist);
			}
		}

		public bool TryGet(string key, out string value, Guid? customOrganization = null)
		{
			// The out value must be assigned on every path, including the not-found return.
			value = null;
			
			lock (lockObject)
			{
				var organizationContext = GetOrganizationIdOrCurrent(customOrganization);
				selectedOrganizationScopeSingleton.ChangeOrganization(organizationContext);
				
				var withValueKey = GetSingleItem(key);
				if(withValueKey == null)
					return false;
				
				value = withValueKey.Value;
				return true;
			}
		}

		public void Delete(string key, Guid? customOrganization = null)
		{
			lock (lockObject)
			{
				var organizationContext = GetOrganizationIdOrCurrent(customOrganization);
				selectedOrganizationScopeSingleton.ChangeOrganization(organizationContext);
				
				var withValueKey = GetSingleItem(key);
				// Deleting a key that is absent does nothing.
				if (withValueKey == null)
					return;

				selectedOrganizationScopeSingleton.Delete(withValueKey);
			}
		}

		/// <summary>
		/// Returns the only row with this key, or null if there is none. When SingleOrDefault
		/// throws because several rows share the key, it logs and deletes all but the newest by
		/// Created, then queries again. For example, rows created at t1 &lt; t2 &lt; t3 leave only
		/// the t3 row.
		/// </summary>
		private OrganizationStateItem GetSingleItem(string key)
		{
			OrganizationStateItem withValueKey = null;
			try
			{
				withValueKey = selectedOrganizationScopeSingleton.Select<OrganizationStateItem>().SingleOrDefault(x => x.Key == key);
			}
			catch (InvalidOperationException exception)
			{
				var reject = selectedOrganizationScopeSingleton
					.Select<OrganizationStateItem>()
					.Where(x => x.Key == key)
					.OrderByDescending(x => x.Created)
					.Skip(1)
					.ToArray();

				log.Error("Duplicates found for key " + key + " in OrganizationStateItem:\n" + String.Join("\n", reject.Select(x => x.Value)), exception);
				
				foreach (var rejectItem in reject)
				{
					selectedOrganizationScopeSingleton.Delete(rejectItem);
				}

				return selectedOrganizationScopeSingleton.Select<OrganizationStateItem>().SingleOrDefault(x => x.Key == key);
			}
			return withValueKey;
		}

		private Guid GetOrganizationIdOrCurrent(Guid? customOrganization)
		{
			// An explicit organization wins over the current one; with neither present, an
			// exception is thrown.
			return customOrganization ?? context.GetOrDefault() ?? throw new Exception("OrganizationKeyValueStorage - не выбрана организация!");
		}
	}
	
	
	public static class OrganizationKeyValueStorageExtenstions
	{
		[Properties.NotNull]
		public static string Get(this IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{
			// A missing key throws InvalidOperationException. An empty stored string is returned
			// as is.
			if(!storage.TryGet(key, out var result, customOrganization))
				throw new InvalidOperationException();
			return result;
		}
		
		[CanBeNull]
		public static string GetStringOrNull(this IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{
			// Unlike GetOrNull, this returns an empty stored string unchanged rather than null.
			if (storage.TryGet(key, out var result, customOrganization))
				return result;
			return null;
		}
		
		public static bool GetBoolOrFalse(this IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{		
			if (storage.TryGet(key, out var result, customOrganization))
				return bool.Parse(result);
			return false;
		}
		
		[CanBeNull]
		public static Guid? GetGuid(this IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{
			// GetOrNull maps an empty string to null, so a Guid saved as null reads back as null
			// and never reaches Guid.Parse.
			var result = GetOrNull(storage, key, customOrganization);
			if(result != null)
				return Guid.Parse(result);
			return null;
		}
		
		
		[CanBeNull]
		public static long? GetNullableLong(this IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{
			var result = GetOrNull(storage, key, customOrganization);
			if(result != null)
				return long.Parse(result);
			return null;
		}
		
		[CanBeNull]
		public static int? GetNullableInt(this IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{
			var result = GetOrNull(storage, key, customOrganization);
			if(result != null)
				return int.Parse(result);
			return null;
		}
		
		public static void Save(this IOrganizationKeyValueStorage storage, string key, bool value, Guid? customOrganization = null)
		{
			storage.Save(key, value.ToString(), customOrganization);
		}

		public static void Save(this IOrganizationKeyValueStorage storage, string key, Guid? value, Guid? customOrganization = null)
		{
			// Null is stored as an empty string because Save(string) refuses null.
			storage.Save(key, (value.HasValue) ? value.ToString() : "", customOrganization);
		}
		
		public static void Save(this IOrganizationKeyValueStorage storage, string key, long? value, Guid? customOrganization = null)
		{
			storage.Save(key, (value.HasValue) ? value.ToString() : "", customOrganization);
		}
		
		[CanBeNull]
		private static string GetOrNull(IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{
			// A missing key and an empty stored string both yield null.
			if (!storage.TryGet(key, out var result, customOrganization))
				return null;
			if (!string.IsNullOrEmpty(result))
				return result;
			return null;
		}
		
		[CanBeNull]
		public static DateTime? GetDateOrNull(this IOrganizationKeyValueStorage storage, string key, Guid? customOrganization = null)
		{
			var result = GetOrNull(storage, key, customOrganization);
			if (result != null)
				return DateTime.Parse(result);
			return null;
		}

		public static void Save(this IOrganizationKeyValueStorage storage, string key, DateTime? value, Guid? customOrganization = null)
		{
			// The value is written with ToString and read back by GetDateOrNull with
			// DateTime.Parse, both in the current culture.
			storage.Save(key, (value.HasValue) ? value.ToString() : "", customOrganization);
		}
	}
}
