/*
 * Creates dialog builders and holds two menu helpers built on them. Dialogs keeps the platform
 * dialog services and hands them to a new builder on each call, so builders never share state. The
 * AlertBuilder also receives this factory, so it can turn itself into a menu on iOS. The
 * extensions chain those builders: a fixed no-network alert, and a menu of document templates
 * whose items either create a document or open one based on an existing document.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.UI.Dialogs
{
    public class Dialogs : IDialogs
    {
        private readonly IAlert alert;
        private readonly IMenu menu;
        private readonly IWaitWindow waitWindow;
        private readonly IDatePicker datePicker;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly IImagesMultiselect imagesMultiselect;

        public Dialogs(
            IAlert alert,
            IMenu menu,
            IWaitWindow waitWindow,
            IDatePicker datePicker,
            ICurrentPlatformDetector currentPlatformDetector,
            IImagesMultiselect imagesMultiselect)
        {
            this.alert = alert;
            this.menu = menu;
            this.waitWindow = waitWindow;
            this.datePicker = datePicker;
            this.currentPlatformDetector = currentPlatformDetector;
            this.imagesMultiselect = imagesMultiselect;
        }

        /// <summary>
        /// Passing this lets the alert create a MenuBuilder through NewMenu when it is shown as an
        /// iOS menu.
        /// </summary>
        public AlertBuilder NewAlert()
            => new AlertBuilder(alert, this, currentPlatformDetector);
        
        public MenuBuilder NewMenu()
            => new MenuBuilder(menu, currentPlatformDetector);

        public WaitWindowBuilder NewWaitWindow()
            => new WaitWindowBuilder(waitWindow);

        public DatePickerBuilder NewDatePicker()
            => new DatePickerBuilder(datePicker);
        
        public ImagesMultiselectBuilder NewImagesMultiselect()
            => new ImagesMultiselectBuilder(imagesMultiselect);
    }

    public static class DialogsExtensions
    {
        public static void ShowNoNetworkAlert(this IDialogs dialogs)
        {
            // The singleton is notified before the alert is built and shown.
            NetworkStateAvailability.Instance.AllertAppeared();
            dialogs.NewAlert()
                .SetData(AlertData.NoNetwork)
                .Show();
        }
        /// <summary>
        /// Builds one menu item per template, always for OtherDocuments. Without documentId each
        /// item creates a new document for contractorId. With documentId each item opens a document
        /// based on that one, and contractorId is ignored. An empty template array yields a menu
        /// with no items.
        /// </summary>
        public static Task<IActionResult> CreateOtherDocument(this IDialogs dialogs, DocumentTemplate[] templates, Guid baseDocumentId)
        {
            // Each item opens a document based on this one; none is created, so no service is used.
            return dialogs.CreateOtherDocument(templates, null, baseDocumentId);
        }

        public static Task<IActionResult> CreateOtherDocument(this IDialogs dialogs, DocumentTemplate[] templates, CreateDocumentService createDocumentService, Guid? documentId = null, Guid? contractorId = null)
        {
            // Both branches call ToList, so the items are built now, with each lambda holding its
            // own template. A null templates array makes Select throw ArgumentNullException. With
            // documentId null, each item calls GoToCreateDocumentFinaly for OtherDocuments with
            // contractorId, pushing the screen in Normal creating mode. Otherwise each item opens
            // EditDocumentViewModel full screen on BaseOnDocument input, and createDocumentService
            // is never called.
            var menuItems = documentId == null
                ? templates.Select(template => 
                    new MenuItem(template.Name,
                        () => createDocumentService.GoToCreateDocumentFinaly(MobileDocumentType.OtherDocuments, template, contractorId,
                            ScreenHistory.Push, EditDocumentInputModel.DocumentCreatingMode.Normal)))
                    .ToList()
                : templates.Select(template => 
                    new MenuItem(template.Name, () => ElbaViewModel.GoToFullscreen<EditDocumentViewModel, EditDocumentInputModel>(
                        EditDocumentInputModel.BaseOnDocument(documentId.Value, MobileDocumentType.OtherDocuments, template),
                        ScreenHistory.Push
                    )))
                    .ToList();

            // The title follows the same documentId test as the items. The menu can be dismissed
            // without a choice only on iOS.
            return dialogs.NewMenu()
                .SetTitle(documentId == null ? "Шаблон" : "Создать документ на основе этого")
                .AddButtons(menuItems)
                .SetCancelableWhenOsIs(MobilePlatform.Ios)
                .ShowAsync();
        }
    }
}
