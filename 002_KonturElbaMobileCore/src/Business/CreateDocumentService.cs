/*
 * Routes a request to create a document to the right screen or dialog. Reconciliation goes to its
 * own date navigator, and types that cannot be created without a paid plan raise
 * NotPaidDocumentCreationLimitedException. Incoming types go to the recognition offer, the Other
 * type opens a template picker filtered by the organization's legal form, and every other type
 * goes straight to the editor through GoToCreateDocumentFinaly. Analytics events are sent only on
 * the paths that reach the picker or the editor.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.DocumentsRecognition;
using Kontur.Elba.Mobile.Core.Business.Reconciliation;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business
{
    public class CreateDocumentService
    {
        public CreateDocumentService(
            IDocumentService documentService, 
            OfflineAnalytics offlineAnalitics, 
            OrganizationRepository organizationRepository, 
            DocumentTemplateIndex documentTemplateIndex, 
            IDialogs dialogs, 
            ReconciliationDateNavigator reconciliationDateNavigator,
            ExceptionsHandler exceptionsHandler,
            ICurrentPlatformDetector currentPlatformDetector)
        {
            this.documentService = documentService;
            this.offlineAnalitics = offlineAnalitics;
            this.organizationRepository = organizationRepository;
            this.documentTemplateIndex = documentTemplateIndex;
            this.dialogs = dialogs;
            this.reconciliationDateNavigator = reconciliationDateNavigator;
            this.exceptionsHandler = exceptionsHandler;
            currentPlatform = currentPlatformDetector.GetPlatform();
        }

        public async Task<IActionResult> GoToCreateDocument(MobileDocumentType documentType, Action onErrorCallback = null, Guid? contractorId = null, DocumentTemplate template = null,
            ScreenHistory screenHistory = ScreenHistory.Push, EditDocumentInputModel.DocumentCreatingMode documentCreatingMode = EditDocumentInputModel.DocumentCreatingMode.Normal)
        {
            // Reconciliation is checked before the paid-plan limit, so it is never blocked by that
            // limit.
            if (documentType == MobileDocumentType.Reconciliation)
                return reconciliationDateNavigator.CreateFromDocumentsList();

            if (!documentService.CanCreateDocumentWithoutPaid(documentType))
            {
                // The callback runs before the failure is reported. On iOS the exception is passed
                // to the handler and nothing is navigated; on other platforms it propagates to the
                // caller.
                onErrorCallback?.Invoke();
                if (currentPlatform == MobilePlatform.Ios)
                {
                    exceptionsHandler.Handle(new NotPaidDocumentCreationLimitedException(documentType));
                    return new NoActionResult();
                }
                throw new NotPaidDocumentCreationLimitedException(documentType);
            }

            // Incoming types leave before the analytics calls, so they send no CreateDocument
            // events.
            if (MobileDocumentTypesCanCreate.IncomingTypes.Contains(documentType))
            {
                return new GoToFullscreenActionResult(typeof(DocumentRecognitionOfferViewModel),
                    screenHistory,
                    new DocumentRecognitionOfferViewModel.InitModel(documentType, documentCreatingMode));
            }

            offlineAnalitics.SendEvent("CreateDocument");
            // The event name is suffixed with the first declared enum name of the type.
            offlineAnalitics.SendEvent($"CreateDocument_{documentType.GetFirstDeclaredName()}");

            if (documentType == MobileDocumentType.Other)
                return await GoToCreateOtherDocument(contractorId, onErrorCallback);

            // This call passes ScreenHistory.Push rather than the screenHistory argument; only the
            // creating mode is forwarded.
            return GoToCreateDocumentFinaly(documentType, template, contractorId, ScreenHistory.Push, documentCreatingMode);
        }

        /// <summary>
        /// Public so that a manual-creation path can open the editor directly. It records the
        /// manual-creation events and then opens EditDocumentViewModel with a new-document input
        /// model.
        /// </summary>
        public IActionResult GoToCreateDocumentFinaly(MobileDocumentType documentType, DocumentTemplate template = null,
            Guid? contractorId = null, ScreenHistory screenHistory = ScreenHistory.Push, EditDocumentInputModel.DocumentCreatingMode documentCreatingMode = EditDocumentInputModel.DocumentCreatingMode.Normal)
        {
            offlineAnalitics.SendEvent("CreateDocumentManually");
            offlineAnalitics.SendEvent($"CreateDocumentManually_{documentType.GetFirstDeclaredName()}");

            return new GoToFullscreenActionResult(typeof(EditDocumentViewModel),
                screenHistory,
                EditDocumentInputModel.NewDocument(documentType, template, contractorId, documentCreatingMode));
        }

        /// <summary>
        /// Templates are kept when they are not hidden, are of type Other and either have no legal
        /// form or match the organization's. The enums are compared through int casts because the
        /// template uses its own type enum. The results are sorted by TemplateType and then by
        /// Name, case-insensitive in the current culture.
        /// </summary>
        private async Task<IActionResult> GoToCreateOtherDocument(Guid? contractorId, Action onErrorCallback = null)
        {
            var organizationLegalForm = organizationRepository.Get().LegalForm;
            var templates = documentTemplateIndex.Select()
                .Where(x => !x.Hidden && (int)x.DocumentType == (int)MobileDocumentType.Other && (x.LegalForm == null || (int?)x.LegalForm == (int?)organizationLegalForm))
                .ToArray()
                .OrderBy(x => x.TemplateType)
                .ThenBy(x => x.Name, StringComparer.CurrentCultureIgnoreCase)
                .ToArray();
            // The callback is invoked before the dialog opens, and this service is passed to the
            // dialog along with the contractor id.
            onErrorCallback?.Invoke();
            return await dialogs.CreateOtherDocument(templates, this, contractorId: contractorId);
        }
        
        private readonly IDocumentService documentService;
        private readonly OfflineAnalytics offlineAnalitics;
        private readonly OrganizationRepository organizationRepository;
        private readonly DocumentTemplateIndex documentTemplateIndex;
        private readonly IDialogs dialogs;
        private readonly ReconciliationDateNavigator reconciliationDateNavigator;
        private readonly ExceptionsHandler exceptionsHandler;
        private readonly MobilePlatform currentPlatform;
    }
}
