/*
 * Copies objects by serializing them to a JSON string with JsonSerializer and deserializing it
 * back, so only what that serializer writes survives the copy. Clone(object) targets the runtime
 * type, Clone<T> the static T, and Clone(data, type) the given type.
 */
using System;
using Kontur.Elba.Mobile.Core.Serialization;

namespace Kontur.Elba.Mobile.Core.Helpers
{
	public static class SimpleObjectCopier
	{
		public static object Clone(object data)
		{
			if(data == null) return null;
		    var type = data.GetType();
            var jsonString = JsonSerializer.SerializeToString(data);
		    return JsonSerializer.Deserialize(type, jsonString);
		}
	    
		public static T Clone<T>(this T data)
		{
			return JsonSerializer.Deserialize<T>(JsonSerializer.SerializeToString(data));
		}

		public static object Clone(object data, Type type)
		{
			var jsonString = JsonSerializer.SerializeToString(data);
			return JsonSerializer.Deserialize(type, jsonString);
		}
	}
}
