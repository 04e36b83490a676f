/*
 * Keeps the local store, search indexes and server in step for document changes. Save writes a
 * document and its items into the organization scope, refreshes two search indexes, sends an
 * analytics event and queues a create or save command. Delete removes the search index entry, the
 * stored document and its payment-bill links, then queues a delete command.
 * CanCreateDocumentWithoutPaid decides from installation and organization state whether a new
 * document may be created.
 */
using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Repositories;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentService : IDocumentService
    {
        private readonly IOrganizationScope organizationScope;
        private readonly DocumentSearchIndexRepository documentSearchIndexRepository;
        private readonly IServer server;
        private readonly FactureAutocompleteSearchIndexRepository factureAutocompleteSearchIndexRepository;
        private readonly OrganizationRepository organizationRepository;
        private readonly IInstallationHistory installationHistory;
        private readonly OrganizationAnalytics organizationAnalytics;

        public DocumentService(
            IOrganizationScope organizationScope,
            DocumentSearchIndexRepository documentSearchIndexRepository,
            IServer server,
            FactureAutocompleteSearchIndexRepository factureAutocompleteSearchIndexRepository,
            OrganizationRepository organizationRepository,
            IInstallationHistory installationHistory,
            OrganizationAnalytics organizationAnalytics)
        {
            this.organizationScope = organizationScope;
            this.documentSearchIndexRepository = documentSearchIndexRepository;
            this.server = server;
            this.factureAutocompleteSearchIndexRepository = factureAutocompleteSearchIndexRepository;
            this.organizationRepository = organizationRepository;
            this.installationHistory = installationHistory;
            this.organizationAnalytics = organizationAnalytics;
        }
        /// <summary>
        /// The checks run in order and the first match wins. Demo mode allows creation. A paid
        /// organization above the Free tariff allows creation. Not yet reaching the free document
        /// limit allows creation. Otherwise it is refused only when the user has logged in at least
        /// once.
        /// </summary>
        public bool CanCreateDocumentWithoutPaid(MobileDocumentType documentType)
        {
            if (installationHistory.DemoMode)
            {
                return true;
            }

            var organization = organizationRepository.Get();

            if (organization.Paid && organization.TariffLevel > MobileTariffLevel.Free)
            {
                return true;
            }

            if (!installationHistory.FreeDocumentLimitReached)
            {
                return true;
            }

            if (installationHistory.LoggedInAtLeastOnce)
            {
                return false;
            }

            return true;
        }

        public void Delete(Guid id)
        {
            // The index entry is removed and the delete command is pushed even when no local
            // document with this id exists.
            documentSearchIndexRepository.DeleteIndex(id);
            var document = organizationScope.GetByIdOrDefault<Document>(id);
            if (document != null)
            {
                organizationScope.Delete(document);
                // Payment links whose BillId is this id are read into an array first, so deleting
                // runs only after the query has been fully read.
                foreach (var paymentBillRelation in organizationScope.Select<PaymentBillRelation>().Where(x => x.BillId == id).ToArray())
                {
                    organizationScope.Delete(paymentBillRelation);
                }
            }
            server.Push(new DeleteDocumentCommand(id));
        }

        public void Save(Document document, DocumentItem[] items = null, bool forceNewItem = false)
        {
            // The local update time is stored as DateTime ticks.
            document.LocalUpdated = DateTimeHelpers.Now.Ticks;
            // An empty Guid marks an unsaved document. It gets its id here, before the items loop,
            // so every item can be given the final DocumentId.
            var isNew = document.Id == Guid.Empty;
            if (isNew)
            {
                document.Id = Guid.NewGuid();
            }

            var itemsCount = 0;
            if (items != null)
            {
                // Items are walked in their current Position order and the kept ones are numbered
                // again from zero. For example, positions 3, 5 (deleted) and 7 become 0 and 1.
                foreach (var documentItem in items.OrderBy(w => w.Position))
                {
                    documentItem.DocumentId = document.Id;
                    if (documentItem.Deleted)
                    {
                        // A deleted item is removed only if it was stored before. A deleted item
                        // that was never saved is simply dropped.
                        if (organizationScope.GetByIdOrDefault<DocumentItem>(documentItem.Id) != null)
                        {
                            organizationScope.Delete(documentItem);
                        }
                    }
                    else
                    {
                        documentItem.Position = itemsCount;
                        // A document without NDS forces every kept item to the zero rate, whatever
                        // rate the item had.
                        if (!document.WithNds)
                        {
                            documentItem.NdsRate = MobileNdsRate.Zero;
                        }

                        // The lower-cased unit name is kept for search, and a null name becomes an
                        // empty string.
                        documentItem.UnitNameSearchIndex = documentItem.UnitName.EmptyIfNull().ToLowerInvariant();
                        organizationScope.Save(documentItem);
                        itemsCount++;
                        // Any kept item with a discount sets WithDiscount. This method never
                        // clears the flag.
                        if (documentItem.Discount > 0)
                        {
                            document.WithDiscount = true;
                        }
                    }
                }
            }

            // The document is stored after its items, and the search index is updated by id after
            // that.
            organizationScope.Save(document);
            organizationAnalytics.SendEvent(isNew ? "CreateDocument" : "ChangeDocument", document.Type.GetFirstDeclaredName());
            documentSearchIndexRepository.UpdateByDocument(document.Id);
            // This receives the original items array, which may be null and may include deleted
            // items, along with whether the type is outgoing.
            factureAutocompleteSearchIndexRepository.UpdateIndex(items, document.Type.IsOutcoming());

            // forceNewItem makes an existing document be sent as a create rather than a save.
            if (isNew || forceNewItem)
            {
                server.Push(new CreateDocumentCommand(document.Id));
            }
            else
            {
                server.Push(new SaveDocumentCommand(document.Id));
            }
        }
    }
}
