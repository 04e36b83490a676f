/*
 * Base RecyclerView adapter for autocomplete suggestion lists. Subclasses supply the row layout
 * and view holder, while this class keeps the current suggestions array, binds rows by position
 * and turns row clicks into OnClick calls with the matching item. Assigning Items swaps the array
 * and posts a full refresh to the UI thread of the activity held by ActivityKeeper, so the setter
 * can be called from a background thread. Each holder stores its bound position in the row view's
 * Tag.
 */
using System;
using Android.App;
using Android.Support.V7.Widget;
using Android.Views;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public abstract class BaseAutocompleteListAdapter<T> : RecyclerView.Adapter
        where T : IAutocompleteSourceItem<T>
    {
        private readonly LayoutInflater layoutInflater;
        
        private T[] items;

        private readonly OnClickListener onClickListener;

        public Action<T> OnClick { get; set; }

        protected abstract BaseViewHolder<T> GetViewHolder(View view);
        protected abstract int GetItemLayoutId();

        protected BaseAutocompleteListAdapter(LayoutInflater layoutInflater)
        {
            this.items = new T[0];
            this.layoutInflater = layoutInflater;

            // One listener instance is shared by every row. The bounds check drops clicks whose
            // position is past the current array, for example a tap on row 5 after Items shrank to
            // 3 entries.
            this.onClickListener = new OnClickListener(position =>
            {
                if (this.OnClick != null && this.items.Length > position)
                    this.OnClick(this.items[position]);
            });
        }

        public T[] Items
        {
            get { return items; }
            set
            {
                // A null assignment becomes an empty array, so ItemCount and the bounds checks
                // never dereference null.
                items = value ?? new T[0];
                ((Activity)ActivityKeeper.Instance.Activity).RunOnUiThread(NotifyDataSetChanged);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (position >= items.Length)
                return;
            var item = items[position];
            ((BaseViewHolder<T>)viewHolder).UpdateData(item, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = this.layoutInflater.Inflate(this.GetItemLayoutId(), parent, false);
            view.SetOnClickListener(onClickListener);

            return this.GetViewHolder(view);
        }

        public override int ItemCount
        {
            get { return this.items.Length; }
        }

        public abstract class BaseViewHolder<T2> : RecyclerView.ViewHolder where T2 : T
        {
            private readonly View itemView;

            public virtual void UpdateData(T2 item, int position)
            {
                this.itemView.Tag = (Object)position;
            }

            protected BaseViewHolder(View itemView) : base(itemView)
            {
                this.itemView = itemView;
            }
        }
    }
}
