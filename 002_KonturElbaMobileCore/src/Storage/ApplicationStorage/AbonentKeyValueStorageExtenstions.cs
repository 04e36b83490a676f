/*
 * Adds typed reads and writes over the string-only AbonentKeyValueStorage. Each value is kept as
 * text and parsed again on read. A null nullable is saved as an empty string, and GetOrNull turns
 * an empty string back into null. For example, Save(key, (long?)null) stores "", and
 * GetNullableLong then returns null.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    public static class AbonentKeyValueStorageExtenstions
    {
        /// <summary>
        /// A missing key throws InvalidOperationException, which separates it from a key that is
        /// stored with an empty value.
        /// </summary>
        public static string Get(this AbonentKeyValueStorage storage, string key)
        {
            string value;
            if (!storage.TryGet(key, out value))
                throw new InvalidOperationException();
            return value;
        }

        public static string GetStringOrNull(this AbonentKeyValueStorage storage, string key)
        {
            string value;
            if (storage.TryGet(key, out value))
                return value;
            return null;
        }

        public static bool GetBoolOrFalse(this AbonentKeyValueStorage storage, string key)
        {
            string value;
            // A missing key gives false. Save(bool) writes "True" or "False", which bool.Parse
            // reads back.
            return storage.TryGet(key, out value) && bool.Parse(value);
        }

        public static Guid? GetGuid(this AbonentKeyValueStorage storage, string key)
        {
            var value = GetOrNull(storage, key);
            // Text that is not a valid Guid makes Guid.Parse throw. It does not give null.
            return value == null ? (Guid?)null : Guid.Parse(value);
        }

        public static long? GetNullableLong(this AbonentKeyValueStorage storage, string key)
        {
            var value = GetOrNull(storage, key);
            return value == null ? (long?)null : long.Parse(value);
        }

        public static int? GetNullableInt(this AbonentKeyValueStorage storage, string key)
        {
            var value = GetOrNull(storage, key);
            // Text written by the long overload parses here only while it is within int range.
            // Larger values make int.Parse throw.
            return value == null ? (int?)null : int.Parse(value);
        }

        public static void Save(this AbonentKeyValueStorage storage, string key, bool value)
        {
            storage.Save(key, value.ToString());
        }

        public static void Save(this AbonentKeyValueStorage storage, string key, Guid? value)
        {
            storage.Save(key, value.HasValue ? value.ToString() : "");
        }
        
        public static void Save(this AbonentKeyValueStorage storage, string key, long? value)
        {
            storage.Save(key, value.HasValue ? value.ToString() : "");
        }

        private static string GetOrNull(AbonentKeyValueStorage storage, string key)
        {
            // Missing and empty are treated the same, so every nullable getter returns null for
            // both.
            if (!storage.TryGet(key, out var value))
                return null;
            return string.IsNullOrEmpty(value) ? null : value;
        }

        public static DateTime? GetDateOrNull(this AbonentKeyValueStorage storage, string key)
        {
            var value = GetOrNull(storage, key);
            // The value comes from DateTime.ToString in the saving overload. Both that call and
            // DateTime.Parse use the current culture.
            return value == null ? (DateTime?)null : DateTime.Parse(value);
        }

        public static void Save(this AbonentKeyValueStorage storage, string key, DateTime? value)
        {
            storage.Save(key, value.HasValue ? value.ToString() : "");
        }
    }
}
