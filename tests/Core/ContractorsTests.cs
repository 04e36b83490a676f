using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// The rules the contractor jobs rest on: the editor's INN, KPP and OGRN checks, the account number checks,
    /// the refusal to delete a linked contractor, and the periods a reconciliation act is offered for.
    /// </summary>
    public class ContractorsTests
    {
        private readonly OrganizationScope organizationScope = new OrganizationScope(new InMemoryDatabase(), new FixedOrganizationContext(Guid.NewGuid()));

        /// <summary>
        /// The editor's checks of a new contractor, an existing ООО «Ромашка» (6670123457 / 667001001) and an entrepreneur
        /// (540612345667, no KPP) beside it: the INN's length and checksum, no KPP for an entrepreneur's 12-digit INN, the
        /// KPP's and OGRN's lengths, an INN and KPP pair that is taken, and an entrepreneur's INN that is taken. A null error
        /// means the contractor can be saved.
        /// </summary>
        [Theory]
        [InlineData("12345", "", "", "ИНН должен состоять из 10 или 12 цифр")]
        [InlineData("6670123458", "", "", "ИНН указан неверно, исправьте его")]
        [InlineData("667012345670", "667001001", "", "Указан ИНН физического лица из 12 цифр, поэтому КПП не должен быть заполнен")]
        [InlineData("6671987650", "12345", "", "КПП должен состоять из 9 цифр")]
        [InlineData("6671987650", "", "10277001321", "ОГРН должен состоять из 13 или 15 цифр")]
        [InlineData("6670123457", "667001001", "", "Контрагент с такой парой ИНН и КПП уже есть в Эльбе")]
        [InlineData("6670123457", "667002002", "1027700132195", null)]
        [InlineData("540612345667", null, "", "Контрагент с таким ИНН уже есть в Эльбе")]
        public void EditorChecksInnKppAndOgrn(string inn, string kpp, string ogrn, string expectedError)
        {
            organizationScope.Save(new Contractor { Id = Guid.NewGuid(), Name = "ООО «Ромашка»", Inn = "6670123457", Kpp = "667001001" });
            organizationScope.Save(new Contractor { Id = Guid.NewGuid(), Name = "ИП Кузнецова Ольга Игоревна", Inn = "540612345667" });
            var model = new EditContractorViewModel(organizationScope, null);
            model.Init(new EditContractorViewModel.InputData(null, EditContractorViewModel.ScreenMode.Default,
                new Contractor { Name = "Новый контрагент", Inn = inn, Kpp = kpp, Ogrn = ogrn }));
            var rules = new ValidationRules();
            model.Define(rules);

            var result = rules.ValidateAll();

            Assert.Equal(expectedError == null ? new string[0] : new[] { expectedError }, result.Descriptions.Distinct());
        }

        /// <summary>
        /// An account number against the bank's BIK, of a contractor's account or an own one alike, with two accounts
        /// (…1234 at 044525187, …0001 at 044525225) already there: it must be given, new, in roubles, of 20 digits and match
        /// the BIK's control key; a BIK with zeros in its 7th and 8th digits (a settlement centre's) keys on its 1st, 5th
        /// and 6th digits. Without a BIK only its presence is checked.
        /// </summary>
        [Theory]
        [InlineData("", "044525187", "Необходимо ввести номер счёта")]
        [InlineData("40702810000000001234", "044525187", "Такой счёт уже создан")]
        [InlineData("40702840400000005678", "044525187", "Из мобильного приложения можно заводить только рублёвые счета")]
        [InlineData("4070281040000000567", "044525187", "Номер расчётного счёта состоит из 20 цифр")]
        [InlineData("40702810500000005678", "044525187", "Некорректный номер счёта")]
        [InlineData("40702810400000005678", "044525187", null)]
        [InlineData("40702810100000001234", "045004001", "Некорректный номер счёта")]
        [InlineData("40702810800000001234", "045004001", null)]
        [InlineData("123", null, null)]
        [InlineData("", "044525225", "Необходимо ввести номер счёта")]
        [InlineData("40702810200000000001", "044525225", "Такой счёт уже создан")]
        [InlineData("40702840200000000001", "044525225", "Из мобильного приложения можно заводить только рублёвые счета")]
        [InlineData("4070281020", "044525225", "Номер расчётного счёта состоит из 20 цифр")]
        [InlineData("40702810000000000002", "044525225", "Некорректный номер счёта")]
        [InlineData("40702810500000000002", "044525225", null)]
        [InlineData("40702810000000000002", "040002001", null)]
        public void AccountNumberIsChecked(string accountNumber, string bik, string expectedError)
        {
            var result = new AccountNumberValidator(new[] { "40702810000000001234", "40702810200000000001" }, matchBik: true).Validate(accountNumber, bik);

            Assert.Equal(expectedError != null, result.IsError);
            Assert.Equal(expectedError == null ? new string[0] : new[] { expectedError }, result.Descriptions ?? new string[0]);
        }

        /// <summary>
        /// A contractor cannot be deleted from the app while a document names it (as its contractor, consignee or
        /// principal) or a money line does; another contractor's documents do not hold it.
        /// </summary>
        [Fact]
        public void ContractorWithDocumentsOrMoneyCannotBeDeleted()
        {
            Guid consignee = Guid.NewGuid(), payer = Guid.NewGuid(), free = Guid.NewGuid();
            organizationScope.Save(new Document { Id = Guid.NewGuid(), ContractorId = free, ConsigneeId = consignee, Type = MobileDocumentType.DeliveryNote });
            organizationScope.Save(new KdrLine { Id = Guid.NewGuid(), ContractorId = payer, Sum = 5000 });
            var service = new ContractorService(organizationScope, null, null);

            Assert.True(service.CantDelete(consignee));
            Assert.True(service.CantDelete(payer));
            Assert.True(service.CantDelete(free));
            Assert.False(service.CantDelete(Guid.NewGuid()));
        }

        /// <summary>
        /// The short name the editor makes of a contractor's name shortens the legal form alone, also where the name goes
        /// on with the same letters (ИП ИПАТОВ).
        /// </summary>
        [Fact]
        public void ShortNameShortensOnlyTheLegalForm()
        {
            var model = new EditContractorViewModel(organizationScope, null);
            model.Init(new EditContractorViewModel.InputData(null, EditContractorViewModel.ScreenMode.Default, new Contractor()));

            model.Name = "ИП ИПАТОВ ИВАН ПЕТРОВИЧ";

            Assert.Equal("ИП Ипатов Иван Петрович", model.Contractor.ShortName);
        }

        /// <summary>
        /// Closing a contractor's account that is not its default leaves the one default where it is, also when
        /// another open account would come first as a successor.
        /// </summary>
        [Fact]
        public void ClosingAnotherAccountKeepsTheDefault()
        {
            var contractorId = Guid.NewGuid();
            var main = new ContractorBankAccount { Id = Guid.NewGuid(), ContractorId = contractorId, Type = MobileBankAccountType.General, IsDefault = true };
            var other = new ContractorBankAccount { Id = Guid.NewGuid(), ContractorId = contractorId, Type = MobileBankAccountType.Ruble };
            var closing = new ContractorBankAccount { Id = Guid.NewGuid(), ContractorId = contractorId, Type = MobileBankAccountType.Ruble };
            foreach (var account in new[] { main, other, closing })
                organizationScope.Save(account);

            new ContractorBankAccountRepository(organizationScope, new IgnoringServer())
                .Save(new ContractorBankAccount { Id = closing.Id, ContractorId = contractorId, Type = MobileBankAccountType.Ruble, Closed = true });

            Assert.Equal(new[] { main.Id }, organizationScope.Select<ContractorBankAccount>().ToArray().Where(x => x.IsDefault).Select(x => x.Id));
        }

        /// <summary>
        /// In the middle of January the periods offered are all time (from the contractor's first money line, last
        /// June), last year, the quarter and the month before, which lie in the year before; a period chosen by hand
        /// is offered again before "Указать период", one of the list's is not repeated.
        /// </summary>
        [Fact]
        public void ReconciliationPeriodsFollowToday()
        {
            var contractorId = Guid.NewGuid();
            organizationScope.Save(new KdrLine { Id = Guid.NewGuid(), ContractorId = contractorId, Date = new DateTime(2025, 6, 1), Sum = 5000 });
            var navigator = new ReconciliationDateNavigator(organizationScope, null, null, new FixedPlatformDetector(MobilePlatform.Android), null,
                new FixedToday(new DateTime(2026, 1, 15)));
            string Text(ReconciliationDateForCombobox x) => x.Name + (x.Period == null ? "" : " " + x.Period.StartDate.ToString("dd.MM.yyyy") + "-" + x.Period.EndDate.ToString("dd.MM.yyyy"));

            var periods = navigator.GetDatesList(contractorId);

            Assert.Equal(new[]
            {
                "Всё время 01.06.2025-15.01.2026",
                "2025 год 01.01.2025-31.12.2025",
                "IV квартал 2025 года 01.10.2025-31.12.2025",
                "Декабрь 2025 года 01.12.2025-31.12.2025",
                "Указать период"
            }, periods.Select(Text));
            var chosen = navigator.GetDatesList(contractorId, new Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting.MobilePeriod
                { StartDate = new DateTime(2025, 11, 3), EndDate = new DateTime(2025, 11, 20) });
            Assert.Equal("03.11.2025–20.11.2025 03.11.2025-20.11.2025", Text(chosen[4]));
            Assert.Equal(6, chosen.Length);
            Assert.Equal(5, navigator.GetDatesList(contractorId, periods[2].Period).Length);
        }

        private class FixedToday : IDateTimeService
        {
            private readonly DateTime today;

            public FixedToday(DateTime today)
            {
                this.today = today;
            }

            public DateTime GetLocalNow() => today;
            public DateTime GetLocalToday() => today;
            public DateTime GetNow() => today;
        }
    }
}
