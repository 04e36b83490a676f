// Stand-in for Android.Content.BroadcastReceiver and BroadcastReceiverAttribute (Mono.Android): receives broadcast intents.
using System;

namespace Android.Content
{
	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		protected BroadcastReceiver()
		{
		}

		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Exported { get; set; }

		public string Permission { get; set; }
	}
}
