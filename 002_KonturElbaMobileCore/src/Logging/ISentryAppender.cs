namespace Kontur.Elba.Mobile.Core.Logging
{
    using System;

    /// <summary>
    /// Sends errors and warnings to the error tracker.
    /// </summary>
    public interface ISentryAppender
    {
        void Send(string message, Exception exception, bool isWarning = false);
    }
}
