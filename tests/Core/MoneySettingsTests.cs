using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api.Reference;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.KdrLines.PaymentBillRelations;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// The rules money, requisites and bank accounts rest on: what a money line must have, how much of a payment can be
    /// linked to bills, what own requisites must look like (own account numbers: ContractorsTests.AccountNumberIsChecked).
    /// </summary>
    public class MoneySettingsTests
    {
        // ---- money lines ----

        /// <summary>
        /// A bank line needs a sum and an account, a cash line only a sum; a line linked to documents may not be lowered
        /// below what is linked.
        /// </summary>
        [Fact]
        public async Task MoneyLineNamesWhatItLacks()
        {
            var money = await MoneyEditor.Create();

            var bankIncome = money.Open(new EditKdrLineViewModelInputData(false, null));
            Assert.Equal(new[] { "Укажите расчётный счёт", "Укажите сумму поступления" }, Errors(bankIncome));

            var cashExpense = money.Open(new EditKdrLineViewModelInputData(true, null));
            cashExpense.FormOfMoney = MobileFormOfMoney.Cash;
            Assert.Equal(new[] { "Укажите сумму списания" }, Errors(cashExpense));
            cashExpense.Sum = 300;
            Assert.Empty(Errors(cashExpense));

            var linked = money.Open(new EditKdrLineViewModelInputData(money.LinkedCashIncome(1000, 400, 500)));
            Assert.Empty(Errors(linked));
            linked.Sum = 800;
            Assert.Equal(new[] { "Сумма поступления меньше суммы связанных документов" }, Errors(linked));
        }

        /// <summary>
        /// A tax payment of an ИП offers the patent among its taxes, and a pension contribution names its part: the funded
        /// one (накопительная, of 2013 and before) or the insurance one (страховая).
        /// </summary>
        [Fact]
        public async Task TaxLineOffersThePatentAndNamesPensionParts()
        {
            var money = await MoneyEditor.Create();

            var expense = money.Open(new EditKdrLineViewModelInputData(true, null));

            Assert.Contains("Патент", expense.taxTypeItems.Select(x => x.Caption));
            expense.KdrLine.ContributionSubtype = MobileContributionPaymentSubtype.FundedPension;
            Assert.Equal("Накопительная часть пенсии (за 2013 г. и ранее)", expense.ContributionSubtypeName);
            expense.KdrLine.ContributionSubtype = MobileContributionPaymentSubtype.UnfundedPension;
            Assert.Equal("Страховая часть пенсии", expense.ContributionSubtypeName);
        }

        // ---- links of a payment to bills ----

        /// <summary>
        /// Turning links on offers each bill's unlinked rest, at most what is left of the payment; turning one off gives
        /// its sum back.
        /// </summary>
        [Fact]
        public void LinkingOffersWhatIsLeftOfThePayment()
        {
            var relations = new Relations(1500);
            var first = relations.Bill(1000);
            var second = relations.Bill(600);

            relations.ChangeRelation(first, true);
            relations.ChangeRelation(second, true);

            Assert.Equal(1000, first.ConnectedSumToCurrentDoc);
            Assert.Equal(500, second.ConnectedSumToCurrentDoc);
            Assert.Equal(1500, relations.RelatedMoney);
            Assert.False(relations.IsRelatedMoneyMoreSum);

            relations.ChangeRelation(first, false);

            Assert.Null(first.ConnectedSumToCurrentDoc);
            Assert.Equal(500, relations.RelatedMoney);
        }

        /// <summary>
        /// A link above the bill's rest says how much is left (what other payments linked counts), a zero or negative one
        /// asks for a positive sum, and links above the payment's sum are flagged.
        /// </summary>
        [Fact]
        public void LinkSumsAreCheckedAgainstTheBillAndThePayment()
        {
            var relations = new Relations(1500);
            var bill = relations.Bill(1000, linkedByOthers: 300);

            relations.ChangeSum(bill, 800);
            Assert.Equal("Можно связать не больше 700 ₽", relations.ValidationInput(bill));
            Assert.True(relations.IsShowRemainder(bill));

            relations.ChangeSum(bill, 0);
            Assert.Equal("Укажите сумму для связывания", relations.ValidationInput(bill));
            relations.ChangeSum(bill, -5);
            Assert.Equal("Укажите положительную сумму", relations.ValidationInput(bill));

            relations.ChangeSum(bill, 700);
            Assert.Equal("", relations.ValidationInput(bill));
            var other = relations.Bill(2000);
            relations.ChangeSum(other, 900);
            Assert.True(relations.IsRelatedMoneyMoreSum);

            // Turned on with nothing of the payment left, a bill links no sum yet but keeps what others linked.
            var third = relations.Bill(800, linkedByOthers: 300);
            relations.ChangeRelation(third, true);
            relations.ChangeSum(third, 600);
            Assert.Equal("Можно связать не больше 500 ₽", relations.ValidationInput(third));
        }

        // ---- own requisites ----

        /// <summary>
        /// The INN is checked by the legal form's length before its check digits, names must be Cyrillic, and the OGRN's
        /// length follows the legal form.
        /// </summary>
        [Theory]
        [InlineData(MobileLegalFormType.IP, "7707083893", "Иван", "316774600000011", "ИНН должен состоять из 12 символов")]
        [InlineData(MobileLegalFormType.IP, "770708389325", "Иван", "316774600000011", "ИНН указан неверно, исправьте его")]
        [InlineData(MobileLegalFormType.IP, "770708389324", "Ivan", "316774600000011", "Имя должно состоять из букв русского алфавита")]
        [InlineData(MobileLegalFormType.IP, "770708389324", "Иван", "1027700132195", "ОГРНИП должен состоять из 15 символов")]
        [InlineData(MobileLegalFormType.UL, "770708389324", null, null, "ИНН должен состоять из 10 символов")]
        [InlineData(MobileLegalFormType.UL, "7707083893", null, "316774600000011", "ОГРН должен состоять из 13 символов")]
        [InlineData(MobileLegalFormType.IP, "770708389324", "Иван", "316774600000011", null)]
        public void RequisitesAreChecked(MobileLegalFormType legalForm, string inn, string name, string ogrn, string error)
        {
            var account = new TestAccount(false, MobileTariffLevel.Free);
            var organization = account.OrganizationRepository.Get();
            organization.LegalForm = legalForm;
            organization.Inn = inn;
            organization.Name = name;
            organization.Ogrn = ogrn;
            var requisites = new EditRequisitesViewModel(null, account.OrganizationRepository, account.InstallationHistory, null,
                new OrganizationScope(account.Database, new FixedOrganizationContext(organization.Id)), null, null, null, null, null,
                null, null, null, null, null, null, null, new FixedPlatformDetector(MobilePlatform.Android));
            requisites.Init(new EditRequisitesViewModel.InputData(organization));

            Assert.Equal(error == null ? new string[0] : new[] { error }, Errors(requisites));
        }

        // ---- own bank accounts ----

        /// <summary>
        /// Closing an account that is not the default leaves the one default where it is, also when another open account
        /// would come first as a successor.
        /// </summary>
        [Fact]
        public void ClosingAnotherAccountKeepsTheDefault()
        {
            var scope = new OrganizationScope(new InMemoryDatabase(), new FixedOrganizationContext(Guid.NewGuid()));
            var main = new BankAccount { Id = Guid.NewGuid(), CurrencyCharCode = "RUB", Type = MobileBankAccountType.General, IsDefault = true };
            var other = new BankAccount { Id = Guid.NewGuid(), CurrencyCharCode = "RUB", Type = MobileBankAccountType.Ruble };
            var closing = new BankAccount { Id = Guid.NewGuid(), CurrencyCharCode = "RUB", Type = MobileBankAccountType.Ruble };
            foreach (var account in new[] { main, other, closing })
                scope.Save(account);

            new BankAccountRepository(scope, new IgnoringServer())
                .Save(new BankAccount { Id = closing.Id, CurrencyCharCode = "RUB", Type = MobileBankAccountType.Ruble, Closed = true });

            Assert.Equal(new[] { main.Id }, scope.Select<BankAccount>().ToArray().Where(x => x.IsDefault).Select(x => x.Id));
        }

        // ---- helpers ----

        private static string[] Errors(IDefineValidation model)
        {
            var rules = new ValidationRules();
            model.Define(rules);
            var errors = new List<string>();
            rules.updateErrorList += list => errors = list;
            rules.ValidateAll();
            return errors.ToArray();
        }

        /// <summary>The money editor over an in-memory database of a paid ИП, with the stand-in's payment references.</summary>
        private class MoneyEditor : IReferenceApi, IDateTimeService
        {
            private readonly TestAccount account = new TestAccount(true, MobileTariffLevel.Business);
            private OrganizationScope scope;
            private PaymentReferencesProvider references;

            public static async Task<MoneyEditor> Create()
            {
                var editor = new MoneyEditor();
                var organizationId = editor.account.OrganizationRepository.Get().Id;
                editor.scope = new OrganizationScope(editor.account.Database, new FixedOrganizationContext(organizationId));
                editor.references = new PaymentReferencesProvider(editor, new DictionaryKeyValueStorage(),
                    new Lazy<OrganizationRepository>(() => editor.account.OrganizationRepository), null);
                await editor.references.UpdateDataFromServerIfNeed();
                return editor;
            }

            public EditKdrLineViewModel Open(EditKdrLineViewModelInputData data)
            {
                var model = new EditKdrLineViewModel(scope, references, account.OrganizationRepository, null, null, null, null, null,
                    new PaymentNumberGenerator(scope, new NumberGenerator(this)),
                    new KdrLineOperationTypeToDocumentTypeDefaultsProvider(new DictionaryKeyValueStorage(), account.OrganizationRepository),
                    new TaxTypeReference(account.OrganizationRepository), null, null, null, null, null, this, null);
                model.Init(data);
                return model;
            }

            /// <summary>A saved cash income linked to bills for the given sums; its id.</summary>
            public Guid LinkedCashIncome(decimal sum, params decimal[] links)
            {
                var organizationId = account.OrganizationRepository.Get().Id;
                var line = new KdrLine
                {
                    Id = Guid.NewGuid(), OrganizationId = organizationId, FormOfMoney = MobileFormOfMoney.Cash, Sum = sum,
                    OperationTypeCode = "к_оплатаКлиентами", KdrDocumentTypeCode = "ПКО", Date = DateTime.Today, CanGetRelations = true
                };
                account.Database.Save(line);
                foreach (var link in links)
                {
                    var bill = new Document { Id = Guid.NewGuid(), OrganizationId = organizationId, Date = DateTime.Today };
                    account.Database.Save(bill);
                    account.Database.Save(new PaymentBillRelation { Id = Guid.NewGuid(), OrganizationId = organizationId, PaymentId = line.Id, BillId = bill.Id, UsedSum = link });
                }
                return line.Id;
            }

            public Task<BankInfoForAutocomplete[]> FindBankAccount(string searchText) => throw new NotSupportedException();

            public Task<MobilePaymentReferences> GetPaymentReference() => Task.FromResult(StubServer.PaymentReferences.Load());

            public DateTime GetLocalNow() => DateTime.Now;

            public DateTime GetLocalToday() => DateTime.Today;

            public DateTime GetNow() => DateTime.Now;
        }

        /// <summary>The links screen's model of one payment of the given sum, with bills added by the test.</summary>
        private class Relations : PaymentRelationsViewModel
        {
            public Relations(decimal sum)
                : base(null, null, null, null, null, null, null, null, new AnalyticsWrapper(null, new CurrentProfile(typeof(DebugProfile))))
            {
                Sum = sum;
                ListDataSource = new List<PaymentBillRelationViewData>();
            }

            /// <summary>A bill of that amount, of which other payments already hold linkedByOthers.</summary>
            public PaymentBillRelationViewData Bill(decimal amount, decimal linkedByOthers = 0)
            {
                var bill = new PaymentBillRelationViewData
                {
                    AllAmountMoney = amount, AllConnectedMoney = linkedByOthers, OldValueAllConnectedMoney = linkedByOthers,
                    OldValueConnectedSumToCurrentDoc = 0
                };
                ListDataSource.Add(bill);
                return bill;
            }
        }
    }
}
