/*
 * Lets the user pick a tax type from a fullscreen list with search hidden, drawn by
 * TaxTypeItemFullscreenAdapter.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.AndroidElba.UI.List;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.StateAlwaysVisible,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class TaxTypeForComboboxActivity : BaseFullscreenComboboxActivity<TaxTypeItem>
    {
        protected override bool showSearch => false;

        /// <summary>
        /// Builds the adapter over the model's items.
        /// </summary>
        protected override BaseFullscreenComboboxListAdapter<TaxTypeItem> GetAdapter()
        {
            return new TaxTypeItemFullscreenAdapter(LayoutInflater,
                Model.Items);
        }
    }
}
