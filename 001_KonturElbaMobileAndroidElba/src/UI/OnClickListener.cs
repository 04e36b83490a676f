using System;
using Android.Views;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    /// <summary>
    /// Passes the view's Tag, which must hold a boxed int, to the callback.
    /// </summary>
    public class OnClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private readonly Action<int> onClick;

        public OnClickListener(Action<int> onClick)
        {
            this.onClick = onClick;
        }

        public void OnClick(View v)
        {
            onClick((int) v.Tag);
        }
    }
}
