/*
 * Read-only snapshot of a news item's id, title and content, built from a WhatsNewItem for the
 * list screen to bind and then pass on to the detail screen.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;

namespace Kontur.Elba.Mobile.Core.Business.ElbaContent
{
    public class WhatsNewViewData
    {
        public Guid Id { get; private set; }
        public string Title { get; private set; }
        public IWhatsNewContent Content { get; private set; }

        public WhatsNewViewData(WhatsNewItem whatsNewItem)
        {
            Id = whatsNewItem.Id;
            Title = whatsNewItem.Title;
            Content = whatsNewItem.Content;
        }
    }
}
