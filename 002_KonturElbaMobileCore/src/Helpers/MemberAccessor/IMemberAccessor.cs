namespace Kontur.Elba.Mobile.Core.Helpers.MemberAccessor
{
    /// <summary>
    /// Untyped access to one field or property of an object.
    /// </summary>
    public interface IMemberAccessor
    {
        object Get(object entity);

        void Set(object entity, object value);
    }
}
