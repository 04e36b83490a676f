/*
 * Deletes a payment-bill relation on the server by the command's id and organization id. The API's
 * task is returned, so a failure stops the queue run and keeps the task.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.PaymentBillRelation;
    using System.Threading.Tasks;

    public class DeletePaymentBillRelationCommandHandler : ISynchronizationCommandHandler<DeletePaymentBillRelationCommand>
    {
        private readonly IPaymentBillRelationApi paymentBillRelationApi;

        public DeletePaymentBillRelationCommandHandler(IPaymentBillRelationApi paymentBillRelationApi)
        {
            this.paymentBillRelationApi = paymentBillRelationApi;
        }

        public Task Execute(DeletePaymentBillRelationCommand command)
        {
            return this.paymentBillRelationApi.DeletePaymentBillRelation(command.Id, command.OrganizationId);
        }
    }
}
