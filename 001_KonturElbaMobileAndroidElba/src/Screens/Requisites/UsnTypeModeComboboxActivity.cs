/*
 * Shows a fullscreen combobox for choosing a nullable UsnType, with the search box hidden. The
 * adapter returns the model's items unfiltered and labels each one from the enum's description.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Requisites
{
    public class UsnTypeModeAdapter : SimpleFullscreenComboboxListAdapter<UsnType?>
    {
        public UsnTypeModeAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<UsnType?>[] items) : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// Search is turned off in the activity, so there is no query to filter by and the original
        /// array is returned as is.
        /// </summary>
        protected override ComboboxDataWrap<UsnType?>[] FilterItems(string text, ComboboxDataWrap<UsnType?>[] originalItems)
        {
            return originalItems;
        }

        /// <summary>
        /// A null value shows as empty text. Otherwise the description is lowercased and prefixed,
        /// so a description "Доходы" gives "УСН доходы".
        /// </summary>
        protected override string GetText(ComboboxDataWrap<UsnType?> data)
        {
            var usnType = data.Data;
            return usnType == null
                ? string.Empty
                : ("УСН " + usnType.Value.GetDescription().ToLowerInvariant());
        }
    }

    [InnerPageStyle]
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class UsnTypeModeComboboxActivity : BaseFullscreenComboboxActivity<UsnType?>
    {
        /// <summary>
        /// Hides the search field, which is why FilterItems never needs to narrow the list.
        /// </summary>
        protected override bool showSearch => false;
        protected override BaseFullscreenComboboxListAdapter<UsnType?> GetAdapter()
        {
            // The adapter receives the model's Items array directly.
            return new UsnTypeModeAdapter(LayoutInflater, Model.Items);
        }
    }
}
