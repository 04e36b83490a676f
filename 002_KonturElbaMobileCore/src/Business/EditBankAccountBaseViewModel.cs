/*
 * Base view model for bank account editing screens. Subclasses supply the account data, and the
 * action methods default to NoActionResult unless overridden. Define registers validation for the
 * bank name and the account number, which is checked against the BIK and the existing accounts.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;

namespace Kontur.Elba.Mobile.Core.Business
{
    public abstract class EditBankAccountBaseViewModel : ElbaViewModel, IDefineValidation
    {
        protected readonly OrganizationScope organizationScope;
        public abstract bool IsClosed { get; set; }

        public override string Title => IsNewAccount ? "Новый расчётный счёт" : "Расчётный счёт";

        public bool IsNewAccount { get; set; }

        public abstract bool CanDelete { get; }

        public abstract bool IsDefault { get; set; }

        public abstract string BankAccountNumber { get; set; }

        public abstract string Comment { get; set; }

        public abstract string BankName { get; }

        public abstract string Bik { get; }

        public abstract Guid BankAccountId { get; }

        public abstract string[] ExistingBankAccounts { get; }

        public abstract bool ShowPaymentsTaxScheme { get; }

        public abstract string PaymentsTaxSchemeTitle { get; }

        /// <summary>
        /// This is recomputed on every read from the virtual CantDelete, so an override there
        /// changes the block's visibility.
        /// </summary>
        public bool ShowCantDeleteBlock => CantDelete();

        public abstract string CantDeleteText { get; }

        public abstract bool CanBeEdited { get; }

        public EditBankAccountBaseViewModel(OrganizationScope organizationScope)
        {
            this.organizationScope = organizationScope;
        }

        /// <summary>
        /// This is true only for an existing account that cannot be deleted; a new account never
        /// shows the block.
        /// </summary>
        public virtual bool CantDelete()
        {
            return !CanDelete && !IsNewAccount;
        }

        public virtual Task<IActionResult> ChangePaymentsTaxScheme()
        {
            return Task.FromResult((IActionResult) new NoActionResult());
        }

        public virtual Task<IActionResult> Save()
        {
            return Task.FromResult((IActionResult) new NoActionResult());
        }

        public virtual IActionResult ChangeBank()
        {
            return new NoActionResult();
        }

        public virtual Task<IActionResult> Delete()
        {
            return Task.FromResult((IActionResult) new NoActionResult());
        }

        public virtual IActionResult CommentTrimOnLostFocus()
        {
            return new NoActionResult();
        }

        public void Define(ValidationRules validationRules)
        {
            // A single validator instance is captured by the account-number rule and reused on
            // every validation.
            var realValidator = new AccountNumberValidator();
            validationRules.Add(() => BankName, new NonEmptyValidator("Выберите банк"));
            // Spaces are removed and null becomes empty before validation, so "4070 1810" is
            // checked as "40701810". Bik and ExistingBankAccounts are read at validation time, not
            // when the rule is added.
            validationRules.Add(() => BankAccountNumber, account => realValidator.Validate(account.EmptyIfNull().Replace(" ", ""), Bik.EmptyIfNull(), ExistingBankAccounts));
        }
    }
}
