/*
 * Lists document templates in a fullscreen combobox and supplies sticky group headers for them.
 * Each template row shows the template's name, plus a check mark when it is selected. A template
 * whose Id is Guid.Empty is drawn as a footer block with HTML text instead of a normal row. Header
 * ids come from the template type, so templates of the same type share one id, and each type has a
 * fixed header caption. Search text never filters the list.
 */
using System;

using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.Binding;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.AndroidElba.UI.List;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.KdrLines.Adapters
{
    public class DocumentTemplateFullscreenAdapter : BaseFullscreenComboboxListAdapter<DocumentTemplate>, IStickyHeaderAdapter
    {
        /// <summary>
        /// Kept for inflating header views, which the sticky header methods create themselves.
        /// </summary>
        private readonly LayoutInflater layoutInflater;


        public DocumentTemplateFullscreenAdapter(
            LayoutInflater layoutInflater,
            ComboboxDataWrap<DocumentTemplate>[] items)
            : base(layoutInflater, items)
        {
            this.layoutInflater = layoutInflater;
        }

        protected override BaseViewHolder<ComboboxDataWrap<DocumentTemplate>> GetViewHolder(View view)
        {
            return new DocumentTemplateViewHolder(view);
        }

        protected override int GetItemLayoutId()
        {
            return Resource.Layout.document_template_fullscreen_combobox_list_item_layout;
        }

        protected override ComboboxDataWrap<DocumentTemplate>[] FilterItems(
            string text,
            ComboboxDataWrap<DocumentTemplate>[] originalItems)
        {
            return originalItems;
        }


        #region IStickyHeaderAdapter members

        /// <summary>
        /// Inflates header_items_layout with attachToRoot false, so the parent only supplies layout
        /// parameters and the new view is not added to it.
        /// </summary>
        public RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent)
        {
            var viewHolder =
                new HeaderViewHolder(
                    layoutInflater.Inflate(Resource.Layout.header_items_layout, parent, attachToRoot: false));
            return viewHolder;
        }

        /// <summary>
        /// Positions at or past the end of Items are ignored, and the header view keeps what it
        /// showed before. Any other holder is cast on the assumption that it came from
        /// OnCreateHeaderViewHolder.
        /// </summary>
        public void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (position >= Items.Length)
            {
                return;
            }

            var headerViewHolder = (HeaderViewHolder)viewHolder;
            headerViewHolder.UpdateData(Items[position]);
        }

        /// <summary>
        /// Gives each position the name of its template type: an Elba template yields "Elba" and an
        /// Extern one yields "Extern", so equal types give equal ids. An empty list, a position
        /// past the end, or an ArgumentOutOfRangeException while reading the item all yield "EMPTY"
        /// instead.
        /// </summary>
        public string GetHeaderId(int position)
        {
            try
            {
                if (Items.Length == 0)
                {
                    return "EMPTY";
                }

                if (position >= Items.Length)
                {
                    return "EMPTY";
                }

                return Items[position].Data.TemplateType.ToString();
            }
            catch (ArgumentOutOfRangeException)
            {
                return "EMPTY";
            }
        }

        /// <summary>
        /// Every position, including the footer entry, reports that it has a header.
        /// </summary>
        public bool ItemHasHeader(int position)
        {
            return true;
        }

        #endregion


        private class HeaderViewHolder : RecyclerView.ViewHolder
        {
            private readonly TextView groupOfOperationsTextView;

            public HeaderViewHolder(View view) : base(view)
            {
                groupOfOperationsTextView = view.FindViewById<TextView>(Resource.Id.group_of_operations_text);
            }

            public void UpdateData(ComboboxDataWrap<DocumentTemplate> item)
            {
                // Elba and Extern templates get their group captions. The Extern header also gets
                // 8 dp more top padding, converted to pixels and added to its current padding.
                switch (item.Data.TemplateType)
                {
                    case MobileDocumentTemplateType.Elba:
                        groupOfOperationsTextView.Text = "Шаблоны Эльбы";
                        break;
                    case MobileDocumentTemplateType.Extern:
                        groupOfOperationsTextView.Text = "Собственные шаблоны";
                        groupOfOperationsTextView.SetPadding(
                            groupOfOperationsTextView.PaddingLeft,
                            groupOfOperationsTextView.PaddingTop + UIHelpersAndroid.ConvertDpToPixels(8),
                            groupOfOperationsTextView.PaddingRight,
                            groupOfOperationsTextView.PaddingBottom);
                        break;
                }
            }
        }

        protected class DocumentTemplateViewHolder : BaseViewHolder<ComboboxDataWrap<DocumentTemplate>>
        {
            private readonly TextView textView;
            private readonly View divider;
            private readonly View lastDivider;
            private readonly View checkImage;
            private readonly View mainСellBlock;
            private readonly SpecialTextView footerSpecialTextView;


            public DocumentTemplateViewHolder(View itemView)
                : base(itemView)
            {
                textView = itemView.FindViewById<TextView>(Resource.Id.combobox_document_templates_fullscreen_item_text_view);
                divider = itemView.FindViewById(Resource.Id.combobox_document_templates_fullscreen_item_divider);
                lastDivider = itemView.FindViewById(Resource.Id.combobox_document_templates_fullscreen_item_last_divider);
                checkImage = itemView.FindViewById(Resource.Id.item_selected_image);
                mainСellBlock = itemView.FindViewById(Resource.Id.main_cell);
                footerSpecialTextView = itemView.FindViewById<SpecialTextView>(Resource.Id.footer_special_text_view);
                // The footer HTML is set once here because it is the same for every row;
                // UpdateData only switches its visibility.
                footerSpecialTextView.Html = DocumentTemplatesComboboxHelper.FooterTextHTML;
            }

            public override void UpdateData(ComboboxDataWrap<DocumentTemplate> item, int position)
            {
                base.UpdateData(item, position);

                checkImage.Visibility = item.Selected.ToVisible();
                // An empty Id marks the footer entry: the dividers and the main cell are hidden
                // and only the footer text shows. Any other template shows its cell and top
                // divider and hides the footer. The last divider stays hidden in both cases.
                // Setting every view on each call stops a reused row from keeping the other case's
                // state.
                if (item.Data.Id == Guid.Empty)
                {
                    lastDivider.Visibility = ViewStates.Gone;
                    divider.Visibility = ViewStates.Gone;
                    mainСellBlock.Visibility = ViewStates.Gone;
                    footerSpecialTextView.IsVisible = true;
                }
                else
                {
                    lastDivider.Visibility = ViewStates.Gone;
                    divider.Visibility = ViewStates.Visible;
                    mainСellBlock.Visibility = ViewStates.Visible;
                    footerSpecialTextView.IsVisible = false;
                }
                textView.Text = item.Data.Name;
            }
        }
    }
}
