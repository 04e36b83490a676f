/*
 * Adds typed and JSON-object reads and writes over IApplicationKeyValueStorage, storing every
 * value as text. A null nullable is saved as "" and read back as null through GetOrNull. Reference
 * types are stored as JSON through Newtonsoft.Json. The date and object readers return null on bad
 * content in the cases they handle, where the Guid and long readers let the parse exception
 * through.
 */
using System;
using Newtonsoft.Json;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    public static class ApplicationKeyValueStorageExtenstions
    {
        public static string Get(this IApplicationKeyValueStorage storage, string key)
        {
            string value;
            // A missing key throws InvalidOperationException. An empty stored value is returned as
            // "".
            if (!storage.TryGet(key, out value))
                throw new InvalidOperationException();
            return value;
        }

        public static string GetStringOrNull(this IApplicationKeyValueStorage storage, string key)
        {
            string value;
            if (storage.TryGet(key, out value))
                return value;
            return null;
        }

        public static bool GetBoolOrFalse(this IApplicationKeyValueStorage storage, string key)
        {
            string value;
            // A missing key gives false. Otherwise the text has to be one that bool.Parse accepts,
            // such as the "True" or "False" written by Save(bool).
            return storage.TryGet(key, out value) && bool.Parse(value);
        }

        public static Guid? GetGuid(this IApplicationKeyValueStorage storage, string key)
        {
            var value = GetOrNull(storage, key);
            return value == null ? (Guid?)null : Guid.Parse(value);
        }

        public static long? GetNullableLong(this IApplicationKeyValueStorage storage, string key)
        {
            var value = GetOrNull(storage, key);
            return value == null ? (long?)null : long.Parse(value);
        }

        public static void Save(this IApplicationKeyValueStorage storage, string key, bool value)
        {
            storage.Save(key, value.ToString());
        }

        public static void Save(this IApplicationKeyValueStorage storage, string key, Guid? value)
        {
            storage.Save(key, value.HasValue ? value.ToString() : "");
        }
        
        public static void Save(this IApplicationKeyValueStorage storage, string key, long? value)
        {
            storage.Save(key, value.HasValue ? value.ToString() : "");
        }

        private static string GetOrNull(IApplicationKeyValueStorage storage, string key)
        {
            if (!storage.TryGet(key, out var value))
                return null;
            // Both a missing key and an empty stored value give null, so the typed getters never
            // try to parse "".
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public static DateTime? GetDateOrNull(this IApplicationKeyValueStorage storage, string key)
        {
            var value = GetOrNull(storage, key);

            if(!value.IsFilled())
                return (DateTime?) null;
            // TryParse is used, so text that does not parse as a date gives null instead of an
            // exception. Parsing uses the current culture, like the ToString in the saving
            // overload.
            if (!DateTime.TryParse(value, out var result))
                return (DateTime?) null;
            return result;
        }

        public static void Save(this IApplicationKeyValueStorage storage, string key, DateTime? value)
        {
            storage.Save(key, value.HasValue ? value.ToString() : "");
        }

        public static void Save<T>(this IApplicationKeyValueStorage storage, string key, T value)
            where T : class
        {
            // The object is written with JsonConvert's default settings, and GetOrDefault reads it
            // back with matching defaults.
            var serializedValue = value == null ? null : JsonConvert.SerializeObject(value);
            storage.Save(key, serializedValue.ToString());
        }

        public static T GetOrDefault<T>(this IApplicationKeyValueStorage storage, string key)
            where T : class
        {
            try
            {
                var value = GetOrNull(storage, key);
                // Missing or empty text gives default(T), which is null because T is a class.
                return !string.IsNullOrEmpty(value) ? JsonConvert.DeserializeObject<T>(value) : default(T);
            }
            catch (JsonSerializationException)
            {
                // Only JsonSerializationException is caught here. Other exceptions from
                // DeserializeObject propagate to the caller.
                return default(T);
            }
        }

    }
}
