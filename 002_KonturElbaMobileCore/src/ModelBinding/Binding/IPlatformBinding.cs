namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    /// <summary>
    /// Defines the control mappings of one platform on the binding provider.
    /// </summary>
    public interface IPlatformBinding
    {
        void Define(IBindingProvider bindingProvider);
    }
}
