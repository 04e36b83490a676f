/*
 * Holds a date plus optional bank automation and cash provider types. It also supplies one shared
 * comparer that treats two instances as equal when all three values match and both have the same
 * runtime type.
 */
using System;
using System.Collections.Generic;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.CashIntegrations;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class MobileSyncData
    {
        public DateTime Date { get; set; }
        public MobileBankAccountAutomationType? BankAutomationType { get; set; }
        public MobileCashIntegrationProviderType? CashProviderType { get; set; }

        /// <summary>
        /// One shared instance, usable wherever an IEqualityComparer of this type is needed, such
        /// as dictionaries or Distinct.
        /// </summary>
        public static IEqualityComparer<MobileSyncData> mobileSyncDataComparer { get; } = new MobileSyncDataEqualityComparer();

        private sealed class MobileSyncDataEqualityComparer : IEqualityComparer<MobileSyncData>
        {
            public bool Equals(MobileSyncData x, MobileSyncData y)
            {
                if (ReferenceEquals(x, y)) return true;
                if (ReferenceEquals(x, null)) return false;
                if (ReferenceEquals(y, null)) return false;
                // An exact runtime type match is required, so a derived instance never equals a
                // base instance even when the values are the same.
                if (x.GetType() != y.GetType()) return false;
                return x.BankAutomationType == y.BankAutomationType && x.CashProviderType == y.CashProviderType &&
                       x.Date.Equals(y.Date);
            }

            public int GetHashCode(MobileSyncData obj)
            {
                unchecked
                {
                    // Hashes the same three fields that Equals compares, multiplying by 397 before
                    // each XOR so that field order affects the result. unchecked lets the
                    // multiplication wrap instead of throwing on overflow.
                    var hashCode = obj.BankAutomationType.GetHashCode();
                    hashCode = (hashCode * 397) ^ obj.CashProviderType.GetHashCode();
                    hashCode = (hashCode * 397) ^ obj.Date.GetHashCode();
                    return hashCode;
                }
            }
        }
    }
}
