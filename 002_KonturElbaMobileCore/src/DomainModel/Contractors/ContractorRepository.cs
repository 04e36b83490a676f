/*
 * Saves contractors in the organization scope and keeps related data in step: search text and
 * search index, group mapping for new contractors, an updated marker, and a create or edit command
 * queued for the server. The contact and comment methods change the contractor's arrays in memory
 * and then call Save, so every change follows the same path.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Groups;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.DomainModel.Contractors
{
    public class ContractorRepository
    {
        private readonly IOrganizationScope organizationScope;
        private readonly IServer server;
        private readonly ContractorSearchIndexRepository contractorSearchIndexRepository;
        private readonly GroupRepository groupRepository;
        private readonly IAbonentContext abonentContext;
        private readonly OrganizationRepository organizationRepository;
        private readonly ContractorUpdatedMarker contractorUpdatedMarker;

        public ContractorRepository(
            IOrganizationScope organizationScope,
            IServer server,
            ContractorSearchIndexRepository contractorSearchIndexRepository,
            GroupRepository groupRepository,
            IAbonentContext abonentContext,
            OrganizationRepository organizationRepository,
            ContractorUpdatedMarker contractorUpdatedMarker)
        {
            this.organizationScope = organizationScope;
            this.server = server;
            this.contractorSearchIndexRepository = contractorSearchIndexRepository;
            this.groupRepository = groupRepository;
            this.abonentContext = abonentContext;
            this.organizationRepository = organizationRepository;
            this.contractorUpdatedMarker = contractorUpdatedMarker;
        }

        public void Save(Contractor contractor)
        {
            // The Id is set before the existence check, so a contractor given a new Id, like one
            // whose Id has not been stored yet, is treated as created.
            if (contractor.Id == Guid.Empty)
                contractor.Id = Guid.NewGuid();
            // Existence must be checked before organizationScope.Save, since the lookup would find
            // the contractor afterwards.
            var contractorExisted = organizationScope.GetByIdOrDefault<Contractor>(contractor.Id) != null;

            // The search text is rebuilt on every save so it follows changes to the name.
            contractor.SetSearchIndex();
            
            organizationScope.Save(contractor);

            if (contractorExisted)
            {
                server.Push(new EditContractorCommand(contractor.Id));
            }
            else
            {
                server.Push(new CreateContractorCommand(contractor.Id));
                // Only new contractors are mapped to a group; edits leave group membership as it
                // is.
                groupRepository.MapContractorToGroup(contractor);
            }
                
            // The search index and the updated marker are refreshed for both new and edited
            // contractors, after the command is pushed.
            contractorSearchIndexRepository.UpdateIndex(contractor);
            contractorUpdatedMarker.SetUpdated();
        }

        public void AddOrUpdateContact(Contractor contractor, MobileContractorContact contact)
        {
            // An empty Id marks a new contact, which gets an Id and goes to the end of the array;
            // Contacts must not be null.
            if (contact.Id == Guid.Empty)
            {
                contact.Id = Guid.NewGuid();
                contractor.Contacts = contractor.Contacts.Append(contact).ToArray();
            }
            else
            {
                // Replaces the contact that has the same Id and keeps its position; if none
                // matches, the array stays as it was and the contact is not added.
                var list = new System.Collections.Generic.List<MobileContractorContact>();
                foreach (var p in contractor.Contacts)
                {
                    list.Add(p.Id == contact.Id ? contact : p);
                }

                contractor.Contacts = list.ToArray();
            }
            Save(contractor);
        }

        public void DeleteContact(Contractor contractor, MobileContractorContact contact)
        {
            // Removes every contact with this Id and saves even if none was removed.
            contractor.Contacts = contractor.Contacts.Where(p => p.Id != contact.Id).ToArray();
            Save(contractor);
        }
        
        public void AppendComment(Contractor contractor, string comment)
        {
            // The new comment records the current abonent's user id and the organization's
            // formatted name; the array is re-sorted newest first by Date.
            contractor.Comments = contractor.Comments
                .Append(new MobileContractorComment
                {
                    Id = Guid.NewGuid(),
                    Text = comment,
                    Author = new MobileAuthor
                    {
                        UserId = abonentContext.GetOrDefault().Value,
                        UserName = organizationRepository.Get().FormatName()
                    },
                    Date = DateTimeHelpers.Now,
                    StateComment = StateComment.Active,
                })
                .OrderByDescending(x => x.Date)
                .ToArray();
            
            Save(contractor);
        }
        
        public void DeleteComment(Contractor contractor, Guid idComment)
        {
            // Soft delete: the matching comment stays in the array and is only marked Deleted, in
            // place; the contractor is saved even if no comment matches.
            var list = new System.Collections.Generic.List<MobileContractorComment>();
            foreach (var p in contractor.Comments)
            {
                if (p.Id == idComment)
                {
                    p.StateComment = StateComment.Deleted;
                }

                list.Add(p);
            }

            contractor.Comments = list.ToArray();
            Save(contractor);
        }
    }
}
