/*
 * Loads settings from the JSON stored in the "settings.txt" resource and turns its sections into
 * typed objects. ResourceSettingsLoader parses the resource the first time Instance is read, then
 * shares that one SettingsLoader. SettingsLoader finds a section by key. With no key, the key is
 * the settings type name without its "Settings" suffix, so ProfilerSettings reads the "Profiler"
 * section. Convert then maps a JSON array to a typed array one element at a time, an object
 * through Json.NET deserialization, and a scalar through Convert.ChangeType with invariant
 * culture.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Newtonsoft.Json.Linq;

namespace Kontur.Elba.Mobile.Core.Configuration.Infrastructure
{
    public static class ResourceSettingsLoader
    {
        public static SettingsLoader Instance => lazy.Value;

        private static readonly Lazy<SettingsLoader> lazy =
            new Lazy<SettingsLoader>(() =>
                new SettingsLoader(JToken.Parse(Resources.ResourceManager.GetString("settings.txt"))));
    }

    public class SettingsLoader
    {
        private readonly JToken rootObject;

        public SettingsLoader(JToken root)
        {
            rootObject = root;
        }

        public T Get<T>(string key = null)
        {
            return (T) Get(typeof(T), key);
        }

        public object Get(Type settingsType, string key = null)
        {
            // A missing key yields no token, which Convert returns as null. Get<T> then throws
            // when T is a non-nullable value type.
            return Convert(rootObject[key ?? settingsType.Name.RemoveSuffix("Settings")], settingsType);
        }

        internal static object Convert(object value, Type convertTo)
        {
            if (value == null) return null;

            // Arrays are split only when the target is an array type; for other targets the array
            // token reaches ParseValue, which throws.
            if (value is JArray jArray && convertTo.IsArray)
            {
                var elementType = convertTo.GetElementType();
                return jArray.Select(x => ParseValue(elementType, x)).CastToArrayOf(elementType);
            }

            // A non-null value that is not a JToken becomes null here and makes ParseValue throw.
            return ParseValue(convertTo, value as JToken);
        }

        private static object ParseValue(Type convertTo, JToken jToken)
        {
            if (jToken is JObject jObject) return jObject.ToObject(convertTo);
            if (jToken is JValue jValue)
            {
                var type = convertTo;
                // ChangeType cannot target Nullable<T>, so a JSON null returns null and any other
                // value is converted to the underlying type; 5 for int? yields an int 5.
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    if (jValue.Value == null)
                    {
                        return null;
                    }

                    type = Nullable.GetUnderlyingType(type);
                }

                return System.Convert.ChangeType(jValue.Value, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException($"Cannot parse jToken {jToken}");
        }
    }
}
