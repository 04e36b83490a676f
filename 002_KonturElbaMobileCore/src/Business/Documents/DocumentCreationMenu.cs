/*
 * Builds, once in the constructor, two fixed menus of document types the user can create, each
 * item calling CreateDocumentService.GoToCreateDocument with its own type. ShowIncomingMenu and
 * ShowOutcomingMenu log an analytics event and then display the matching menu through IDialogs,
 * returning the dialog's result.
 */
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentCreationMenu
	{
	    private readonly OfflineAnalytics offlineAnalitics;
        private readonly IDialogs dialogs;

        private readonly MenuItem[] createOutcomingDocsMenuItems;
		public MenuItem[] CreateOutcomingDocsMenuItems => createOutcomingDocsMenuItems;

        private readonly MenuItem[] createIncomingDocsMenuItems;
		public MenuItem[] CreateIncomingDocsMenuItems => createIncomingDocsMenuItems;

		public DocumentCreationMenu(
			CreateDocumentService createDocumentService,
            OfflineAnalytics offlineAnalitics,
            IDialogs dialogs)
		{
		    this.offlineAnalitics = offlineAnalitics;
            this.dialogs = dialogs;
			// Incoming items get short titles from GetIncomingDocumentTitle in place of the type's
			// standard title.
			createIncomingDocsMenuItems = MobileDocumentTypesCanCreate.IncomingTypes
				.Select(
					x => new MenuItem(
						GetIncomingDocumentTitle(x),
						() => createDocumentService.GoToCreateDocument(x)))
				.ToArray();
			// Bill is appended after the outgoing types from MobileDocumentTypesCanCreate, so it
			// is always the last outgoing item; each lambda captures its own x, so every item
			// creates its own type.
			createOutcomingDocsMenuItems =
			    MobileDocumentTypesCanCreate.OutcomingTypes.Concat(
			            new[]
			                {
			                    MobileDocumentType.Bill
			                }).ToArray()
					        .Select(
						        x => new MenuItem(
							        x.GetStandardTitle(),
							        () => createDocumentService.GoToCreateDocument(x)))
					        .ToArray();
		}

		/// <summary>
		/// Any type outside the four cases gets an empty title, so adding an incoming type to the
		/// creatable list also needs a case here to show a label.
		/// </summary>
		private string GetIncomingDocumentTitle(MobileDocumentType type)
		{
			switch (type)
			{
				case MobileDocumentType.IncomingAct:
					return "Акт";
				case MobileDocumentType.IncomingBill:
					return "Счёт";
				case MobileDocumentType.IncomingDeliveryNote:
					return "Накладная";
				case MobileDocumentType.IncomingSimplifiedDocument:
					return "УПД";
				default:
					return "";
			}
		}

		public Task<IActionResult> ShowOutcomingMenu()
		{
		    // The event is sent before the menu is shown, so it is counted even if the user
		    // dismisses the menu without choosing.
		    offlineAnalitics.SendEvent("CreateOutcomingDocument");
            return dialogs.NewMenu()
			              .AddButtons(CreateOutcomingDocsMenuItems)
			              .ShowAsync();
		}

        public Task<IActionResult> ShowIncomingMenu()
		{
            offlineAnalitics.SendEvent("CreateIncomingDocument");
            return dialogs.NewMenu()
			              .AddButtons(CreateIncomingDocsMenuItems)
			              .ShowAsync();
		}
    }
}
