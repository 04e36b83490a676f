/*
 * Base for grid adapters: subclasses supply an item layout id and fill an inflated view from an
 * item, while the base inflates, reuses convertView and routes clicks to OnClick. Each view stores
 * its current position as a Java Integer tag that the click handler reads at tap time, so a reused
 * view reports the item it shows now rather than the one it was inflated for. GetItem returns null
 * and GetItemId returns 0, so item lookup goes through Items.
 */
using System;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Java.Lang;
using Object = Java.Lang.Object;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Grid
{
    public abstract class BaseGridAdapter<T> : BaseAdapter
    {
        [CanBeNull]
        private LayoutInflater layoutInflater;

        /// <summary>
        /// Without an inflater, GetView takes the current activity's inflater on first use and
        /// keeps it.
        /// </summary>
        protected BaseGridAdapter()
        {
        }

        protected BaseGridAdapter([CanBeNull] LayoutInflater layoutInflater)
        {
            this.layoutInflater = layoutInflater;
        }

        [NotNull]
        protected abstract int GetItemLayoutId();

        protected abstract void InitView([NotNull] View view, [NotNull] T item);

        [CanBeNull]
        public Action<T> OnClick { protected get; set; }
        [NotNull]
        public System.Collections.Generic.IList<T> Items { get; set; } = new T[0];

        /// <summary>
        /// Items is empty until set, so a grid given the adapter before its items counts none.
        /// </summary>
        public override int Count => Items.Count;

        public override Object GetItem(int position)
        {
            return null;
        }

        public override long GetItemId(int position)
        {
	        return 0;
        }

        [NotNull]
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                if (layoutInflater == null)
                {
                    layoutInflater = ActivityKeeper.Instance.Activity.LayoutInflater;
                }
                convertView = layoutInflater.Inflate(GetItemLayoutId(), parent, false);
                convertView.Click += (_, __) =>
                {
                    // The tag is read when clicked, not captured at inflation, because the view is
                    // later reused for other positions.
                    OnClick?.Invoke(Items[((Integer)convertView.Tag).IntValue()]);
                };
            }
            convertView.Tag = new Integer(position);
            // A position at or past Items.Count returns the view unfilled.
            if (position < Items.Count)
            {
                var item = Items[position];
                InitView(convertView, item);
            }
            return convertView;
        }
    }
}
