/*
 * Offers to create a document of a given type either by hand or by recognizing chosen files. Init
 * must run first, because the title and both actions read DocumentType. The manual path hands off
 * to CreateDocumentService. The file path runs DocumentRecognitionFileAppender and either returns
 * its action result or opens DocumentRecognitionViewModel with the accepted files. Both paths
 * navigate with ScreenHistory.SkipMyself, so this screen is left out of the history.
 */
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using System;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.DocumentsRecognition
{
    [ViewModelApiRestrictions(RestrictionType.Documents)]
    public class DocumentRecognitionOfferViewModel : ElbaViewModel, IInitableModel<DocumentRecognitionOfferViewModel.InitModel>
    {
        private readonly CreateDocumentService createDocumentService;
        private readonly DocumentRecognitionFileAppender documentRecognitionFileAppender;
        /// <summary>
        /// Holds the enum's default value until Init sets it.
        /// </summary>
        private MobileDocumentType DocumentType { get; set; }
        public override string Title => DocumentType.GetNewTitle();
        public EditDocumentInputModel.DocumentCreatingMode DocumentCreatingMode { get; set; }

        public DocumentRecognitionOfferViewModel(CreateDocumentService createDocumentService, DocumentRecognitionFileAppender documentRecognitionFileAppender)
        {
            this.createDocumentService = createDocumentService;
            this.documentRecognitionFileAppender = documentRecognitionFileAppender;
        }

        public void Init(InitModel data)
        {
            DocumentType = data.DocumentType;
            DocumentCreatingMode = data.DocumentCreatingMode;
        }

        public IActionResult CreateDocumentManually()
        {
            return createDocumentService.GoToCreateDocumentFinaly(DocumentType, null, null, ScreenHistory.SkipMyself, DocumentCreatingMode);
        }

        public async Task<IActionResult> SelectFilesForDocument()
        {
            var result = await documentRecognitionFileAppender.SelectFilesForDocument();
            // A non-null result covers every alert and NoActionResult, so the recognition screen
            // opens only when the picker's callback returned null.
            if (result.ActionResult != null)
                return result.ActionResult;

            return GoToFullscreen<DocumentRecognitionViewModel, DocumentRecognitionViewModel.InitData>(new DocumentRecognitionViewModel.InitData()
            {
                DocumentType = DocumentType,
                Files = result.Files
            }, ScreenHistory.SkipMyself);
        }

        public class InitModel
        {
            public MobileDocumentType DocumentType { get; set; }

            public EditDocumentInputModel.DocumentCreatingMode DocumentCreatingMode { get; set; }

            /// <summary>
            /// Mode defaults to Normal when the caller gives only the type.
            /// </summary>
            public InitModel(MobileDocumentType documentType, EditDocumentInputModel.DocumentCreatingMode documentCreatingMode = EditDocumentInputModel.DocumentCreatingMode.Normal)
            {
                DocumentType = documentType;
                DocumentCreatingMode = documentCreatingMode;
            }
        }
    }
}
