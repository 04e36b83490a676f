/*
 * Wraps the server's planned-payment endpoints as typed async calls. Each call builds exactly one
 * request through the injected endpoint and returns its deserialized reply. Inputs go either as a
 * JSON request object or as query strings. The class keeps no state beyond the endpoint, so calls
 * can be made in any order. The methods cover remote signing (sign URL, pay status, storing the
 * signature), preparing bank payment orders (checking order numbers, building a payment file,
 * starting a bank payment), marking payments paid or unpaid, saving and deleting.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using MobilePlannedPayment =
    Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments.MobilePlannedPayment;

#endregion

namespace Kontur.Elba.Mobile.Core.Api {
    /// <summary>
    /// Every member goes through elba, and the reply type given to ExecuteAsync decides how each
    /// response body is read back.
    /// </summary>
    public class PlannedPaymentApi : IPlannedPaymentApi {
        private readonly IElbaEndpoint elba;

        public PlannedPaymentApi(IElbaEndpoint elba) {
            this.elba = elba;
        }

        /// <summary>
        /// Получить ссылку для подписи планируемых платежей
        /// </summary>
        /// <param name="bankAccountId">Идентификатор рассчетного счета</param>
        /// <param name="ids">Идентификаторы подписываемых платежей</param>
        /// <param name="cancellationToken">Кт</param>
        public async Task<string> GetUrlForSign(Guid bankAccountId, string[] ids, CancellationToken? cancellationToken = default) {
            // Unlike the other methods, this one posts to the MobileSelfInsurance controller. The
            // optional token is handed straight to ExecuteAsync, and the reply is read as a plain
            // string.
            return await elba.PostTo("MobileSelfInsurance/GetUrlForSign")
                             .WithJsonBody(new MobileGetUrlForSignRequest
                                  {
                                      BankAccountId = bankAccountId,
                                      Ids = ids
                                  })
                             .ExecuteAsync<string>(cancellationToken);
        }

        /// <summary>
        /// Получить информацию об статусе подписи планируемых платежей на подпись
        /// </summary>
        /// <param name="ordersCount">Количество подписываемых платежей</param>
        /// <param name="payTaskTicket">Тикет(уникальная строка) для связи с подписью в банк-клиенте</param>
        /// <param name="cancellationToken">Кт</param>
        public async Task<MobileBankPayResult> GetBankPayStatus(
            int ordersCount,
            string payTaskTicket,
            CancellationToken? cancellationToken = default) {
            // Both values travel as query parameters rather than a body, and ordersCount is
            // formatted with int.ToString. Only this method and GetUrlForSign accept a
            // cancellation token.
            return await elba.Get("MobilePlannedPayment/GetBankPayStatus")
                             .WithQuery("ordersCount", ordersCount.ToString())
                             .WithQuery("payTaskTicket", payTaskTicket)
                             .ExecuteAsync<MobileBankPayResult>(cancellationToken)
                             .ConfigureAwait(false);
        }

        /// <summary>
        /// Установить у платежей подпись(перевести в статус ожидает оплаты)
        /// </summary>
        /// <param name="bankAccountId">Идентификатор рассчетного счета</param>
        /// <param name="resultUrl">Идентификатор подписанного файла, полученный при подписи</param>
        /// <param name="payments">Информация о подписываемых платежах</param>
        public async Task<int> HandlePaymentsSignature(
            Guid bankAccountId,
            string resultUrl,
            MobileBankPayResultProcessedPayment[] payments) {
            // The request is built first and executed separately. The account, resultUrl and the
            // processed payments go together in one JSON body, and the reply is read as an int.
            var request = elba.PostTo("MobilePlannedPayment/HandlePaymentsSignature").WithJsonBody(new MobileHandlePaymentsSignatureRequest
             {
                 BankAccountId = bankAccountId,
                 ResultUrl = resultUrl,
                 Payments = payments
             });

            return await request.ExecuteAsync<int>();
             
        }

        /// <summary>
        /// Проверить доступность нужных номеров платежных поручений
        /// </summary>
        /// <param name="plannedPaymentsIds">Идентификаторы подготовленных платежей</param>
        /// <param name="bankAccountId">Идентификатор рассчетного счета</param>
        /// <param name="firstNumber">Номер платежного поручения</param>
        /// <param name="count">Количество номеров подряд</param>
        /// <returns>Номера из запрошенной последовательности, которые заняты</returns>
        public async Task<int[]> IsPaymentOrderAvailable(
            Guid[] plannedPaymentsIds,
            Guid bankAccountId,
            int firstNumber,
            int count) {
            // The range is sent as a start and a length rather than two bounds. For example,
            // firstNumber 100 with count 3 asks about 100, 101 and 102.
            var request = elba.PostTo("MobilePlannedPayment/IsPaymentOrderAvailable").WithJsonBody(new IsPlannedPaymentOrderAvailableRequest
             {
                 PlannedPaymentsIds = plannedPaymentsIds,
                 BankAccountId = bankAccountId,
                 Count = count,
                 FirstNumber = firstNumber
             });
            return await request.ExecuteAsync<int[]>().ConfigureAwait(false);
        }

        /// <summary>
        /// Сформировать файл с подготовленными платежами
        /// </summary>
        public async Task<Stream> Download(
            Guid[] paymentsIds,
            int firstNumber,
            int lastNumber,
            Guid bankAccountId,
            MobileDownloadBankPayRequestFileType type) {
            // Download describes the range by both ends, FirstNumber and LastNumber, and also
            // carries the file Type to build.
            var request = elba.PostTo("MobilePlannedPayment/Download")
                              .WithJsonBody(new MobileDownloadBankPayRequest
                               {
                                   FirstNumber = firstNumber,
                                   LastNumber = lastNumber,
                                   BankAccountId = bankAccountId,
                                   Type = type,
                                   PaymentsIds = paymentsIds
                               });
            // The body is not deserialized into a model; GetStreamAsync hands the file content
            // back as a Stream.
            return await request.GetStreamAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Подписать подготовленные платежи для оплаты
        /// </summary>
        public async Task<string> StartBankPay(Guid[] paymentsIds, int firstNumber, Guid bankAccountId) {
            // Only the first order number is sent here, with no count or last number, and the
            // string the server replies with is passed through unchanged.
            var request = elba.PostTo("MobilePlannedPayment/StartBankPay")
                              .WithJsonBody(new MobileStartBankPayRequest
                               {
                                   FirstNumber = firstNumber,
                                   BankAccountId = bankAccountId,
                                   PaymentsIds = paymentsIds
                               });

            return await request.ExecuteAsync<string>().ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the planned payment ids and reads back a dictionary that maps a Guid key to bank
        /// task info.
        /// </summary>
        public async Task<Dictionary<Guid, MobileSelfInsuranceBankTaskInfo>> GetBanksInformation(Guid[] plannedPaymentsIds)
        {
            var request = elba.PostTo("MobilePlannedPayment/GetBanksInformation")
                              .WithJsonBody(new GetBanksInformationForPlannedPaymentRequest()
                               {
                                   PlannedPaymentsIds = plannedPaymentsIds,
                               });

            return await request.ExecuteAsync<Dictionary<Guid, MobileSelfInsuranceBankTaskInfo>>().ConfigureAwait(false);
        }

        /// <summary>
        /// Пометить платеж оплаченным вне системы
        /// </summary>
        public async Task MakePlannedPaymentPaid(MakePlannedPaymentPaidRequest request) {
            // The ready-made request object is sent untouched as the JSON body, and only
            // completion is reported back.
            await elba.PostTo("MobilePlannedPayment/MakePlannedPaymentPaid")
                      .WithJsonBody(request)
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        /// <summary>
        /// Снять пометку оплаченности с платежа
        /// </summary>
        public async Task MakePlannedPaymentUnpaid(MakePlannedPaymentUnpaidRequest request)
        {
            // Mirrors MakePlannedPaymentPaid: same controller, same call pattern, but with the
            // unpaid request.
            await elba.PostTo("MobilePlannedPayment/MakePlannedPaymentUnpaid")
                      .WithJsonBody(request)
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        /// <summary>
        /// Сохранить платеж для дальнейшего получения инструкции для подписи дистанционным способом
        /// </summary>
        /// <param name="plannedPayment">Платеж</param>
        public Task PublishPlannedPayment(PlannedPayment plannedPayment) {
            // Not async: the task from ExecuteAsync is returned directly. The organization id is
            // taken from the payment itself, and the body is the payment's ToMobile form, not the
            // domain object.
            return elba.PostTo("MobilePlannedPayment/Save")
                .WithOrganizationId(plannedPayment.OrganizationId)
                .WithJsonBody(plannedPayment.ToMobile())
                .ExecuteAsync();
        }

        /// <summary>
        /// Posts the delete request as given; any response content is ignored.
        /// </summary>
        public async Task Delete(DeletePlannedPaymentRequest request) {
            	await elba.PostTo("MobilePlannedPayment/Delete")
                        .WithJsonBody(request)
                        .ExecuteAsync()
                        .ConfigureAwait(false);
        }
    }
}
