/*
 * Chooses the detail screen for a what's-new item from the runtime type of its content: HTML text,
 * a picture collection or a single picture. It returns a full-screen navigation that pushes that
 * screen, with init data carrying the item id and the list-button flag.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public static class WhatsNewDetailHelper
    {
        public static IActionResult GoToDetail(Guid whatsNewItemId, IWhatsNewContent whatsNewItemContent, bool showAllWhatsNewButton)
        {
            var initData = new WhatsNewDetailBaseViewModel.InitData(whatsNewItemId, showAllWhatsNewButton);
            // Arms are tested top to bottom. Type patterns never match null, so null content, like
            // any other type, reaches the discard arm and throws ArgumentOutOfRangeException.
            return whatsNewItemContent switch
            {
                WhatsNewHtmlContent _ => ElbaViewModel.GoToFullscreen<WhatsNewDetailTextViewModel, WhatsNewDetailBaseViewModel.InitData>(initData, ScreenHistory.Push),
                WhatsNewPictureCollection _ => ElbaViewModel.GoToFullscreen<WhatsNewDetailPictureCollectionViewModel, WhatsNewDetailBaseViewModel.InitData>(initData, ScreenHistory.Push),
                WhatsNewSinglePicture _ => ElbaViewModel.GoToFullscreen<WhatsNewDetailPictureViewModel, WhatsNewDetailBaseViewModel.InitData>(initData, ScreenHistory.Push),
                _ => throw new ArgumentOutOfRangeException(nameof(whatsNewItemContent))
            };
        }
    }
}
