/*
 * Holds the inputs of the period picker and the filter screen of the money-line list.
 * KdrLineListFilterViewModel keeps the current KdrLineListFilterData in the base class's
 * filterData and replaces it with a new instance on each change. needSave and Output report the
 * result to the opener. Bank accounts are loaded once in init and drive both ShowBankAccount and
 * the picker. The picker is a modal page on iOS and a combobox elsewhere, and its callbacks update
 * the filter, ChoosedBankAccount and BankAccountFilterAction together.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Mobile.Core.Business.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class FilterSelectPeriodViewModelInputData
    {
        public MobileNullablePeriod Period { get; set; }

        /// <summary>
        /// Both flags default to true and the title to a fixed caption, so callers set only what
        /// differs.
        /// </summary>
        public bool AddYearToLastDate { get; set; } = true;
        public bool ConsiderTodayAsStartDateIfEarlier { get; set; } = true;

        public string Title { get; set; } = "За период";
        public DateTime? FirstDate { get; set; }
        public DateTime? LastDate { get; set; }
        public Func<MobilePeriod, IActionResult> SpecialReactionOnSelect { get; set; }
    }
}

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class KdrLineListFilterViewModel : ListFilterBaseViewModel<KdrLineListFilterData>, IModalPage
    {
        
        /// <summary>
        /// Typed view of the base filterData. The setter stores into the base field, so Output and
        /// the base class see each replacement.
        /// </summary>
        private KdrLineListFilterData kdrLineListFilterData
        {
            get => (KdrLineListFilterData) filterData;
            set => filterData = value;
        }

        private BankAccount[] BankAccounts { get; set; }

        private readonly MobilePlatform currentPlatform;

        public KdrLineIncomingFilterType? ChoosedType => kdrLineListFilterData.Type;

        public MobileFormOfMoney? ChoosedMobileFormOfMoney => kdrLineListFilterData.FormOfMoney;
        /// <summary>
        /// Kept beside the filter's BankAccount for display. init and the picker callbacks update
        /// it; ChangeBankAccount does not.
        /// </summary>
        public BankAccount ChoosedBankAccount = null;

		public bool ShowChoosedBankAccountFilter => ChoosedBankAccount != null;
		/// <summary>
		/// Reads BankAccounts, which init fills, so init must have run first. True only for
		/// non-cash with at least one account.
		/// </summary>
		public bool ShowBankAccount => kdrLineListFilterData.FormOfMoney == MobileFormOfMoney.NonCash &&
		                               BankAccounts.Any();

        public string BankAccountCaption => ChoosedBankAccount == null ? "" : ChoosedBankAccount.GetNumberCaptionWithCenterSplit();
        public string TextSelectBankAccountButton => ChoosedBankAccount == null ? "Выбрать..." : "Другой р/с...";

        /// <summary>
        /// Invoked after the bank account changes through either picker, letting the owner react.
        /// </summary>
        public Action BankAccountFilterAction = null;

        private readonly IGoToComboboxHelper goToComboboxHelper;

        public KdrLineListFilterViewModel(
            IOrganizationScope organizationScope,
            ContractorAutocompleteFilterSource contractorAutocompleteSource,
            ICurrentPlatformDetector currentPlatformDetector,
            IGoToComboboxHelper goToComboboxHelper,
		    ILog log)
            : base(organizationScope, contractorAutocompleteSource, log)
        {
            this.goToComboboxHelper = goToComboboxHelper;
            currentPlatform = currentPlatformDetector.GetPlatform();
        }

        public object Output()
        {
            return new ModelOutputResult<KdrLineListFilterData> {NeedSave = needSave, Item = kdrLineListFilterData};
        }

        public IActionResult ChangeForm(Guid id)
        {
            // An id missing from filters yields null, which removes the form-of-money filter.
            MobileFormOfMoney? selectedElement = filters.ContainsKey(id) ? (MobileFormOfMoney) filters[id] : (MobileFormOfMoney?) null;
            kdrLineListFilterData = kdrLineListFilterData.ChangeFormOfMoney(selectedElement);
            return new NoActionResult();
        }

        public override void ResetFilters()
        {
            filterData = KdrLineListFilterData.CreateEmpty();
            // needSave tells the opener, through Output, that the reset should be applied.
            needSave = true;
        }

        protected override FilterSelectPeriodViewModelInputData GetFilterSelectPeriodViewModelInputData()
        {
            // Sorting all lines by date gives the first and last dates for the picker's range.
            // With no lines, both dates stay null.
            var sortedKdrLines = organizationScope.Select<KdrLine>().OrderBy(x => x.Date).ToArray();
            return new FilterSelectPeriodViewModelInputData
            {
                Period = filterData.Period,
                FirstDate = sortedKdrLines.FirstOrDefault()?.Date,
                LastDate = sortedKdrLines.LastOrDefault()?.Date
            };
        }

        public override IActionResult ChangeType(Guid id)
        {
            // Same id lookup as ChangeForm: an unknown id means no type filter.
            KdrLineIncomingFilterType? selectedElement = filters.ContainsKey(id) ? (KdrLineIncomingFilterType) filters[id] : (KdrLineIncomingFilterType?) null;
            kdrLineListFilterData = kdrLineListFilterData.ChangeType(selectedElement);
            return new NoActionResult();
        }

        public async Task<IActionResult> GoToChooseBankAccount()
        {
            // iOS opens the modal picker, which returns the account, or null for all accounts. The
            // picker's Output is cast back to BankAccount.
            if (currentPlatform == MobilePlatform.Ios)
            {
                return GoToModal<KdrLineListFilterSelectBankAccountViewModel, BankAccount>(kdrLineListFilterData.BankAccount, data =>
                {
                    var bankAccount = (BankAccount) data;
                    kdrLineListFilterData = kdrLineListFilterData.ChangeBankAccount(bankAccount);
                    ChoosedBankAccount = bankAccount;
                    BankAccountFilterAction?.Invoke();
                });
            }

            // Null is prepended as the all-accounts choice. The comparer treats two empty wrappers
            // as equal, so the current choice is preselected even when no account is filtered.
            var comboboxInput = new ComboboxViewModelInputData<FilterBankAccount>
            {
                Title = "Расчётный счёт",
                Items = BankAccounts
                    .Prepend(null)
                    .Select(x => new FilterBankAccount(x))
                    .WrapToComboboxDataWrapDictionary(new FilterBankAccount(kdrLineListFilterData.BankAccount), (x, y) => (x.BankAccount == null && y.BankAccount == null)
                                                                                                                          || x.Equals(y))
            };

            return await goToComboboxHelper.GoToCombobox(comboboxInput, (data) =>
            {
                // When NeedSave is false the selection is dropped and the filter stays as it was.
                if(!data.NeedSave)
                    return;

                kdrLineListFilterData = kdrLineListFilterData.ChangeBankAccount(data.SelectedValue.BankAccount);
                ChoosedBankAccount = data.SelectedValue?.BankAccount;
                BankAccountFilterAction?.Invoke();
            });
        }
        
        public IActionResult ChangeBankAccount(BankAccount bankAccount)
        {
            kdrLineListFilterData = kdrLineListFilterData.ChangeBankAccount(bankAccount);
            return new NoActionResult();
        }


        protected override void init(KdrLineListFilterData data)
        {
            // Loaded once per screen. ShowBankAccount and the combobox items read this array.
            BankAccounts = organizationScope
                .Select<BankAccount>()
                .ToArray();
            ChoosedBankAccount = data.BankAccount;
        }
    }
}
