/*
 * Contract that reads the current date and time, and the current date alone.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Common
{
    public interface ICurrentDateService
    {
        DateTime Now();
        DateTime Today();
    }
}
