/*
 * ItemTouchHelper callback that lets rows be dragged up and down, starting on long press, and
 * forwards each move to the adapter's OnItemMove with the two adapter positions. Swiping appears
 * in the movement flags but is turned off by IsItemViewSwipeEnabled, so OnSwiped has nothing to
 * do.
 */
using Android.Support.V7.Widget;
using Android.Support.V7.Widget.Helper;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public class DragAndDropTouchHelperCallback : ItemTouchHelper.Callback
    {
        private readonly IItemTouchHelperAdapter adapter;

        public DragAndDropTouchHelperCallback(IItemTouchHelperAdapter adapter)
        {
            this.adapter = adapter;
        }

        public override bool IsLongPressDragEnabled => true;

        public override bool IsItemViewSwipeEnabled => false;

        public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            var dragFlags = ItemTouchHelper.Up | ItemTouchHelper.Down;
            var swipeFlags = ItemTouchHelper.Start | ItemTouchHelper.End;
            return MakeMovementFlags(dragFlags, swipeFlags);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            adapter.OnItemMove(viewHolder.AdapterPosition, target.AdapterPosition);

            // Returning true tells ItemTouchHelper the move happened, so it keeps tracking the
            // dragged row at its new position.
            return true;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
        }
    }
}
