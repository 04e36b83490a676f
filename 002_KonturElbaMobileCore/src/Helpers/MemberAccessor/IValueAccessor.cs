namespace Kontur.Elba.Mobile.Core.Helpers.MemberAccessor
{
    /// <summary>
    /// Reads and writes one value reached from a fixed starting point.
    /// </summary>
    public interface IValueAccessor
    {
        object Get();
    }

    public interface IValueAccessor<TValue> : IValueAccessor
    {
        new TValue Get();

        void Set(TValue value);
    }
}
