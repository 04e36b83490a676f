namespace Kontur.Elba.Mobile.Core.ModelBinding.ViewModel
{
    /// <summary>
    /// A model that is initialised once after it is created, before validation is defined.
    /// </summary>
    public interface IInitableModel
    {
        void Init();
    }

    /// <summary>
    /// A model that takes its input data once after it is created.
    /// </summary>
    public interface IInitableModel<in T>
    {
        void Init(T data);
    }
}
