// Stand-in for Java.Lang.Class (Mono.Android): the Java class of a managed peer type.
using System;

namespace Java.Lang
{
	public sealed class Class : Object
	{
		public Class(Type type)
		{
			Type = type;
		}

		public Type Type { get; }

		public string Name
		{
			// This is the .NET full name of the type, not the Java class name the real Class
			// reports.
			get { return Type.FullName; }
		}

		public static Class FromType(Type type)
		{
			return new Class(type);
		}

		public Java.Lang.Reflect.Field GetDeclaredField(string name)
		{
			var field = Type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (field == null)
				throw new NoSuchFieldException(name);
			return new Java.Lang.Reflect.Field(field);
		}

		public override string ToString()
		{
			return "class " + Name;
		}

		public override bool Equals(object obj)
		{
			return obj is Class other && other.Type == Type;
		}

		public override int GetHashCode()
		{
			return Type.GetHashCode();
		}
	}

	public class NoSuchFieldException : Exception
	{
		public NoSuchFieldException(string message) : base(message)
		{
		}
	}
}
