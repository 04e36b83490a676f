/*
 * A modal screen for creating, editing or deleting one patent, with three editing modes chosen
 * from the year and the kind of patent. Init copies the patent's values into editable properties
 * and keeps the initial ones, so the setters and UpdatePeriod can show recalculation warnings when
 * an existing patent changes. Save and the Delete confirmation each build a Result and close the
 * page, and Output hands that Result back to the caller. ChangeDatePeriod opens a period picker
 * limited to the task year and the organization's registration date. Validation rules and the save
 * button's enabled state both depend on the editing mode.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    /// <summary>
    /// Output returns the Result built by Save or by the delete confirmation.
    /// </summary>
    public class SelfInsurancePatentsEditingViewModel : ElbaViewModel,
        IInitableModel<SelfInsurancePatentsEditingViewModel.InitData>,
        IModalPage,
        IDefineValidation
    {
        readonly ICurrentPlatformDetector currentPlatformDetector;
        readonly IDialogs dialogs;
        /// <summary>
        /// Loaded once in the constructor; only its RegistrationDate is read, as a lower bound in
        /// validation and in the period picker.
        /// </summary>
        readonly Organization organization;

        /// <summary>
        /// Only shown in the title, and only in before-2020 mode.
        /// </summary>
        int number;
        /// <summary>
        /// January 1 of the task year; it sets the first and last dates the period picker allows.
        /// </summary>
        DateTime taskYear;


        /// <summary>
        /// The dates at Init time; UpdatePeriod compares new dates against them to decide on the
        /// warning.
        /// </summary>
        DateTime? initStartDate;
        DateTime? initEndDate;

        /// <summary>
        /// Baselines for the tax base and tax period warnings; they stay null when a new patent is
        /// created.
        /// </summary>
        decimal? initTaxBase;
        decimal? initTaxPeriod;

        decimal? taxBase;
        decimal? taxPeriod;

        /// <summary>
        /// Shows the number only for before-2020 patents, for example "Патент №3"; every other mode
        /// shows the bare title.
        /// </summary>
        public override string Title => 
            EditingMode != PatentEditingMode.TaxPeriodBefore2020 ? "Патент" : "Патент №" + number;

        public decimal? TaxPeriod
        {
            get => taxPeriod;
            set
            {
                if (taxPeriod != value)
                {
                    // The warning is set before the value is stored, and only in Update mode when
                    // the new value differs from the initial one. UpdatePeriod writes the same
                    // text property, so the latest change of either kind decides it.
                    SetTaxPeriodWarningText(mode == ResultMode.Update && initTaxPeriod != value);
                    taxPeriod = value;
                }
            }
        }

        public decimal? TaxBase
        {
            get => taxBase;
            set
            {
                if (taxBase != value)
                {
                    // Warns only when editing an existing patent, the value differs from the
                    // initial one and is not cleared, and the mode is not OnlyTaxBase. For
                    // example, initial 100000 and a new 120000 shows the text; clearing the field
                    // removes it.
                    TaxBaseWarningText = mode == ResultMode.Update && 
                        initTaxBase != value && 
                        value != null &&
                        EditingMode != PatentEditingMode.OnlyTaxBase
                            ? "Эльба учитывает налоговую базу при\u00A0расчёте патента и страховых взносов ИП. Если вы измените её, всё пересчитается."
                            : null;
                    taxBase = value;
                }
            }
        }

        public string Name { get; set; }
        public string NameUpper => Name?.ToUpper();
        public string OrgClosingWarningText
        {
            get
            {
                // ClosingDate is only set for MobilePatentEntry patents. For example, closing on
                // 15.06.2021 with an end date of 31.12.2021 shows the warning; an end date before
                // the closing date does not.
                if (ClosingDate != null && EndDate != null && ClosingDate <= EndDate)
                {
                    return
                        $"Потенциальный доход на патенте Эльба рассчитывает с учётом даты закрытия ИП — {ClosingDate.GetDDMMYYYY()}";
                }

                return null;
            }
        }

        public bool ShowOrgClosingWarning => OrgClosingWarningText.IsFilled();

        public DateTime? EndDate { get; set; }

        public DateTime? StartDate { get; set; }
        public DateTime? ClosingDate { get; set; }
        public bool HasCompletedTasks { get; set; }

        /// <summary>
        /// Picks the first that applies: the closing warning, then a prompt when no dates are set,
        /// then an HTML explanation containing a link.
        /// </summary>
        public string TaxPeriodSubtitle
        {
            get
            {
                if (ShowOrgClosingWarning)
                {
                    return OrgClosingWarningText;
                }
                
                if (StartDate == null && EndDate == null)
                {
                    return "Указан на титульном листе патента";
                }

                return "Если закончили применять патент раньше, измените дату его окончания. Это повлияет на стоимость патента и сроки оплаты, <a href='https://support.example/enquiry/1507/kak-prekratit-patent'>подробности в статье</a>.";
            }
        }

        public Action PeriodChangeAction { get; set; }

        /// <summary>
        /// Formats the period as "start – end". When the closing warning shows, the end date is
        /// wrapped in &lt;s&gt; so it renders struck through. It is empty when neither date is set,
        /// and it is also the property the after-2020 date validation is attached to.
        /// </summary>
        public string TaxPeriod2020
        {
            get
            {
                var endPatent = EndDate == null || EndDate == DateTime.MinValue
                    ? null
                    : ShowOrgClosingWarning
                        ? $"<s>{EndDate.GetDDMMYYYY()}</s>"
                        : EndDate.GetDDMMYYYY();

                if ((StartDate == null || StartDate == DateTime.MinValue) && endPatent == null)
                {
                    return string.Empty;
                }
                
                return $"{StartDate.GetDDMMYYYY()} – {endPatent}";
            }
        }

        public bool ShowDeleteButton { get; set; }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so after-2020 mode needs both dates, and in Update
        /// also a name that is not blank. Before-2020 mode needs a tax period. For example, a new
        /// after-2020 patent with base 50000 and both dates set is enabled even without a name.
        /// </summary>
        public bool SaveButtonIsEnabled
        {
            get
            {
                if (
                    TaxBase != null && TaxBase.Value > 0 &&
                    (EditingMode != PatentEditingMode.TaxPeriodAfter2020 ||
                     StartDate != null &&
                     EndDate != null &&
                     (mode == ResultMode.Create || Name.IsFilledWithoutSpaces())) &&
                     (EditingMode != PatentEditingMode.TaxPeriodBefore2020 ||
                      TaxPeriod != null ||
                      EditingMode == PatentEditingMode.OnlyTaxBase))
                {
                    return true;
                }

                return false;
            }
        }
        public string SaveButtonTitle => mode == ResultMode.Create ? "Добавить" : "Сохранить";

        /// <summary>
        /// Set in Init; new patents get a fresh Guid so the Result always carries an id.
        /// </summary>
        Guid id { get; set; }
        /// <summary>
        /// Defaults to Create, the enum's first value, until Init marks an existing patent as
        /// Update.
        /// </summary>
        ResultMode mode { get; set; }
        /// <summary>
        /// Stays null unless Save or the delete confirmation runs, so Output returns null when the
        /// page is closed any other way.
        /// </summary>
        Result result { get; set; }

        public PatentEditingMode EditingMode { get; set; }
        public string TaxPeriodWarningText { get; set; }
        public string TaxBaseWarningText { get; set; }

        public SelfInsurancePatentsEditingViewModel(IOrganizationContext organizationContext, IDatabase database,
            ICurrentPlatformDetector currentPlatformDetector, IDialogs dialogs)
        {
            this.currentPlatformDetector = currentPlatformDetector;
            this.dialogs = dialogs;
            // The organization is read once here, so later registration date changes are not seen
            // by this instance.
            this.organization = database.GetByIdOrDefault<Organization>(organizationContext.Require());
        }

        /// <summary>
        /// The year gives the default mode, and the patent's runtime type then overrides it. For
        /// example, Year 2019 with a MobilePatentEntry ends up in TaxPeriodAfter2020 mode, not
        /// before-2020.
        /// </summary>
        public void Init(InitData data)
        {
            number = data.Number;
            taskYear = new DateTime(data.Year, 1, 1);
            EditingMode = data.Year < 2020 ? PatentEditingMode.TaxPeriodBefore2020 : PatentEditingMode.TaxPeriodAfter2020;

            if (data.Patent != null)
            {
                switch (data.Patent)
                {
                    case MobilePatentEntry entry:
                        EditingMode = data.OnlyTaxBase ? PatentEditingMode.OnlyTaxBase : PatentEditingMode.TaxPeriodAfter2020;

                        initTaxBase = entry.TaxBase;
                        // The backing field is set directly so the setter does not raise the tax
                        // base warning during loading.
                        taxBase = entry.TaxBase;

                        initStartDate = entry.StartDate;
                        initEndDate = entry.EndDate;
                        StartDate = entry.StartDate;
                        EndDate = entry.EndDate;

                        Name = entry.Name;

                        ClosingDate = data.ClosingDate;
                        HasCompletedTasks = entry.HasCompletedTasks;

                        break;
                    case MobilePatentEntity entity:
                        EditingMode = PatentEditingMode.TaxPeriodBefore2020;

                        initTaxBase = entity.TaxBase;
                        taxBase = entity.TaxBase;
                        // The setter runs while mode is still Create, so no warning appears.
                        // initTaxPeriod is assigned afterwards, so the baseline matches the loaded
                        // value.
                        TaxPeriod = (decimal)entity.TaxPeriod;

                        initTaxPeriod = (decimal)entity.TaxPeriod;
                        break;
                }
                mode = ResultMode.Update;
                id = data.Patent.Id;
            }
            else
            {
                id = Guid.NewGuid();
                mode = ResultMode.Create;
            }

            // OnlyTaxBase edits never offer deletion.
            ShowDeleteButton = mode == ResultMode.Update && EditingMode != PatentEditingMode.OnlyTaxBase;
        }

        public IActionResult Save()
        {
            // Throws when a rule fails (the same exception ChangeDatePeriod catches), so no Result
            // is built and the page stays open.
            validation.AssertValidation();

            Name = Name.TrimIfNotNull();

            // Null amounts become 0, and the tax period is truncated to int, so 6.5 becomes 6.
            // UseCards is true for every mode except before-2020.
            result = new Result(mode, id, Name, TaxBase ?? 0, TaxPeriod == null ? 0 : (int)TaxPeriod, StartDate, EndDate, EditingMode != PatentEditingMode.TaxPeriodBefore2020);
            return Close();
        }

        public async Task<IActionResult> Delete()
        {
            // HasCompletedTasks comes only from a MobilePatentEntry, so before-2020 patents always
            // get the second message.
            var message = HasCompletedTasks
                ? "После удаления патента исчезнут задачи по его оплате и\u00A0пересчитаются страховые взносы\u00A0ИП. Удалите патент, только если отказались от\u00A0него."
                : "Эльба учитывает патент при расчёте страховых взносов ИП — после удаления взносы пересчитаются. Удалите патент, только если отказались от него или не применяли совсем.";
            
            return await dialogs.NewAlert()
                .SetData("Удалить патент?",
                    message)
                .SetMainButton(new ButtonForAlert("Удалить", () =>
                {
                    // Built only when the user confirms, with the current field values but Delete
                    // mode. If the alert is dismissed, result is left unchanged and the page stays
                    // open.
                    result = new Result(ResultMode.Delete, id, Name, TaxBase ?? 0, TaxPeriod == null ? 0 : (int)TaxPeriod, StartDate, EndDate, EditingMode != PatentEditingMode.TaxPeriodBefore2020);
                    return Close();
                }), true)
                .ShowAsync();
        }

        public object Output()
        {
            return result;
        }

        public void Define(ValidationRules validationRules)
        {
            // Caps the tax base at 60000000 through the shared sum validator.
            validationRules.Add(() => TaxBase, new StandardSumValidator("Налоговая база", 60000000));
            validationRules.Add(() => TaxPeriod,
                                period =>
                                {
                                    const int maxMonth = 12;
                                    if (EditingMode != PatentEditingMode.TaxPeriodBefore2020)
                                    {
                                        return ValidationResult.Success();
                                    }

                                    // A null period makes both comparisons false, so an empty tax
                                    // period fails in before-2020 mode.
                                    if (period > 0 && period <= maxMonth)
                                    {
                                        return ValidationResult.Success();
                                    }

                                    return ValidationResult.Error($"Период должен быть от 1 до {maxMonth} месяцев");
                                });
            // Checks run in order and the first failure wins. For example, 01.03.2021–28.02.2022
            // fails the same-year check before any other, and equal start and end dates fail the
            // last check.
            validationRules.Add(() => TaxPeriod2020,
                                period =>
                                {
                                    if (EditingMode != PatentEditingMode.TaxPeriodAfter2020)
                                    {
                                        return ValidationResult.Success();
                                    }

                                    if (StartDate?.Year != null && EndDate?.Year != null)
                                    {
                                        if (StartDate?.Year != EndDate?.Year)
                                        {
                                            return ValidationResult.Error("Патент действует в течение одного года");
                                        }
                                    }

                                    // RegistrationDate may be null; then the patent's start is not
                                    // checked against it.
                                    if (StartDate?.Year != null && organization.RegistrationDate?.Year != null)
                                    {
                                        if (StartDate < organization.RegistrationDate)
                                        {
                                            return ValidationResult.Error(
                                                "Нельзя добавить патент до даты регистрации ИП");
                                        }
                                    }
                                    
                                    if (StartDate != null && EndDate != null && StartDate >= EndDate)
                                    {
                                        return ValidationResult.Error("Начало действия патента не может быть позже его окончания");
                                    }
                                    
                                    return ValidationResult.Success();
                                });
        }

        public IActionResult ChangeDatePeriod()
        {
            // Falls back to today–today when either date is missing, so the picker always opens
            // with some period.
            var period = StartDate != null && EndDate != null ? new MobileNullablePeriod(StartDate, EndDate) : new MobileNullablePeriod(DateTime.Today, DateTime.Today);
            // The later of the registration date and January 1. For example, registration on
            // 10.05.2021 in task year 2021 gives 10.05.2021. A null registration date makes the
            // comparison false, so taskYear is used.
            var firstDate = organization.RegistrationDate > taskYear ? organization.RegistrationDate : taskYear;

            Func<MobilePeriod, IActionResult> specialReactionOnSelect = null;

            if (currentPlatformDetector.GetPlatform() == MobilePlatform.Android)
            {
                // On Android the selection is checked inside the picker. A bad period returns an
                // alert instead of being applied, and a good one is stored and the picker
                // dismissed.
                specialReactionOnSelect = newPeriod =>
                {
                    var start = newPeriod.StartDate;
                    var end = newPeriod.EndDate;
                    if (start < organization.RegistrationDate)
                    {
                        return new AlertActionResult("Нельзя добавить патент до даты регистрации ИП");
                    }

                    if (start.Year != end.Year)
                    {
                        return new AlertActionResult("Патент действует в течение одного года");
                    }

                    UpdatePeriod(newPeriod.StartDate, newPeriod.EndDate);

                    PeriodChangeAction?.Invoke();

                    return new DismissModalActionResult();
                };
            }

            return PresentModal<FilterSelectPeriodViewModel, FilterSelectPeriodViewModelInputData>(
                new FilterSelectPeriodViewModelInputData
                {
                    FirstDate = firstDate,
                    LastDate = new DateTime(taskYear.Year, 12, 31),
                    AddYearToLastDate = false,
                    ConsiderTodayAsStartDateIfEarlier = false,
                    Title = "Указать период",
                    Period = period,
                    SpecialReactionOnSelect = specialReactionOnSelect
                }, data =>
                {
                    // Used when the picker closes with a result. Only a result with NeedSave
                    // applies the new period.
                    var result = (MobilePeriodResult)data;
                    if (result.NeedSave)
                    {
                        UpdatePeriod(result.Period.StartDate, result.Period.EndDate);
                        try
                        {
                            PeriodChangeAction?.Invoke();
                            // Runs validation only to surface errors on screen; the exception is
                            // swallowed so closing the picker never fails.
                            validation.AssertValidation();
                        }
                        catch (ValidationException)
                        {
                            // do nothing
                        }
                    }
                });
        }

        /// <summary>
        /// The warning is computed against the Init dates before the new dates are stored.
        /// Restoring both original dates clears it again, and in Create mode it never appears.
        /// </summary>
        void UpdatePeriod(DateTime? startDate, DateTime? endDate)
        {
            var enable = mode == ResultMode.Update &&
                         (initStartDate != startDate ||
                          initEndDate != endDate);
            SetTaxPeriodWarningText(enable);

            StartDate = startDate;
            EndDate = endDate;
        }

        void SetTaxPeriodWarningText(bool enable)
        {
            TaxPeriodWarningText = enable
                ? "Эльба учитывает налоговый период при\u00A0расчёте патента и\u00A0страховых взносов ИП. Если вы измените его, всё пересчитается."
                : null;
        }

        /// <summary>
        /// Number and OnlyTaxBase only matter in some modes: the number for the before-2020 title,
        /// OnlyTaxBase only when the patent is a MobilePatentEntry.
        /// </summary>
        public class InitData
        {
            public IMobilePatent Patent { get; }
            public int Number { get; }
            public int Year { get; }
            public bool OnlyTaxBase { get; }
            public DateTime? ClosingDate { get; }

            public InitData(
                IMobilePatent patent,
                int number,
                int year,
                bool onlyTaxBase,
                DateTime? closingDate)
            {
                Patent = patent;
                Number = number;
                Year = year;
                OnlyTaxBase = onlyTaxBase;
                ClosingDate = closingDate;
            }
        }

        /// <summary>
        /// The value handed back through Output. Every property except Name is fixed at
        /// construction.
        /// </summary>
        public class Result
        {
            public string Name { get; set; }
            public DateTime? StartDate { get; }
            public DateTime? EndDate { get; }
            public Guid Id { get; }
            public decimal TaxBase { get; }
            public int TaxPeriod { get; }
            public ResultMode Mode { get; }
            public bool UseCards { get; }

            public Result(ResultMode mode, Guid id, string name, decimal taxBase, int taxPeriod, DateTime? startDate, DateTime? endData, bool useCards)
            {
                StartDate = startDate;
                EndDate = endData;
                Id = id;
                Name = name;
                TaxBase = taxBase;
                TaxPeriod = taxPeriod;
                Mode = mode;
                UseCards = useCards;
            }
        }

        public enum ResultMode
        {
            Create,
            Update,
            Delete
        }

        /// <summary>
        /// Which fields of the patent can be edited. The platform screen names the same values by
        /// its layouts: Edit (tax period in months, before 2020), Add (name and dates, from 2020)
        /// and Delete (name and dates read-only, only the tax base).
        /// </summary>
        public enum PatentEditingMode
        {
            TaxPeriodBefore2020,
            /// <summary>
            /// Each alias has the same underlying value as the name before it, so only three
            /// distinct modes exist and the alias and original names compare equal.
            /// </summary>
            Edit = TaxPeriodBefore2020,
            TaxPeriodAfter2020,
            Add = TaxPeriodAfter2020,
            OnlyTaxBase,
            Delete = OnlyTaxBase
        }
    }
}
