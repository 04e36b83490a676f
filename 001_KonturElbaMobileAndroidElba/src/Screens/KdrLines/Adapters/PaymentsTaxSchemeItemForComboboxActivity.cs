/*
 * Lets the user pick a payments tax scheme from a fullscreen list with search hidden. The activity
 * builds its adapter from Model.Items. The adapter shows each scheme's Caption as row text and
 * never filters, so the whole list is always visible.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.AndroidElba.UI.List;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.StateAlwaysVisible,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class PaymentsTaxSchemeItemForComboboxActivity : BaseFullscreenComboboxActivity<PaymentsTaxSchemeItemForCombobox>
    {
        /// <summary>
        /// Search is hidden; the adapter's filter ignores text in any case.
        /// </summary>
        protected override bool showSearch => false;

        protected override BaseFullscreenComboboxListAdapter<PaymentsTaxSchemeItemForCombobox> GetAdapter()
        {
            return new PaymentsTaxSchemeForComboboxFullscreenAdapter(LayoutInflater,
                Model.Items);
        }
    }

    public class PaymentsTaxSchemeForComboboxFullscreenAdapter : SimpleFullscreenComboboxListAdapter<PaymentsTaxSchemeItemForCombobox>
    {
        public PaymentsTaxSchemeForComboboxFullscreenAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<PaymentsTaxSchemeItemForCombobox>[] items)
            : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// Returns originalItems untouched; the text plays no part.
        /// </summary>
        protected override ComboboxDataWrap<PaymentsTaxSchemeItemForCombobox>[] FilterItems(string text, ComboboxDataWrap<PaymentsTaxSchemeItemForCombobox>[] originalItems)
        {
            return originalItems;
        }

        /// <summary>
        /// Rows display the wrapped scheme's Caption.
        /// </summary>
        protected override String GetText(ComboboxDataWrap<PaymentsTaxSchemeItemForCombobox> data)
        {
            return data.Data.Caption;
        }
    }
}
