/*
 * Lists optional document statuses in a fullscreen combobox, one simple_cell row per status, with
 * the caption taken from GetStatusName. Filtering is disabled, so any search text yields the full
 * array. Each row's holder hides the bottom Diadoc text when created. It shows the text again only
 * for the row flagged LastItem, and only when the adapter was built with showBottomTextForDiadoc
 * set.
 */
using System;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.Screens.Contractors.Adapters;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Documents.Adapters
{
	public class MobileDocumentStatusForComboboxFullscreenAdapter : SimpleFullscreenComboboxListAdapter<MobileDocumentStatus?>
	{
		private readonly bool showBottomTextForDiadoc;

		public MobileDocumentStatusForComboboxFullscreenAdapter(LayoutInflater layoutInflater,
			ComboboxDataWrap<MobileDocumentStatus?>[] items,
			bool showBottomTextForDiadoc) : base(layoutInflater, items)
		{
			this.showBottomTextForDiadoc = showBottomTextForDiadoc;
		}

		protected override int GetItemLayoutId()
		{
			return Resource.Layout.simple_cell;
		}

		protected override ComboboxDataWrap<MobileDocumentStatus?>[] FilterItems(string text, ComboboxDataWrap<MobileDocumentStatus?>[] originalItems)
		{
			// The original items are returned whatever the text is, so the list never narrows.
			return originalItems;
		}

		protected override BaseFullscreenComboboxListAdapter<MobileDocumentStatus?>.BaseViewHolder<ComboboxDataWrap<MobileDocumentStatus?>> GetViewHolder(View view)
		{
			// GetText is passed to the holder as its text source, so row captions come from
			// GetStatusName.
			return new DocumentStatusCellViewHolder(view, GetText, ShowDividerAlways, showBottomTextForDiadoc);
		}

		protected override string GetText(ComboboxDataWrap<MobileDocumentStatus?> data)
		{
			return data.Data.GetStatusName();
		}

		private class DocumentStatusCellViewHolder : SimpleViewHolder
		{
			private readonly bool showBottomTextForDiadoc;
			private readonly View bottomDiadocSpecialTextView;

			public DocumentStatusCellViewHolder(View itemView, Func<ComboboxDataWrap<MobileDocumentStatus?>, string> onTextChanged,
				bool showDividerAlways, bool showBottomTextForDiadoc) : base(itemView, onTextChanged, showDividerAlways)
			{
				this.showBottomTextForDiadoc = showBottomTextForDiadoc;
				bottomDiadocSpecialTextView = itemView.FindViewById(Resource.Id.BottomDiadocSpecialTextView);
				// The view starts hidden, so a row shows no bottom text until UpdateData decides.
				bottomDiadocSpecialTextView.Visibility = ViewStates.Gone;
			}

			public override void UpdateData(ComboboxDataWrap<MobileDocumentStatus?> item, int position)
			{
				base.UpdateData(item, position);
				// Visibility is written on every bind in both directions. With the flag true, only
				// the row whose LastItem is true shows the text; with the flag false, no row does.
				bottomDiadocSpecialTextView.Visibility = (showBottomTextForDiadoc && item.LastItem).ToVisible();
			}
		}
	}
}
