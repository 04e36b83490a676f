// Stand-in for Android.Content.ContextWrapper (Mono.Android): a context that stands on a base context.
using System;
using Android.Runtime;

namespace Android.Content
{
	public partial class ContextWrapper : Context
	{
		Context baseContext;

		public ContextWrapper(Context @base)
		{
			baseContext = @base;
		}

		protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public virtual Context BaseContext
		{
			get { return baseContext; }
		}

		protected virtual void AttachBaseContext(Context @base)
		{
			baseContext = @base;
		}

		internal void Attach(Context @base)
		{
			AttachBaseContext(@base);
		}
	}
}
