/*
 * Keeps PushNotificationSettings in the application key-value storage, one JSON entry per public
 * property, keyed by type name and property name. Every write goes through Save, which raises
 * Version. Modify and CompareAndSet share one lock, and CompareAndSet rejects a copy whose Version
 * no longer matches the stored one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.MemberAccessor;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class PushNotificationsSettingsStore
    {
        private readonly object lockObject = new object();

        private readonly IApplicationKeyValueStorage applicationKeyValueStorage;
        /// <summary>
        /// Built once in the constructor; each key is the settings type's name, an underscore and
        /// the property name.
        /// </summary>
        private readonly Dictionary<string, MemberAccessor<PushNotificationSettings, object>> memberAccessors;

        public PushNotificationsSettingsStore(IApplicationKeyValueStorage applicationKeyValueStorage)
        {
            this.applicationKeyValueStorage = applicationKeyValueStorage;
            var properties = ReflectionHelpers.GetProperties(typeof(PushNotificationSettings), BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
            memberAccessors = properties.ToDictionary(c => typeof (PushNotificationSettings) + "_" + c.Name, MemberAccessor<PushNotificationSettings, object>.FromMemberInfo);
        }

        public void Append(PushNotificationType pushNotificationType)
        {
            // Distinct keeps the array free of duplicates when the type is already selected.
            Modify(c => { c.SelectedTypes = c.SelectedTypes.Append(pushNotificationType).Distinct().ToArray(); });
        }

        public void Remove(PushNotificationType pushNotificationType)
        {
            Modify(c => { c.SelectedTypes = c.SelectedTypes.Except(pushNotificationType).Distinct().ToArray(); });
        }

        public PushNotificationSettings Modify(Action<PushNotificationSettings> modifier)
        {
            lock (lockObject)
            {
                // Reading, changing and saving all happen under the lock, so concurrent Modify
                // calls cannot overwrite each other's changes.
                var current = GetOrCreate();
                modifier(current);
                Save(current);
                return current;
            }
        }

        public bool CompareAndSet(PushNotificationSettings newSettings)
        {
            lock (lockObject)
            {
                var oldSettings = GetOrCreate();
                // For example, a copy read at Version 5 is stored only while storage still holds
                // 5; if a save in between raised it to 6, this returns false.
                if (newSettings.Version != oldSettings.Version)
                    return false;
                Save(newSettings);
                return true;
            }
        }

        public PushNotificationSettings GetOrCreate()
        {
            // Reads take no lock; any property with no stored entry keeps its constructor default,
            // such as the empty SelectedTypes.
            var settings = new PushNotificationSettings();
            foreach (var x in memberAccessors)
            {
                var value = applicationKeyValueStorage.GetStringOrNull(x.Key);
                if (value != null)
                    x.Value.Set(settings, JsonSerializer.Deserialize(x.Value.MemberType, value));
            }
            return settings;
        }

        private void Save(PushNotificationSettings value)
        {
            // Version is raised on the passed object before writing, so a Modify caller gets back
            // the new Version.
            value.Version++;
            foreach (var x in memberAccessors)
            {
                var newValue = x.Value.Get(value);
                // A null property deletes its key, so the next read gets the default again.
                if (newValue == null)
                    applicationKeyValueStorage.Delete(x.Key);
                else
                    applicationKeyValueStorage.Save(x.Key, JsonSerializer.SerializeToString(newValue));
            }
        }
    }
}
