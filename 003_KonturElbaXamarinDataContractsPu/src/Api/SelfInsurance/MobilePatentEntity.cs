/*
 * Describes a stored patent by Guid, with its tax base, tax period and income, and is usable
 * through IMobilePatent.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobilePatentEntity : IMobilePatent
    {
        public Guid Id { get; set; }

        public decimal TaxBase { get; set; }

        public int TaxPeriod { get; set; }

        public decimal Income { get; set; }
    }
}
