/*
 * Stores and removes PaymentBillRelation records in the organization scope and pushes a save or
 * delete command with each relation's id to the server. A relation's BillId matches a Document and
 * its PaymentId matches a KdrLine. The single and batch overloads do the same work per item.
 * DeleteByDocument and DeleteByMoney find relations by one of those ids and delete them one by
 * one.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.Synchronization;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.Core.DomainModel.PaymentRepository
{
    public class PaymentBillRelationRepository
    {
        private readonly IOrganizationScope organizationScope;
        private readonly IServer server;
        public PaymentBillRelationRepository(IOrganizationScope organizationScope, IServer server)
        {
            this.organizationScope = organizationScope;
            this.server = server;
        }

        public void Save(IEnumerable<PaymentBillRelation> connectedPaymentBillRelations)
        {
            // Each relation is saved before its command is pushed. If one item throws midway, the
            // earlier items stay saved and pushed.
            foreach (var connectedPaymentBillRelation in connectedPaymentBillRelations)
            {
                organizationScope.Save(connectedPaymentBillRelation);
                server.Push(new SavePaymentBillRelationCommand(connectedPaymentBillRelation.Id));
            }
        }

        public void Save(PaymentBillRelation connectedPaymentBillRelation)
        {
            organizationScope.Save(connectedPaymentBillRelation);
            server.Push(new SavePaymentBillRelationCommand(connectedPaymentBillRelation.Id));
        }

        public void Delete(IEnumerable<PaymentBillRelation> connectedPaymentBillRelations)
        {
            // Deletion reverses the save order: the command is pushed before the local row is
            // removed.
            foreach (var connectedPaymentBillRelation in connectedPaymentBillRelations)
            {
                server.Push(new DeletePaymentBillRelationCommand(connectedPaymentBillRelation.Id));
                organizationScope.Delete(connectedPaymentBillRelation);
            }
        }
        
        public void Delete(PaymentBillRelation connectedPaymentBillRelation)
        {
            server.Push(new DeletePaymentBillRelationCommand(connectedPaymentBillRelation.Id));
            organizationScope.Delete(connectedPaymentBillRelation);
        }

        public void DeleteByDocument(Document document)
        {
            // Materialized with ToArray, so the loop runs over a fixed list while rows are
            // deleted; with no matches nothing is pushed.
            var paymentBillRelations = organizationScope.Select<PaymentBillRelation>()
                .Where(x => x.BillId == document.Id)
                .ToArray();

            foreach (var paymentBillRelation in paymentBillRelations)
            {
                server.Push(new DeletePaymentBillRelationCommand(paymentBillRelation.Id));
                organizationScope.Delete(paymentBillRelation);
            }
        }

        public void DeleteByMoney(KdrLine kdrLine)
        {
            // Same as DeleteByDocument but matches on PaymentId; KdrLineRepository.Delete calls
            // this after removing the line.
            var paymentBillRelations = organizationScope.Select<PaymentBillRelation>()
                .Where(x => x.PaymentId == kdrLine.Id)
                .ToArray();

            foreach (var paymentBillRelation in paymentBillRelations)
            {
                server.Push(new DeletePaymentBillRelationCommand(paymentBillRelation.Id));
                organizationScope.Delete(paymentBillRelation);
            }
        }
    }
}
