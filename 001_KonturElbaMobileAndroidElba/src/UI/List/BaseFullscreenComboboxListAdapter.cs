/*
 * Base RecyclerView adapter for a fullscreen combobox list that can be narrowed by search text. It
 * keeps two arrays: realItems holds the full data set, and Items holds what is currently shown,
 * which is either that same array or the result of the subclass's FilterItems. Search and
 * UpdateDataset both end in a full refresh on the calling thread. UpdateDataset reapplies the last
 * search, so new data stays filtered the same way. Rows are bound by position, and clicks are
 * mapped back to the shown Items, not the full set.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Helpers;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public abstract class BaseFullscreenComboboxListAdapter<TItem> : RecyclerView.Adapter
    {
        private readonly LayoutInflater layoutInflater;

        /// <summary>
        /// Protected so subclasses can read the visible, possibly filtered, rows. This class only
        /// ever replaces the array and never edits it in place.
        /// </summary>
        protected ComboboxDataWrap<TItem>[] Items;
        private ComboboxDataWrap<TItem>[] realItems;

        private readonly OnClickListener onClickListener;

        private string lastSearchText;

        public Action<ComboboxDataWrap<TItem>> OnClick { get; set; }

        protected abstract ComboboxDataWrap<TItem>[] FilterItems(string text, ComboboxDataWrap<TItem>[] originalItems);

        protected abstract BaseViewHolder<ComboboxDataWrap<TItem>> GetViewHolder(View view);
        protected abstract int GetItemLayoutId();

        protected BaseFullscreenComboboxListAdapter(LayoutInflater layoutInflater, ComboboxDataWrap<TItem>[] items)
        {
            this.Items = items;
            this.realItems = items;
            this.layoutInflater = layoutInflater;

            this.onClickListener = new OnClickListener(position =>
            {
                if (this.OnClick != null && this.Items.Length > position)
                    this.OnClick(this.Items[position]);
            });
        }

        public void Search(string text)
        {
            this.lastSearchText = text;
            // Empty text shows everything. A null from FilterItems also falls back to the full set
            // rather than leaving the list without an array.
            if (text.IsNotFilled())
                this.Items = realItems;
            else
            {
                var filteredItems = this.FilterItems(text, this.realItems);

                this.Items = filteredItems ?? realItems;
            }
            NotifyDataSetChanged();
        }

        public void UpdateDataset(ComboboxDataWrap<TItem>[] newOriginalItems)
        {
            // A null data set is ignored, which keeps the current rows and filter.
            if (newOriginalItems == null)
                return;

            this.realItems = newOriginalItems;
            this.Search(lastSearchText);
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (position >= Items.Length)
                return;
            var item = Items[position];
            ((BaseViewHolder<ComboboxDataWrap<TItem>>)viewHolder).UpdateData(item, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = layoutInflater.Inflate(this.GetItemLayoutId(), parent, false);
            view.SetOnClickListener(onClickListener);

            return GetViewHolder(view);
        }

        public override int ItemCount
        {
            get { return Items.Length; }
        }

        public abstract class BaseViewHolder<T2> : RecyclerView.ViewHolder where T2 : ComboboxDataWrap<TItem>
        {
            private readonly View itemView;

            public virtual void UpdateData(T2 item, int position)
            {
                itemView.Tag = (Object)position;
            }

            protected BaseViewHolder(View itemView) : base(itemView)
            {
                this.itemView = itemView;
            }
        }
    }
}
