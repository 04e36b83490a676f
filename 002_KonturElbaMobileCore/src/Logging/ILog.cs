/*
 * Logging at Debug, Info and Error, each either as a message with an exception or as a format with
 * arguments; Warning's exception is optional.
 */
namespace Kontur.Elba.Mobile.Core.Logging
{
    using System;

    public interface ILog
    {
        void Debug(string message, Exception exception);

        void Debug(string format, params object[] args);

        void Error(string message, Exception exception);

        void Error(string format, params object[] args);

        void Info(string message, Exception exception);

        void Info(string format, params object[] args);

        void Warning(string message, Exception exception = null);
    }
}
