/*
 * Stores an organization's bank account in the "BankAccount" table: account details, default and
 * closed flags, currency, type, and optional automation and integration state. It declares an
 * index on OrganizationId through IDefineIndexes. IsAssigned tells whether the account details are
 * filled in. BankAccountRepository uses it to prefer filled-in accounts when it elects a new
 * default.
 */
using System;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.DomainModel.BankAccounts
{
    [Table("BankAccount")]
    public class BankAccount : OrganizationEntity, IDefineIndexes<BankAccount>
    {
        public bool IsDefault { get; set; }
        public string Comment { get; set; }
        public bool Closed { get; set; }
        
        public string AccountNumber { get; set; }
        public string Bik { get; set; }
        public string BankName { get; set; }
        public string CorrAccount { get; set; }

        public bool ConnectedWithAlfa { get; set; }
        public long Updated { get; set; }
        public string CurrencyCharCode { get; set; }
        public MobileBankAccountType Type { get; set; }

        public Guid? TransitAccountId { get; set; }

        public PaymentTaxScheme PaymentsTaxScheme { get; set; }

        public string FakeFieldForUpdates1 { get; set; }
        
        public MobileBankAccountAutomationType? AutomationType { get; set; }
        
        public MobileBankAccountIntegrationStatus? IntegrationState { get; set; }

        public bool IsAssigned()
        {
            // Null and empty strings both count as missing; a whitespace-only value counts as
            // present.
            return !string.IsNullOrEmpty(AccountNumber) && !string.IsNullOrEmpty(BankName);
        }

        public void Define(IndexBuilder<BankAccount> builder)
        {
            builder.Index(x => x.OrganizationId);
        }
    }
}
