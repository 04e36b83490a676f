// Stand-in for Java.Lang.Reflect.Field (Mono.Android): a field of a class, read through .NET reflection.
using System.Reflection;

namespace Java.Lang.Reflect
{
	public sealed class Field : Java.Lang.Object
	{
		readonly FieldInfo field;

		internal Field(FieldInfo field)
		{
			this.field = field;
		}

		public bool Accessible { get; set; }

		public Java.Lang.Object Get(Java.Lang.Object obj)
		{
			if (!Accessible && !field.IsPublic)
				throw new IllegalAccessException(field.Name);
			return field.GetValue(obj) as Java.Lang.Object;
		}
	}

	public class IllegalAccessException : Java.Lang.Exception
	{
		public IllegalAccessException(string message) : base(message)
		{
		}
	}
}
