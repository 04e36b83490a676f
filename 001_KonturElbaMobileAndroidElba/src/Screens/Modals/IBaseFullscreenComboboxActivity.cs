namespace Kontur.Elba.Mobile.AndroidElba.Screens.Modals
{
    /// <summary>
    /// Marks the full-screen picker for items of TData, which is opened instead of a list dialog.
    /// </summary>
    public interface IBaseFullscreenComboboxActivity<TData>
    {
    }
}
