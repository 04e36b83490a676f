/*
 * Generic RecyclerView adapter for a single row layout. The subclass gives the layout resource and
 * builds the view holder, and the holder binds each item through IBindHolder. Assigning Items
 * replaces the list and refreshes it on the calling thread.
 */
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Object = System.Object;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public abstract class ItemsListAdapter<TItem, TViewHolder>: RecyclerView.Adapter
        where TViewHolder : RecyclerView.ViewHolder, IBindHolder<TItem>
    {
        private readonly Activity activity;
        private System.Collections.Generic.IList<TItem> items;
        
        protected abstract int ItemResource { get; }

        protected abstract TViewHolder CreateViewHolder(View view);

        protected ItemsListAdapter(Activity activity)
        {
            items = new System.Collections.Generic.List<TItem>();
            this.activity = activity;
        }

        public System.Collections.Generic.IList<TItem> Items
        {
            get { return items; }
            set
            {
                items = value;
                NotifyDataSetChanged();
            }
        }

        public override int ItemCount => items.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // A holder of another type is left unbound rather than cast.
            if (holder is TViewHolder viewHolder)
            {
                var item = Items[position];
                viewHolder.Bind(item);
            }
        }

	    protected View CreateItemView(int viewType)
	    {
		    // Inflating with a null root means layout parameters on the row's root element are not
		    // resolved against the RecyclerView. viewType is ignored, so every row uses
		    // ItemResource.
		    return activity.LayoutInflater.Inflate(ItemResource, null, false);
	    }

	    public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = CreateItemView(viewType);
            return CreateViewHolder(view);
        }
    }
}
