using System;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    /// <summary>
    /// Passes the new checked state to the callback. Set with SetOnCheckedChangeListener, it
    /// replaces the earlier listener instead of adding to it.
    /// </summary>
    public class CheckedChangeListener : Java.Lang.Object, CompoundButton.IOnCheckedChangeListener
    {
        private readonly Action<bool> action;

        public CheckedChangeListener(Action<bool> action)
        {
            this.action = action;
        }

        public void OnCheckedChanged(CompoundButton buttonView, bool isChecked)
        {
            action(isChecked);
        }
    }
}
