using System;
using Android.Views;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    /// <summary>
    /// Passes the view's Tag, a boxed int, to the callback; a view without a Tag (a day cell, a
    /// delete button, whose callbacks ignore it) passes -1.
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
            onClick(v.Tag == null ? -1 : (int) v.Tag);
        }
    }
}
