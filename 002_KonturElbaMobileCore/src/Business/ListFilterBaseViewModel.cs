/*
 * Generic base for list filter screens. It holds a ListFilterData snapshot that is reassigned from
 * its ChangeContractor and ChangePeriod results, cast back with as. A dictionary maps option ids
 * to values, periods in particular. Init must run first, since several members read filterData.
 * Contractor and manual-period changes come from an autocomplete screen and a modal, whose
 * callbacks update the chip state and notify the optional actions. Save marks needSave, and both
 * Save and ResetAndCloseFilters close the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business
{
    public abstract class ListFilterBaseViewModel<TData> : ElbaViewModel, IInitableModel<TData>
    {
        public override string Title => "Фильтр";
        /// <summary>
        /// This maps option ids to values. ChooseTimePeriod casts any value found here to
        /// MobileNullablePeriod, so ids it receives must map to periods.
        /// </summary>
        protected readonly Dictionary<Guid, object> filters = new Dictionary<Guid, object>();
        /// <summary>
        /// Each Change call reassigns this. The as cast leaves it null if the result is not a
        /// ListFilterData&lt;TData&gt;.
        /// </summary>
        protected ListFilterData<TData> filterData { get; set; }
        private readonly ContractorAutocompleteFilterSource contractorAutocompleteSource;
        private readonly ILog log;
        protected readonly IOrganizationScope organizationScope;
        /// <summary>
        /// Only Save sets this to true, and nothing in this class clears it.
        /// </summary>
        protected bool needSave;

        protected ListFilterBaseViewModel(IOrganizationScope organizationScope, ContractorAutocompleteFilterSource contractorAutocompleteSource, ILog log)
        {
            this.organizationScope = organizationScope;
            this.contractorAutocompleteSource = contractorAutocompleteSource;
            this.log = log;
        }

        public string TextSelectContractorButton => ChoosedContractor == null ? "Выбрать..." : "Другой...";
        /// <summary>
        /// A contractor with Guid.Empty id, like ListFilterDataHelper.EmptyContractor, hides the
        /// chip even though the button text already switches to "Другой...".
        /// </summary>
        public bool ShowChoosedContractorFilter => ChoosedContractor != null && ChoosedContractor.Id != Guid.Empty;
        public Contractor ChoosedContractor;
        public Action ContractorFilterAction { get; set; }

        public string TextSelectPeriodButton => CustomChoosedPeriod == null ? "Выбрать период..." : "Другой период...";
        public bool ShowCustomChoosedPeriodFilter { get; private set; }
        public MobileNullablePeriod CustomChoosedPeriod { get; private set; }
        /// <summary>
        /// This reads filterData directly, so it throws if Init has not set a non-null filter.
        /// </summary>
        public MobileNullablePeriod ChoosedPeriod => filterData.Period;
        public Action<MobileNullablePeriod> PeriodFilterAction;
        /// <summary>
        /// This is fixed to the date at construction, not at each read.
        /// </summary>
        public readonly MobileNullablePeriod TodayPeriod = new MobileNullablePeriod(DateTime.Today, DateTime.Today);

        public string ChoosedContractorName => ChoosedContractor == null ? "" : ChoosedContractor.GetContractorLongNameWithEndSplitIfNeed();

        public IActionResult ResetAndCloseFilters()
        {
            ResetFilters();
            return new CloseScreenActionResult();
        }

        public IActionResult ChangeContractor(Contractor contractor)
        {
            // Unlike the autocomplete callback, this does not update ChoosedContractor or invoke
            // ContractorFilterAction.
            filterData = filterData.ChangeContractor(contractor) as ListFilterData<TData>;
            return new NoActionResult();
        }

        public IActionResult ChooseTimePeriod(Guid id, bool isCustomPeriodClicked = false)
        {
            // An id not in filters passes a null period to ChangePeriod.
            MobileNullablePeriod dictionaryValue = null;
            if (filters.ContainsKey(id))
            {
                dictionaryValue = ((MobileNullablePeriod)filters[id]);
            }
            filterData = filterData.ChangePeriod(dictionaryValue, isCustomPeriodClicked) as ListFilterData<TData>;
            return new NoActionResult();
        }

        public abstract IActionResult ChangeType(Guid id);

        public IActionResult GoToChooseContractor()
        {
            return this.GoToAutocomplete(new AutocompleteViewModelInputData<ContractorAutocompleteFilterItem>
            {
                Title = "Контрагенты",
                Placeholder = "Название или ИНН",
                CurrentValue = new ContractorAutocompleteFilterItem { ContractorId = filterData.Contractor?.Id, ContractorName = "" },
                Source = contractorAutocompleteSource,
                OnlySelect = true
            }, (AutocompleteResult<ContractorAutocompleteFilterItem> data) =>
            {
                // A cancelled autocomplete leaves the filter and the contractor chip unchanged.
                if (!data.NeedSave)
                {
                    return;
                }

                // Failures are logged and swallowed inside the callback, so a failed lookup leaves
                // the previous filter state in place.
                try
                {
                    // A null ContractorId passes null to ChangeContractor; otherwise the
                    // contractor is looked up in the organization scope.
                    filterData = filterData.ChangeContractor(data.SelectedValue.ContractorId.HasValue ? organizationScope.GetByIdOrDefault<Contractor>(data.SelectedValue.ContractorId.Value) : null) as ListFilterData<TData>;
                    ChoosedContractor = filterData?.Contractor;
                    ContractorFilterAction?.Invoke();
                }
                catch (Exception ex)
                {
                    log.Error("Смена контрагента в списке документов", ex);
                }
            });
        }

        public IActionResult GoToManualChooseTimePeriod()
        {
            return PresentModal<FilterSelectPeriodViewModel, FilterSelectPeriodViewModelInputData>(GetFilterSelectPeriodViewModelInputData(), (object data) =>
            {
                var result = ((MobilePeriodResult)data);
                if (result.NeedSave)
                {
                    // A period chosen in the modal is always applied with the custom flag set.
                    filterData = filterData.ChangePeriod(result.Period, true) as ListFilterData<TData>;
                    if (filterData?.Period != null && !Equals(filterData.Period))
                    {
                        ShowCustomChoosedPeriodFilter = true;
                        CustomChoosedPeriod = filterData.Period;
                    }
                    else if (filterData?.Period == null)
                    {
                        // Clearing the period also hides the custom-period chip.
                        ShowCustomChoosedPeriodFilter = false;
                        CustomChoosedPeriod = null;
                    }
                    // Listeners get the new period, which may be null, after the chip state has
                    // been updated.
                    PeriodFilterAction?.Invoke(filterData?.Period);
                }
            });
        }

        public Dictionary<string, MobileNullablePeriod> GetMonths()
        {
            var result = new Dictionary<string, MobileNullablePeriod>();
            var now = DateTimeHelpers.Now;
            // This lists months of the current year from the current one back to January. In
            // March, i starts at 2 and yields March, February, January. MonthName is indexed from
            // zero, while GetMonthPeriod takes a one-based month.
            for (var i = byte.Parse(now.ToString("MM")) - 1; i >= 0; i--)
            {
                result.Add(DateTimeHelpers.MonthName[i].Capitalize(), DateTimeHelpers.GetMonthPeriod(i + 1));
            }

            return result;
        }

        public abstract void ResetFilters();

        protected abstract FilterSelectPeriodViewModelInputData GetFilterSelectPeriodViewModelInputData();

        public void AddFilter(Guid id, object value)
        {
            // Adding an existing id overwrites its value instead of throwing.
            if (filters.ContainsKey(id))
            {
                filters[id] = value;
                return;
            }

            filters.Add(id, value);
        }

        public Guid GetId(object value)
        {
            // This is a reverse lookup by Equals that takes the last match in enumeration order.
            // With no match, the default pair's key, Guid.Empty, is returned.
            return filters.LastOrDefault(x => x.Value.Equals(value)).Key;
        }

        public IActionResult Save()
        {
            needSave = true;
            return new CloseScreenActionResult();
        }

        public void Init(TData data)
        {
            // The as cast leaves filterData null for other input types, and the null-conditional
            // reads below tolerate that.
            filterData = data as ListFilterData<TData>;
            // Custom-period state is restored only when a period exists and is flagged as custom.
            if( filterData?.Period != null && filterData.IsCustomChoosedPeriod )
            {
                ShowCustomChoosedPeriodFilter = filterData.IsCustomChoosedPeriod;
                CustomChoosedPeriod = filterData.Period;
            }
            ChoosedContractor = filterData?.Contractor;
            // The subclass hook runs last, so it sees filterData and the chip state already set.
            init(data);
        }

        protected abstract void init(TData data);
    }
}
