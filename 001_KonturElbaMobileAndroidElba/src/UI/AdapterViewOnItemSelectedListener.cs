/*
 * Forwards spinner selections to a .NET callback, passing the value the adapter maps to the
 * selected position. The first selection event after construction is swallowed by the flag, so
 * only later selections reach the callback.
 */
using System;

using Android.Views;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class AdapterViewOnItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
    {
        private readonly XSpinnerAdapter spinnerAdapter;
        private readonly Action<object> callback;
        private bool firstTimeItemSelected;

        public AdapterViewOnItemSelectedListener(XSpinnerAdapter spinnerAdapter, Action<object> callback)
        {
            this.spinnerAdapter = spinnerAdapter;
            this.callback = callback;
            firstTimeItemSelected = false;
        }

        public void OnItemSelected(AdapterView parent, View view, int position, long id)
        {
            if (!firstTimeItemSelected)
            {
                firstTimeItemSelected = true;
                return;
            }

            callback(spinnerAdapter.GetValue(position));
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }
    }
}
