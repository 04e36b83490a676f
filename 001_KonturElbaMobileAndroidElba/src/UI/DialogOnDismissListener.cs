/*
 * Adapts a .NET action to Android's dialog dismiss listener, calling it whenever the dialog is
 * dismissed.
 */
using System;

using Android.Content;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	public class DialogOnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
	{
		private readonly Action onDismiss;

		public DialogOnDismissListener(Action onDismiss)
		{
			this.onDismiss = onDismiss;
		}

		public void OnDismiss(IDialogInterface dialog)
		{
			onDismiss();
		}
	}
}
