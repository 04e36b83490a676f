/*
 * A plain View subclass with the standard constructors and a helper that inflates a layout
 * resource using a given parent. Create makes the view from the parent's context and calls
 * InflateLayout. Through View.Inflate with a non-null root, the inflated content is attached to
 * that parent, not placed inside this view. This code never adds the InflatableView itself to any
 * parent.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public class InflatableView : View
    {
        public InflatableView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public InflatableView(Context context) : base(context)
        {
        }

        public InflatableView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public InflatableView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public InflatableView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Uses this view's Context; the parent argument becomes the root the layout is attached
        /// to.
        /// </summary>
        public void InflateLayout(int resource, ViewGroup parent) => Inflate(Context, resource, parent);
        
        public static InflatableView Create(int resource, ViewGroup parent)
        {
            var inflatableView = new InflatableView(parent.Context);
            inflatableView.InflateLayout(resource, parent);
            return inflatableView;
        }
    }
}
