/*
 * Offline error whose fixed Russian user text says there is no internet connection.
 */
namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class NetworkUnavailableException : ElbaWebException
    {
        public NetworkUnavailableException()
        {
            this.UserExceptionText = "Нет соединения с интернетом";
        }
    }
}
