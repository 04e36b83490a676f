using System;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Shared.Sentry.SentryStructures;

namespace Kontur.Elba.Mobile.Shared.Sentry
{
    /// <summary>
    /// Turns errors and warnings into packets for the error tracker and keeps them in the storage
    /// of saved packets.
    /// </summary>
    public class SentryAppender : ISentryAppender
    {
        private readonly SentryExceptionStorage sentryExceptionStorage;

        public SentryAppender(SentryExceptionStorage sentryExceptionStorage)
        {
            this.sentryExceptionStorage = sentryExceptionStorage;
        }

        public void Send(string message, Exception exception, bool isWarning = false)
        {
            sentryExceptionStorage.Save(new JsonPacket
            {
                EventID = Guid.NewGuid().ToString("N"),
                TimeStamp = DateTime.UtcNow,
                Level = isWarning ? ErrorLevel.Warning : ErrorLevel.Error,
                Message = message,
                Exception = exception?.ToString()
            });
        }
    }
}
