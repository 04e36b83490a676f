namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    /// <summary>
    /// A platform screen; IPage&lt;TModel&gt; names the model type it shows.
    /// </summary>
    public interface IPage
    {
    }

    public interface IPage<TModel> : IPage
    {
    }
}
