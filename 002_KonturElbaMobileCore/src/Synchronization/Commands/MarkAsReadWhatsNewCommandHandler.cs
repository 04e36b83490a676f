/*
 * Sends the locally stored read states of the given what's-new items to the server in one call,
 * reading them through the user scope.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class MarkAsReadWhatsNewCommandHandler : ISynchronizationCommandHandler<MarkAsReadWhatsNewCommand>
    {
        private readonly IWhatsNewApi whatsNewApi;
        private readonly IUserScope userScope;

        public MarkAsReadWhatsNewCommandHandler(IWhatsNewApi whatsNewApi, IUserScope userScope)
        {
            this.whatsNewApi = whatsNewApi;
            this.userScope = userScope;
        }

        public Task Execute(MarkAsReadWhatsNewCommand command)
        {
            var whatsNewIds = command.Ids;

            // Ids with no stored state are simply missing from the result; an empty array is still
            // passed to SaveItemStates.
            var whatsNewItemStates = userScope
                .Select<WhatsNewItemState>()
                .Where(x => whatsNewIds.Contains(x.WhatsNewId))
                .ToArray();

            return whatsNewApi.SaveItemStates(whatsNewItemStates);
        }
    }
}
