/*
 * Backs the planned-payment list filter screen on top of ListFilterBaseViewModel. The base class
 * holds filterData and needSave, and this class views filterData as PlannedPaymentsFilterData.
 * Output returns the current filter and the save flag as the modal result. Resetting keeps the
 * current Status, and a type change does nothing.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PlannedPaymentListFilterViewModel : ListFilterBaseViewModel<PlannedPaymentsFilterData>, IModalPage
    {
        /// <summary>
        /// This is a typed view of the base class's filterData. If filterData holds any other type,
        /// the getter's cast throws InvalidCastException.
        /// </summary>
        private PlannedPaymentsFilterData plannedPaymentsFilterData
        {
            get => (PlannedPaymentsFilterData) filterData;
            set => filterData = value;
        }

        public PlannedPaymentListFilterViewModel(IOrganizationScope organizationScope,
                                                 ContractorAutocompleteFilterSource contractorAutocompleteSource,
                                                 ILog log) : base(
            organizationScope,
            contractorAutocompleteSource,
            log)
        {
        }

        public override IActionResult ChangeType(Guid id)
        {
            return new NoActionResult();
        }

        /// <summary>
        /// The current Status is read before replacing filterData, so a reset clears every other
        /// criterion but stays on the same status. needSave makes Output report the change.
        /// </summary>
        public override void ResetFilters()
        {
            filterData = PlannedPaymentsFilterData.CreateEmpty(plannedPaymentsFilterData.Status);

            needSave = true;
        }

        /// <summary>
        /// The period picker is bounded by the earliest and latest planned-payment dates in the
        /// scope; both are null when there are no payments. Every payment is loaded and sorted just
        /// to read these two ends.
        /// </summary>
        protected override FilterSelectPeriodViewModelInputData GetFilterSelectPeriodViewModelInputData()
        {
            PlannedPayment[] bills = organizationScope.Select<PlannedPayment>().OrderBy(x => x.Date).ToArray();

            return new FilterSelectPeriodViewModelInputData
            {
                Period = filterData.Period,
                FirstDate = bills.FirstOrDefault()?.Date,
                LastDate = bills.LastOrDefault()?.Date
            };
        }

        protected override void init(PlannedPaymentsFilterData data)
        {
        }

        public object Output()
        {
            return new ModelOutputResult<PlannedPaymentsFilterData>
            {
                NeedSave = needSave,
                Item = plannedPaymentsFilterData
            };
        }
    }
}
