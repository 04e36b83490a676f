using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using StubServer;
using static Tests.Device.Steps;

namespace Tests.Device
{
    /// <summary>What the payment order and reporting tests start from: an entrepreneur whose requisites the web filled, and the way to the main screen.</summary>
    internal static class PaymentsReportingSteps
    {
        public const string Inn = "500100732259";

        /// <summary>An account with one entrepreneur (name, INN, registration, address, OKVED, tax office, USN 6%), as the web leaves it; returns the organization's id.</summary>
        public static Guid AddEntrepreneur(BackendServer server, string email)
        {
            lock (server.State)
            {
                var account = server.State.Accounts.Create(email, Password, demo: false);
                var organization = server.State.Organizations.Create(account, MobileLegalFormType.IP).Data;
                organization.Surname = "Иванов";
                organization.Name = "Иван";
                organization.Patronymic = "Иванович";
                organization.OrganizationShortName = "ИП Иванов И. И.";
                organization.Inn = Inn;
                organization.RegistrationDate = new DateTime(2019, 3, 1);
                organization.Okved = "62.01";
                organization.IfnsCode = "5001";
                organization.AddressInfo = new MobileAddressInfo { LocationInfo = new MobileLocationInfo { Name = "Москва" } };
                organization.TaxScheme = new MobileTaxData { Usn6 = true, UsnTaxRate = 6 };
                return organization.Id;
            }
        }

        /// <summary>A contractor with a bank account, as the app would have saved them; returns the contractor's id.</summary>
        public static Guid AddContractor(BackendServer server, Guid organizationId, string name, string inn)
        {
            lock (server.State)
            {
                var contractor = new MobileContractor { Id = Guid.NewGuid(), OrganizationId = organizationId, Name = name, ShortName = name, Inn = inn, Kpp = "773601001" };
                server.State.Entities.Contractors.Save(organizationId, contractor);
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

        /// <summary>The organization's own ruble account; returns its id.</summary>
        public static Guid AddBankAccount(BackendServer server, Guid organizationId)
        {
            lock (server.State)
                return server.State.Entities.BankAccounts.Save(organizationId, new MobileBankAccount
                {
                    Id = Guid.NewGuid(),
                    OrganizationId = organizationId,
                    Account = Account("40802810900000000001"),
                    Type = MobileBankAccountType.Ruble,
                    CurrencyCharCode = "RUB",
                    IsDefault = true
                }).Id;
        }

        /// <summary>Looks at the screen again and again (the app polls in the background) until it shows the text, for up to 20 seconds.</summary>
        public static string WaitFor(DeviceRunner.Device device, string text)
        {
            var screen = device.Screen;
            for (var i = 0; i < 40 && !screen.Contains(text); i++)
            {
                System.Threading.Thread.Sleep(500);
                screen = device.Do("show");
            }
            Xunit.Assert.Contains(text, screen);
            return screen;
        }

        private static MobileAccountInfo Account(string number)
        {
            return new MobileAccountInfo { Account = number, BankInfo = new MobileBankInfo { Bik = "044525225", Name = "ПАО Сбербанк", CorrAccount = "30101810400000000225" } };
        }

        /// <summary>Logs in from the welcome screen and passes the first run (no PIN, no pushes); returns the main screen.</summary>
        public static string LogInToMainScreen(DeviceRunner.Device device, string email)
        {
            LogIn(device, email);
            device.Do("tap skipStepButton");
            device.Do("tap FirstLoginComplete_NextButton");
            return device.Do("tap skipTurnOnPushButton");
        }
    }
}
