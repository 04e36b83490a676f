/*
 * Builds a view for any item and returns a nullable divider layout id.
 */
using System;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public interface QuasiListAdapter
    {
        View GetView(object item);
        Int32? GetDividerLayoutId();
    }

}
