// Stand-in for Java.Lang.Object (Mono.Android): the root of every Java-side peer; here a plain managed object.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
		}

		public bool IsDisposed { get; private set; }

		public void Dispose()
		{
			if (IsDisposed)
				return;
			IsDisposed = true;
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		public static implicit operator Object(string value)
		{
			return value == null ? null : new String(value);
		}

		public static implicit operator Object(int value)
		{
			return new Integer(value);
		}

		public static implicit operator Object(long value)
		{
			return new Long(value);
		}

		public static implicit operator Object(bool value)
		{
			return new Boolean(value);
		}

		public static implicit operator Object(double value)
		{
			return new Double(value);
		}

		// As Mono.Android's conversion (Convert.ToInt32): no object gives 0, so a click listener reading an unset tag goes on.
		public static explicit operator int(Object value)
		{
			if (value == null)
				return 0;
			var integer = value as Integer;
			if (integer == null)
				throw new InvalidCastException("Unable to convert instance of type '" + value.GetType().FullName + "' to type 'java.lang.Integer'.");
			return integer.Value;
		}

		public static explicit operator string(Object value)
		{
			return value == null ? null : value.ToString();
		}
	}
}
