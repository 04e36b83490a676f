/*
 * Shows a full-screen combobox list for picking a contractor group item as a filter, with search
 * turned on. The base activity drives the screen and asks this class only for the search flag and
 * the list adapter, which is built over Model.Items with the activity's LayoutInflater.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Android.Runtime;
using Android.Views.InputMethods;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Binding;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Contractors
{
    [Kontur.Elba.Mobile.AndroidElba.UI.Styles.InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ContractorGroupItemForComboboxFilterActivity : BaseFullscreenComboboxActivity<ContractorGroupItemForComboboxFilter>
    {
        protected override bool showSearch => true;

        protected override BaseFullscreenComboboxListAdapter<ContractorGroupItemForComboboxFilter> GetAdapter()
        {
            // Model is read here, so the base class must set the model before it asks for the
            // adapter.
            return new ContractorGroupItemForComboboxFilterAdapter(LayoutInflater, Model.Items);
        }
    }
}
