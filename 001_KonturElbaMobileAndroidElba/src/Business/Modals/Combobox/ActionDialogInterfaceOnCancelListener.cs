/*
 * Adapts a .NET Action to the Android dialog cancel listener, so cancelling a dialog runs the
 * delegate and ignores the dialog argument.
 */
using System;
using Android.Content;

namespace Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox
{
	public class ActionDialogInterfaceOnCancelListener :
		Java.Lang.Object, IDialogInterfaceOnCancelListener
	{
		
		private readonly Action action;

		public ActionDialogInterfaceOnCancelListener(Action action)
		{
			this.action = action;
		}

		public void OnCancel(IDialogInterface dialog)
		{
			action();
		}
	}
}
