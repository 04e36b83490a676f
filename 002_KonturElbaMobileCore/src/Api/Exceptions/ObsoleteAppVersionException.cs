/*
 * Web exception for an outdated application that always carries the same fixed message.
 */
using Kontur.Elba.Mobile.Core.Exceptions;

namespace Kontur.Elba.Mobile.Core.Api.Exceptions
{
    public class ObsoleteAppVersionException : ElbaWebException
    {
        public ObsoleteAppVersionException()
            : base("application is obsolete")
        {
        }
    }
}
