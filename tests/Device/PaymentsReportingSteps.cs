using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using StubServer;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>What the payment order and reporting tests start from: an entrepreneur whose requisites the web filled, and the way to the main screen.</summary>
    internal static class PaymentsReportingSteps
    {
        /// <summary>
        /// Public so that tests can check the INN the app shows or sends against the one seeded
        /// here.
        /// </summary>
        public const string Inn = "500100732259";

        /// <summary>An account with one entrepreneur (name, INN, registration, address, OKVED, tax office, USN 6%), as the web leaves it; returns the organization's id.</summary>
        public static Guid AddEntrepreneur(BackendServer server, string email)
        {
            // The organization's fields are set one by one on the stored object, so the lock keeps
            // the whole set-up atomic for the app's requests.
            lock (server.State)
            {
                // AddAccount returns what Organizations.Find looks up, and the organization's data
                // is then changed in place rather than saved again.
                var organization = server.State.Organizations.Find(AddAccount(server, email)).Data;
                organization.Surname = "Иванов";
                organization.Name = "Иван";
                organization.Patronymic = "Иванович";
                organization.OrganizationShortName = "ИП Иванов И. И.";
                organization.Inn = Inn;
                organization.RegistrationDate = new DateTime(2019, 3, 1);
                // The flag and the rate are set together, so the scheme says USN 6% both ways.
                organization.TaxScheme = new MobileTaxData { Usn6 = true, UsnTaxRate = 6 };
                // These requisites go through the server's own SetRequisites, not onto the
                // organization object set above.
                server.SetRequisites(organization.Id, new MobileOrganization
                {
                    Okved = "62.01",
                    IfnsCode = "5001",
                    AddressInfo = new MobileAddressInfo { LocationInfo = new MobileLocationInfo { Name = "Москва" } }
                });
                return organization.Id;
            }
        }

        /// <summary>A contractor with a bank account, as the app would have saved them; returns the contractor's id.</summary>
        public static Guid AddContractor(BackendServer server, Guid organizationId, string name, string inn)
        {
            lock (server.State)
            {
                // ShortName repeats the name, so every place the app shows either form shows the
                // same text.
                var contractor = new MobileContractor { Id = Guid.NewGuid(), OrganizationId = organizationId, Name = name, ShortName = name, Inn = inn, Kpp = "773601001" };
                server.State.Entities.Contractors.Save(organizationId, contractor);
                // This is the account that AddPlannedPayment looks up by ContractorId.
                server.State.Entities.ContractorBankAccounts.Save(organizationId, new MobileContractorBankAccount
                {
                    Id = Guid.NewGuid(),
                    OrganizationId = organizationId,
                    ContractorId = contractor.Id,
                    Account = Account("40702810900000000002"),
                    Type = MobileBankAccountType.Ruble,
                    CurrencyCharCode = "RUB"
                });
                return contractor.Id;
            }
        }

        /// <summary>An unpaid payment order to the contractor (to its account), due in a week, as the app would have saved it; returns its id.</summary>
        public static Guid AddPlannedPayment(BackendServer server, Guid organizationId, Guid contractorId, decimal sum, string purpose)
        {
            lock (server.State)
            {
                // Enumerable.First throws InvalidOperationException when the contractor has no
                // bank account, so AddContractor must have run first. With two accounts for the
                // contractor, the first in the order All returns is used.
                var account = System.Linq.Enumerable.First(server.State.Entities.ContractorBankAccounts.All(organizationId), x => x.ContractorId == contractorId);
                // Save returns the stored payment, and only its id goes back to the caller.
                return server.State.Entities.PlannedPayments.Save(organizationId, new MobilePlannedPayment
                {
                    Id = Guid.NewGuid(),
                    OrganizationId = organizationId,
                    ContractorId = contractorId,
                    ContractorBankAccountId = account.Id,
                    Sum = sum,
                    Purpose = purpose,
                    OperationTypeCode = "б_ОплатаТоваров",
                    NdsRate = MobileNdsRate.Without,
                    Date = DateTime.Today.AddDays(7),
                    PlannedPaymentType = MobilePlannedPaymentType.Data
                }).Id;
            }
        }

        /// <summary>An incoming bill from the contractor with one line of the given sum.</summary>
        public static void AddIncomingBill(BackendServer server, Guid organizationId, Guid contractorId, string number, decimal sum)
        {
            // The bill is dated two days back and has a single line with quantity 1, so the price,
            // the line sum and the bill total all equal sum.
            lock (server.State)
                server.State.Entities.SaveDocument(organizationId,
                    new MobileDocument { Id = Guid.NewGuid(), Type = MobileDocumentType.IncomingBill, Number = number, Date = DateTime.Today.AddDays(-2), ContractorId = contractorId },
                    new[] { new MobileDocumentItem { Id = Guid.NewGuid(), ProductName = "Бумага", UnitName = "шт", Quantity = 1, Price = sum, Sum = sum, NdsRate = MobileNdsRate.Without } });
        }

        /// <summary>An own ruble account of the organization; returns its id.</summary>
        public static Guid AddBankAccount(BackendServer server, Guid organizationId, string number = "40802810900000000001", bool isDefault = true)
        {
            // The number and isDefault have defaults, so a plain call gives one default account
            // with a fixed number.
            lock (server.State)
                return server.State.Entities.BankAccounts.Save(organizationId, new MobileBankAccount
                {
                    Id = Guid.NewGuid(),
                    OrganizationId = organizationId,
                    Account = Account(number),
                    Type = MobileBankAccountType.Ruble,
                    CurrencyCharCode = "RUB",
                    IsDefault = isDefault
                }).Id;
        }

        /// <summary>
        /// Only the account number varies. Every account built here, the organization's own and the
        /// contractor's, has the same bank details.
        /// </summary>
        private static MobileAccountInfo Account(string number)
        {
            return new MobileAccountInfo { Account = number, BankInfo = new MobileBankInfo { Bik = "044525225", Name = "ПАО Сбербанк", CorrAccount = "30101810400000000225" } };
        }
    }
}
