/*
 * Checks whether an organization's requisites and bank accounts are complete enough for documents,
 * in two different ways. HaveMissingRequisitesForDocumentEditing builds a list of readable
 * missing-field lines and joins them into one text. The bullet and line-break format of that text
 * depends on the platform read at construction. Get runs separate organization and bank-account
 * validations and maps the pair of results to a fill status with a short message. The two paths
 * use different validators and field sets, so one can report missing data where the other does
 * not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class DocumentMissingRequisites
    {
        /// <summary>
        /// Read once in the constructor, so the text format used by
        /// HaveMissingRequisitesForDocumentEditing is fixed for the lifetime of the instance.
        /// </summary>
        private readonly MobilePlatform currentPlatform;

        public DocumentMissingRequisites(ICurrentPlatformDetector currentPlatformDetector)
        {
            currentPlatform = currentPlatformDetector.GetPlatform();
        }

        /// <summary>
        /// Returns true when any line was added. errorText is always assigned, and is an empty
        /// string when nothing is missing. model.Organization must be non-null, since its members
        /// are read without a check. Example on iOS for a legal person lacking only KPP and OKPO:
        /// two lines joined by one newline, and the result is true.
        /// </summary>
        public bool HaveMissingRequisitesForDocumentEditing(DocumentMissingRequisitesModel model, out string errorText)
        {
          // iOS gets plain text with a hyphen and a newline; every other platform gets HTML, with
          // an entity marker and a <br/> tag.
          var requisitesMissingForInfoBlock = currentPlatform == MobilePlatform.Ios ? "-" : "&#8212;";
          var newLineSeparator = currentPlatform == MobilePlatform.Ios ? "\n" : "<br/>";
          var missingRequisites = new List<string>();
          if (model.Organization.Inn.IsNotFilled())
          {
            missingRequisites.Add(requisitesMissingForInfoBlock + " ИНН");
          }

          // Accounts are judged here by the ruble-account validator, not by the general
          // BankAccountsValidator that Get uses.
          if (new RubleBankAccountsValidator().Validate(model.Accounts).IsError)
          {
            missingRequisites.Add(requisitesMissingForInfoBlock + " Рублёвый расчётный счёт");
          }

          // For a natural person only name and surname count as filled, so the patronymic is not
          // required here, although ValidateOrganization requires it.
          if (model.Organization.LegalForm == MobileLegalFormType.NaturalPerson)
          {
            if (!IsFilled(model.Organization.FioFullname))
            {
              missingRequisites.Add(requisitesMissingForInfoBlock + " ФИО");
            }
          }

          if (model.Organization.BusinessAddress.IsNotFilled())
          {
            missingRequisites.Add(requisitesMissingForInfoBlock + " Фактический адрес или адрес офиса");
          }

          // These fields are checked only for a legal person; a natural person skips all five.
          if (model.Organization.LegalForm == MobileLegalFormType.LegalPerson)
          {
            if (model.Organization.OrganizationShortName.IsNotFilled())
            {
              missingRequisites.Add(requisitesMissingForInfoBlock + " Краткое название организации");
            }

            if (model.Organization.Kpp.IsNotFilled())
            {
              missingRequisites.Add(requisitesMissingForInfoBlock + " КПП");
            }

            if (model.Organization.Okpo.IsNotFilled())
            {
              missingRequisites.Add(requisitesMissingForInfoBlock + " ОКПО");
            }

            // Boss and accountant go through IsFilled, so a name plus a surname is enough; the
            // separate boss name parts are required only by ValidateOrganization.
            if (!IsFilled(model.Organization.BossFullname))
            {
              missingRequisites.Add(requisitesMissingForInfoBlock + " Руководитель");
            }

            if (!IsFilled(model.Organization.AccountantFullname))
            {
              missingRequisites.Add(requisitesMissingForInfoBlock + " Главный бухгалтер");
            }
          }

          errorText = String.Join(newLineSeparator, missingRequisites);
          return missingRequisites.Any();
        }

        /// <summary>
        /// Order matters: a filled INN with organization errors always reports "partially filled",
        /// even when bank accounts fail too. Only an empty INN or a missing organization lets both
        /// failures report "not filled".
        /// </summary>
        public DocumentMissingRequisitesDescriptor Get(DocumentMissingRequisitesModel model)
        {
            // Both validations run before any decision. An unsupported legal form therefore throws
            // from ValidateOrganization even when the bank accounts are fine.
            var bankAccountsValidationResult = ValidateBankAccounts(model);
            var organizationValidationResult = ValidateOrganization(model);

            // Example: INN filled, KPP missing and accounts invalid gives partially filled here,
            // before the not-filled branch is tested. With an empty INN the same failures fall
            // through to the next check and give not filled.
            if (model.Organization != null && !model.Organization.Inn.IsEmpty() && organizationValidationResult.IsError)
                return new DocumentMissingRequisitesDescriptor(FillMissingRequisitesStatus.PartiallyFilled, "Реквизиты заполнены не полностью");

            if (bankAccountsValidationResult.IsError && organizationValidationResult.IsError)
                return new DocumentMissingRequisitesDescriptor(FillMissingRequisitesStatus.NotFilled, "Реквизиты не заполнены");

            // The remaining branches cover the other three combinations of the two results.
            if (bankAccountsValidationResult.IsError && !organizationValidationResult.IsError)
                return new DocumentMissingRequisitesDescriptor(FillMissingRequisitesStatus.PartiallyFilled, "Не заполнены данные о расчётном счёте");

            if (!bankAccountsValidationResult.IsError && organizationValidationResult.IsError)
                return new DocumentMissingRequisitesDescriptor(FillMissingRequisitesStatus.PartiallyFilled, "Реквизиты заполнены не полностью");

            if (!bankAccountsValidationResult.IsError && !organizationValidationResult.IsError)
                return new DocumentMissingRequisitesDescriptor(FillMissingRequisitesStatus.Filled);

            throw new InvalidOperationException();
        }

        private static ValidationResult ValidateOrganization(DocumentMissingRequisitesModel model)
        {
            // A missing organization counts as a validation error, so Get reports it instead of
            // throwing.
            if (model.Organization == null)
                return ValidationResult.Error("null");

            // Each rule reads its property through a lambda, and ValidateAll combines every
            // NonEmptyValidator check into one result.
            var rules = new ValidationRules();

            switch (model.Organization.LegalForm)
            {
                case MobileLegalFormType.NaturalPerson:
                    rules.Add(() => model.Organization.Surname, new NonEmptyValidator());
                    rules.Add(() => model.Organization.Name, new NonEmptyValidator());
                    rules.Add(() => model.Organization.Patronymic, new NonEmptyValidator());
                    rules.Add(() => model.Organization.Inn, new NonEmptyValidator());
                    rules.Add(() => model.Organization.BusinessAddress, new NonEmptyValidator());
                    break;

                case MobileLegalFormType.LegalPerson:
                    rules.Add(() => model.Organization.OrganizationFullName, new NonEmptyValidator());
                    rules.Add(() => model.Organization.BossSurname, new NonEmptyValidator());
                    rules.Add(() => model.Organization.BossName, new NonEmptyValidator());
                    rules.Add(() => model.Organization.BossPatronymic, new NonEmptyValidator());
                    rules.Add(() => model.Organization.Inn, new NonEmptyValidator());
                    rules.Add(() => model.Organization.Kpp, new NonEmptyValidator());
                    rules.Add(() => model.Organization.BusinessAddress, new NonEmptyValidator());
                    break;
                default:
                    // Any legal form besides the two above throws, and the exception propagates
                    // out of Get.
                    throw new ArgumentOutOfRangeException(model.Organization.LegalForm.ToString(), $"invalid legal form {model.Organization.LegalForm}");
            }

            return rules.ValidateAll();
        }

        /// <summary>
        /// The whole account array is validated by a single BankAccountsValidator rule.
        /// </summary>
        private static ValidationResult ValidateBankAccounts(DocumentMissingRequisitesModel model)
        {
            var rules = new ValidationRules();
            rules.Add(() => model.Accounts, new BankAccountsValidator());
            return rules.ValidateAll();
        }

        /// <summary>
        /// Only Name and Surname are checked; the fullname itself must be non-null.
        /// </summary>
        static bool IsFilled(Fullname fullname)
        {
            return fullname.Name.IsFilled() && fullname.Surname.IsFilled();
        }
    }
}
