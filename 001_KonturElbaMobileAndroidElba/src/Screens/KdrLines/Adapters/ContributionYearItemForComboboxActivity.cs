/*
 * Lets the user pick a contribution year from a fullscreen list with search hidden. The activity
 * builds the adapter from Model.Items. The adapter labels each row with the item's Title and does
 * no text filtering.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.AndroidElba.UI.List;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.StateAlwaysVisible,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class ContributionYearItemForComboboxActivity : BaseFullscreenComboboxActivity<ContributionYearItem>
    {
        /// <summary>
        /// Hides search, so the filter below is not driven by typed text.
        /// </summary>
        protected override bool showSearch => false;

        protected override BaseFullscreenComboboxListAdapter<ContributionYearItem> GetAdapter()
        {
            return new ContributionYearItemAdapter(LayoutInflater,
                Model.Items);
        }
    }

    public class ContributionYearItemAdapter : SimpleFullscreenComboboxListAdapter<ContributionYearItem>
    {
        public ContributionYearItemAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<ContributionYearItem>[] items)
            : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// Returns the adapter's own Items property, not the originalItems argument, and ignores
        /// the text, so the list stays as the adapter currently holds it.
        /// </summary>
        protected override ComboboxDataWrap<ContributionYearItem>[] FilterItems(string text, ComboboxDataWrap<ContributionYearItem>[] originalItems)
        {
            return Items;
        }

        protected override String GetText(ComboboxDataWrap<ContributionYearItem> data)
        {
            // Each row shows the year item's Title.
            return data.Data.Title;
        }
    }
}
