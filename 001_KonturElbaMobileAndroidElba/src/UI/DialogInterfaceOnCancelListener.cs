/*
 * Adapts a .NET action to Android's dialog cancel listener, calling the action each time the
 * dialog is cancelled.
 */
using System;

using Android.Content;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class DialogInterfaceOnCancelListener : Java.Lang.Object, IDialogInterfaceOnCancelListener
	{
		private readonly Action onCancel;

		public DialogInterfaceOnCancelListener(Action onCancel)
		{
			this.onCancel = onCancel;
		}

		public void OnCancel(IDialogInterface dialog)
		{
			onCancel();
		}
	}
}
