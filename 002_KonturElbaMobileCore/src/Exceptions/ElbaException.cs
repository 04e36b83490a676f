/*
 * Base application exception that carries an optional user-facing text, kept separate from the
 * developer message.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class ElbaException : Exception
    {
        public string UserExceptionText { get; set; }

        public ElbaException()
        {
        }

        public ElbaException(string developerMessage)
            : base(developerMessage)
        {
        }
    }
}
