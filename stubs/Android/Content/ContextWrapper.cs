// Stand-in for Android.Content.ContextWrapper (Mono.Android): a context that stands on a base context.
using System;
using Android.Runtime;

namespace Android.Content
{
	public partial class ContextWrapper : Context
	{
		readonly Context baseContext;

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
	}
}
