/*
 * A binding whose single operation transfers a value from the model.
 */
namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    public interface IBinding
    {
        void TransferValueFromModel();
    }
}
