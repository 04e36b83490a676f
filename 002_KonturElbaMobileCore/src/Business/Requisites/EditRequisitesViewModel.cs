/*
 * Backs an editing screen for an organization's requisites: names, codes, registration date, bank
 * accounts and tax-system choices. Init must run first, because nearly every member reads
 * Organization, which Init sets from the result of Clone on the input data's organization. The
 * view binds to the properties, which write tax choices into Organization.TaxData through
 * UpdateTaxData. The validation framework collects the rules from Define. Save trims the fields,
 * checks validation, rounds the tax rate and stores the organization. It then leaves the screen in
 * one of three ways, chosen by the editing mode and by whether a new-organization bonus is
 * pending.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Helpers.Reflection;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using System;
using System.Threading.Tasks;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Newtonsoft.Json;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class EditRequisitesViewModel : ElbaViewModel, IDefineValidation, IInitableModel<EditRequisitesViewModel.InputData>
    {
        private readonly IClipboard clipboard;
        private readonly OrganizationRepository organizationRepository;
        private readonly IInstallationHistory installationHistory;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly IOrganizationScope organizationScope;
        private readonly PreloginScreenHelper preloginScreenHelper;
        private readonly ElbaWebLinkHelper elbaWebLinkHelper;
        private readonly IDialogs dialogs;
        private readonly TaskNavigator taskNavigator;
        private readonly IServer server;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly IDeviceInfo deviceInfo;
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly NewOrganizationBonusHelper newOrganizationBonusHelper;
        /// <summary>
        /// Set to true by Save right after the repository call; Save then reads it together with
        /// needActivateTrial.
        /// </summary>
        private bool successSave = false;
        private readonly IGoToComboboxHelper comboboxHelper;
        /// <summary>
        /// Regional USN limits and rates for the current year. Init fills it, and it is never null
        /// afterwards because Init falls back to RegionUsnData.Default().
        /// </summary>
        private RegionUsnData usnRegionData;
        /// <summary>
        /// Whether the organization had a patent when the screen opened. ShowPatentWarning compares
        /// the live Patent value against it.
        /// </summary>
        private bool initPatent;
        private readonly OrganizationLocalDataRepository organizationLocalDataRepository;
        private readonly UIUpdatedMarker uiUpdatedMarker;
        /// <summary>
        /// Set once in Init. Focus changes what Save does and locks the registration date.
        /// SelfInsurance makes several fields required and changes Save's navigation.
        /// </summary>
        private EditingMode CurrentEditingMode;
        /// <summary>
        /// The soft check used by the Surname validation rule. When it passes, the stricter
        /// surnameHardValidator below can still raise a non-blocking warning.
        /// </summary>
        private readonly SurnameValidator surnameValidator;
        private readonly OnlyRussianCharactersValidator surnameHardValidator;
        /// <summary>
        /// Cut-off date for the registration-date rules: ShowEnvd, ShowUsnCheckbox and
        /// ShowUsnSelectorForUL all compare against it.
        /// </summary>
        private readonly DateTime Year2021 = new DateTime(2021, 1, 1);
        /// <summary>
        /// Computed in Init from the stored organization, not the edited copy. It therefore
        /// reflects the state before this screen made any changes.
        /// </summary>
        private bool needActivateTrial;
        private readonly MobilePlatform platform;

        public override string Title => "Реквизиты";

        /// <summary>
        /// Raised with the new rate whenever a tax-type change resets UsnTaxRate, so the view can
        /// refresh the rate field it shows.
        /// </summary>
        public event Action<decimal?> OnResetUsnTaxRate;
        public string SurnameWarning { get; private set; }

        /// <summary>
        /// Shows a warning only when the surname passes surnameValidator but fails the strict
        /// Russian-letters check. Saving is not blocked, because the Surname validation rule uses
        /// only the soft validator. Both failing, or both passing, clears the warning.
        /// </summary>
        public IActionResult OnSurnameUnfocus()
        {
            if (!surnameValidator.Validate(Organization.Surname).IsError && surnameHardValidator.Validate(Organization.Surname).IsError)
                SurnameWarning = "Фамилия должна состоять из букв русского алфавита";
            else
                SurnameWarning = null;

            return new NoActionResult();
        }
        public string RegistrationDate => DateTimeHelpers.GetDDMMYYYY(Organization.RegistrationDate);
        public string RegistrationDateHint => "Дата регистрации";
        /// <summary>
        /// Starts from InputData.WarningText. Save clears it by setting an empty string, which
        /// makes ShowWarningText false.
        /// </summary>
        public string WarningText { get; private set; }
        private ReportingTaskListView ReportingTask { get; set; }
        public bool ShowWarningText => WarningText.IsFilled();
        public bool HasEmployees { get => Organization.HasEmployees; set => Organization.HasEmployees = value; }

        public bool Patent
        {
            get => Organization.TaxData.Patent;
            // UpdateTaxData receives a mutation lambda rather than a new value, so only the Patent
            // flag changes and the other tax flags stay as they were.
            set => Organization.UpdateTaxData(taxData => taxData.Patent = value);
        }

        public bool Envd
        {
            get => Organization.TaxData.Envd;
            set => Organization.UpdateTaxData(taxData => taxData.Envd = value);
        }

        /// <summary>
        /// RegistrationDate is nullable, so with no date the lifted comparison is false and ENVD
        /// stays hidden.
        /// </summary>
        public bool ShowEnvd => Organization.RegistrationDate < Year2021;

        /// <summary>
        /// Shown only for a legal entity registered on or after 2021-01-01 that has no tax flag
        /// counted by HaveAnyTaxData. A null registration date makes the date comparison false,
        /// which hides the selector.
        /// </summary>
        public bool ShowUsnSelectorForUL =>
            !HaveAnyTaxData(Organization) && IsUl && Organization.RegistrationDate >= Year2021;

        public bool ShowPatent => IsIp;

        /// <summary>
        /// True for an individual entrepreneur whose patent was on when the screen opened and has
        /// since been unchecked.
        /// </summary>
        public bool ShowPatentWarning => ShowPatent && Patent == false && initPatent;

        /// <summary>
        /// Individual entrepreneurs always see the USN checkbox. Legal entities see it only if
        /// registered before 2021.
        /// </summary>
        public bool ShowUsnCheckbox => IsIp || Organization.RegistrationDate < Year2021;

        public bool ShowTaxBlockTitleForAndroid => ShowTaxBlock || ShowUsnSelectorForUL;
        public bool ShowTaxBlock => ShowEnvd || ShowPatent || ShowUsnCheckbox;

        public string UsnBlockTitleText
        {
            get
            {
                // Which title appears depends on whether the checkbox block (ShowTaxBlock) or the
                // selector is shown. iOS gets the same text upper-cased.
                var text = ShowTaxBlock ? "Настройка УСН" : "Система налогообложения";
                if (platform == MobilePlatform.Ios)
                    text = text.ToUpperInvariant();

                return text;
            }
        }

        /// <summary>
        /// Decides whether any tax flag counts as already chosen. An ENVD flag that is the only one
        /// set does not count while ENVD is hidden. For example, a company registered in 2022 with
        /// only Envd set returns false, so ShowUsnSelectorForUL can offer the selector.
        /// </summary>
        private bool HaveAnyTaxData(Organization organization)
        {
            if (organization.TaxData == null)
                return false;

            if (organization.TaxData.Envd && !ShowEnvd && !organization.TaxData.Usn6 && !organization.TaxData.Usn15 && !organization.TaxData.Patent)
                return false;

            return organization.TaxData.Usn6 || organization.TaxData.Usn15 || organization.TaxData.Envd is true ||
                   organization.TaxData.Patent is true;
        }

        public BankAccountViewData[] BankAccountsViews { get; private set; }

        public EditRequisitesViewModel(
            IClipboard clipboard,
            OrganizationRepository organizationRepository,
            IInstallationHistory installationHistory,
            OfflineAnalytics offlineAnalitics,
            IOrganizationScope organizationScope,
            PreloginScreenHelper preloginScreenHelper,
            IGoToComboboxHelper comboboxHelper,
            OrganizationLocalDataRepository organizationLocalDataRepository,
            UIUpdatedMarker uiUpdatedMarker,
            ElbaWebLinkHelper elbaWebLinkHelper,
            IDialogs dialogs,
            TaskNavigator taskNavigator,
            IServer server,
            WaitWindowHelper waitWindowHelper,
            IDeviceInfo deviceInfo,
            ElbaEndpoint elbaEndpoint,
            NewOrganizationBonusHelper newOrganizationBonusHelper,
            ICurrentPlatformDetector currentPlatformDetector)
        {
            this.clipboard = clipboard;
            this.organizationRepository = organizationRepository;
            this.installationHistory = installationHistory;
            this.offlineAnalitics = offlineAnalitics;
            this.organizationScope = organizationScope;
            this.preloginScreenHelper = preloginScreenHelper;
            this.comboboxHelper = comboboxHelper;
            this.organizationLocalDataRepository = organizationLocalDataRepository;
            this.uiUpdatedMarker = uiUpdatedMarker;
            this.elbaWebLinkHelper = elbaWebLinkHelper;
            this.dialogs = dialogs;
            this.taskNavigator = taskNavigator;
            this.server = server;
            this.waitWindowHelper = waitWindowHelper;
            this.deviceInfo = deviceInfo;
            this.elbaEndpoint = elbaEndpoint;
            this.newOrganizationBonusHelper = newOrganizationBonusHelper;
            // The platform is read once here. UsnBlockTitleText uses it later.
            platform = currentPlatformDetector.GetPlatform();
            // Both validators carry the same message. OnSurnameUnfocus uses that text as the
            // warning for a surname that passes the soft check but not the strict one.
            surnameValidator = new SurnameValidator("Фамилия должна состоять из букв русского алфавита");
            surnameHardValidator = new OnlyRussianCharactersValidator("Фамилия должна состоять из букв русского алфавита");
        }

        public void Init(InputData data)
        {
            Organization = data.Organization.Clone();
            CurrentInputMode = data.InputMode;
            CurrentEditingMode = data.EditingMode;
            // Captured before any editing so ShowPatentWarning can detect a patent being switched
            // off.
            initPatent = Organization.IsPatent();
            // Seeds the private rate from the stored tax data directly, bypassing the UsnTaxRate
            // setter and its write back into TaxData.
            usnTaxRate = Organization.TaxData.UsnTaxRate;
            // Takes the regional USN data for the current calendar year. If none exists, it uses
            // the defaults so the later rate lookups and limits always have an object to read.
            usnRegionData = organizationScope.Select<RegionUsnData>()
                                 .Where(x => x.Year == DateTimeHelpers.Now.Year)
                                 .FirstOrDefault() ?? RegionUsnData.Default();

            // An INN passed in through InputData replaces the organization's INN only when it is
            // non-empty.
            if (data.Inn.IsFilled())
                Organization.Inn = data.Inn;

            WarningText = data.WarningText;
            ReportingTask = data.ReportingTask;
            LoadBankAccounts();
            // Called so that a surname warning is already visible when the screen opens, not only
            // after the field loses focus.
            OnSurnameUnfocus();

            // Reads the stored organization to decide whether Save should end by activating the
            // new-organization bonus. That happens when no INN was stored yet and the bonus is
            // available.
            var organization = organizationRepository.Get();
            needActivateTrial = organization.Inn.IsNotFilled() && organization.CanGetNewOrganizationBonus;
        }

        public InputMode CurrentInputMode { get; set; }

        public bool IsIp => Organization.LegalForm == MobileLegalFormType.Ip;
        public bool IsUl => Organization.LegalForm == MobileLegalFormType.Ul;

        public Organization Organization { get; private set; }

        public bool InnChangeEnabled => !Organization.InnLocked;

        public async Task<IActionResult> Save()
        {
            WarningText = "";

            // Trimming happens before validation, so length checks such as the INN's 10 or 12
            // characters see values without surrounding spaces.
            TrimAllTextFields();

            validation.AssertValidation();

            // Rounds the rate to one decimal before saving, so the stored rate matches what the
            // field shows after losing focus.
            OnUsnEditTextLostFocus();

            offlineAnalitics.SendEvent("UpdateRequisites");

            if (CurrentEditingMode == EditingMode.Focus)
            {
                // Focus mode marks the local data as coming from that source. For a legal entity
                // with a filled date, it also stores the registration-date lock, which
                // RegistrationDateLocked then reports permanently.
                organizationLocalDataRepository.UpdateLocalData(data => data.FromFocus = true);

                Organization.RegistrationDateLocked =
                    RegistrationDate.IsFilled() && IsUl;
            }

            organizationRepository.Save(Organization);

            successSave = true;

            // Marks the UI as needing a refresh after the repository save, before any navigation
            // below.
            uiUpdatedMarker.SetNeedToUpdate();
            if (CurrentEditingMode == EditingMode.SelfInsurance)
            {
                // In self-insurance mode, Save waits under a wait window until the server pull
                // finishes, then goes to the self-insurance task while dropping this screen from
                // history. If that yields exactly a NoActionResult (an exact type check, so
                // subclasses do not match) and the navigator holds a next action, that action's
                // result is returned instead.
                var result = await waitWindowHelper.Save(async () =>
                {
                    await server.WaitPullEnds();
                    return await taskNavigator.GoToSelfInsuranceOutside(ReportingTask, ScreenHistory.SkipMyself);
                });
                if (result.GetType() == typeof(NoActionResult) && taskNavigator.NextAction != null)
                    return await taskNavigator.NextAction();
                return result;
            }

            // Reached only outside self-insurance mode. It activates the bonus when Init found it
            // pending, otherwise it closes the screen.
            if (successSave && needActivateTrial)
                return await newOrganizationBonusHelper.Activate(ScreenHistory.SkipMyself);

            return Close();
        }

        /// <summary>
        /// Returns a NoActionResult, so it can be bound to a UI action. It re-runs the surname
        /// check because trimming can change the surname's validity.
        /// </summary>
        public IActionResult TrimAllTextFields()
        {
            Organization.OrganizationFullName = StringHelpers.TrimTextField(Organization.OrganizationFullName);
            Organization.BusinessAddress = StringHelpers.TrimTextField(Organization.BusinessAddress);
            Organization.Phone = StringHelpers.TrimTextField(Organization.Phone);
            Organization.Surname = StringHelpers.TrimTextField(Organization.Surname);
            Organization.Name = StringHelpers.TrimTextField(Organization.Name);
            Organization.Patronymic = StringHelpers.TrimTextField(Organization.Patronymic);
            Organization.PostOfTheBoss = StringHelpers.TrimTextField(Organization.PostOfTheBoss);
            Organization.BossSurname = StringHelpers.TrimTextField(Organization.BossSurname);
            Organization.BossName = StringHelpers.TrimTextField(Organization.BossName);
            Organization.BossPatronymic = StringHelpers.TrimTextField(Organization.BossPatronymic);
            Organization.AccountantSurname = StringHelpers.TrimTextField(Organization.AccountantSurname);
            Organization.AccountantName = StringHelpers.TrimTextField(Organization.AccountantName);
            Organization.AccountantPatronymic = StringHelpers.TrimTextField(Organization.AccountantPatronymic);
            Organization.Inn = StringHelpers.TrimTextField(Organization.Inn);
            Organization.Kpp = StringHelpers.TrimTextField(Organization.Kpp);
            Organization.Ogrn = StringHelpers.TrimTextField(Organization.Ogrn);
            Organization.Okpo = StringHelpers.TrimTextField(Organization.Okpo);

            OnSurnameUnfocus();

            return new NoActionResult();
        }

        public void CopyInnToClipboard() => clipboard.PutString(Organization.Inn);

        /// <summary>
        /// Builds the bank-account list shown on the screen. Transit accounts are left out of the
        /// list but still lend their number to the account they belong to through
        /// GetTransitAccountNumber. Currency is shown on every row if any account, transit ones
        /// included, is not a ruble account. Ordering by !IsDefault puts the default account first,
        /// since false sorts before true, and the rest follow by creation time.
        /// </summary>
        private void LoadBankAccounts()
        {
            var bankAccounts = organizationScope.Select<BankAccount>().ToArray();
            var showCurrency = bankAccounts.Any(x => x.Type != MobileBankAccountType.RuAccount);
            BankAccountsViews = bankAccounts.Where(x => x.Type != MobileBankAccountType.TransitAccount)
                .Select(x => new BankAccountViewData
                {
                    BankAccount = x,
                    ShowCurrency = showCurrency,
                    TransitAccountNumber = bankAccounts.GetTransitAccountNumber(x)
                })
                .OrderBy(x => !x.BankAccount.IsDefault)
                .ThenBy(x => x.BankAccount.Created)
                .ToArray();
        }

        /// <summary>
        /// Registers per-field rules with the validation framework. Several rules depend on
        /// CurrentEditingMode, IsIp and IsUl, which are read when the rule runs, not when it is
        /// defined.
        /// </summary>
        public void Define(ValidationRules validationRules)
        {
            // Checks emptiness, then length, then the form-specific check. For example, an
            // individual entrepreneur's 11-character INN fails on length before IsValidIpInn is
            // reached.
            validationRules.Add(() => Organization.Inn, inn =>
            {
                if (string.IsNullOrEmpty(inn))
                    return ValidationResult.Error("ИНН необходимо заполнить");
                if (IsIp && inn.Length != 12)
                    return ValidationResult.Error("ИНН должен состоять из 12 символов");
                if (IsUl && inn.Length != 10)
                    return ValidationResult.Error("ИНН должен состоять из 10 символов");

                var success = IsIp ? inn.IsValidIpInn() : inn.IsValidUlInn();

                return success ? ValidationResult.Success() : ValidationResult.Error("ИНН указан неверно, исправьте его");
            });
            validationRules.Add(
                () => Organization.Name,
                value =>
                {
                    // In self-insurance mode an empty name is an error. Otherwise only the
                    // Russian-letters check applies.
                    return CurrentEditingMode == EditingMode.SelfInsurance && value.IsNotFilled()
                        ? ValidationResult.Error("Имя необходимо заполнить для того, чтобы Эльба подготовила задачу")
                        : OnlyRussianCharactersValidator.ValidateValue(value, "Имя должно состоять из букв русского алфавита");
                });
            validationRules.Add(
                () => Organization.Surname,
                value =>
                {
                    return CurrentEditingMode == EditingMode.SelfInsurance && value.IsNotFilled()
                        ? ValidationResult.Error("Фамилию необходимо заполнить для того, чтобы Эльба подготовила задачу")
                        : surnameValidator.Validate(value);
                });
            // The rule is keyed on the formatted date string but checks the underlying nullable
            // date. The date is required only in self-insurance mode.
            validationRules.Add(
                () => RegistrationDate,
                value =>
                {
                    if (CurrentEditingMode == EditingMode.SelfInsurance)
                    {
                        if (Organization.RegistrationDate == null)
                            return ValidationResult.Error(
                                "Дату регистрации необходимо заполнить для того, чтобы Эльба подготовила задачу");
                    }

                    return ValidationResult.Success();
                });
            validationRules.Add(() => Organization.Patronymic,
                new OnlyRussianCharactersValidator("Отчество должно состоять из букв русского алфавита"));
            validationRules.Add(() => Organization.Kpp,
                new InRangeSymbolsCountValidator(new[] {0, 9}, "КПП должен состоять из 9 цифр"));
            // An empty OGRN always passes. Otherwise an individual entrepreneur needs 15
            // characters and a legal entity 13. Any other legal form passes at any length.
            validationRules.Add(() => Organization.Ogrn, orgn =>
                    !string.IsNullOrEmpty(orgn)
                        ? IsIp && orgn.Length != 15
                            ? ValidationResult.Error("ОГРНИП должен состоять из 15 символов")
                            : IsUl && orgn.Length != 13
                                ? ValidationResult.Error("ОГРН должен состоять из 13 символов")
                                : ValidationResult.Success()
                        : ValidationResult.Success());
            validationRules.Add(() => Organization.Okpo,
                new InRangeSymbolsCountValidator(new[] {0, 8, 9, 10}, "ОКПО должен состоять из 8-10 цифр"));
            validationRules.Add(() => Organization.BossName,
                new OnlyRussianCharactersValidator("Имя руководителя должно состоять только из букв русского алфавита"));
            validationRules.Add(() => Organization.BossSurname,
                new OnlyRussianCharactersValidator("Фамилия руководителя должна состоять только из букв русского алфавита"));
            validationRules.Add(() => Organization.BossPatronymic,
                new OnlyRussianCharactersValidator("Отчество руководителя должно состоять только из букв русского алфавита"));
            validationRules.Add(() => Organization.AccountantName,
                new OnlyRussianCharactersValidator("Имя главного бухгалтера должно состоять только из букв русского алфавита"));
            validationRules.Add(() => Organization.AccountantSurname,
                new OnlyRussianCharactersValidator("Фамилия главного бухгалтера должна состоять только из букв русского алфавита"));
            validationRules.Add(() => Organization.AccountantPatronymic,
                new OnlyRussianCharactersValidator("Отчество главного бухгалтера должно состоять только из букв русского алфавита"));

            // The rate rule delegates to ValidateUsnRate, which depends on the region and the
            // selected USN type.
            validationRules.Add(() => UsnTaxRate, ValidateUsnRate);
            // Keyed on UsnTax, but the rule checks whether any tax data is chosen at all. It is
            // required only in self-insurance mode.
            validationRules.Add(
                () => Organization.UsnTax,
                value =>
                {
                    return CurrentEditingMode == EditingMode.SelfInsurance && !Organization.HaveAnyTaxData()
                        ? ValidationResult.Error(
                            "Необходимо выбрать систему налогообложения для того, чтобы Эльба подготовила задачу")
                        : ValidationResult.Success();
                });
        }

        /// <summary>
        /// Early returns are in this order: no region assigned, USN off, or a zero rate in a region
        /// that allows tax holidays all pass. Otherwise the rate must lie within the Usn6 or Usn15
        /// limits of the region. For example, a rate of 0 in a region without holidays is compared
        /// with Usn6Min and fails if the minimum is above zero. A null rate makes both lifted
        /// comparisons false, so it passes.
        /// </summary>
        private ValidationResult ValidateUsnRate(decimal? rate)
        {
            string GetValidationText(decimal minValue, decimal maxValue)
                => string.Format("Укажите ставку налога от {0} до {1}%", minValue, maxValue);

            if (!Organization.RegionAssigned)
                return ValidationResult.Success();

            if (!Usn)
                return ValidationResult.Success();

            if (rate == 0 && usnRegionData.IsTaxHolidaysAreAllowed)
                return ValidationResult.Success();

            if (Usn6)
            {
                if (rate < usnRegionData.Usn6Min || rate > usnRegionData.Usn6Max)
                    return ValidationResult.Error(GetValidationText(usnRegionData.Usn6Min, usnRegionData.Usn6Max));
                return ValidationResult.Success();
            }

            if (rate < usnRegionData.Usn15Min || rate > usnRegionData.Usn15Max)
                return ValidationResult.Error(GetValidationText(usnRegionData.Usn15Min, usnRegionData.Usn15Max));
            return ValidationResult.Success();
        }

        public bool IsLoggined => installationHistory.LoggedInAtLeastOnce;

        public bool Usn
        {
            get => Organization.IsUsn();
            // Turning USN on selects Usn6, clears Usn15, sets the rate to 6 and raises
            // OnResetUsnTaxRate. Turning it off clears both flags and leaves UsnTaxRate untouched.
            set
            {
                uint usn6 = 6;
                if (value == true)
                {
                    Organization.UpdateTaxData(taxData =>
                    {
                        taxData.Usn6 = true;
                        taxData.Usn15 = false;
                    });
                    UsnTaxRate = usn6;
                    OnResetUsnTaxRate?.Invoke(UsnTaxRate);
                }
                else
                    Organization.UpdateTaxData(taxData =>
                    {
                        taxData.Usn15 = taxData.Usn6 = false;
                    });
            }
        }

        public bool Usn6
        {
            get => Organization.TaxData.Usn6;
            // Usn6 and Usn15 are kept opposite, so setting Usn6 to false switches to Usn15 without
            // resetting the rate. Only setting it to true loads the regional rate.
            set
            {
                Organization.UpdateTaxData(taxData =>
                {
                    taxData.Usn6 = value;
                    taxData.Usn15 = !value;
                });
                if (value)
                {
                    UsnTaxRate = GetUsnRateForCurrentRegionOrDefault();
                    OnResetUsnTaxRate?.Invoke(UsnTaxRate);
                }
            }
        }

        public bool Usn15
        {
            get => Organization.TaxData.Usn15;
            // Mirrors Usn6: false switches to Usn6 without a rate reset, and true loads the
            // regional Usn15 rate and raises the event.
            set
            {
                Organization.UpdateTaxData(taxData =>
                {
                    taxData.Usn6 = !value;
                    taxData.Usn15 = value;
                });
                if (value)
                {
                    UsnTaxRate = GetUsnRateForCurrentRegionOrDefault();
                    OnResetUsnTaxRate?.Invoke(UsnTaxRate);
                }
            }
        }

        private decimal? usnTaxRate { get; set; }

        public decimal? UsnTaxRate
        {
            get => usnTaxRate;
            // A null value is kept in the private field only. TaxData keeps its previous rate, so
            // the screen can show an empty field while the stored rate stays, for example, at 6.
            set
            {
                usnTaxRate = value;
                if (value != null)
                {
                    Organization.UpdateTaxData(data => data.UsnTaxRate = value.Value);
                }
            }
        }

        public bool CanSetUsnRate => Organization.RegionAssigned;
        public bool ShowUsn6ValueEditor => Usn6 && CanSetUsnRate;
        public bool ShowUsn15ValueEditor => Usn15 && CanSetUsnRate;

        public string UsnRateCommentTextAndroid =>
            RequisitesHelpers.UsnRateCommentTextAndroid(Organization, usnRegionData, Organization.TaxData);

        public IActionResult GoToConfigurationOfRequisites() =>
            RequisitesHelpers.GoToConfigurationOfRequisites(
                elbaWebLinkHelper, deviceInfo, elbaEndpoint, "");

        public string UsnRateCommentText =>
            RequisitesHelpers.UsnRateCommentText(Organization, usnRegionData, Organization.TaxData);

        public bool HolidaysAllowed => usnRegionData.IsTaxHolidaysAreAllowed;

        /// <summary>
        /// Returns null when USN is off. Passing that null to UsnTaxRate clears only the displayed
        /// value, as described at the setter.
        /// </summary>
        private decimal? GetUsnRateForCurrentRegionOrDefault() => Usn
            ? (decimal?) usnRegionData.GetRate(Usn15 ? UsnType.Usn15 : UsnType.Usn6)
            : null;

        public IActionResult Login() => preloginScreenHelper.GoToFullscreeen();

        /// <summary>
        /// Rounds to one decimal, with halves rounded away from zero: 6.25 becomes 6.3 and 6.24
        /// becomes 6.2. It does nothing when the rate is null or neither USN flag is set.
        /// </summary>
        public IActionResult OnUsnEditTextLostFocus()
        {
            if (UsnTaxRate != null)
            {
                if (Organization.TaxData.Usn15 || Organization.TaxData.Usn6)
                {
                    UsnTaxRate = decimal.Round(UsnTaxRate.Value, 1, MidpointRounding.AwayFromZero);
                }
            }

            return new NoActionResult();
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the date is locked either for a legal entity in
        /// Focus mode with a filled date, or whenever the organization's stored lock flag is set.
        /// </summary>
        public bool RegistrationDateLocked =>
            Organization.IsUl() && CurrentEditingMode == EditingMode.Focus && RegistrationDate.IsFilled() ||
            Organization.RegistrationDateLocked;

        /// <summary>
        /// A locked date ignores the tap. Otherwise the picker starts from the current date and
        /// writes the chosen date straight into the organization.
        /// </summary>
        public async Task<IActionResult> ChangeDate()
        {
            if (RegistrationDateLocked)
                return new NoActionResult();

            return await dialogs.NewDatePicker().SetInitialDate(Organization.RegistrationDate)
                .SetAction(date => { Organization.RegistrationDate = date; })
                .ShowAsync();
        }

        /// <summary>
        /// Null when USN is off. Otherwise Usn6 when its flag is set, and Usn15 in every other
        /// case.
        /// </summary>
        private UsnType? getUsnType => Usn ? Usn6 ? UsnType.Usn6 : (UsnType?) UsnType.Usn15 : null;

        public string GetUsnTypeTitle()
        {
            var usnType = getUsnType;
            if (usnType != null)
            {
                // With the checkbox block shown, the bare description is returned. Without it, the
                // text is prefixed with "УСН" and lower-cased to stand alone as the selector's
                // title. Empty string when no USN type is set.
                if (ShowTaxBlock)
                    return usnType.Value.GetDescription();
                else
                    return "УСН " + usnType.Value.GetDescription().ToLowerInvariant();
            }
            return string.Empty;
        }

        /// <summary>
        /// Opens a combobox preselected with the current type. Only a confirmed selection with a
        /// value is applied. It sets the flags the same way as the Usn6 and Usn15 setters, then
        /// reloads the regional rate and raises the event.
        /// </summary>
        public async Task<IActionResult> ChangeUsnType()
        {
            return await comboboxHelper.GoToCombobox(RequisitesHelpers.GetUsnComboboxData(getUsnType), data =>
            {
                if (data.NeedSave)
                    if (data.SelectedValue.HasValue)
                    {
                        var isUsn6 = data.SelectedValue.Value == UsnType.Usn6;
                        Organization.UpdateTaxData(taxData =>
                        {
                            taxData.Usn6 = isUsn6;
                            taxData.Usn15 = !isUsn6;
                        });
                        UsnTaxRate = GetUsnRateForCurrentRegionOrDefault();
                        OnResetUsnTaxRate?.Invoke(UsnTaxRate);
                    }
            });
        }

        public class InputData
        {
            public Organization Organization { get; }
            public InputMode InputMode { get; }
            public EditingMode EditingMode { get; }
            public string Inn { get; }
            public string WarningText { get; }
            public ReportingTaskListView ReportingTask { get; }

            /// <summary>
            /// Only the organization is required. The other values default to Normal modes and
            /// nulls, and Init skips the INN and sets an empty warning when they are null.
            /// </summary>
            public InputData(Organization organization, InputMode inputMode = InputMode.Normal,
                EditingMode editingMode = EditingMode.Normal, string inn = null, string warningText = null,
                ReportingTaskListView reportingTask = null)
            {
                Organization = organization;
                InputMode = inputMode;
                EditingMode = editingMode;
                Inn = inn;
                WarningText = warningText;
                ReportingTask = reportingTask;
            }
        }

        public enum InputMode
        {
            Normal,
            Taxes,
            /// <summary>
            /// Default and SetUsn are aliases that share the values of Normal and Taxes, so
            /// comparisons between an alias and its original are true.
            /// </summary>
            Default = Normal,
            SetUsn = Taxes,
        }

        /// <summary>
        /// Focus alters Save and the date lock. SelfInsurance makes name, surname, registration
        /// date and a tax choice required, and routes Save to the self-insurance task.
        /// </summary>
        public enum EditingMode
        {
            Normal,
            Focus,
            SelfInsurance
        }
    }
}
