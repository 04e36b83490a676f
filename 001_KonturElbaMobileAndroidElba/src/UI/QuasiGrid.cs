/*
 * Arranges an array of items in a vertical stack of QuasiGridRow views, Columns per row. Setting
 * Items or Columns removes every child and rebuilds the grid. Adapter creates a view for each
 * item, the view is tagged with its item index, and a tap on it raises OnItemClick with the
 * matching item. The last row is padded with empty views until it is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.Core.Helpers;
using Orientation = Android.Widget.Orientation;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class QuasiGrid : LinearLayout
    {
        private object[] items = new object[0];
        private bool itemsClickable = true;
        private int columns = 2;
        private List<View> currentViews;
        private List<QuasiGridRow> rows;

        protected QuasiGrid(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public QuasiGrid(Context context) : base(context)
        {
            // This constructor reads no attributes, so items stay clickable by default.
            Orientation = Orientation.Vertical;
        }

        public QuasiGrid(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(attrs);
        }

        public QuasiGrid(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Init(attrs);
        }

        public QuasiGrid(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs,
            defStyleAttr, defStyleRes)
        {
            Init(attrs);
        }

        private void Init(IAttributeSet attrs)
        {
            TypedArray attributes = null;
            try
            {
                attributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.QuasiList);
                itemsClickable = attributes.GetBoolean(Resource.Styleable.QuasiList_ItemsClickable, true);
            }
            finally
            {
                attributes?.Recycle();
            }

            Orientation = Orientation.Vertical;
        }

        public event Action<object> OnItemClick;

        public bool ItemsClickable
        {
            get => itemsClickable;
            set
            {
                itemsClickable = value;

                // Only toggles views that already exist; click handlers are attached when the grid
                // is rebuilt, and only if items were clickable at that moment.
                if (currentViews != null)
                {
                    foreach (var view in currentViews)
                    {
                        view.Focusable = value;
                        view.Clickable = value;
                    }
                }
            }
        }

        public int Columns
        {
            get => columns;
            set
            {
                columns = value;

                InvalidateGrid();
            }
        }

        private void InvalidateGrid()
        {
            RemoveAllViews();

            // An empty array leaves the grid with no children. Adapter must be set before any
            // non-empty Items or Columns assignment, because each item's view comes from it.
            if (Items.IsEmpty())
            {
                return;
            }

            currentViews = new List<View>(Items.Length);
            rows = new List<QuasiGridRow>() {QuasiGridRow.Create(Context, Columns)};

            AddView(rows[0]);

            for (int j = 0; j < items.Length; j++)
            {
                View view = Adapter.GetView(items[j]);
                currentViews.Add(view);

                // The index tag lets ViewOnClick map a tapped view back to its item.
                view.Tag = j;
                if (ItemsClickable)
                {
                    view.Click += ViewOnClick;
                }

                var lastRow = rows.Last();
                // When the last row refuses the view, that row gets bottom spacing because another
                // row will follow it, and a fresh row takes the view.
                if (!lastRow.TryPushView(view))
                {
                    lastRow.EnableBottomSpacing(true);
                    lastRow = QuasiGridRow.Create(Context, Columns);
                    rows.Add(lastRow);
                    AddView(lastRow);
                    lastRow.TryPushView(view);
                }
            }

            var notClosedRow = rows.Last();
            // Blank views are pushed until the last row reports IsFilled, so a short final row is
            // completed with empty cells.
            while (!notClosedRow.IsFilled)
            {
                View view = new View(Context);
                notClosedRow.TryPushView(view);
            }
        }

        public object[] Items
        {
            get => items;
            set
            {
                items = value;

                InvalidateGrid();
            }
        }

        private void ViewOnClick(object sender, EventArgs eventArgs)
        {
            // The tag holds the item's index from when the grid was built; replacing Items
            // rebuilds every view, so the index matches the current array.
            OnItemClick?.Invoke(items[(int) ((View) sender).Tag]);
        }

        public QuasiListAdapter Adapter { get; set; }
    }
}
