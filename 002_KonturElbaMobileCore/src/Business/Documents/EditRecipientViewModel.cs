/*
 * Runs a modal screen for picking or typing one e-mail recipient of a document, and can save a
 * typed address as a new contact of the contractor. Init takes the recipient being edited, the
 * addresses already on the document and the contractor, and builds the selectable recipients from
 * the contractor's contacts. As the user types, EmailAddress filters that list and decides two
 * things: whether the typed address can be selected directly, and whether it can be offered for
 * adding to contacts. SelectRecipient or SelectEnteredEmailAddress stores the chosen address and
 * closes the page, and Output hands that address back.
 */
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Validators;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class EditRecipientViewModel : ElbaViewModel, IInitableModel<EditRecipientViewModel.InitData>, IModalPage, IDefineValidation
    {
        /// <summary>
        /// Input for Init: the recipient being edited (empty when adding), the addresses already on
        /// the document, and the contractor whose contacts supply the suggestions; the contractor
        /// may be null.
        /// </summary>
        public class InitData
        {
            public string SelectedRecipient { get; }

            public string[] CurrentRecipients { get; }

            public Contractor Contractor { get; }

            public InitData(string selectedRecipient, string[] currentRecipients, Contractor contractor)
            {
                SelectedRecipient = selectedRecipient;
                CurrentRecipients = currentRecipients;
                Contractor = contractor;
            }
        }

        /// <summary>
        /// One selectable address; InitRecipients makes one Recipient for each address returned by
        /// GetEmails, and they all share the contact's name and post.
        /// </summary>
        public class Recipient
        {
            public string Email { get; set; }

            public string Name { get; set; }

            public string RepresentativePost { get; set; }

            public string NamePost
            {
                get
                {
                    return StringHelpers.CreateSeparatedString(", ", Name, RepresentativePost);
                }
            }

            public Recipient(string email, string name, string representativePost)
            {
                Email = email;
                Name = name;
                RepresentativePost = representativePost;
            }
        }

        /// <summary>
        /// Returned by Output; stays null until SelectRecipient runs.
        /// </summary>
        private string outputRecipient;
        /// <summary>
        /// Set by Init when no recipient was passed in, so the button reads as adding rather than
        /// finishing.
        /// </summary>
        private bool isAddNew;
        private Contractor contractor;
        private readonly ContractorRepository contractorRepository;

        public override string Title
        {
            get
            { 
                return string.Empty;
            }
        }

        public string SelectButtonText
        {
            // Shows the add label in add mode or when the typed address will also be saved as a
            // contact, otherwise the done label.
            get { return isAddNew || AddToContactsChecked ? "Добавить" : "Готово"; }
        }

        public string EmailAddress { get; set; }

        public bool AddToContacts { get; set; }

        public bool AllowAddToContacts
        {
            // A contact can be saved only when there is a contractor to attach it to and the typed
            // text matches none of its recipients.
            get { return contractor != null && FilteredRecipients.IsEmpty(); }
        }
        public bool AddToContactsChecked
        {
            get { return AllowAddToContacts && AddToContacts;}
        }

        public bool ShowFilteredRecipients
        {
            get { return !FilteredRecipients.IsEmpty(); }
        }

        public bool SelectEnabled
        {
            // The typed text can be selected directly only when no suggestion matches it, so an
            // address already among the contacts is picked from the list instead.
            get { return FilteredRecipients.IsEmpty() && EmailAddress.IsFilled(); }
        }

        public string NewContactName { get; set; }

        public string NewContactRepresentativePost { get; set; }

        public string NewContactPhone { get; set; }

        public IEnumerable<Recipient> Recipients { get; set; }

        public IEnumerable<Recipient> FilteredRecipients
        {
            get
            {
                var recipients = Recipients;
                // EmailAddress is read on each enumeration, so the result follows the text as
                // typed. Empty text keeps every recipient; otherwise the text must be found in the
                // address, name or post. Without a contractor, Recipients is null and so is this.
                return recipients == null ? null : recipients.Where(p => EmailAddress.IsNotFilled() || EmailAddress.FoundInAny(p.Email, p.Name, p.RepresentativePost));
            }
        }

        public ListSource<Recipient> FilteredRecipientsListSource { get; set; }


        public EditRecipientViewModel(ContractorRepository contractorRepository)
        {
            this.contractorRepository = contractorRepository;
            // The list source ignores skip and take and returns the whole filtered sequence;
            // because that sequence is lazy, Reload re-filters it against the current
            // EmailAddress.
            FilteredRecipientsListSource = new ListSource<Recipient>((skip, take) => FilteredRecipients);
        }

        public IActionResult SelectEnteredEmailAddress()
        {
            // Returning NoActionResult leaves the page open while the typed text is empty or still
            // matches a suggestion.
            if (!SelectEnabled)
            { 
                return new NoActionResult();
            }

            validation.AssertValidation();

            AddToContactsIfChecked();

            // Only the returned value is trimmed; the contact saved above keeps EmailAddress
            // exactly as typed.
            return SelectRecipient(EmailAddress.TrimSafe());
        }

        private void AddToContactsIfChecked()
        {
            if (!AddToContactsChecked)
            {
                return;
            }
            
            var mobileContact = new MobileContractorContact
            {
                Email = EmailAddress,
                Name = NewContactName,
                RepresentativePost = NewContactRepresentativePost,
                Phone = NewContactPhone,
            };
            
            // AddToContactsChecked implies AllowAddToContacts, so contractor is not null here.
            contractorRepository.AddOrUpdateContact(contractor, mobileContact);
        }


        public IActionResult EmailLabeledEditTextChanged()
        {
            // Re-filters the suggestions for the new text; the page stays open.
            FilteredRecipientsListSource.Reload();
            return new NoActionResult();
        }

        public IActionResult SelectRecipient(string recipient)
        {
            // Used both for a tapped suggestion and for the typed address; the value is kept for
            // Output before the page closes.
            outputRecipient = recipient;
            return Close();
        }

        public void Init(InitData data)
        {
            contractor = data.Contractor;
            // An existing recipient prefills the text, which at once narrows the suggestions to
            // entries matching it; without one the screen runs in add mode.
            if (data.SelectedRecipient.IsFilled())
            {
                EmailAddress = data.SelectedRecipient;
            }
            else
            {
                isAddNew = true;
            }

            // Without a contractor no suggestions are built and Recipients stays null.
            if (contractor != null)
            {
                InitRecipients(data.SelectedRecipient, data.CurrentRecipients, data.Contractor.Contacts);
            }
        }
        
        private void InitRecipients(string selectedRecipient, IEnumerable<string> currentRecipients, IEnumerable<MobileContractorContact> contacts)
        {
            var list = new List<Recipient>();
            foreach (var contact in contacts)
            {
                var newList = contact.Email
                                    .GetEmails()
                                    .Where(email =>
                                        currentRecipients == null ||
                                        !currentRecipients.Any(p => p.EqualsIgnoreCase(email)) ||
                                        selectedRecipient.EqualsIgnoreCase(email))
                                    .Select(email => new Recipient(email, contact.Name, contact.RepresentativePost));

                list.AddRange(newList);
            }
            Recipients = list;
        }

        public object Output()
        {
            return outputRecipient;
        }

        public void Define(ValidationRules validationRules)
        {
            // This e-mail check on the typed text is the only rule the page defines.
            validationRules.Add(() => EmailAddress, new EmailValidator());
        }
    }
}
