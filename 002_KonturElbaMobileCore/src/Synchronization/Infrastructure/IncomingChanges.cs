/*
 * Pulls incremental changes for one organization from the server and writes them into the local
 * database, search indexes, badge counters and settings. Download first fixes the selected
 * organization scope, then builds a request from the highest stored revision of each entity kind.
 * It refreshes the organization list and payment references, fetches the updates and imports them
 * inside one transaction, retrying on ArgumentException. The import saves or deletes entities by
 * their Deleted flag. It then recomputes badge counts from local data before and after saving,
 * rebuilds or updates full-text indexes, and raises "updated" markers only for the kinds of data
 * that actually arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Updates;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.DomainModel.Letters;
using Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using PlannedPaymentStatus = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments.MobilePlannedPaymentStatus;

namespace Kontur.Elba.Mobile.Core.Synchronization.Infrastructure
{
    public class IncomingChanges : IIncomingChanges
    {
        private readonly IUpdatesApi updatesApi;
        private readonly IDatabase database;
        private readonly ITransaction transaction;
        /// <summary>
        /// Every registered index is visited on each import; each either gets an incremental update
        /// or is created from scratch, depending on whether the organization was already stored.
        /// </summary>
        private readonly IEnumerable<IFtsIndex> ftsIndexes;
        private readonly IProfiler profiler;
        private readonly DocumentPreviewCacheManager documentPreviewCacheManager;
        private readonly IBadgeCounterRepository reportTabBadgeCounterRepository;
        private readonly PaymentReferencesProvider paymentReferenceUpdater;
        private readonly DocumentUpdatedMarker documentUpdatedMarker;
        private readonly ContractorUpdatedMarker contractorUpdatedMarker;
        private readonly ApplicationApiRestrictionsProvider apiRestrictionsProvider;
        private readonly KdrLineUpdatedMarker kdrLineUpdatedMarker;
        private readonly OrganizationSelectionService organizationSelectionService;
        private readonly IOrganizationScope organizationScope;
        private readonly OrganizationLocalInfoRepository organizationLocalInfoRepository;
        private readonly UserSettingsRepository userSettingsRepository;
        private readonly LocalDatabaseDumper databaseDumper;
        private readonly AbonentState abonentState;
        private readonly IOrganizationContext organizationContext;
        private readonly IAbonentContext abonentContext;
        private readonly IUserContext userContext;
        private readonly IUserScope userScope;
        private readonly ForceContractorsSyncHelper forceContractorsSyncHelper;

        /// <summary>
        /// Set at the start of each Download call and read by GetUpdateRequest, DoImport and the
        /// save helpers, so none of those may run before Download has assigned it; each new
        /// Download call replaces the previous scope.
        /// </summary>
        private SelectedOrganizationScope selectedOrganizationScope;

        public IncomingChanges(
            IUpdatesApi updatesApi,
            IDatabase database,
            ITransaction transaction,
            IEnumerable<IFtsIndex> ftsIndexes,
            IProfiler profiler,
            DocumentPreviewCacheManager documentPreviewCacheManager,
            IBadgeCounterRepository reportTabBadgeCounterRepository,
            PaymentReferencesProvider paymentReferenceUpdater,
            DocumentUpdatedMarker documentUpdatedMarker,
            KdrLineUpdatedMarker kdrLineUpdatedMarker,
            OrganizationSelectionService organizationSelectionService,
            IOrganizationScope organizationScope,
            UserSettingsRepository userSettingsRepository,
            OrganizationLocalInfoRepository organizationLocalInfoRepository,
            ContractorUpdatedMarker contractorUpdatedMarker,
            ApplicationApiRestrictionsProvider apiRestrictionsProvider,
            LocalDatabaseDumper databaseDumper,
            AbonentState abonentState,
            IOrganizationContext organizationContext,
            IAbonentContext abonentContext,
            IUserContext userContext,
            IUserScope userScope,
            ForceContractorsSyncHelper forceContractorsSyncHelper
            )
        {
            this.userSettingsRepository = userSettingsRepository;
            this.updatesApi = updatesApi;
            this.database = database;
            this.profiler = profiler;
            this.documentPreviewCacheManager = documentPreviewCacheManager;
            this.reportTabBadgeCounterRepository = reportTabBadgeCounterRepository;
            this.paymentReferenceUpdater = paymentReferenceUpdater;
            this.documentUpdatedMarker = documentUpdatedMarker;
            this.kdrLineUpdatedMarker = kdrLineUpdatedMarker;
            this.organizationSelectionService = organizationSelectionService;
            this.organizationScope = organizationScope;
            this.organizationLocalInfoRepository = organizationLocalInfoRepository;
            this.contractorUpdatedMarker = contractorUpdatedMarker;
            this.apiRestrictionsProvider = apiRestrictionsProvider;
            this.databaseDumper = databaseDumper;
            this.abonentState = abonentState;
            this.organizationContext = organizationContext;
            this.abonentContext = abonentContext;
            this.userContext = userContext;
            this.userScope = userScope;
            this.forceContractorsSyncHelper = forceContractorsSyncHelper;

            this.transaction = transaction;
            this.ftsIndexes = ftsIndexes;
        }

        public async Task Download(Guid organizationId, ProgressPublisher progressPublisher = null)
        {
            // This must come before GetUpdateRequest, because most request revisions are read
            // through this scope for the given organization.
            this.selectedOrganizationScope = new SelectedOrganizationScope(organizationId, this.database);

            if (progressPublisher == null)
            {
                // A no-op publisher lets the rest of the method report progress without null
                // checks.
                progressPublisher = new ProgressPublisher(_ => { });
            }

            MobileGetUpdatesResponse response;

            // The request is built before the organization list and payment references are
            // refreshed, so the revisions reflect the local state at the moment Download started.
            var request = GetUpdateRequest();

            using (this.profiler.Step("GetAndSaveOrganizationsList"))
            {
                await this.organizationSelectionService.UpdateListFromServer();
            }
            using (this.profiler.Step("GetPaymentReferenceUpdates"))
            {
                await this.paymentReferenceUpdater.UpdateDataFromServerIfNeed();
            }

            using (this.profiler.Step("GetUpdates"))
            {
                // Server progress is scaled into the 0..0.9 range; the remaining tenth is covered
                // by the import, after which 1 is published explicitly. For example, a server
                // progress of 0.5 is reported as 0.45.
                response = await this.updatesApi.GetUpdates(
                    request, new ProgressPublisher(progress => progressPublisher(progress * 0.9)), organizationId)
                    .ConfigureAwait(false);
            }

            // Only ArgumentException triggers a retry, up to 5 times with a 500 ms delay; any
            // other exception from the import propagates at once. Each attempt reruns the whole
            // import in a fresh transaction on the same already-downloaded response, so nothing is
            // fetched again.
            await Retry.Exception<ArgumentException>()
                .WithMaxRetryCount(5)
                .WithDelay(TimeSpan.FromMilliseconds(500))
                .AsyncAction(
                    () =>
                    {
                        using (this.profiler.Step("Save Updates"))
                        {
                            this.transaction.RunInTransaction(() => this.DoImport(response, organizationId));
                        }

                        // The import itself is synchronous; the completed task only satisfies the
                        // async signature that the retry helper expects.
                        return Task.FromResult(true);
                    });

            progressPublisher(1);
        }

        /// <summary>
        /// Finds the newest chosen-one record belonging to the current user, abonent or
        /// organization, whichever of the three identifiers matches, and returns its
        /// RemoteRevision, or 0 when none matches, which asks the server for everything.
        /// </summary>
        private long GetLastRevisionForChosenOnes()
        {
            var organizationIdentifier = this.organizationContext.GetOrDefault();
            var abonentIdentifier = this.abonentContext.GetOrDefault();
            var userIdentifier = this.userContext.GetOrDefault();

            // Because && binds tighter than ||, each identifier pair is checked on its own, and a
            // record matches if any one of the three pairs matches. A record with only AbonentId
            // set still matches when the abonent is the current one.
            var choosenOne = this.database.Select<ChosenOne>().Where(x =>
                    x.UserId != null && x.UserId == userIdentifier
                                     || x.AbonentId != null && x.AbonentId == abonentIdentifier
                                     || x.OrganizationId != null && x.OrganizationId == organizationIdentifier)
                .OrderByDescending(x => x.RemoteRevision)
                .FirstOrDefault();

            return choosenOne?.RemoteRevision ?? 0;
        }

        /// <summary>
        /// Returns the highest RemoteRevision among entities of type T owned by the current user;
        /// without a user in context, 0 is returned and the server is asked for a full set.
        /// </summary>
        private long GetUserLastRevision<T>() where T : UserEntity
        {
            var userId = this.userContext.GetOrDefault();
            if (!userId.HasValue)
            {
                return 0;
            }

            var entity = this.database.Select<T>()
                .Where(x => x.UserId == userId.Value)
                .OrderByDescending(x => x.RemoteRevision)
                .FirstOrDefault();
            return entity?.RemoteRevision ?? 0;
        }

        /// <summary>
        /// Each revision tells the server where to resume. Zero requests that kind from the
        /// beginning, and nonzero values come from the largest RemoteRevision stored locally. Most
        /// kinds are read through the selected organization scope, but reminders, application
        /// options, reconciliation acts and planned payments are read from the whole database, and
        /// WhatsNew states per user.
        /// </summary>
        private MobileGetUpdatesRequest GetUpdateRequest()
        {
            // When a full reload is needed, every revision below becomes 0 and the server returns
            // complete data for all kinds.
            var needReloadAllData = this.databaseDumper.NeedReloadAllData();
            // This call also clears the flag, so the forced contractor reload is requested only
            // once per flag being raised.
            var unknownContractorsFound = this.forceContractorsSyncHelper.GetUnknownContractorsFoundAndReset();

            return new MobileGetUpdatesRequest
                       {
                           ContractorRevision = needReloadAllData || unknownContractorsFound
                                                    ? 0
                                                    : this.selectedOrganizationScope.GetLastRevision<Contractor>(),
                           DocumentRevision = needReloadAllData
                                                  ? 0
                                                  : this.selectedOrganizationScope.GetLastRevision<Document>(),
                           DocumentItemRevision = needReloadAllData
                                                      ? 0
                                                      : this.selectedOrganizationScope.GetLastRevision
                                                          <DocumentItem>(),
                           KdrLineRevision = needReloadAllData
                                                 ? 0
                                                 : this.selectedOrganizationScope.GetLastRevision<KdrLine>(),
                           ReminderRevision = needReloadAllData ? 0 : this.database.GetLastRevision<Reminder>(),
                           PaymentBillRelationRevision = needReloadAllData
                                                             ? 0
                                                             : this.selectedOrganizationScope.GetLastRevision
                                                                 <PaymentBillRelation>(),
                           BankAccountRevision = needReloadAllData
                                                     ? 0
                                                     : this.selectedOrganizationScope
                                                         .GetLastRevision<DomainModel.BankAccounts.BankAccount>(),
                           ContractorBankAccountRevision = needReloadAllData
                                                               ? 0
                                                               : this.selectedOrganizationScope
                                                                   .GetLastRevision
                                                                   <DomainModel.Contractors.ContractorBankAccount>(),
                           GroupRevision = needReloadAllData
                                               ? 0
                                               : this.selectedOrganizationScope.GetLastRevision<Group>(),
                           GroupMappingRevision = needReloadAllData
                                                      ? 0
                                                      : this.selectedOrganizationScope.GetLastRevision
                                                          <GroupMapping>(),
                           DocumentTemplateRevision = needReloadAllData
                                                          ? 0
                                                          : this.selectedOrganizationScope
                                                              .GetLastRevision<DocumentTemplate>(),
                           WarehouseDocumentRecognitionSagaRevision = needReloadAllData
                                                                          ? 0
                                                                          : this.selectedOrganizationScope
                                                                              .GetLastRevision<RecognizedDocument>(),
                           ChosenOnesRevision = needReloadAllData ? 0 : this.GetLastRevisionForChosenOnes(),
                           ApplicationOptionsSelectorRevision = needReloadAllData
                                                                    ? 0
                                                                    : this.database
                                                                        .GetLastRevision<ServerApplicationOption>(),
                           MobileReconciliationAct = needReloadAllData
                                                         ? 0
                                                         : this.database.GetLastRevision<ReconciliationAct>(),
                           PlannedPaymentRevision = needReloadAllData
                                                        ? 0
                                                        : this.database.GetLastRevision<PlannedPayment>(),
                           SentDocumentRevision = needReloadAllData ? 0 : this.selectedOrganizationScope.GetLastRevision<SentDocument>(),
                           LetterRevision = needReloadAllData ? 0 : this.selectedOrganizationScope.GetLastRevision<Letter>(),
                           WhatsNewItemStateRevision = needReloadAllData ? 0 : this.GetUserLastRevision<WhatsNewItemState>(),
                           DiadocStatusRevision = needReloadAllData ? 0 : this.selectedOrganizationScope.GetLastRevision<DocumentDiadocStatus>()
            };
        }

        /// <summary>
        /// Runs inside the transaction opened by Download. The order matters in several places.
        /// Group mappings are cleaned before new ones are saved. The unpaid planned payment count
        /// is taken before and after saving. Full-text indexes are updated before the organization
        /// row is saved, because the index step decides between create and update by whether the
        /// organization already exists locally.
        /// </summary>
        private void DoImport(MobileGetUpdatesResponse mobileData, Guid organizationId)
        {
            var data = this.profiler.Step("Convert server response", () => ConvertedData.ToLocal(mobileData));

            var organizationLocalInfo = this.organizationLocalInfoRepository.GetLocalInfo(organizationId);
            // Debtors are kept in the organization's local info record instead of being converted
            // with the other entities.
            organizationLocalInfo.Debtors = mobileData.Debtors;
            this.organizationLocalInfoRepository.Save(organizationLocalInfo);

            using (this.profiler.Step("SaveLists"))
            {
                // Must run before SaveList(data.GroupMappings) so that stale local mappings with a
                // different Id are removed before the incoming ones are written.
                this.DeleteWrongGroupMapping(data.GroupMappings);
                // Captured before PlannedPayments are saved so that UpdatePlannedPaymentCounts can
                // compare the unpaid count before and after this import.
                var oldUnpaidPlannedPaymentCount = this.CountUpdatePlannedPayments();
                this.SaveList(data.Contractors);
                this.SaveList(data.Documents);
                this.SaveList(data.DocumentItems);
                this.SaveList(data.Deals);
                this.SaveList(data.KdrLines);
                this.SaveList(data.BankAccounts);
                this.SaveList(data.ContractorBankAccounts);
                this.SaveList(data.PaymentBillRelations);
                this.SaveList(data.Groups);
                this.SaveList(data.GroupMappings);
                this.SaveList(data.DocumentTemplates);
                this.SaveList(data.RecognizedDocuments);
                this.SaveList(data.ReconciliationActs);
                this.SaveList(data.Reminders);
                this.SaveList(data.PlannedPayments);
                this.SaveList(data.SentDocuments);
                this.SaveList(data.DiadocStatuses);
                this.SaveWhatsNewItemStates(data.WhatsNewItemStates);
                // Letters are saved here, together with a fresh unread-count badge, rather than in
                // the plain SaveList sequence.
                this.UpdateLetters(data, organizationId);
                this.UpdatePlannedPaymentCounts(oldUnpaidPlannedPaymentCount, organizationId);
                // Chosen ones and server application options are written straight to the database,
                // outside the organization scope.
                this.SaveListNotOrganizationSpecific(data.ChosenOnes);
                this.SaveListNotOrganizationSpecific(data.ServerApplicationOption);
            }

            // Deleted documents and reconciliation acts also lose their cached preview images,
            // keyed by entity Id.
            foreach (var document in data.Documents.Where(x => x.Deleted))
            {
                this.documentPreviewCacheManager.DeleteFileImageCache(document.Id);
            }

            foreach (var document in data.ReconciliationActs.Where(x => x.Deleted))
            {
                this.documentPreviewCacheManager.DeleteFileImageCache(document.Id);
            }

            // Must precede saving data.Organization: on the first sync the organization is not
            // stored yet, which makes every index be created rather than updated.
            this.UpdateFullTextSearchIndexes(data);
            this.database.Save(data.Organization);
            this.apiRestrictionsProvider.UpdateRestrictions(mobileData.ApiRestrictions);
            this.abonentState.TurnedOnFeatures = data.TurnedOnFeatures;
            this.UpdateUsersSettings(data);

            this.SaveUsnRegionData(data.UsnRegionData);

            // Markers are raised only when the response carried entities of that kind, so an empty
            // update leaves them untouched.
            if (data.KdrLines.Any())
            {
                this.kdrLineUpdatedMarker.SetUpdated();
            }

            if (data.Documents.Any() || data.DocumentItems.Any())
            {
                this.documentUpdatedMarker.SetUpdated();
            }

            if (data.Contractors.Any())
            {
                this.contractorUpdatedMarker.SetUpdated();
            }
        }

        /// <summary>
        /// Updates the planned payments badge. A rise in unpaid payments always overwrites the
        /// badge with the new total; for example, going from 2 to 5 stores 5. A drop lowers the
        /// badge only when it still shows a nonzero value; for example, going from 5 to 3 with a
        /// stored 5 stores 3, but with a stored 0 the badge stays at 0. An unchanged count leaves
        /// the badge as it is.
        /// </summary>
        private void UpdatePlannedPaymentCounts(int oldUnpaidPlannedPaymentCount, Guid organizationId)
        {
            var newUnpaidPlannedPaymentCount = this.CountUpdatePlannedPayments();
            if (newUnpaidPlannedPaymentCount > oldUnpaidPlannedPaymentCount)
            {
                this.reportTabBadgeCounterRepository.Save(BadgeCounterType.PlannedPaymentsBadgeCounter,
                    newUnpaidPlannedPaymentCount, organizationId);
                return;
            }

            var recordedPaymentCount = this.reportTabBadgeCounterRepository
                .GetCount(BadgeCounterType.PlannedPaymentsBadgeCounter, organizationId);
            if (newUnpaidPlannedPaymentCount < oldUnpaidPlannedPaymentCount && recordedPaymentCount > 0)
            {
                this.reportTabBadgeCounterRepository.Save(BadgeCounterType.PlannedPaymentsBadgeCounter,
                    newUnpaidPlannedPaymentCount, organizationId);
            }
        }

        /// <summary>
        /// Counts planned payments whose status is Unpaid in the current organization scope; used
        /// both before and after saving to detect growth.
        /// </summary>
        private int CountUpdatePlannedPayments()
        {
            return this.organizationScope.Select<PlannedPayment>()
                .Where(x => x.Status == PlannedPaymentStatus.Unpaid)
                .Count();
        }

        /// <summary>
        /// The unread badge is recomputed from all stored incoming letters, not only from the ones
        /// in this response, and is saved on every import even when no letters arrived.
        /// </summary>
        private void UpdateLetters(ConvertedData data, Guid organizationId)
        {
            this.SaveList(data.Letters);
            var unreadLettersCount = this.selectedOrganizationScope.Select<Letter>()
                .Count(p => p.IsIncoming && !p.Read);
            this.reportTabBadgeCounterRepository.Save(BadgeCounterType.LettersBadgeCounter, unreadLettersCount, organizationId);
        }

        /// <summary>
        /// Replaces the stored regional USN data only when the server sent some and it differs from
        /// the first locally stored record. A null value leaves the local copy as it is, and equal
        /// data causes no write.
        /// </summary>
        private void SaveUsnRegionData(RegionUsnData regionUsnData)
        {
            if (regionUsnData == null)
            {
                return;
            }

            var localRegionUsnData = this.organizationScope.Select<RegionUsnData>().FirstOrDefault();

            if (regionUsnData.Equals(localRegionUsnData))
            {
                return;
            }

            // The old record is deleted before the new one is saved, which keeps at most one
            // record that this method wrote.
            if (localRegionUsnData != null)
            {
                this.database.Delete(localRegionUsnData);
            }

            this.database.Save(regionUsnData);
        }

        private void UpdateUsersSettings(ConvertedData data)
        {
            // Both user-level settings are taken from the converted response on every import.
            this.userSettingsRepository.UpdateNotificationFactorIfNeed(
                data.UserId, data.TwoFactorAuthentication);
            this.userSettingsRepository.IntegrationTerminatedBanksNames = data.IntegrationTerminatedBanksNames;
        }

        /// <summary>
        /// For contractor-type mappings in the response, deletes local mappings that point to the
        /// same EntityId but carry a different Id, so an entity is not left with both its old and
        /// its new mapping. Nothing is done when the organization has no mappings stored.
        /// </summary>
        private void DeleteWrongGroupMapping(GroupMapping[] dataGroupMappings)
        {
            if (!this.organizationScope.Select<GroupMapping>().Any())
            {
                return;
            }

            // ToDictionary throws ArgumentException if the response holds two contractor mappings
            // for the same EntityId.
            var newGroupMappings = dataGroupMappings
                .Where(x => x.Type == Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
                                .MobileGroupType.Contractor)
                .ToDictionary(x => x.EntityId, x => x);

            var entityIds = newGroupMappings.Keys;
            // Local mappings are matched by EntityId alone, without checking their type.
            var existGroupMappings = this.selectedOrganizationScope.Select<GroupMapping>()
              .Where(x => entityIds.Contains(x.EntityId))
              .ToArray();

            foreach (var existGroupMapping in existGroupMappings)
            {
                // A local mapping whose Id equals the incoming one is kept, since the following
                // save overwrites it in place.
                if (existGroupMapping.Id != newGroupMappings[existGroupMapping.EntityId].Id)
                {
                    this.selectedOrganizationScope.Delete(existGroupMapping);
                }
            }
        }

        /// <summary>
        /// Wraps this response's changed entities in the shape the indexes expect. Contractors and
        /// deals are keyed by Id, and document items are grouped by DocumentId so an index can find
        /// a document's items. Duplicate Ids among contractors or deals would make ToDictionary
        /// throw.
        /// </summary>
        private void UpdateFullTextSearchIndexes(ConvertedData data)
        {
            var changedData = new ChangedDataAdaptedToFTS
            {
                Contractors = data.Contractors.ToDictionary(x => x.Id),
                KdrLines = data.KdrLines,
                Documents = data.Documents,
                DocumentItemsForDocuments = data.DocumentItems.ToLookup(x => x.DocumentId),
                DocumentItems = data.DocumentItems,
                Deals = data.Deals.ToDictionary(x => x.Id)
            };

            // Checked before DoImport saves data.Organization, so this is false on the first sync
            // of an organization and every index is then created.
            var haveOrganization = this.database.Select<Organization>().Any(x => x.Id == data.Organization.Id);
            foreach (var ftsIndex in this.ftsIndexes)
            {
                // An index is created whenever the organization is new or the index reports that
                // it does not exist yet, even if other indexes already exist.
                if (haveOrganization && ftsIndex.HaveIndex())
                {
                    ftsIndex.UpdateIndex(changedData);
                }
                else
                {
                    ftsIndex.CreateIndex(changedData);
                }
            }
        }

        /// <summary>
        /// Applies organization entities through the selected organization scope: an item flagged
        /// Deleted is removed, any other item is saved. An empty list changes nothing.
        /// </summary>
        private void SaveList<TEntity>(IEnumerable<TEntity> list)
                    where TEntity : OrganizationEntity
        {
            foreach (var item in list)
            {
                if (item.Deleted)
                {
                    this.selectedOrganizationScope.Delete(item);
                }
                else
                {
                    this.selectedOrganizationScope.Save(item);
                }
            }
        }

        private void SaveWhatsNewItemStates(IEnumerable<WhatsNewItemState> list)
        {
            foreach (var item in list)
            {
                if (item.Deleted)
                {
                    // Deletion goes through the user scope, because these states belong to the
                    // user rather than the organization.
                    this.userScope.Delete(item);
                }
                else
                {
                    // Удаление старой записи.
                    // WhatsNewItemStateId не всегда совпадает у записей с одинаковой сутью, т.к. приходит с сервера, и меняется
                    // при редактировании на портале. Таким образом, при редактировании в приложении сущность будет сохранена как новая,
                    // и в базе будут дубликаты. Удаляем дубликаты перед сохранением.
                    foreach (var staleItem in this.userScope.Select<WhatsNewItemState>()
                        .Where(x => x.WhatsNewId == item.WhatsNewId).ToArray())
                    {
                        this.userScope.Delete(staleItem);
                    }

                    this.userScope.Save(item);
                }
            }
        }

        /// <summary>
        /// Same Deleted-flag rule as SaveList, but written to the database directly without
        /// organization or user scoping, for entities shared across organizations.
        /// </summary>
        private void SaveListNotOrganizationSpecific<TEntity>(IEnumerable<TEntity> list)
            where TEntity : Entity
        {
            foreach (var item in list)
            {
                if (item.Deleted)
                {
                    this.database.Delete(item);
                }
                else
                {
                    this.database.Save(item);
                }
            }
        }
    }
}
