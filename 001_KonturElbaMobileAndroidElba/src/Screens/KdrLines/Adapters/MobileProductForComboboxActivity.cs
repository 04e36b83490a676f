/*
 * Lets the user pick a product type in a fullscreen combobox without search. The items are
 * nullable, so the list can hold an entry with no type. The adapter shows each type as the
 * description EnumDescriptor gives its enum value, shows a null entry as an empty row, and never
 * filters.
 */
using Android.App;
using Android.Content.PM;
using Android.Animation;
using Android.Graphics;
using Android.Views;
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;
using Android.Support.V4.Widget;
using Android.Support.Design.Widget;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Reflection = Kontur.Elba.Mobile.Core.Helpers.Reflection;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    [InnerPageStyle]
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustPan,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MobileProductTypeForComboboxActivity
        : BaseFullscreenComboboxActivity<MobileProductType?>
    {
        protected override bool showSearch => false;
        

        /// <summary>
        /// A new adapter wraps the model's current items on each call.
        /// </summary>
        protected override BaseFullscreenComboboxListAdapter<MobileProductType?> GetAdapter()
        {
            return new MobileProductTypeComboboxFullscreenAdapter(LayoutInflater, Model.Items);
        }
    }

    /// <summary>
    /// Shows each nullable product type as plain text through the base simple-text adapter.
    /// </summary>
    public class MobileProductTypeComboboxFullscreenAdapter : SimpleFullscreenComboboxListAdapter<MobileProductType?>
    {
        public MobileProductTypeComboboxFullscreenAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<MobileProductType?>[] items)
            : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// Search is off in the activity, and this method returns the array unchanged for any text.
        /// </summary>
        protected override ComboboxDataWrap<MobileProductType?>[] FilterItems(
            string text,
            ComboboxDataWrap<MobileProductType?>[] originalItems)
        {
            return originalItems;
        }

        /// <summary>
        /// A value with HasValue true becomes its enum description. A null entry yields "", so it
        /// shows as a row with no text instead of throwing on Value.
        /// </summary>
        protected override string GetText(ComboboxDataWrap<MobileProductType?> data)
        {
            return data.Data.HasValue ? Reflection.EnumDescriptor.GetDescription(data.Data.Value) : "";
        }
    }
}
