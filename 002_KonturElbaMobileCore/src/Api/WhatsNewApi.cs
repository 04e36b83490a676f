/*
 * Saves the states of what's-new items on the server.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.ElbaContent;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api {
    public class WhatsNewApi : IWhatsNewApi {
        private readonly IElbaEndpoint endpoint;

        public WhatsNewApi(IElbaEndpoint endpoint) {
            this.endpoint = endpoint;
        }

        public Task SaveItemStates(WhatsNewItemState[] whatsNewItemStates) {
            // Each state is converted with ToMobile through a lazy Select, so the conversion runs
            // when the body is enumerated, not at this line.
            return endpoint.PostTo("MobileWhatsNew/SaveItemStates")
                           .WithJsonBody(whatsNewItemStates.Select(x => x.ToMobile()))
                           .ExecuteAsync();
        }
    }
}
