/*
 * Builds one row view per contractor debt for a quasi-list. GetView inflates a fresh item layout
 * on each call, fills in the contractor name, debt count and debt sum, and adds a click ripple.
 * GetDividerLayoutId supplies the margined divider layout id.
 */
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.MainScreen;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard
{
    public class ContractorTasksQuasiListAdapter : QuasiListAdapter
    {
        private readonly LayoutInflater layoutInflater;

        public ContractorTasksQuasiListAdapter(LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        public View GetView(object item)
        {
            // The item must be a ContractorsDebt; any other type makes this cast throw
            // InvalidCastException.
            var contractorsDebt = (ContractorsDebt)item;
            // Inflated with no parent and not attached, so the caller places the row; no view is
            // reused between calls.
            var layout = layoutInflater.Inflate(Resource.Layout.contractor_tasks_quasi_list_item, null, false);
            layout.FindViewById<TextView>(Resource.Id.ContractorNameTextView).Text = contractorsDebt.ContractorName;
            layout.FindViewById<TextView>(Resource.Id.DebtCount).Text = contractorsDebt.Count;
            layout.FindViewById<MoneyTextView>(Resource.Id.DebtSum).Sum = contractorsDebt.Sum;
            UIHelpersAndroid.AddClickRippleAnimation(layout, layoutInflater.Context);
            return layout;
        }

        public int? GetDividerLayoutId()
        {
            return Resource.Layout.list_divider_margined;
        }
    }
}
