// Stand-in for Java.Lang.String (Mono.Android): a Java string wrapping a .NET string.
namespace Java.Lang
{
	public sealed class String : Object, ICharSequence
	{
		readonly string value;

		public String()
		{
			value = "";
		}

		public String(string value)
		{
			this.value = value ?? "";
		}

		public char CharAt(int index)
		{
			return value[index];
		}

		public int Length()
		{
			return value.Length;
		}

		public ICharSequence SubSequenceFormatted(int start, int end)
		{
			return new String(value.Substring(start, end - start));
		}

		public override string ToString()
		{
			return value;
		}

		public override bool Equals(object obj)
		{
			var other = obj as String;
			return other != null && other.value == value;
		}

		public override int GetHashCode()
		{
			// Uses the .NET string hash, not the Java hashCode the real class gives.
			return value.GetHashCode();
		}
	}
}
