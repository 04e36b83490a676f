/*
 * Patent fields sent for saving, where Id may be null and there is no income.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobilePatentEntitySaveData
    {
        public Guid? Id { get; set; }

        public decimal TaxBase { get; set; }

        public int TaxPeriod { get; set; }
    }
}
