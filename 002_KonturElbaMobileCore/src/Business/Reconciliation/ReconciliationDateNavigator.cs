/*
 * Drives the screens for picking a reconciliation period for one contractor, then either opens the
 * reconciliation creation screen or passes the chosen period to a caller. GetDatesList builds the
 * preset list: all time, last year, previous quarter, previous month, an optional custom range,
 * and a manual-entry item with no period. GetAllTimePeriod supplies the all-time bounds from
 * stored documents and KdrLine records. Create and CreateFromDocumentsList open that list for a
 * new reconciliation and route picks through CreatingReactionOnSelect. Change reopens the list
 * around an existing period and hands the result to a callback. iOS and other platforms reach the
 * manual period picker by different routes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using DocumentType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents.MobileDocumentType;
using FormsOfMoney = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments.MobileFormOfMoney;

namespace Kontur.Elba.Mobile.Core.Business.Reconciliation
{
    public class ReconciliationDateNavigator
    {
        private readonly OrganizationScope organizationScope;
        private readonly IGoToComboboxHelper comboboxHelper;
        private readonly IScreenNavigator screenNavigator;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly ContractorAutocompleteFilterSource contractorAutocompleteSource;
        private readonly IDateTimeService dateTimeService;

        /// <summary>
        /// Asks the detector on every access, so each branch sees the platform at the moment it
        /// runs.
        /// </summary>
        private MobilePlatform currentPlatform => currentPlatformDetector.GetPlatform();

        public ReconciliationDateNavigator(
            OrganizationScope organizationScope,
            IGoToComboboxHelper comboboxHelper,
            IScreenNavigator screenNavigator,
            ICurrentPlatformDetector currentPlatformDetector,
            ContractorAutocompleteFilterSource contractorAutocompleteSource,
            IDateTimeService dateTimeService
        )
        {
            this.organizationScope = organizationScope;
            this.comboboxHelper = comboboxHelper;
            this.screenNavigator = screenNavigator;
            this.currentPlatformDetector = currentPlatformDetector;
            this.contractorAutocompleteSource = contractorAutocompleteSource;
            this.dateTimeService = dateTimeService;
        }

        /// <summary>
        /// Opens a full-screen, select-only contractor search. Picking a contractor that has an id
        /// goes straight to that contractor's period list, replacing the search screen in history
        /// and marking the flow as started from the documents list.
        /// </summary>
        public IActionResult CreateFromDocumentsList()
        {
            var inputData = new AutocompleteViewModelInputData<ContractorAutocompleteFilterItem>()
            {
                Title = "Контрагенты",
                Placeholder = "Название или ИНН",
                CurrentValue = new ContractorAutocompleteFilterItem()
                {
                    ContractorId = null,
                    ContractorName = ""
                },
                Source = contractorAutocompleteSource,
                OnlySelect = true,
                SpecialReactionOnSelect = contractor =>
                {
                    // A cleared or id-less choice yields NoActionResult, so the search screen
                    // stays open.
                    if (contractor != null && contractor.ContractorId.HasValue)
                    {
                        return this.Create(contractor.ContractorId.Value, true, true);
                    }

                    return new NoActionResult();
                }
            };

            // The completion callback is empty because SpecialReactionOnSelect above handles the
            // whole selection.
            return ElbaViewModel.GoToAutocompleteFullScreen(inputData, 
                data =>
                {
                    // do nothing
                });
        }

        /// <summary>
        /// Reopens the period list around an existing period and passes the newly chosen period to
        /// action. On iOS, picks are handled by the combobox reaction set below; elsewhere, the
        /// GoToCombobox result callback handles them.
        /// </summary>
        public async Task<IActionResult> Change(Guid cotractorId, MobilePeriod period, Func<MobilePeriod, Task> action)
        {
            // The current period, built by CreateCurrentPeriod, is given to the list wrapper as
            // the selected value, while GetDatesList adds it as its own entry when no preset
            // matches.
            var comboboxData = new ComboboxViewModelInputData<ReconciliationDateForCombobox>()
            {
                Title = "Период сверки",
                Items = this.GetDatesList(cotractorId, period).WrapToComboboxDataWrapDictionary(this.CreateCurrentPeriod(period))
            };

            // On iOS a pick is handled inside the combobox. A preset period fires action without
            // awaiting it and closes the screen. The manual-entry item, which has no period,
            // replaces the combobox with the iOS period modal bounded by the all-time range.
            if (currentPlatform == MobilePlatform.Ios)
            {
                comboboxData.SpecialReactionOnSelect = data =>
                {
                    var comboboxAllTimePeriod = this.GetAllTimePeriod(cotractorId);

                    if (data?.Period != null)
                    {
                        action.Invoke(data?.Period).FireAndForget();

                        return new CloseScreenActionResult();
                    }
                    else
                    {
                        return ElbaViewModel.GoToFullscreen<IosModalFilterSelectPeriodViewModel, FilterSelectPeriodViewModelInputData>(
                            new FilterSelectPeriodViewModelInputData
                            {
                                FirstDate = comboboxAllTimePeriod.StartDate,
                                LastDate = comboboxAllTimePeriod.EndDate,
                                Period = null,
                                Title = "Указать период",
                                SpecialReactionOnSelect = periodResult =>
                                {
                                    // A modal closed without a range falls back to the whole
                                    // all-time period.
                                    if (periodResult == null)
                                    {
                                        periodResult = this.GetAllTimePeriod(cotractorId);
                                    }

                                    action.Invoke(periodResult).FireAndForget();

                                    return new CloseScreenActionResult();
                                }
                            },
                            ScreenHistory.SkipMyself
                        );
                    }
                };
            }

            return await this.comboboxHelper.GoToCombobox(
                comboboxData,
                async result =>
                {
                    // Nothing happens when the combobox returns no result or the user left without
                    // saving.
                    if (result == null)
                    {
                        return;
                    }

                    if (!result.NeedSave)
                    {
                        return;
                    }

                    if (result.SelectedValue.Period != null)
                    {
                        await action.Invoke(result.SelectedValue.Period);
                    }
                    else
                    {
                        // On iOS the manual item was already sent to the modal by
                        // SpecialReactionOnSelect, so this callback stops here instead of pushing
                        // a second picker.
                        if (currentPlatform == MobilePlatform.Ios)
                        {
                            return;
                        }

                        var allTimePeriod = this.GetAllTimePeriod(cotractorId);

                        this.screenNavigator.GoTo(
                            typeof(FilterSelectPeriodViewModel),
                            ScreenHistory.Push,
                            new FilterSelectPeriodViewModelInputData
                            {
                                FirstDate = allTimePeriod.StartDate,
                                LastDate = allTimePeriod.EndDate,
                                Period = null,
                                Title = "Указать период"
                            },
                            async data =>
                            {
                                // The picker's result is cast to MobilePeriodResult, and a missing
                                // range becomes the all-time period.
                                var periodResult = (MobilePeriodResult)data;
                                var periodIntAllTime = periodResult.Period
                                    ?? new MobileNullablePeriod(allTimePeriod.StartDate, allTimePeriod.EndDate);

                                // Only a saved result reaches action; reading StartDate.Value and
                                // EndDate.Value requires the picker to return both ends whenever
                                // it returns a range.
                                if (periodResult.NeedSave)
                                {
                                    var newPeriod = new MobilePeriod
                                    {
                                        StartDate = periodIntAllTime.StartDate.Value,
                                        EndDate = periodIntAllTime.EndDate.Value
                                    };

                                    await action.Invoke(newPeriod);
                                }
                            }
                        );
                    }
                }
            );
        }

        /// <summary>
        /// Shows the preset period list as a full-screen combobox for starting a reconciliation.
        /// skipMyself replaces the calling screen in history instead of pushing on top of it, and
        /// fromDocumentsList is carried through to the creation screen.
        /// </summary>
        public IActionResult Create(Guid contractorId, bool skipMyself = false, bool fromDocumentsList = false)
        {
            var comboboxData = new ComboboxViewModelInputData<ReconciliationDateForCombobox>()
            {
                Title = "Период сверки",
                Items = this.GetDatesList(contractorId).WrapToComboboxDataWrapDictionary(),
                SpecialReactionOnSelect = data =>
                {
                    return this.CreatingReactionOnSelect(contractorId, data, fromDocumentsList);
                }
            };

            return new GoToFullscreenActionResult(
                typeof(ComboboxViewModel<ReconciliationDateForCombobox>),
                skipMyself ? ScreenHistory.SkipMyself : ScreenHistory.Push,
                comboboxData
            );
        }

        /// <summary>
        /// Computes a contractor's all-time range. The start is the earlier of a date from the
        /// contractor's payment-related documents and a date from its KdrLine records; each falls
        /// back to the first day of the current year when nothing matches. The end is today.
        /// Example: with no documents and no lines, both candidates are the first day of this year,
        /// so the range runs from then to today.
        /// </summary>
        public MobilePeriod GetAllTimePeriod(Guid contractorId)
        {
            var now = this.dateTimeService.GetLocalToday();
            // Rebuilding from year, month and day drops any time-of-day part from the service
            // value, so EndDate is a bare date.
            var today = new DateTime(now.Year, now.Month, now.Day);

            var firstDocumentYear = this.organizationScope
                .Select<DomainModel.Documents.Document>()
                .Where(x => x.ContractorId == contractorId
                            && (x.Type == DocumentType.PaymentOrder
                            || x.Type == DocumentType.PaymentQueue
                            || x.Type == DocumentType.FinancialDocument
                            || x.Type == DocumentType.SupplierInvoice
                            || x.Type == DocumentType.UniversalTransferDocument
                            || x.Type == DocumentType.UniversalInvoice))
                .Take(1)
                .OrderBy(x => x.Date)
                .FirstOrDefault()
                ?.Date;

            // A contractor with no matching document gets the first day of the current year as
            // this candidate.
            var periodStartDate = firstDocumentYear ?? new DateTime(today.Year, 1, 1);

            // Ids of RUB accounts, cast to Guid? so they can be compared with KdrLine's nullable
            // BankAccountId below. The first ToArray loads the accounts before the projection.
            var billsAccountsIds = this.organizationScope
                .Select<DomainModel.BankAccounts.BankAccount>()
                .Where(x => x.CurrencyCharCode == "RUB")
                .ToArray()
                .Select(x => (Guid?)x.Id)
                .ToArray();

            // Only lines that are not the Visa form of money and have either no bank account or a
            // RUB account count toward the start.
            var firstKdrLineDate = organizationScope
                .Select<KdrLine>()
                .Where(x => x.FormOfMoney != FormsOfMoney.Visa
                            && x.ContractorId == contractorId
                            && (x.BankAccountId == null || billsAccountsIds.Contains(x.BankAccountId))
                )
                .Take(1)
                .OrderBy(x => x.Date)
                .FirstOrDefault()
                ?.Date
                ?? new DateTime(today.Year, 1, 1);

            // Whichever candidate is earlier becomes the start date.
            return new MobilePeriod
            {
                StartDate = periodStartDate < firstKdrLineDate ? periodStartDate : firstKdrLineDate,
                EndDate = today
            };
        }

        /// <summary>
        /// Builds the combobox entries in display order: all time, last calendar year, previous
        /// quarter, previous month, then selectedPeriod as its own entry when no preset matches it,
        /// and finally the manual-entry item. The manual item carries no period, which is how
        /// Change and CreatingReactionOnSelect recognise it.
        /// </summary>
        public ReconciliationDateForCombobox[] GetDatesList(Guid contractorId, MobilePeriod selectedPeriod = null)
        {
            var today = this.dateTimeService.GetLocalToday();

            var times = new List<ReconciliationDateForCombobox>();

            var allTimePeriod = GetAllTimePeriod(contractorId);
            
            times.Add(new ReconciliationDateForCombobox($"Всё время", allTimePeriod));

            // The last full calendar year, running from its first day to its last.
            var lastYear = today.Year - 1;

            times.Add(new ReconciliationDateForCombobox($"{lastYear} год",
                new MobilePeriod()
                {
                    StartDate = new DateTime(lastYear, 1, 1),
                    EndDate = new DateTime(lastYear, 12, 31)
                }));

            var currentYear = today.Year;
            // для начала определим текущий квартал текущего года
            var currentQuarter = 0;
            if (today.Month >= 1 && today.Month <= 3)
            {
                currentQuarter = 1;
            }

            if (today.Month >= 4 && today.Month <= 6)
            {
                currentQuarter = 2;
            }

            if (today.Month >= 7 && today.Month <= 9)
            {
                currentQuarter = 3;
            }

            if (today.Month >= 10 && today.Month <= 12)
            {
                currentQuarter = 4;
            }

            // потом выберем прошлый квартал
            currentQuarter--;

            // Example: in month 2 the current quarter is 1, and the previous one becomes 0. It
            // wraps to quarter 4, and the year goes back by one.
            if (currentQuarter < 1)
            {
                // если прошлый квартал - последний квартал, прыгнем на год назад
                currentQuarter = 4;
                currentYear--;
            }

            // This initial value is always overwritten by a switch branch, since months 1 to 12
            // always leave currentQuarter between 1 and 4 here.
            var quarterBegin = this.dateTimeService.GetLocalToday();
            var quarterRomeNumbers = "IIII";

            switch (currentQuarter)
            {
                case 1:
                    quarterRomeNumbers = "I";
                    quarterBegin = new DateTime(currentYear, 1, 1);
                    break;
                case 2:
                    quarterRomeNumbers = "II";
                    quarterBegin = new DateTime(currentYear, 4, 1);
                    break;
                case 3:
                    quarterRomeNumbers = "III";
                    quarterBegin = new DateTime(currentYear, 7, 1);
                    break;
                case 4:
                    quarterRomeNumbers = "IV";
                    quarterBegin = new DateTime(currentYear, 10, 1);
                    break;
            }

            // The quarter ends three months on, minus one day: a quarter starting in month 10 ends
            // on the last day of month 12.
            var quarterEnd = quarterBegin.AddMonths(3).AddDays(-1);

            times.Add(new ReconciliationDateForCombobox($"{quarterRomeNumbers} квартал {currentYear} года",
                new MobilePeriod
                {
                    StartDate = quarterBegin,
                    EndDate = quarterEnd
                }));

            // мсяц - прошлый
            var lastMonth = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
            // The previous month starts on the first day of the current month moved back one
            // month, and ends one month later minus a day. When the current month is 1, this gives
            // month 12 of the previous year.
            var lastMonthEnd = lastMonth.AddMonths(1).AddDays(-1);

            // MonthName is indexed from zero, hence Month - 1.
            times.Add(new ReconciliationDateForCombobox(
                $"{DateTimeHelpers.MonthName[lastMonth.Month - 1].Capitalize()} {lastMonth.Year} года",
                    new MobilePeriod
                    {
                        StartDate = lastMonth,
                        EndDate = lastMonthEnd
                    })
                );

            // A preset counts as a match only when both its start and end equal the selected ones.
            // Otherwise the caller's period is appended as a dated entry so it can appear as the
            // current choice.
            if (selectedPeriod != null && !times.Any(x =>
                {
                    if (x.Period != null && x.Period?.StartDate == selectedPeriod.StartDate && x.Period?.EndDate == selectedPeriod.EndDate)
                    {
                        return true;
                    }
                    return false;
                }))
            {
                // значения - нет, а выбранный период не попал ни в одно значени, покажем запись "01.01.21-05.05.21"
                times.Add(this.CreateCurrentPeriod(selectedPeriod));
            }

            // выбрать период вручную
            times.Add(new ReconciliationDateForCombobox($"Указать период"));

            return times.ToArray();
        }

        /// <summary>
        /// Labels a period with both ends formatted by GetDDMMYYYY and joined by a dash. It copies
        /// the dates into a new MobilePeriod so the list entry does not share the caller's
        /// instance.
        /// </summary>
        private ReconciliationDateForCombobox CreateCurrentPeriod(MobilePeriod selectedPeriod)
        {
            var currentPeriod = $"{selectedPeriod.StartDate.GetDDMMYYYY()}–{selectedPeriod.EndDate.GetDDMMYYYY()}";
            var newPeriod = new MobilePeriod
            {
                StartDate = selectedPeriod.StartDate,
                EndDate = selectedPeriod.EndDate
            };
            return new ReconciliationDateForCombobox(currentPeriod, newPeriod);
        }

        /// <summary>
        /// Routes a pick from Create's list. The manual item opens a period picker bounded by the
        /// all-time range: the iOS modal on iOS, the standard picker elsewhere. Any preset goes
        /// straight to the reconciliation creation screen. Every step uses SkipMyself, so the list
        /// and picker screens are replaced rather than stacked.
        /// </summary>
        private IActionResult CreatingReactionOnSelect(Guid cotractorId, ReconciliationDateForCombobox data, bool fromDocumentsList)
        {
            if (data.Period == null)
            {
                var comboboxAllTimePeriod = this.GetAllTimePeriod(cotractorId);

                var filterPeriodData = new FilterSelectPeriodViewModelInputData()
                {
                    FirstDate = comboboxAllTimePeriod.StartDate,
                    LastDate = comboboxAllTimePeriod.EndDate,
                    Period = null,
                    Title = "Указать период",
                    SpecialReactionOnSelect = periodResult =>
                    {
                        // A picker returning no range falls back to the all-time period.
                        return ElbaViewModel.GoTo<CreateReconciliationViewModel, CreateReconciliationViewModel.InitData>(
                            new CreateReconciliationViewModel.InitData
                            {
                                ContractorId = cotractorId,
                                Period = periodResult ?? this.GetAllTimePeriod(cotractorId),
                                FromDocumentsList = fromDocumentsList
                            },
                            ScreenHistory.SkipMyself);
                    }
                };

                if (currentPlatform == MobilePlatform.Ios)
                {
                    return ElbaViewModel.GoToFullscreen<IosModalFilterSelectPeriodViewModel, FilterSelectPeriodViewModelInputData>(filterPeriodData, ScreenHistory.SkipMyself);
                }

                return ElbaViewModel.GoToFullscreen<FilterSelectPeriodViewModel, FilterSelectPeriodViewModelInputData>(filterPeriodData, ScreenHistory.SkipMyself);
            }
            else
            {
                // data is non-null here because data.Period was already read above, so the
                // fallback is used only if Period is null.
                return ElbaViewModel.GoToFullscreen<CreateReconciliationViewModel, CreateReconciliationViewModel.InitData>(
                    new CreateReconciliationViewModel.InitData
                    {
                        ContractorId = cotractorId,
                        Period = data?.Period ?? this.GetAllTimePeriod(cotractorId),
                        FromDocumentsList = fromDocumentsList
                    },
                    ScreenHistory.SkipMyself);
            }
        }
    }
}
