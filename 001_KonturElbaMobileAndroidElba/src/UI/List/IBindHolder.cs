/*
 * Binds one item to a holder; the parameter is contravariant, so a holder for a base type accepts
 * derived items.
 */
namespace Kontur.Elba.Mobile.AndroidElba.UI.List
{
    public interface IBindHolder<in TItem>
    {
        void Bind(TItem item);
    }
}
