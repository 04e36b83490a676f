namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// Marks a type that defines indexes; IndexFactory finds it through the container.
    /// </summary>
    public interface IDefineIndexes
    {
    }

    public interface IDefineIndexes<T> : IDefineIndexes
    {
        void Define(IndexFactory.IndexBuilder<T> builder);
    }
}
