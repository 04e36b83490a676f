/*
 * Gives a swipe handler the row's foreground and background layers and the row's adapter position.
 */
using Android.Support.V7.Widget;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public interface ISwipeableViewHolder
    {
        ViewGroup GetViewForeground();
        ViewGroup GetViewBackground();
        int GetAdapterPosition();
    }
}
