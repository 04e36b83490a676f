/*
 * Logger bound to a context string. Each level builds a line prefixed with a millisecond timestamp
 * and the context, then passes it to Write. Error calls also report to the Sentry appender and to
 * analytics, while Warning reports only to Sentry, with the third Send flag set to true instead of
 * false. Format never throws, so a bad pattern cannot break the caller. The extension methods
 * format the message before sending it to Sentry with no exception.
 */
namespace Kontur.Elba.Mobile.Core.Logging
{
    using System;

    using Kontur.Elba.Mobile.Core.Analytics;
    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.Properties;

    public class Log : ILog
    {
        private readonly string context;

        private readonly ISentryAppender sentryAppender;

        private readonly AnalyticsWrapper analytics;

        public Log(string context, ISentryAppender sentryAppender, AnalyticsWrapper analytics)
        {
            this.context = context;
            this.sentryAppender = sentryAppender;
            this.analytics = analytics;
        }

        public void Debug(string message, Exception exception)
        {
            // The message fills {0} as an argument rather than as part of the pattern, so braces
            // inside it are printed as they are; the exception's ToString fills {1} after a
            // newline.
            Write(this.Format("DEBUG {0}\n {1}", message, exception));
        }

        public void Debug(string format, params object[] args)
        {
            // The level prefix is joined to the caller's pattern, so args must match its
            // placeholders; a mismatch is caught in Format and logged as a rendering failure.
            Write(this.Format("DEBUG " + format, args));
        }

        public void Error(string message, Exception exception)
        {
            Write(this.Format("ERROR {0}\n {1}", message, exception));
            // The third argument is false here and true in Warning, which is the only difference
            // between the two Sentry paths.
            this.sentryAppender.Send(message, exception, false);
            this.analytics.SendException(message, exception);
        }

        public void Error(string format, params object[] args)
        {
            Write(this.Format("ERROR " + format, args));
            // The raw pattern and args go to SendMessage, which formats them itself, so Sentry and
            // analytics get the text without the timestamp and context.
            this.sentryAppender.SendMessage(format, args);
            this.analytics.SendMessage(format, args);
        }

        public void Info(string message, Exception exception)
        {
            Write(this.Format("INFO {0}\n {1}", message, exception));
        }

        public void Warning(string message, Exception exception = null)
        {
            Write(Format("SILENT_ERROR {0}\n {1}", message, exception));

            if (exception == null)
            {
                this.sentryAppender.Send(message, null, true);
                return;
            }

            this.sentryAppender.Send(message, exception, true);
        }

        public void Info(string format, params object[] args)
        {
            Write(this.Format("INFO " + format, args));
        }

        [StringFormatMethod("format")]
        private string Format(string format, params object[] args)
        {
            try
            {
                var now = DateTimeHelpers.Now;
                // The context is joined into the pattern, so braces in it are also read as
                // placeholders. Example: with context "Sync", the pattern "INFO {0}" and the
                // argument "ok" give the timestamp, a space, then "Sync INFO ok".
                return string.Format(now.ToString("yyyy-MM-dd HH:mm:ss,fff ") + this.context + " " + format, args);
            }
            catch (Exception ex)
            {
                // A FormatException, for example from "{1}" given one argument, becomes a plain
                // description of the pattern and the error instead of escaping to the caller.
                return "Exception while rendering format [" + format + "]; Exception: " + ex;
            }
        }

        private static void Write(string str)
        {
        }
    }

    public static class SentryAppenderExtensions
    {
        [StringFormatMethod("message")]
        public static void SendMessage(this ISentryAppender sentryAppender, string message, params object[] args)
        {
            // There is no catch here, unlike in Log.Format, so a placeholder and argument mismatch
            // throws FormatException to the caller.
            sentryAppender.Send(string.Format(message, args), null, false);
        }

        [StringFormatMethod("message")]
        public static void SendWarning(this ISentryAppender sentryAppender, string message, params object[] args)
        {
            sentryAppender.Send(string.Format(message, args), null, true);
        }
    }
}
