using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    /// <summary>
    /// Draws over the top of the list the header of the group the top row belongs to; the first row
    /// of the next group pushes it up as it reaches it.
    /// </summary>
    public class StickyHeaderItemDecorator : RecyclerView.ItemDecoration
    {
        private IStickyHeaderAdapter adapter;
        private RecyclerView.ViewHolder headerViewHolder;
        private string boundHeaderId;

        public StickyHeaderItemDecorator(IStickyHeaderAdapter adapter)
        {
            this.adapter = adapter;
        }

        /// <summary>
        /// The list shows another adapter now; the header is made by it on the next draw.
        /// </summary>
        public void SetAdapter(IStickyHeaderAdapter adapter)
        {
            this.adapter = adapter;
            headerViewHolder = null;
            boundHeaderId = null;
        }

        /// <summary>
        /// The data behind the header changed; it is bound again on the next draw.
        /// </summary>
        public void UpdateHeader()
        {
            boundHeaderId = null;
        }

        public override void OnDrawOver(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            base.OnDrawOver(c, parent, state);

            var topChild = parent.GetChildAt(0);
            if (topChild == null)
                return;

            var topPosition = parent.GetChildAdapterPosition(topChild);
            if (topPosition == RecyclerView.NoPosition || !adapter.ItemHasHeader(topPosition))
                return;

            var topHeaderId = adapter.GetHeaderId(topPosition);
            var header = GetHeaderView(parent, topPosition, topHeaderId);
            var offset = 0;
            for (var i = 1; i < parent.ChildCount; i++)
            {
                var child = parent.GetChildAt(i);
                var position = parent.GetChildAdapterPosition(child);
                if (position == RecyclerView.NoPosition || !adapter.ItemHasHeader(position) || adapter.GetHeaderId(position) == topHeaderId)
                    continue;

                if (child.Top < header.Height)
                    offset = child.Top - header.Height;
                break;
            }

            c.Save();
            c.Translate(0, offset);
            header.Draw(c);
            c.Restore();
        }

        private View GetHeaderView(RecyclerView parent, int position, string headerId)
        {
            if (headerViewHolder == null)
                headerViewHolder = adapter.OnCreateHeaderViewHolder(parent);

            if (headerId != boundHeaderId)
            {
                adapter.OnBindHeaderViewHolder(headerViewHolder, position);
                boundHeaderId = headerId;

                var header = headerViewHolder.ItemView;
                header.Measure(View.MeasureSpec.MakeMeasureSpec(parent.Width, MeasureSpecMode.Exactly),
                    View.MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified));
                header.Layout(0, 0, header.MeasuredWidth, header.MeasuredHeight);
            }

            return headerViewHolder.ItemView;
        }
    }
}
