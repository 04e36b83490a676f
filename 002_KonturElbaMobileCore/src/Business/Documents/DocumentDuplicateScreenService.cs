/*
 * Builds the menu for creating a new document from an existing one and turns each menu choice into
 * an action result. CreateDocumentBaseOn picks the button set from the source document's type. It
 * puts a duplicate item first, then one item per target type. Each item comes from
 * GetDuplicateMenuItem or GetDocumentBaseOnMenuItem as a closure that runs only when the user taps
 * it, checks the free-document limit first, and then returns an alert, throws a limit exception,
 * or returns a result that opens the full-screen editor or the template picker. An Upd target from
 * a non-Upd source is the one path that calls the documents API, behind a wait window.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Modals.Combobox;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Api.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentDuplicateScreenService
    {
        private readonly IInstallationHistory installationHistory;
        private readonly IDocumentService documentService;
        private readonly IDialogs dialogs;
        private readonly OrganizationScope organizationScope;
        private readonly OrganizationRepository organizationRepository;
        private readonly DocumentTemplateIndex documentTemplateIndex;
        private readonly IGoToComboboxHelper comboboxHelper;
        private readonly IDocumentsApi documentsApi;
        private readonly WaitWindowHelper waitWindow;
        private readonly MobilePlatform currentPlatform;

        public DocumentDuplicateScreenService(
            IInstallationHistory installationHistory,
            IDocumentService documentService,
            IDialogs dialogs,
            OrganizationScope organizationScope,
            OrganizationRepository organizationRepository,
            DocumentTemplateIndex documentTemplateIndex,
            IGoToComboboxHelper comboboxHelper,
            ICurrentPlatformDetector currentPlatformDetector,
            IDocumentsApi documentsApi,
            WaitWindowHelper waitWindow)
        {
            this.installationHistory = installationHistory;
            this.documentService = documentService;
            this.dialogs = dialogs;
            this.organizationScope = organizationScope;
            this.organizationRepository = organizationRepository;
            this.documentTemplateIndex = documentTemplateIndex;
            this.comboboxHelper = comboboxHelper;
            this.documentsApi = documentsApi;
            this.waitWindow = waitWindow;
            // The platform is detected once, at construction, and kept for the lifetime of the
            // service.
            currentPlatform = currentPlatformDetector.GetPlatform();
        }

        /// <summary>
        /// Returns whatever the closure of the tapped item returns. For a type with no case below,
        /// it returns an alert and shows no menu. The dialog is built before the switch so its
        /// title and cancel setting are shared by every branch.
        /// </summary>
        public async Task<IActionResult> CreateDocumentBaseOn(Document document)
        {
            var dialog = dialogs.NewMenu()
                .SetCancelableWhenOsIs(MobilePlatform.Ios)
                .SetTitle("Создать документ на основе этого");
            // Buttons appear in the order given: the duplicate item for the source's own type
            // always comes first, then the targets; a Bill source, for example, gets six buttons:
            // duplicate, DeliveryNote, Invoice, Upd, Act, OtherDocuments.
            switch (document.Type)
            {
                case MobileDocumentType.Bill:
                    return await dialog.AddButtons(
                        GetDuplicateMenuItem(document),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.DeliveryNote),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Invoice),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Upd),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Act),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.OtherDocuments)).ShowAsync();
                case MobileDocumentType.DeliveryNote:
                    return await dialog.AddButtons(
                        GetDuplicateMenuItem(document),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Bill),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Invoice),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Upd),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Act),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.OtherDocuments)).ShowAsync();
                // For an Invoice source, Upd is listed first among the targets, ahead of Bill.
                case MobileDocumentType.Invoice:
                    return await dialog.AddButtons(
                        GetDuplicateMenuItem(document),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Upd),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Bill),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.DeliveryNote),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Act),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.OtherDocuments)).ShowAsync();
                case MobileDocumentType.Act:
                    return await dialog.AddButtons(
                        GetDuplicateMenuItem(document),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Bill),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.DeliveryNote),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Invoice),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Upd),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.OtherDocuments)).ShowAsync();
                // From an Upd, only a bill, an act and other documents are offered, not another Upd.
                case MobileDocumentType.Upd:
                    return await dialog.AddButtons(
                        GetDuplicateMenuItem(document),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Bill),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Act),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.OtherDocuments)).ShowAsync();
                // From a contract, only a duplicate or a bill is offered.
                case MobileDocumentType.Contract:
                    return await dialog.AddButtons(
                        GetDuplicateMenuItem(document),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Bill)).ShowAsync();
                // An OtherDocuments source offers every other listed type; OtherDocuments itself
                // appears only as the duplicate item.
                case MobileDocumentType.OtherDocuments:
                    return await dialog.AddButtons(
                        GetDuplicateMenuItem(document),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Bill),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.DeliveryNote),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Invoice),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Upd),
                        GetDocumentBaseOnMenuItem(document.Id, MobileDocumentType.Act)).ShowAsync();
                default:
                    return new AlertActionResult("Тип документа не поддерживает создание документа на основе");
            }
        }

        /// <summary>
        /// Creates the item that copies the document in its own type, titled with that type's
        /// standard title. The checks inside the closure run at tap time, not when the menu is
        /// built, so they see the limits and local data as they are at that moment.
        /// </summary>
        private MenuItem GetDuplicateMenuItem(Document document)
        {
            return new MenuItem(document.Type.GetStandardTitle(), () =>
            {
                // The free-limit check comes before the lookup, so an exceeded limit throws even
                // when the document no longer exists locally.
                if (installationHistory.FreeDocumentLimitReachedBeforeLogin)
                    throw new FreeDocumentsCountLimitReachedException(document.Type);

                // The reloaded document serves only as an existence check; the type and id used
                // afterwards come from the passed document.
                var original = organizationScope.GetByIdOrDefault<Document>(document.Id);
                if (original == null)
                    return new AlertActionResult("Документ был удалён на сервере");

                // Duplicating is allowed only for types in
                // MobileDocumentTypesCanCreate.OutcomingTypes; other types get an alert result
                // rather than an exception, unlike the two limit checks.
                if (!MobileDocumentTypesCanCreate.OutcomingTypes.Contains(document.Type))
                    return new AlertActionResult("Возможность станет доступна в одной из следующих версий");

                if (!documentService.CanCreateDocumentWithoutPaid(document.Type))
                    throw new NotPaidDocumentCreationLimitedException(document.Type);

                // Only the source id reaches the editor through this input model.
                var inputModel = EditDocumentInputModel.DuplicateDocument(document.Id, null);

                return new GoToFullscreenActionResult(typeof(EditDocumentViewModel), ScreenHistory.SkipMyself, inputModel);
            });
        }

        /// <summary>
        /// Creates the item for a target type. No caller in this class passes a template, so every
        /// input model built here gets a null template. Unlike the duplicate item, this item looks
        /// up the source document only after both limit checks, and only on the non-OtherDocuments
        /// path.
        /// </summary>
        private MenuItem GetDocumentBaseOnMenuItem(Guid documentId, MobileDocumentType type,
            DocumentTemplate template = null)
        {
            return new MenuItem(type.GetStandardTitle(), async () =>
            {
                // Both limit checks use the target type, not the source type, so the exceptions
                // name the kind of document about to be created.
                if (installationHistory.FreeDocumentLimitReachedBeforeLogin)
                    throw new FreeDocumentsCountLimitReachedException(type);

                if (!documentService.CanCreateDocumentWithoutPaid(type))
                    throw new NotPaidDocumentCreationLimitedException(type);

                // Other documents open a template picker instead of the editor, and the source
                // document is not reloaded on this path.
                if (type == MobileDocumentType.OtherDocuments)
                {
                    // Keeps only visible OtherDocuments templates that are generic (null
                    // LegalForm) or match the organization's legal form, sorted by TemplateType
                    // and then Name. For example, with legal form X, a template with null
                    // LegalForm is kept and one with LegalForm Y is dropped.
                    var organizationLegalForm = organizationRepository.Get().LegalForm;
                    var baseOnDocument = await dialogs.CreateOtherDocument(documentTemplateIndex
                        .Select()
                        .Where(x => !x.Hidden && x.DocumentType == MobileDocumentType.OtherDocuments &&
                                    (x.LegalForm == null || x.LegalForm == organizationLegalForm))
                        .OrderBy(x => x.TemplateType)
                        .ThenBy(x => x.Name)
                        .ToArray(), baseDocumentId: documentId);
                    // The picker's result is passed through unchanged as this item's result.
                    return baseOnDocument;
                }

                var document = organizationScope.GetByIdOrDefault<Document>(documentId);
                if (document == null)
                    return new AlertActionResult("Документ не найден");

                // Only a change of type into Upd goes to the server. An Upd-to-Upd request would
                // take the local branch, but the Upd case never offers an Upd target.
                if (document.Type != MobileDocumentType.Upd &&
                    type == MobileDocumentType.Upd)
                    return await waitWindow.Load(async () =>
                    {
                        try
                        {
                            // Items are fetched for the source id and converted to local items,
                            // which go to the editor with the input model. Exceptions other than
                            // NetworkUnavailableException are not caught here.
                            var mobileDocumentItems = await documentsApi.PatchItemsForSimpleDocument(documentId);

                            var items = mobileDocumentItems.Select(Converter.ToLocal).ToArray();

                            var inputModel = EditDocumentInputModel.BaseOnDocument(documentId, type, template,
                                items);
                            return new GoToFullscreenActionResult(typeof(EditDocumentViewModel), ScreenHistory.SkipMyself, inputModel);
                        }
                        catch (NetworkUnavailableException)
                        {
                            // Without a network, the Upd cannot be built from another document, so
                            // an alert is returned and the editor is not opened.
                            return new AlertActionResult("Невозможно создать УПД на основе другого документа без интернета");
                        }
                    });
                else
                {
                    // Every other target passes null items, so only the source id, target type and
                    // template reach the editor.
                    var inputModel = EditDocumentInputModel.BaseOnDocument(documentId, type, template, null);
                    return new GoToFullscreenActionResult(typeof(EditDocumentViewModel), ScreenHistory.SkipMyself, inputModel);
                }
            });
        }
    }
}
