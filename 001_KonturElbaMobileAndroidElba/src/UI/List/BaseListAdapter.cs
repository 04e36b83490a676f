/*
 * Base RecyclerView adapter over a mutable List<T> tied to an activity, for subclasses that may
 * have several row types. The constructor copies the source into a new list, and every later Items
 * assignment posts a full refresh to the activity's UI thread. Each created row gets the shared
 * click and long-click listeners and, unless AddRippleOnEveryCell is overridden to false, a ripple
 * effect. On bind, the holder stores the row position in the view's Tag and then lets the subclass
 * fill the row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Support.V7.Widget;
using Kontur.Elba.Mobile.AndroidElba.UI.TouchImageView;
using Android.Views;
using Android.App;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public abstract class BaseListAdapter<T> : RecyclerView.Adapter
    {
        protected readonly Activity activity;

        private List<T> items;

        protected View.IOnClickListener onClickListener;
        protected View.IOnLongClickListener onLongClickListener;
        protected bool needRefreshCash = false;

        public Action<T> OnClick { get; set; }
        public Action<T> OnLongClick { protected get; set; }
        public event Action OnEmpty;

        public virtual List<T> Items
        {
            get { return items; }
            set
            {
                items = value;
                activity.RunOnUiThread(NotifyDataSetChanged);
            }
        }

        /// <summary>
        /// Defaults to a no-op so it can be invoked without a null check.
        /// </summary>
        public Action<bool> OnAfterReset = haveItems => { };

        protected abstract BaseViewHolder<T> GetViewHolder(View view, int viewType);
        protected abstract int GetItemLayoutId(int viewType);

        protected BaseListAdapter(Activity activity, IEnumerable<T> listSource)
        {
            this.activity = activity;
            Items = listSource.ToList();
            // InitClicks is virtual and called here, so an override runs before the derived
            // class's own constructor body.
            InitClicks();
        }

        protected virtual void InitClicks()
        {
            onClickListener = new OnClickListener(position =>
            {
                if (OnClick != null && Items.Count > position)
                    OnClick(Items[position]);
            });
            onLongClickListener = new OnLongClickListener(position =>
            {
                // Returning false for an unhandled or out-of-range row leaves the long press to
                // Android's default handling. Returning true marks it consumed.
                if (OnLongClick == null || Items.Count <= position)
                    return false;
                else
                    OnLongClick(Items[position]);
                return true;
            });
        }

        public virtual void OnCacheRefresh() { }

        /// <summary>
        /// Should be called before NotifyDataSetChanged to ensure that cash for all cells will be updated.
        /// This is default behavior of ListView adapter.
        /// </summary>
        public void RefreshCache()
        {
            needRefreshCash = true;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int position)
        {
            if (position >= Items.Count)
                return;
            var item = Items[position];
            ((BaseViewHolder<T>)viewHolder).UpdateData(item, position);
        }

        protected virtual bool AddRippleOnEveryCell
        {
            get { return true;  }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // viewType is passed both to the layout lookup and to GetViewHolder, so each row type
            // can have its own layout and holder.
            var view = activity.LayoutInflater.Inflate(GetItemLayoutId(viewType), parent, false);
            view.SetOnClickListener(onClickListener);
            view.SetOnLongClickListener(onLongClickListener);
            if (AddRippleOnEveryCell)
                UIHelpersAndroid.AddClickRippleAnimation(view, parent.Context);

            return GetViewHolder(view, viewType);
        }

        public override int ItemCount
        {
            get { return Items.Count; }
        }

        /// <summary>
        /// Lets subclasses raise OnEmpty, since a C# event can only be invoked from its declaring
        /// class.
        /// </summary>
        protected void OnEmptyInvoke()
        {
            OnEmpty?.Invoke();
        }

        public abstract class BaseViewHolder<T2> : RecyclerView.ViewHolder where T2 : T
        {
            protected readonly View itemView;

            public abstract void UpdateData(T2 item);

            /// <summary>
            /// Virtual so a holder can change how the position is stored. The default writes the
            /// Tag first, then calls the item-only UpdateData.
            /// </summary>
            public virtual void UpdateData(T2 item, int position)
            {
                itemView.Tag = (Java.Lang.Object)position;
                UpdateData(item);
            }

            protected BaseViewHolder(View itemView) : base(itemView)
            {
                this.itemView = itemView;
            }
        }
    }
}
