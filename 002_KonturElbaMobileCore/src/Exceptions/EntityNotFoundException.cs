/*
 * Missing-entity error; the handler shows its text after returning to the dashboard.
 */
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class EntityNotFoundException : ElbaException
    {
        public EntityNotFoundException(string userExceptionText)
        {
            UserExceptionText = userExceptionText;
        }
    }
}
