/*
 * Provides a content-free list row that is as wide as its parent and as tall as the pixel height
 * the caller gives.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat.Holders
{
    using System;
    using Android.Support.V7.Widget;
    using Android.Views;

    public class LastEmptyViewHolder : RecyclerView.ViewHolder
    {
        public LastEmptyViewHolder(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public LastEmptyViewHolder(View itemView) : base(itemView)
        {
        }

        /// <summary>
        /// Replaces the layout params on every bind so a recycled row takes the new height; for
        /// example, 0 collapses it.
        /// </summary>
        public void Bind(int heightInPixels)
        {
            var layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, heightInPixels);
            ItemView.LayoutParameters = layoutParams;
        }

        public static LastEmptyViewHolder Inflate(ViewGroup parent, int heightInPixels)
        {
            // Built in code from a plain View, so no layout resource is inflated.
            var view = new View(parent.Context);
            var layoutParams = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, heightInPixels);
            view.LayoutParameters = layoutParams;
            return new LastEmptyViewHolder(view);
        }
    }
}
