using System;

namespace Kontur.Elba.Mobile.Shared.Sentry.SentryStructures
{
    /// <summary>
    /// One event for the error tracker, kept as JSON until it is delivered.
    /// </summary>
    public class JsonPacket
    {
        public string EventID { get; set; }
        public DateTime TimeStamp { get; set; }
        public ErrorLevel Level { get; set; }
        public string Message { get; set; }
        public string Exception { get; set; }
    }
}
