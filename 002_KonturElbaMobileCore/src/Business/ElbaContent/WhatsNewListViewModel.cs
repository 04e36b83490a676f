/*
 * Lists news items. Init marks every item as read and then loads the items through an optional
 * caller-set Filter. When the filter hides some items, a show-all button becomes visible, and
 * pressing it reloads without the filter. Selecting an item sends an analytics event and opens its
 * detail screen.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.ModelBinding;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults; 

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class WhatsNewListViewModel : ElbaViewModel, IInitableModel
    {
        /// <summary>
        /// This is a public field, so it has to be assigned before Init runs. If it stays null,
        /// Init shows every item.
        /// </summary>
        public Func<WhatsNewItem, bool> Filter;
        private readonly IWhatsNewRepository whatsNewRepository;
        private readonly AnalyticsSender analyticsSender;
        
        public override string Title => "Обновления Эльбы";
        public WhatsNewViewData[] Items { get; private set; }
        public bool IsShowAllItemsButtonVisible { get; set; }
        
        public WhatsNewListViewModel(IWhatsNewRepository whatsNewRepository, AnalyticsSender analyticsSender)
        {
            this.whatsNewRepository = whatsNewRepository;
            this.analyticsSender = analyticsSender;
        }
        
        public IActionResult GoToDetail(WhatsNewViewData item)
        {
            analyticsSender.Send(
                "WhatsNew",
                $"Переход к новости из списка онбординга: {item.Title}");
            
            return WhatsNewDetailHelper.GoToDetail(item.Id, item.Content, false);
        }

        /// <summary>
        /// Reloading with a null filter makes the two counts match, so the show-all button hides
        /// itself. NoActionResult keeps the user on this screen.
        /// </summary>
        public IActionResult LoadAllItems()
        {
            analyticsSender.Send(
                "WhatsNew", 
                "Нажата кнопка показать всё");
            LoadItems(null);
            return NoActionResult.Instance;
        }

        /// <summary>
        /// Items are marked as read before they are loaded, and this happens whether or not a
        /// filter hides them.
        /// </summary>
        public void Init()
        {
            whatsNewRepository.MarkAllAsRead();
            LoadItems(Filter);
        }

        /// <summary>
        /// GetAll runs once, and both counts come from that one result. For example, with 10 items
        /// and a filter that keeps 3, 3 != 10, so the button shows. With no filter, 10 == 10, so it
        /// hides.
        /// </summary>
        private void LoadItems(Func<WhatsNewItem, bool> filter)
        {
            var whatsNewItems = whatsNewRepository.GetAll();

            var items = filter != null ? whatsNewItems.Where(filter) : whatsNewItems;
            IsShowAllItemsButtonVisible = items.Count() != whatsNewItems.Count();
            Items = items.Select(x => new WhatsNewViewData(x)).ToArray();
        }
    }
}
