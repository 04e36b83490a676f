/*
 * Full-screen picker for a simplified document status, with search hidden and no filtering. The
 * activity hands Model.Items to SimplifiedDocumentStatusFullscreenAdapter, whose view holder draws
 * each wrapped status as a row. A real status shows its enum description, plus a check mark when
 * selected. An entry with no value hides the content block, shows the bottom hint text instead and
 * is disabled.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Modals;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents
{
    [InnerPageStyle]
    [Activity(WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SimplifiedDocumentStatusComboboxActivity : BaseFullscreenComboboxActivity<MobileSimplifiedDocumentStatus?>
    {
        /// <summary>
        /// Search is off, which matches FilterItems returning the list unchanged.
        /// </summary>
        protected override bool showSearch => false;

        protected override BaseFullscreenComboboxListAdapter<MobileSimplifiedDocumentStatus?> GetAdapter()
        {
            return new SimplifiedDocumentStatusFullscreenAdapter(LayoutInflater, Model.Items);
        }
    }

    public class SimplifiedDocumentStatusFullscreenAdapter : BaseFullscreenComboboxListAdapter<MobileSimplifiedDocumentStatus?>
    {
        public SimplifiedDocumentStatusFullscreenAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<MobileSimplifiedDocumentStatus?>[] items)
            : base(layoutInflater, items)
        {
        }

        /// <summary>
        /// Ignores the search text and returns the same array, so every item always stays listed.
        /// </summary>
        protected override ComboboxDataWrap<MobileSimplifiedDocumentStatus?>[] FilterItems(string text, ComboboxDataWrap<MobileSimplifiedDocumentStatus?>[] originalItems)
        {
            return originalItems;
        }

        protected override BaseViewHolder<ComboboxDataWrap<MobileSimplifiedDocumentStatus?>> GetViewHolder(View view)
        {
            return new SimpleViewHolder(view);
        }

        protected override int GetItemLayoutId() => Resource.Layout.list_item_search_with_arrow;

        protected class SimpleViewHolder : BaseViewHolder<ComboboxDataWrap<MobileSimplifiedDocumentStatus?>>
        {
            private readonly TextView textView;
            private readonly View divider;
            private readonly View lastDivider;
            private readonly View checkImage;
            private readonly View bottomTextView;
            private View contentBlock;

            public SimpleViewHolder(View itemView) : base(itemView)
            {
                textView = itemView.FindViewById<TextView>(Resource.Id.titleTextView);
                divider = itemView.FindViewById(Resource.Id.dividerView);
                lastDivider = itemView.FindViewById(Resource.Id.lastDividerView);
                checkImage = itemView.FindViewById(Resource.Id.checkImageView);
                bottomTextView = itemView.FindViewById(Resource.Id.bottomHantText);
                contentBlock = itemView.FindViewById(Resource.Id.contentBlock);
            }

            public override void UpdateData(ComboboxDataWrap<MobileSimplifiedDocumentStatus?> item, int position)
            {
                base.UpdateData(item, position);

                // The check mark follows Selected alone, so even a valueless entry shows it when
                // selected.
                checkImage.Visibility = item.Selected.ToVisible();

                // Both dividers are hidden on every row, whatever its position.
                lastDivider.Visibility = ViewStates.Gone;
                divider.Visibility = ViewStates.Gone;
                textView.Text = GetText(item);
                // A null Data entry becomes a non-clickable hint row: content hidden, bottom hint
                // shown, item view disabled.
                contentBlock.Visibility = item.Data.HasValue.ToVisible();
                bottomTextView.Visibility = (!item.Data.HasValue).ToVisible();
                ItemView.Enabled = item.Data.HasValue;
            }
            private string GetText(ComboboxDataWrap<MobileSimplifiedDocumentStatus?> data)
            {
                // Null data yields an empty title, since that row shows only the hint.
                if (data.Data.HasValue)
                    return EnumDescriptor.GetDescription(data.Data.Value);
                return "";
            }

        }
    }
}
