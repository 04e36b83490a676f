/*
 * Hands an AuthenticationContext to the implementation through its single Use method.
 */
namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    public interface IAmbientContext
    {
        void Use(AuthenticationContext context);
    }
}
