/*
 * Converts objects to and from JSON with a single shared Newtonsoft serializer. Stream, byte-array
 * and string forms all end in the two stream methods. Strings pass through UTF-8 bytes in a
 * MemoryStream.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Kontur.Elba.Mobile.Core.Serialization
{
    public static class JsonSerializer
    {
        /// <summary>
        /// Created on first use with default settings and shared by every call.
        /// </summary>
        private static readonly Lazy<Newtonsoft.Json.JsonSerializer> newton = new Lazy<Newtonsoft.Json.JsonSerializer>(() => new Newtonsoft.Json.JsonSerializer());

        public static object Deserialize(Type objectType, Stream source)
        {
            // Disposing the reader also closes the caller's stream, so callers must not reuse it
            // afterwards.
            using (var textReader = new StreamReader(source))
                return newton.Value.Deserialize(textReader, objectType);
        }

        public static void Serialize(object value, Stream destination)
        {
            using (var textWriter = new StreamWriter(destination))
                newton.Value.Serialize(textWriter, value);
        }

        public static byte[] Serialize(object value)
        {
            using (var memory = new MemoryStream())
            {
                Serialize(value, memory);
                // ToArray still works after the StreamWriter has closed the MemoryStream.
                return memory.ToArray();
            }
        }

        public static T Deserialize<T>(this string source)
        {
            return (T)Deserialize(typeof(T), source);
        }

        public static T Deserialize<T>(Stream source)
        {
            return (T)Deserialize(typeof(T), source);
        }

        public static string SerializeToString(this object value)
        {
            var bytes = Serialize(value);
            // StreamWriter writes UTF-8 without a byte-order mark by default, so this decoding
            // yields plain JSON text.
            return Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
        
        public static object Deserialize(Type objectType, string source)
        {
            var bytes = Encoding.UTF8.GetBytes(source);
            using (var memory = new MemoryStream(bytes, 0, bytes.Length))
                return Deserialize(objectType, memory);
        }
    }
}
