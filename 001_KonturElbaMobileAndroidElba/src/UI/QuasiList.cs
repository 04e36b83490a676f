/*
 * Shows a fixed array of items as child views built by a QuasiListAdapter, with an optional
 * divider layout between neighbouring items. Taps are reported through OnItemClick with the tapped
 * item. Assigning Items rebuilds every child, and each item view's Tag holds its index so
 * ViewOnClick can map the sender back to items. ItemsClickable comes from XML or code and decides,
 * at the moment Items is set, whether the views get a Click handler.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using static Android.Views.View;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class QuasiList : LinearLayout
    {
        /// <summary>
        /// Item views only, without dividers, so ItemsClickable toggles just the items.
        /// </summary>
        private List<View> currentViews;

        public bool ItemsClickable
        {
            get => itemsClickable;
            // Setting this after Items only switches Focusable and Clickable on the existing
            // views. Their Click handlers were decided when Items was set and are not added or
            // removed here.
            set
            {
                itemsClickable = value;
                if (currentViews != null)
                    foreach (var view in currentViews)
                    {
                        view.Focusable = value;
                        view.Clickable = value;
                    }
            }
        }

        

        public object[] Items
        {
            get => items;
            set
            {
                // value must not be null, and Adapter must be set beforehand because it is used
                // right away.
                currentViews = new List<View>(value.Length);
                items = value;
                RemoveAllViews();
                var dividerId = Adapter.GetDividerLayoutId();
                for (var i = 0; i < items.Length; i++)
                {
                    var view = Adapter.GetView(items[i]);
                    currentViews.Add(view);
                    view.Tag = i;
                    if (ItemsClickable)
                        view.Click += ViewOnClick;
                    AddView(view);
                    // No divider follows the last item; for example, 3 items give item, divider,
                    // item, divider, item.
                    if (dividerId != null && i != items.Length - 1)
                        AddView(InflatableView.Create(dividerId.Value, this));
                }
            }
        }

        private void ViewOnClick(object sender, EventArgs eventArgs)
        {
            // The Tag set in Items is the index into items, so the handler passes the original
            // object, not the view.
            OnItemClick(items[(int) ((View) sender).Tag]);
        }

        public QuasiListAdapter Adapter { private get; set; }
        /// <summary>
        /// Starts with an empty handler, so invoking it never hits a null delegate.
        /// </summary>
        public event Action<object> OnItemClick = _ => { };

        private object[] items = new object[0];
        private bool itemsClickable = true;

		/// <summary>
		/// The constructors without attributes keep the default itemsClickable of true.
		/// </summary>
		public QuasiList(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public QuasiList(Context context) : base(context) { }

		public QuasiList(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			init(attrs);
		}

		public QuasiList(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			init(attrs);
		}

		public QuasiList(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			init(attrs);
		}

        private void init(IAttributeSet attrs)
		{
			var styles = Context.ObtainStyledAttributes(attrs, Resource.Styleable.QuasiList);
			try
			{
				itemsClickable = styles.GetBoolean(Resource.Styleable.QuasiList_itemsClickable, true);
			}
			finally
			{
				styles?.Recycle();
			}
		}
    }
}
