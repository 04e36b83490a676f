/*
 * Edits one contact of a contractor in a modal page. SaveContact trims the text fields, asserts
 * the email rule defined here, writes the contact through the repository and closes. Output then
 * hands the saved flag back to the page that opened the modal.
 */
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
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class EditContractorContactViewModel : BaseContractorContactViewModel, IModalPage, IDefineValidation
    {
        /// <summary>
        /// Stays false unless SaveContact gets past the repository call, so closing the modal any
        /// other way reports false through Output.
        /// </summary>
        private bool saved;

        public bool AnyTextFieldIsFilled => Contact.IsFilled();

        public EditContractorContactViewModel(OrganizationScope organizationScope, ContractorRepository contractorRepository, IDialogs dialogs)
            : base(organizationScope, contractorRepository, dialogs)
        {
        }

        private void TrimAllTextFields()
        {
            Contact.Name = Contact.Name.TrimTextField();
            Contact.RepresentativePost = Contact.RepresentativePost.TrimTextField();
            Contact.Phone = Contact.Phone.TrimTextField();
            Contact.Email = Contact.Email.TrimTextField();
        }

        public IActionResult SaveContact()
        {
            // Trimming before validation means the email validator and the repository both see the
            // trimmed text.
            TrimAllTextFields();
            validation.AssertValidation();
            contractorRepository.AddOrUpdateContact(Contractor, Contact);
            saved = true;
            return Close();
        }

        public object Output()
        {
            return saved;
        }

        public void Define(ValidationRules validationRules)
        {
            // Only the email field has a rule; the other contact fields are saved as typed after
            // trimming.
            validationRules.Add(() => Contact.Email, new EmailListValidator(true));
        }
    }
}
