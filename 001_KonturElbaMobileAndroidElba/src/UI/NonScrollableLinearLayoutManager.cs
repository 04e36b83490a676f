/*
 * LinearLayoutManager that never allows vertical scrolling, so a RecyclerView using it does not
 * scroll vertically itself. Horizontal scrolling is left to the base class. The constructors only
 * pass their arguments to the base.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Util;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class NonScrollableLinearLayoutManager : LinearLayoutManager
    {
        public override bool CanScrollVertically()
        {
            // Returns false whatever the content or orientation.
            return false;
        }

        protected NonScrollableLinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public NonScrollableLinearLayoutManager(Context context)
            : base(context)
        {
        }

        public NonScrollableLinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public NonScrollableLinearLayoutManager(Context context, int orientation, bool reverseLayout)
            : base(context, orientation, reverseLayout)
        {
        }
    }
}
