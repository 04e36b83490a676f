/*
 * Image pager specialised for chat image view models.
 */
using Kontur.Elba.Mobile.Core.Business;

namespace Kontur.Elba.Mobile.AndroidElba.Screens.Chat
{
    public class ChatImagesPagingActivity : AbstractImagesPagingActivity<ChatImageViewModel>
    {
    }
}
