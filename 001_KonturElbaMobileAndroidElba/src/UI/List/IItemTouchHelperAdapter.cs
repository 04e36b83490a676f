namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    /// <summary>
    /// Interface to listen for a move event from a <see cref="Android.Support.V7.Widget.Helper.ItemTouchHelper.Callback"/>
    /// </summary>
    public interface IItemTouchHelperAdapter
    {
        /// <summary>
        /// Called when an item is moved from one position to another.
        /// </summary>
        /// <param name="fromPosition">From position</param>
        /// <param name="toPosition">To position</param>
        /// <returns>Returns element moving is done</returns>
        bool OnItemMove(int fromPosition, int toPosition);
    }
}
