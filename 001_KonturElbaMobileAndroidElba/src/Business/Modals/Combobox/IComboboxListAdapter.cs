using Android.Widget;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;

namespace Kontur.Elba.Mobile.AndroidElba.Business.Modals.Combobox
{
    public interface IComboboxListAdapter<TData> : IComboboxListAdapter, IListAdapter
    {
        void SetData(ComboboxDataWrap<TData>[] data);
        /// <summary>
        /// Maps a dialog row position back to the unwrapped item.
        /// </summary>
        TData GetRealItem(int position);
    }

    /// <summary>
    /// Any adapter of a selection list, whatever its item type.
    /// </summary>
    public interface IComboboxListAdapter
    {
    }
}
