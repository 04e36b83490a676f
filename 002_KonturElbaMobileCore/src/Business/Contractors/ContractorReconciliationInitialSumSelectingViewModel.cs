/*
 * Edits a reconciliation's starting balance in a modal page, storing the amount and its direction
 * separately. Init splits the signed input into a positive InitialSum and an InitialSumType. Save
 * recombines them into SumForSave, which Output returns to the caller after the page closes. Reset
 * restores the base value, and ChangeType lets the user pick the direction from a combobox.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorReconciliationInitialSumSelectingViewModel :
        ElbaViewModel,
        IInitableModel<ContractorReconciliationInitialSumSelectingViewModel.InitData>,
        IModalPage
    {
        private readonly IGoToComboboxHelper comboboxHelper;

        public override string Title => "На начало сверки";

        private decimal? InitialSumBase { get; set; }
        public decimal? InitialSum { get; set; }

        /// <summary>
        /// Compares the base with the current signed sum. For example, with base -100, InitialSum
        /// 100 and type FromContractor, GetSum gives -100, so the button is hidden.
        /// </summary>
        public bool ShowReturnDefaultButton =>
            InitialSumBase != GetSum();

        public bool ShowEditor =>
            InitialSumType != ContractorReconciliationInitialSumType.Equals;

        public bool ShowZero =>
            InitialSumType == ContractorReconciliationInitialSumType.Equals;

        public string ModeName => ReconciliationActHelper.GetSumString(InitialSumType);
        public string ModeNameTitle { get; private set; }
        private decimal? SumForSave { get; set; }
        public ContractorReconciliationInitialSumType InitialSumType { get; set; }

        public ContractorReconciliationInitialSumSelectingViewModel(IGoToComboboxHelper comboboxHelper)
        {
            this.comboboxHelper = comboboxHelper;
        }

        /// <summary>
        /// FromContractor is the negative direction, and the amount is returned with its sign
        /// flipped.
        /// </summary>
        private decimal? GetSum() => InitialSumType == ContractorReconciliationInitialSumType.FromContractor
            ? -InitialSum
            : InitialSum;

        public void Init(InitData data)
        {
            InitialSumBase = data.InitialSumBase;
            // Only the amount is kept here; SetType records the sign from the original signed
            // value.
            InitialSum = Math.Abs(data.InitialSum);
            ModeNameTitle = "На " + DateTimeHelpers.FormatAsDateAndMonthAndOptionalYear(data.Date, false);
            SetType(data.InitialSum);
        }

        public IActionResult Reset()
        {
            // A null base leaves InitialSum null, and SetType(null) selects Equals because lifted
            // comparisons with null are false.
            InitialSum = InitialSumBase == null ? (decimal?) null : Math.Abs(InitialSumBase.Value);
            SetType(InitialSumBase);
            return new NoActionResult();
        }

        public IActionResult Save()
        {
            // For example, FromContractor with 250 saves -250. With Equals, 0 is saved whatever
            // amount was typed.
            if (InitialSumType == ContractorReconciliationInitialSumType.FromContractor)
                SumForSave = -InitialSum;
            else if (InitialSumType == ContractorReconciliationInitialSumType.ToContractor)
                SumForSave = InitialSum;
            else
                SumForSave = 0;

            return Close();
        }

        private void SetType(decimal? sum)
        {
            // A zero or null sum falls through to Equals.
            if (sum > 0)
                InitialSumType = ContractorReconciliationInitialSumType.ToContractor;
            else if (sum < 0)
                InitialSumType = ContractorReconciliationInitialSumType.FromContractor;
            else
                InitialSumType = ContractorReconciliationInitialSumType.Equals;
        }

        public async Task<IActionResult> ChangeType()
        {
            var inputData = new ComboboxViewModelInputData<ContractorReconciliationInitialSumType>
            {
                Title = "На начало сверки",
                Items = EnumHelpers.GetAllValues<ContractorReconciliationInitialSumType>().WrapToComboboxDataWrapDictionary(InitialSumType)
            };
            return await comboboxHelper.GoToCombobox<ContractorReconciliationInitialSumType>(inputData, (data) =>
            {
                // Only the direction changes here, and the typed amount is kept.
                if (data.NeedSave)
                    InitialSumType = data.SelectedValue;
            });
        }

        /// <summary>
        /// Returns null unless Save has run, so closing the page any other way yields no value.
        /// </summary>
        public object Output() => SumForSave;

        public class InitData
        {
            /// <summary>
            /// The values here are non-nullable, but the view model stores them as nullable.
            /// </summary>
            public InitData(decimal initialSum, decimal initialSumBase, DateTime date)
            {
                InitialSum = initialSum;
                InitialSumBase = initialSumBase;
                Date = date;
            }

            public decimal InitialSum { get; }
            public decimal InitialSumBase { get; }
            public DateTime Date { get; }
        }
    }
}
