/*
 * Signals that a paid tariff is needed for new lines; IsCredit picks which kind the message names.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class NotPaidKdrLineCreationException : Exception
    {
        public bool IsCredit { get; }

        public NotPaidKdrLineCreationException(bool isCredit)
        {
            IsCredit = isCredit;
        }
    }
}
