/*
 * Adapts a .NET delegate to Android's dialog click listener; deriving from Java.Lang.Object lets
 * Android hold it as a Java object.
 */
using System;
using Android.Content;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class DialogInterfaceOnClickListener : Object, IDialogInterfaceOnClickListener
    {
        private readonly Action onClick;

        public DialogInterfaceOnClickListener()
        {
        }

        public DialogInterfaceOnClickListener(Action onClick)
        {
            this.onClick = onClick;
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // The button index is ignored, and the parameterless constructor gives a listener that
            // does nothing.
            onClick?.Invoke();
        }
    }
}
