/*
 * Adapts a long-click callback to Android's listener and passes the clicked view's Tag as an int.
 * The Action overload always returns true, which reports the long click as consumed.
 */
#nullable enable
using System;
using Android.Views;
using Java.Lang;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class OnLongClickListener : Java.Lang.Object, View.IOnLongClickListener
    {
        private readonly Func<int, bool> onClick;

        public OnLongClickListener(Func<int, bool> onClick)
        {
            this.onClick = onClick;
        }

        public OnLongClickListener(Action<int> onClick)
        {
            this.onClick = position =>
            {
                onClick(position);

                return true;
            };
        }

        public bool OnLongClick(View? v)
        {
            return onClick((int) v.Tag);
        }
    }
}
