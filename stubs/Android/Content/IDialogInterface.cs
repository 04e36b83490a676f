// Stand-in for Android.Content.IDialogInterface, its listener interfaces, DialogClickEventArgs and DialogButtonType (Mono.Android).
using System;
using Android.Runtime;

namespace Android.Content
{
	public interface IDialogInterface : IJavaObject
	{
		void Dismiss();
	}

	public interface IDialogInterfaceOnCancelListener : IJavaObject
	{
		void OnCancel(IDialogInterface dialog);
	}

	public interface IDialogInterfaceOnDismissListener : IJavaObject
	{
		void OnDismiss(IDialogInterface dialog);
	}

	/// <summary>
	/// Empty in this stub, whereas Android's listener declares OnClick with the dialog and the
	/// button pressed.
	/// </summary>
	public interface IDialogInterfaceOnClickListener : IJavaObject
	{
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which)
		{
			Which = which;
		}

		public int Which { get; }
	}

	public enum DialogButtonType
	{
		Neutral = -3,
		Negative = -2,
		Positive = -1,
	}
}
