/*
 * Base RecyclerView adapter that holds an array of content items, hands each bound holder its
 * item, and routes clicks back to a callback the caller supplies. Subclasses create the holders in
 * OnCreateViewHolder. Binding here casts every holder to ElbaBaseContentViewHolder and stores the
 * position in the item view's tag.
 */
using System;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.MarketingContent;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.ElbaContent
{
    public abstract class ElbaBaseContentAdapter : RecyclerView.Adapter
    {
        protected readonly LayoutInflater LayoutInflater;
        protected readonly IInternetImagesCache InternetImagesCache;
        protected readonly IUiThread UiThread;

        private IContentItem[] items { get; set; }
        /// <summary>
        /// Replacing the array through the setter refreshes the whole list with
        /// NotifyDataSetChanged. Items are not compared one by one.
        /// </summary>
        public IContentItem[] Items
        {
            get => items;
            set
            {
                items = value;
                NotifyDataSetChanged();
            }
        }
        
        public Action<IContentItem> OnClick { private get; set; }
        
        public override int ItemCount => items.Length;
        
        protected readonly OnClickListener OnClickListener;
        
        public ElbaBaseContentAdapter(LayoutInflater layoutInflater, IInternetImagesCache internetImagesCache, IUiThread uiThread)
        {
            LayoutInflater = layoutInflater;
            InternetImagesCache = internetImagesCache;
            UiThread = uiThread;
            // One listener is shared by all holders. It receives a position and ignores any
            // position past the current array; for example, a click at position 5 after Items
            // shrank to 3 entries does nothing.
            OnClickListener = new OnClickListener(position =>
            {
                if (OnClick != null && Items.Length > position)
                {
                    OnClick(Items[position]);
                }
            });
        }
        
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (position >= Items.Length) return;

            var item = Items[position];
            
            var holder = (ElbaBaseContentViewHolder)viewHolder;
            holder.ItemView.Tag = position;
            holder.UpdateData(item);
        }

        public override long GetItemId(int position)
        {
            // Ids come from each item's hash code, which stable ids in the activity depend on.
            // Out-of-range positions get 0.
            return position < items.Length ? items[position].GetHashCode() : 0;
        }
    }
}
