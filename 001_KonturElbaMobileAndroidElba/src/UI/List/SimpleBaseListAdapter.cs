/*
 * Base RecyclerView adapter over an array with a single row layout. It owns its own click and
 * long-click listeners, shared by every row. Each holder stores its bound position in the row
 * view's Tag, and the long-click listener reads that Tag back to find the item. Assigning Items
 * replaces the array and refreshes on the calling thread. OnClick and OnLongClick have private
 * getters, so only the adapter itself invokes them.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public abstract class SimpleBaseListAdapter<T> : RecyclerView.Adapter
    {
        private readonly LayoutInflater layoutInflater;

        private readonly OnClickListener onClickListener;
        private readonly OnLongClickListener onLongClickListener;

        private T[] items;

        public Action<bool> OnAfterReset = haveItems => { };
        public Action<T> OnClick { private get; set; }
        public Action<T> OnLongClick { private get; set; }

        public T[] Items
        {
            get { return items; }
            set
            {
                items = value;
                NotifyDataSetChanged();
            }
        }

        protected abstract BaseViewHolder<T> GetViewHolder(View view);
        protected abstract int GetItemLayoutId();

        protected SimpleBaseListAdapter(LayoutInflater layoutInflater, T[] listSource)
        {
            // Assigned through the setter, which notifies before the inflater is set. The adapter
            // cannot be attached yet, so no row is created at that point.
            Items = listSource;
            this.layoutInflater = layoutInflater;

            onClickListener = new OnClickListener(position =>
            {
                if (OnClick != null && Items.Length > position)
                    OnClick(Items[position]);
            });
            onLongClickListener = new OnLongClickListener(position =>
            {
                // Returning false for an unhandled or out-of-range row lets Android treat the long
                // press as not consumed.
                if (OnLongClick == null || Items.Length <= position)
                    return false;
                else
                    OnLongClick(Items[position]);
                return true;
            });
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (position >= Items.Length)
                return;
            var item = Items[position];
            ((BaseViewHolder<T>) viewHolder).UpdateData(item, position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = layoutInflater.Inflate(GetItemLayoutId(), parent, false);
            view.SetOnClickListener(onClickListener);
            view.SetOnLongClickListener(onLongClickListener);

            return GetViewHolder(view);
        }

        public override int ItemCount
        {
            get { return Items.Length; }
        }
        
        private class OnLongClickListener : Object, View.IOnLongClickListener
        {
            private readonly Func<int, bool> onClick;

            public OnLongClickListener(Func<int, bool> onClick)
            {
                this.onClick = onClick;
            }

            public bool OnLongClick(View v)
            {
                // Converts the Tag written by BaseViewHolder.UpdateData back to the row position.
                return onClick((int) v.Tag);
            }
        }

        protected abstract class BaseViewHolder<T2> : RecyclerView.ViewHolder where T2 : T
        {
            private readonly View itemView;

            protected abstract void UpdateData(T2 item);

            /// <summary>
            /// Not virtual, so every holder stores the position first and then fills the row
            /// through the protected abstract overload.
            /// </summary>
            public void UpdateData(T2 item, int position)
            {
                itemView.Tag = (Object)position;
                UpdateData(item);
            }

            protected BaseViewHolder(View itemView) : base(itemView)
            {
                this.itemView = itemView;
            }
        }
    }
}
