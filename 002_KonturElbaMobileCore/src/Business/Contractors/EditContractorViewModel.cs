/*
 * Drives the contractor create and edit screen. Init picks the contractor: it is loaded by ID from
 * the organization scope, taken from the input, or newly created, and Init also records the screen
 * mode. That mode decides which fields Define makes required and where Save navigates. Save trims
 * and completes the data, asserts the rules, persists through the repository, and then either
 * opens the detail screen or closes. The INN/KPP uniqueness check against other contractors of the
 * organization is shared by Init's warning and the INN and KPP rules.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Mobile.Core.UI.Validators;


namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    [ViewModelApiRestrictions(RestrictionType.Contractors)]
    public class EditContractorViewModel : ElbaViewModel, IInitableModel<EditContractorViewModel.InputData>, IDefineValidation
    {
        private readonly IOrganizationScope organizationScope;
        private readonly ContractorRepository contractorRepository;
        /// <summary>
        /// True while the short name is empty, as checked at Init and each time the short name
        /// field loses focus; while it is true, every Name change regenerates ShortName. Example:
        /// open with an empty short name and type a name, and ShortName follows it. Then type a
        /// short name and leave the field, and Name edits no longer touch it.
        /// </summary>
        private bool shortContactorNameEmptyAndReadyForAutoFilling;

        private readonly InRangeSymbolsCountValidator kppValidator;

        /// <summary>
        /// Set in Init; read by the required-field rules, RevalidateIfNeed and Save's navigation.
        /// </summary>
        private ScreenMode ScreenModeValue { get; set; }

        public Contractor Contractor { get; private set; }
        public bool ShowNewContractorDuplicateWarning => NewContractorDuplicateWarningText.IsFilled();
        public string NewContractorDuplicateWarningText { get; set; }

        public MobileContractorContact NewContractorFirstContact { get; private set; }
        public bool FirstContactTextFieldIsFilled => NewContractorFirstContact != null && NewContractorFirstContact.IsFilled();
        /// <summary>
        /// A Guid.Empty ID marks an unsaved contractor. Title, SaveButtonText and the first-contact
        /// box all derive from it.
        /// </summary>
        public bool NewContractor => Contractor.Id == Guid.Empty;
        public bool ShowNewContractorFirstContactEditBox => NewContractor && FirstContactTextFieldIsFilled;
        public override string Title => !NewContractor ? "Контрагент" : "Новый контрагент";
        public string SaveButtonText => !NewContractor ? "Сохранить" : "Добавить";

        public bool MultipleAddresses => !Contractor.EqualAddresses;

        public string Name
        {
            get => Contractor.Name;
            set
            {
                Contractor.Name = value;
                if (shortContactorNameEmptyAndReadyForAutoFilling)
                    Contractor.ShortName = ContractorShortNameGenerator.Generate(value).EmptyIfNull();
            }
        }

        public class InputData
        {
            public Contractor Contractor { get; }
            /// <summary>
            /// When ContractorId is set, Init loads the contractor by ID and ignores Contractor.
            /// </summary>
            public Guid? ContractorId { get; }
            public ScreenMode ScreenMode { get; }

            public InputData(Guid? contractorId, ScreenMode screenMode, Contractor contractor = null)
            {
                Contractor = contractor;
                ContractorId = contractorId;
                ScreenMode = screenMode;
            }
        }

        public enum ScreenMode
        {
            Default = 0,
            FromDetail = 1,
            FromSimpleDocumentOrPlannedPayment = 2
        }

        public EditContractorViewModel(IOrganizationScope organizationScope, ContractorRepository contractorRepository)
        {
            this.organizationScope = organizationScope;
            this.contractorRepository = contractorRepository;

            // Listing 0 beside 9 is what lets an empty KPP pass this length check.
            kppValidator = new InRangeSymbolsCountValidator(new[] { 0, 9 }, "КПП должен состоять из 9 цифр");
        }

        public void Init(InputData inputData)
        {
            // An ID that no longer resolves in the organization scope ends Init with
            // EntityNotFoundException rather than opening an empty contractor.
            if (inputData.ContractorId != null)
            {
                Contractor = organizationScope.GetByIdOrDefault<Contractor>(inputData.ContractorId.Value);
                if (Contractor == null)
                {
                    throw new EntityNotFoundException("Контрагент был удален на сервере");
                }
            }
            else
            {
                Contractor = inputData.Contractor ?? new Contractor();
                // Only the first contact of a supplied contractor becomes
                // NewContractorFirstContact, and Save may later replace the whole list with it.
                var contact = Contractor.Contacts?.FirstOrDefault();
                if (contact != null)
                {
                    NewContractorFirstContact = contact;
                }

                // The duplicate check runs at once, so a prefilled contractor shows the warning on
                // opening. Only the first error description is shown.
                var uniqResult = IsInnAndKppUniq(Contractor.Inn, Contractor.Kpp);
                NewContractorDuplicateWarningText = uniqResult.IsError ? uniqResult.Descriptions?.FirstOrDefault() : null;
            }

            ScreenModeValue = inputData.ScreenMode;
            // Computed after the contractor is chosen, so a prefilled short name disables
            // auto-filling from Name.
            shortContactorNameEmptyAndReadyForAutoFilling = Contractor.ShortName.TrimSafe().IsNotFilled();
        }

        /// <summary>
        /// Only FromSimpleDocumentOrPlannedPayment mode makes INN, KPP and address required, so
        /// only then is everything revalidated. The return value tells whether that happened.
        /// </summary>
        public bool RevalidateIfNeed()
        {
            if (ScreenModeValue == ScreenMode.FromSimpleDocumentOrPlannedPayment)
            {
                validation.ValidateAll();
                return true;
            }

            return false;
        }

        public IActionResult Save()
        {
            TrimAllTextFields();
            // The warning is cleared before validation, so after a save attempt a duplicate shows
            // only as a rule error.
            NewContractorDuplicateWarningText = null;
            if (Contractor.ShortName.TrimSafe().IsNotFilled())
                Contractor.ShortName = ContractorShortNameGenerator.Generate(Contractor.Name).EmptyIfNull();
            // A filled first contact replaces the whole list with a one-element array. Otherwise
            // the existing contacts are kept, minus the unfilled ones.
            Contractor.Contacts =
                FirstContactTextFieldIsFilled
                    ? new[] { NewContractorFirstContact }
                    : Contractor.Contacts.Where(p => p.IsFilled()).ToArray();

            // Validation runs after trimming and short-name filling, so the rules see the values
            // that are then saved.
            validation.AssertValidation();
            contractorRepository.Save(Contractor);
            // Only Default mode moves on to the detail screen, passing the contractor's ID and
            // ScreenHistory.SkipMyself; the other modes close.
            return ScreenModeValue == ScreenMode.Default
                ? GoToFullscreen<DetailContractorViewModel, DetailContractorViewModel.InitData>(Contractor.Id, ScreenHistory.SkipMyself)
                : Close();
        }

        private void TrimAllTextFields()
        {
            Contractor.Name = Contractor.Name.TrimTextField();
            Contractor.ShortName = Contractor.ShortName.TrimTextField();
            Contractor.Address = Contractor.Address.TrimTextField();
            Contractor.PostAddress = Contractor.PostAddress.TrimTextField();
            Contractor.Site = Contractor.Site.TrimTextField();
            Contractor.RepresentativeNameGenitive = Contractor.RepresentativeNameGenitive.TrimTextField();
            Contractor.PassportData = Contractor.PassportData.TrimTextField();
            Contractor.Inn = Contractor.Inn.TrimTextField();
            Contractor.Kpp = Contractor.Kpp.TrimTextField();
            Contractor.Ogrn = Contractor.Ogrn.TrimTextField();
            Contractor.Okpo = Contractor.Okpo.TrimTextField();
            if (NewContractorFirstContact != null)
            {
                NewContractorFirstContact.Name = NewContractorFirstContact.Name.TrimTextField();
                NewContractorFirstContact.RepresentativePost = NewContractorFirstContact.RepresentativePost.TrimTextField();
                NewContractorFirstContact.Phone = NewContractorFirstContact.Phone.TrimTextField();
                NewContractorFirstContact.Email = NewContractorFirstContact.Email.TrimTextField();
            }
        }

        #region Validation

        public void Define(ValidationRules validationRules)
        {
            // An empty INN fails only in FromSimpleDocumentOrPlannedPayment mode. A filled INN
            // must have 10 or 12 characters, pass IsValidIpInn or IsValidUlInn, and then be unique
            // together with the current KPP. For example, a 5-character INN stops at the length
            // error.
            validationRules.Add(() => Contractor.Inn, inn =>
            {
                if (string.IsNullOrEmpty(inn))
                {
                    if (ScreenModeValue == ScreenMode.FromSimpleDocumentOrPlannedPayment)
                        return ValidationResult.Error("Необходимо заполнить ИНН");
                    return ValidationResult.Success();
                }

                if (inn.Length != 10 && inn.Length != 12)
                {
                    return ValidationResult.Error("ИНН должен состоять из 10 или 12 цифр");
                }

                var validationResult =
                    InnFormatValidatorHelper.IsValidIpInn(inn) || InnFormatValidatorHelper.IsValidUlInn(inn)
                        ? ValidationResult.Success()
                        : ValidationResult.Error("ИНН указан неверно, исправьте его");
                if (validationResult.IsError)
                    return validationResult;

                return validationResult.IsError ? validationResult : IsInnAndKppUniq(inn, Contractor.Kpp);
            });

            validationRules.Add(() => Contractor.Kpp, kpp =>
            {
                // KPP is required only when IsUl is true in FromSimpleDocumentOrPlannedPayment
                // mode, and any KPP is an error when IsIp is true. Otherwise the length check
                // runs, followed by the pair uniqueness check.
                if (string.IsNullOrEmpty(kpp) && ScreenModeValue == ScreenMode.FromSimpleDocumentOrPlannedPayment && Contractor.IsUl())
                    return ValidationResult.Error("Необходимо заполнить КПП");
                if (Contractor.IsIp() && kpp.IsFilled())
                    return ValidationResult.Error("Указан ИНН физического лица из 12 цифр, поэтому КПП не должен быть заполнен");

                var validationResult = kppValidator.Validate(kpp);
                return validationResult.IsError ? validationResult : IsInnAndKppUniq(Contractor.Inn, kpp);
            });

            // The leading 0 in each length list lets an empty OGRN or OKPO pass.
            validationRules.Add(() => Contractor.Ogrn, new InRangeSymbolsCountValidator(new[] { 0, 13, 15 }, "ОГРН должен состоять из 13 или 15 цифр"));

            validationRules.Add(() => Contractor.Okpo, new InRangeSymbolsCountValidator(new[] { 0, 8, 9, 10 }, "ОКПО должен состоять из 8-10 цифр"));

            validationRules.Add(() => Contractor.Name, new NonEmptyValidator("Необходимо заполнить название для документов"));

            // The address is required only in FromSimpleDocumentOrPlannedPayment mode.
            validationRules.Add(() => Contractor.Address, address =>
            {
                return !string.IsNullOrEmpty(address) || ScreenModeValue != ScreenMode.FromSimpleDocumentOrPlannedPayment
                    ? ValidationResult.Success()
                    : ValidationResult.Error("Необходимо заполнить адрес");
            });

            // The first contact's email rule is registered only if NewContractorFirstContact is
            // already set when Define runs.
            if (NewContractorFirstContact != null)
            {
                validationRules.Add(() => NewContractorFirstContact.Email, new EmailListValidator(true));
            }
        }

        /// <summary>
        /// Re-evaluates the flag, so Name-driven short-name generation resumes if the short name
        /// was left empty and stops if it was filled.
        /// </summary>
        public IActionResult OnAfterShortTextLostFocus()
        {
            shortContactorNameEmptyAndReadyForAutoFilling = Contractor.ShortName.TrimSafe().IsNotFilled();
            return new NoActionResult();
        }

        private ValidationResult IsInnAndKppUniq(string inn, string kpp)
        {
            // With both values empty there is nothing to compare, so the check succeeds.
            if (inn.IsEmpty() && kpp.IsEmpty())
            {
                return ValidationResult.Success();
            }

            // A null KPP counts as length 0. Only lengths 0 and 9 are queried; other lengths
            // succeed here and are left to the KPP length validator.
            switch (kpp.EmptyIfNull().Length)
            {
                case 9:
                case 0:
                    // Looks for another contractor of the organization, one with a different ID,
                    // that has the same INN and KPP, so the contractor being edited never collides
                    // with itself.
                    var exists = organizationScope.Select<Contractor>()
                        .Any(x => x.Kpp == kpp && x.Inn == inn && x.Id != Contractor.Id);
                    // The INN-only message is chosen when the INN passes IsValidIpInn and the KPP
                    // is empty; otherwise the message names the INN and KPP pair.
                    return exists
                        ? ValidationResult.Error(
                            InnFormatValidatorHelper.IsValidIpInn(inn.EmptyIfNull()) && kpp.IsNotFilled() ?
                            "Контрагент с таким ИНН уже есть в Эльбе" :
                            "Контрагент с такой парой ИНН и КПП уже есть в Эльбе")
                        : ValidationResult.Success();
                default:
                    return ValidationResult.Success();
            }
        }

        #endregion Validation
    }
}
