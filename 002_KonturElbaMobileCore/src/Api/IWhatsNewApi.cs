/*
 * Saves the states of "what's new" items to the server in one batch.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;

namespace Kontur.Elba.Mobile.Core.Api
{
    public interface IWhatsNewApi
    {
		Task SaveItemStates(WhatsNewItemState[] whatsNewItemStates);
    }
}
