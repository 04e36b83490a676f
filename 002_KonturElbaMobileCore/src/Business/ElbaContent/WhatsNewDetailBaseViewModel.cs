/*
 * Base model for the what's-new detail screens. Init loads the item by id and copies its title,
 * topic and try-button text. It then derives both button flags from the banner service and the
 * init data, and only after that hands the item to the subclass through InitViewModel. A try click
 * logs the topic, runs the banner service's action for it, and returns that service's closing
 * result. The other button opens the what's-new list in place of this screen.
 */
using System;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public abstract class WhatsNewDetailBaseViewModel : ElbaViewModel, IInitableModel<WhatsNewDetailBaseViewModel.InitData>
    {
        private readonly IWhatsNewRepository whatsNewRepository;
        private readonly IWhatsNewBannerService whatsNewBannerService;
        private readonly AnalyticsSender analyticsSender;

        /// <summary>
        /// Saved in Init and read by TryButtonClick, so Init must run before any click.
        /// </summary>
        private WhatsNewTopic topic;

        /// <summary>
        /// The base title stays empty, and the item's title is exposed as CustomTitle instead.
        /// </summary>
        public override string Title => string.Empty;

        protected WhatsNewDetailBaseViewModel(
            IWhatsNewRepository whatsNewRepository,
            IWhatsNewBannerService whatsNewBannerService,
            AnalyticsSender analyticsSender
            )
        {
            this.whatsNewRepository = whatsNewRepository;
            this.whatsNewBannerService = whatsNewBannerService;
            this.analyticsSender = analyticsSender;
        }

        public string CustomTitle { get; private set; }
        public bool IsTryButtonVisible { get; set; }
        public string TryButtonText { get; set; }
        public bool IsAllWhatsNewButtonVisible { get; set; }

        public void Init(InitData data)
        {
            var item = whatsNewRepository.GetById(data.Id);
            this.CustomTitle = item.Title;
            this.topic = item.Topic;
            // Falls back to the default label only when the item's own text is null.
            this.TryButtonText = item.CustomTryButtonText ?? "Попробовать";
            // The button shows only for topics that have a try action. For PinCode the action is
            // empty but not null, so the button still shows.
            this.IsTryButtonVisible = whatsNewBannerService.GetGoToTryAction(topic) != null;
            this.IsAllWhatsNewButtonVisible = data.ShowAllWhatsNewButton;
            // The subclass hook runs last, after all shared fields are set.
            this.InitViewModel(item);
        }

        public IActionResult TryButtonClick()
        {
            this.analyticsSender.Send("WhatsNew", $"Нажата кнопка попробовать: {this.topic.GetFirstDeclaredName()}");
            // ?. turns a missing action into a no-op. The closing result is returned either way,
            // so for PinCode the empty action is followed by the pin-code setup screen.
            whatsNewBannerService.GetGoToTryAction(this.topic)?.Invoke();
            return whatsNewBannerService.GetGoToTryCloseResult(topic);
        }

        public IActionResult AllWhatsNewButtonClick()
        {
            analyticsSender.Send("WhatsNew", "Переход к списку новостей онбординга из другой новости");
            return GoToFullscreen<WhatsNewListViewModel>(ScreenHistory.SkipMyself);
        }

        public abstract void InitViewModel(WhatsNewItem whatsNewItem);

        /// <summary>
        /// Carries the item id and whether to show the list button. It is built by
        /// WhatsNewDetailHelper.
        /// </summary>
        public class InitData
        {
            public Guid Id { get; private set; }
            public bool ShowAllWhatsNewButton { get; private set; }

            public InitData(Guid id, bool showAllWhatsNewButton)
            {
                this.Id = id;
                this.ShowAllWhatsNewButton = showAllWhatsNewButton;
            }
        }
    }
}
