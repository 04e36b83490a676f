// Stand-in for Android.Widget.Toast (Mono.Android): a short message; shown toasts are kept so that a runner can print them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Java.Lang;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	public class Toast : Java.Lang.Object
	{
		static readonly object gate = new object();
		static readonly List<Toast> shown = new List<Toast>();

		public Toast(Context context)
		{
		}

		public ICharSequence TextFormatted { get; private set; }

		public static Toast MakeText(Context context, string text, ToastLength duration)
		{
			return MakeText(context, new Java.Lang.String(text ?? ""), duration);
		}

		public static Toast MakeText(Context context, ICharSequence text, ToastLength duration)
		{
			return new Toast(context) { TextFormatted = text };
		}

		public void Show()
		{
			lock (gate)
				shown.Add(this);
		}

		public override string ToString()
		{
			return TextFormatted == null ? "" : TextFormatted.ToString();
		}

		// The toasts shown since the last call, oldest first; taking them clears the list.
		public static IList<Toast> TakeShown()
		{
			lock (gate)
			{
				var result = shown.ToArray();
				shown.Clear();
				return result;
			}
		}
	}
}
