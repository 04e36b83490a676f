/*
 * Typed read and write of one member on an instance of T.
 */
namespace Kontur.Elba.Mobile.Core.Helpers.MemberAccessor
{
    public interface ITypedAccessMember<T, TValue>
    {
        TValue Get(T instance);

        void Set(T instance, TValue value);
    }
}
