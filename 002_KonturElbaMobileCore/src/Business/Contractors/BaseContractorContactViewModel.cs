/*
 * Backs a screen for creating or editing one contact of a contractor. Init must run before Title
 * or SaveButtonText are read. It loads the contractor from the organization scope, then either
 * creates an empty contact or finds the existing one in the contractor's list, and raises
 * EntityNotFoundException when either is gone. Derived classes reuse the stored scope, repository
 * and dialogs.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class BaseContractorContactViewModel : ElbaViewModel, IInitableModel<(Guid contractorId, Guid? contactId)>
    {
        protected readonly OrganizationScope organizationScope;
        protected readonly ContractorRepository contractorRepository;
        protected readonly IDialogs dialogs;

        public MobileContractorContact Contact { get; protected set; }
        public Contractor Contractor { get; protected set; }

        /// <summary>
        /// A contact counts as new while its Id is Guid.Empty, and both Title and SaveButtonText
        /// switch on this.
        /// </summary>
        public bool NewContact => Contact.Id == Guid.Empty;
        public override string Title => NewContact ? "Новый контакт" : "Контакт";
        public string SaveButtonText => NewContact ? "Добавить" : "Сохранить";

        public BaseContractorContactViewModel(
            OrganizationScope organizationScope, 
            ContractorRepository contractorRepository,
            IDialogs dialogs
            )
        {
            this.organizationScope = organizationScope;
            this.contractorRepository = contractorRepository;
            this.dialogs = dialogs;
        }

        public void Init((Guid contractorId, Guid? contactId) data)
        {
            Contractor = organizationScope.GetByIdOrDefault<Contractor>(data.contractorId);
            if (Contractor == null)
            {
                throw new EntityNotFoundException("Контрагент был удален на сервере");
            }
            // A null contactId means a new contact; otherwise a missing match in
            // Contractor.Contacts throws rather than leaving Contact null.
            Contact = data.contactId == null
                ? new MobileContractorContact()
                : Contractor.Contacts.FirstOrDefault(p => p.Id == data.contactId.Value)
                  ?? throw new EntityNotFoundException("Контакт был удалён на сервере");
        }
    }
}
