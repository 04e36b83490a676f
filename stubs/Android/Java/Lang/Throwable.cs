// Stand-in for Java.Lang.Throwable, Exception and RuntimeException (Mono.Android): Java exceptions as .NET exceptions.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Throwable : System.Exception, IJavaObject
	{
		public Throwable()
		{
		}

		public Throwable(string message) : base(message)
		{
		}

		public Throwable(string message, System.Exception innerException) : base(message, innerException)
		{
		}

		public Throwable(IntPtr handle, JniHandleOwnership transfer)
		{
		}

		public IntPtr Handle
		{
			get { return IntPtr.Zero; }
		}

		public string LocalizedMessage
		{
			get { return Message; }
		}

		public void Dispose()
		{
		}
	}

	public class Exception : Throwable
	{
		public Exception()
		{
		}

		public Exception(string message) : base(message)
		{
		}

		public Exception(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}
	}

	public class RuntimeException : Exception
	{
		public RuntimeException()
		{
		}

		public RuntimeException(string message) : base(message)
		{
		}

		public RuntimeException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}
	}
}

namespace Java.Lang
{
	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException()
		{
		}

		public IllegalArgumentException(string message) : base(message)
		{
		}
	}

	public class IllegalStateException : RuntimeException
	{
		public IllegalStateException()
		{
		}

		public IllegalStateException(string message) : base(message)
		{
		}
	}

	public class IndexOutOfBoundsException : RuntimeException
	{
		public IndexOutOfBoundsException(string message) : base(message)
		{
		}
	}
}

namespace Java.Lang
{
	public class UnsupportedOperationException : RuntimeException
	{
		public UnsupportedOperationException()
		{
		}

		public UnsupportedOperationException(string message) : base(message)
		{
		}
	}
}
