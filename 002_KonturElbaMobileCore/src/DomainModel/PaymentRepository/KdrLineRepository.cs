/*
 * Saves and deletes KdrLine records in the organization scope and pushes matching save or delete
 * commands to the server. On delete it also removes the line's payment-bill relations.
 */
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.Core.DomainModel.PaymentRepository
{
    public class KdrLineRepository
    {
        private readonly IOrganizationScope organizationScope;
        private readonly IServer server;
        private readonly PaymentBillRelationRepository paymentBillRelationRepository;

        public KdrLineRepository(IOrganizationScope organizationScope, IServer server, PaymentBillRelationRepository paymentBillRelationRepository)
        {
            this.organizationScope = organizationScope;
            this.server = server;
            this.paymentBillRelationRepository = paymentBillRelationRepository;
        }

        public void Save(KdrLine kdrLine)
        {
            organizationScope.Save(kdrLine);
            server.Push(new SaveKdrLineCommand(kdrLine.Id));
        }

        public void Delete(KdrLine kdrLine)
        {
            // Order of pushed commands: DeleteByMoney pushes one delete per linked relation before
            // the line's own delete command is pushed.
            organizationScope.Delete(kdrLine);
            paymentBillRelationRepository.DeleteByMoney(kdrLine);
            server.Push(new DeleteKdrLineCommand(kdrLine.Id));
        }
    }
}
