/*
 * Contract for a patent record with a settable Guid identifier and a settable decimal income.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public interface IMobilePatent
    {
        Guid Id { get; set; }
        decimal Income { get; set; }
    }
}
