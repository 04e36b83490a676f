namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    /// <summary>
    /// A batch whose controls can be hidden while the binder scatters values to them.
    /// </summary>
    public interface ISpecialBatch : IBatch
    {
        void Hide();

        void Show();
    }
}
