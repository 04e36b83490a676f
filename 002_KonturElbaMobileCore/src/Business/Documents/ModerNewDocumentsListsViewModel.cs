/*
 * Backs a documents screen, exposing the current organization's id and a fixed title.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Contractors;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class ModerNewDocumentsListsViewModel : ElbaViewModel
    {
        private readonly OrganizationRepository organizationRepository;

        public ModerNewDocumentsListsViewModel(OrganizationRepository organizationRepository)
        {
            this.organizationRepository = organizationRepository;
        }

        /// <summary>
        /// Read from the repository on every access; null when the repository returns no
        /// organization.
        /// </summary>
        public Guid? OrganizationId => organizationRepository.Get()?.Id;

        public override string Title => "Документы";
    }
}
