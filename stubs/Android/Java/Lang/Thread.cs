// Stand-in for Java.Lang.Thread (Mono.Android): the Java view of a thread (the id of a managed thread).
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
