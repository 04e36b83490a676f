/*
 * Drives the what's-new banners: picking today's unread item for a topic, resolving its picture,
 * mapping a topic to a "try" navigation and a closing result, and handling dismissal.
 * DismissBanner marks the item read, loads it, and logs a click or a close. On a click it returns
 * navigation to the detail screen for that content. GetGoToTryAction only builds delegates and
 * does not run them; a null result means the topic has no try navigation.
 */
using System;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Business.Contractors;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Business.PlannedPayments;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class WhatsNewBannerService : IWhatsNewBannerService
    {
        private readonly IWhatsNewPathResolver whatsNewPathResolver;
        private readonly IWhatsNewRepository whatsNewRepository;
        private readonly IScreenNavigator screenNavigator;
        private readonly PinCodeSettingsStore pinCodeSettingsStore;
        private readonly ChatScreenNavigationHelper chatScreenNavigationHelper;
        private readonly IActionResultExecutor<GoToFullscreenActionResult> goToFullscreenActionResultExecutor;
        private readonly AnalyticsSender analyticsSender;

        public WhatsNewBannerService(
            IWhatsNewPathResolver whatsNewPathResolver,
            IWhatsNewRepository whatsNewRepository,
            IScreenNavigator screenNavigator,
            PinCodeSettingsStore pinCodeSettingsStore,
            ChatScreenNavigationHelper chatScreenNavigationHelper,
            IActionResultExecutor<GoToFullscreenActionResult> goToFullscreenActionResultExecutor,
            AnalyticsSender analyticsSender
            )
        {
            this.whatsNewPathResolver = whatsNewPathResolver;
            this.whatsNewRepository = whatsNewRepository;
            this.screenNavigator = screenNavigator;
            this.pinCodeSettingsStore = pinCodeSettingsStore;
            this.chatScreenNavigationHelper = chatScreenNavigationHelper;
            this.goToFullscreenActionResultExecutor = goToFullscreenActionResultExecutor;
            this.analyticsSender = analyticsSender;
        }

        /// <summary>
        /// When the repository finds no item, all three tuple parts are null. The default Undefined
        /// topic is passed on to the repository as is.
        /// </summary>
        public (Guid? BannerId, string BannerText, string BannerImage) GetTodayBannerData(WhatsNewTopic topic = WhatsNewTopic.Undefined)
        {
            var whatsNewItem = whatsNewRepository.GetTodayUnreadWhatsNewItemOrDefault(topic);

            // The picture path is resolved only when an item exists, so a missing item never
            // reaches GetBannerImagePath.
            var bannerImagePath = whatsNewItem == null ? null : this.GetBannerImagePath(whatsNewItem);

            return (whatsNewItem?.Id, whatsNewItem?.Title, bannerImagePath);
        }

        private string GetBannerImagePath(WhatsNewItem whatsNewItem)
        {
            var imageName = whatsNewItem.BannerImage;
            // With no banner image name on the item, a default is chosen by topic. Money and
            // PlannedPayments share the payment picture. Any topic not listed, such as Documents
            // or Reports, gets the document picture.
            if (!imageName.IsFilled())
            {
                imageName = whatsNewItem.Topic switch
                {
                    WhatsNewTopic.Money => "banner_payment.png",
                    WhatsNewTopic.Contractors => "banner_contacts.png",
                    WhatsNewTopic.Chat => "banner_help.png",
                    WhatsNewTopic.PlannedPayments => "banner_payment.png",
                    WhatsNewTopic.PinCode => "banner_pincode.png",
                    WhatsNewTopic.Letters => "banner_mail.png",
                    _ => "banner_document.png",
                };
            }

            // The resolver turns the bare file name, whether from the item or the default, into a
            // full path.
            return whatsNewPathResolver.GetFullPicturePath(imageName);
        }

        /// <summary>
        /// Topics not listed here, including Undefined, return null, which the detail screen reads
        /// as "hide the try button". PinCode returns an empty action instead, so the button still
        /// shows and GetGoToTryCloseResult does the real work.
        /// </summary>
        public Action GetGoToTryAction(WhatsNewTopic topic)
        {
            return topic switch
            {
                WhatsNewTopic.Documents => () => this.GoToDocuments(DocumentTabType.Outcoming),
                WhatsNewTopic.Reports => () => screenNavigator.GoTo(typeof(TasksListViewModel), ScreenHistory.Push),
                WhatsNewTopic.Money => () => screenNavigator.GoToTab(typeof(KdrLineListViewModel)),
                WhatsNewTopic.Contractors => () => screenNavigator.GoTo(typeof(ContractorsListViewModel), ScreenHistory.Push),
                WhatsNewTopic.Letters => () => screenNavigator.GoTo(typeof(LetterListViewModel), ScreenHistory.Push),
                WhatsNewTopic.Chat => () => goToFullscreenActionResultExecutor.Execute(this.chatScreenNavigationHelper.GoToChat(ScreenHistory.Push)),
                WhatsNewTopic.PlannedPayments => () => screenNavigator.GoTo(typeof(PlannedPaymentListViewModel), ScreenHistory.Push),
                WhatsNewTopic.Requisites => () => screenNavigator.GoTo(typeof(RequisitesViewModel), ScreenHistory.Push),
                WhatsNewTopic.PinCode => () => {}, //Специальная обработка, никаких действий с кнопкой не нужно, только закрытие.
                WhatsNewTopic.DocumentsIncoming => () => this.GoToDocuments(DocumentTabType.Incoming),
                _ => null,
            };
        }

        private void GoToDocuments(DocumentTabType tabType)
        {
            // The static tab choice is set before switching tabs so the documents list opens on
            // that tab. Reversing these two lines would let the tab open before the choice is
            // made.
            DocumentsListViewModel.ForceDocumentsListTab = tabType;
            screenNavigator.GoToTab(typeof(DocumentsListViewModel));
        }

        public IActionResult GetGoToTryCloseResult(WhatsNewTopic topic)
        {
            // Only PinCode returns a real screen: the pin-code setup, replacing the current
            // screen. Its mode is ResetToSet when a pin is already on and SetAndEnable otherwise.
            // Every other topic gets no action.
            return topic == WhatsNewTopic.PinCode
                ? new GoToFullscreenActionResult(typeof(PinCodeSetViewModel),
                    ScreenHistory.SkipMyself,
                    pinCodeSettingsStore.IsTurnedOn() ? PinCodeSetPageMode.ResetToSet : PinCodeSetPageMode.SetAndEnable)
                : (IActionResult)NoActionResult.Instance;
        }

        public IActionResult DismissBanner(Guid id, bool open)
        {
            // The item is marked read on both the open and close paths, before it is loaded for
            // its title.
            whatsNewRepository.MarkAsRead(id);

            var whatsNewItem = whatsNewRepository.GetById(id);

            if (open)
            {
                analyticsSender.Send("WhatsNew", $"Клик по баннеру: {whatsNewItem.Title}");       
                var content = whatsNewItem.Content;
                // Banner clicks always open the detail screen with the "all what's new" button
                // shown.
                return WhatsNewDetailHelper.GoToDetail(id, content, true);
            }
            
            analyticsSender.Send("WhatsNew", $"Закрытие баннера: {whatsNewItem.Title}");
            return NoActionResult.Instance;
        }
    }
}
