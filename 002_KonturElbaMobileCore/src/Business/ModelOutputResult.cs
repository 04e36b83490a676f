/*
 * Carries an item together with a NeedSave flag for the caller.
 */
namespace Kontur.Elba.Mobile.Core.Business
{
    public class ModelOutputResult<TItem>
    {
        public TItem Item { get; set; }
        public bool NeedSave { get; set; }
    }
}
