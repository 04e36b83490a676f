// Stand-in for Java.Lang.Thread (Mono.Android): the Java view of a thread (id and name of a managed thread).
using System.Threading;

namespace Java.Lang
{
	public class Thread : Object
	{
		readonly System.Threading.Thread thread;

		internal Thread(System.Threading.Thread thread)
		{
			this.thread = thread;
		}

		public long Id
		{
			get { return thread.ManagedThreadId; }
		}

		public string Name
		{
			get { return thread.Name; }
		}

		public static Thread CurrentThread()
		{
			return new Thread(System.Threading.Thread.CurrentThread);
		}

		public override bool Equals(object obj)
		{
			return obj is Thread other && other.thread == thread;
		}

		public override int GetHashCode()
		{
			return thread.GetHashCode();
		}
	}
}
