/*
 * Adds a fixed right-hand gap after each RecyclerView item except the last, converting the dp
 * width given at construction into pixels once.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class HorizontalSpaceItemDecoration : RecyclerView.ItemDecoration {

        private readonly int width;
        
        public HorizontalSpaceItemDecoration(int width)
        {
            this.width = UIHelpersAndroid.ConvertDpToPixels(width);
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            var pos = parent.GetChildAdapterPosition(view);
            int? itemsCountMinusOne = parent.GetAdapter()?.ItemCount - 1;
            
            // With no adapter, itemsCountMinusOne is null and this comparison is true, so every
            // item gets the gap; with 5 items, only position 4 gets none.
            if (pos != itemsCountMinusOne)
            {
                outRect.Right = width;
            }
        }
    }
}
