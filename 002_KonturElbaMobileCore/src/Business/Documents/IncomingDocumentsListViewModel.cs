/*
 * Shows the list of incoming documents. It reuses all list behaviour of DocumentsListViewModel and
 * changes only which filters it reads. The constructor forwards every dependency to the base class
 * unchanged, and GetFilter asks the base class's filter repository for the filters of Incoming
 * mode.
 */
using System;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.ElbaContent;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.OrganizationSelection;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    /// <summary>
    /// Differs from OutcomingDocumentsListViewModel only in the mode passed to the filter
    /// repository.
    /// </summary>
    public class IncomingDocumentsListViewModel : DocumentsListViewModel
    {
        /// <summary>
        /// Every parameter goes to the base constructor in the same order. Adding, removing or
        /// reordering a base dependency means changing this list, the base call below and the
        /// matching list in OutcomingDocumentsListViewModel alike.
        /// </summary>
        public IncomingDocumentsListViewModel(IServer server, 
                                              Func<IListSourceProvider<DocumentViewData>> sourceProviderFactory,
                                              IDialogs dialogs,
                                              IInstallationHistory installationHistory,
                                              DocumentUpdatedMarker documentUpdatedMarker,
                                              IDocumentsQueries documentsQueries,
                                              IDocumentService documentService,
                                              ICurrentPlatformDetector currentPlatformDetector, 
                                              DocumentsListViewFilterTextGenerator documentsFilterTextGenerator,
                                              DocumentDuplicateScreenService documentDuplicateScreenService,
                                              OfflineAnalytics offlineAnalitics,
                                              OrganizationSelectionService organizationSelectionService,
                                              OrganizationRepository organizationRepository,
                                              DocumentCreationMenu documentCreationMenu,
                                              CreateDocumentService createDocumentService,
                                              AnalyticsWrapper analytics,
                                              IDocumentRecognitionManager documentRecognitionManager,
                                              ExceptionsHandler exceptionsHandler,
                                              DocumentPreviewCacheManager documentPreviewCacheManager,
                                              OrganizationScope organizationScope,
                                              FilterRepository filterRepository, 
                                              ReconciliationDateNavigator reconciliationDateNavigator, 
                                              IWhatsNewBannerService whatsNewBannerService)
            : base(server, 
                   sourceProviderFactory, 
                   dialogs, 
                   installationHistory, 
                   documentUpdatedMarker, 
                   documentsQueries, 
                   documentService, 
                   currentPlatformDetector, 
                   documentsFilterTextGenerator, 
                   documentDuplicateScreenService, 
                   offlineAnalitics, 
                   organizationSelectionService, 
                   organizationRepository, 
                   documentCreationMenu,
                   createDocumentService,
                   analytics, 
                   documentRecognitionManager, 
                   exceptionsHandler, 
                   documentPreviewCacheManager, 
                   organizationScope,
                   filterRepository, 
                   reconciliationDateNavigator,
                   whatsNewBannerService)
        {
        }
        /// <summary>
        /// Overrides the base class's filter source; asking for Incoming mode keeps this list's
        /// filters apart from those read in Outcoming mode.
        /// </summary>
        protected override DocumentListFilterData GetFilter()
        {
            return filterRepository.GetDocumentsFilters(DocumentsQuerieMode.Incoming);
        }
    }
}
