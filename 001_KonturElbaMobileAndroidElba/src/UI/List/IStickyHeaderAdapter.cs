using Android.Support.V7.Widget;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public interface IStickyHeaderAdapter
    {
        RecyclerView.ViewHolder OnCreateHeaderViewHolder(ViewGroup parent);

        void OnBindHeaderViewHolder(RecyclerView.ViewHolder viewHolder, int position);

        // only handler position != 0 assuming the first item is removed from the dataset if there is a header
        // for it
        string GetHeaderId(int position);

        bool ItemHasHeader(int position);
    }
}
