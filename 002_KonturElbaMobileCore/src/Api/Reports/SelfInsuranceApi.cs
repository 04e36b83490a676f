/*
 * Reads a self-insurance task's info and saves its contributions, overpayments and manual sums
 * through the MobileSelfInsurance endpoints. It also checks and produces payment orders as
 * downloadable files or a bank payment, and completes the task with or without promises. Every
 * call except HandlePaymentsSignature identifies the task through WithMobileTaskIdentity; that one
 * instead sends a bank account, a result URL and the processed payments in a JSON body. Write
 * calls complete without data, reads deserialize a typed result, and the two downloads return the
 * raw response stream.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    public class SelfInsuranceApi : ISelfInsuranceApi
    {
        private readonly IElbaEndpoint elba;

        public SelfInsuranceApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<MobileSelfInsuranceTaskInfo> GetTaskInfo(MobileTaskIdentity taskIdentity)
        {
            return await elba.Get("MobileSelfInsurance/GetTaskInfo")
                             .WithMobileTaskIdentity(taskIdentity)
                             .ExecuteAsync<MobileSelfInsuranceTaskInfo>()
                             .ConfigureAwait(false);
        }

        public async Task SaveSelfContributionPayment(MobileTaskIdentity taskIdentity, PromisedContributionSaveData[] data)
        {
            await elba.PostTo("MobileSelfInsurance/SaveSelfContributionPayment")
                      .WithMobileTaskIdentity(taskIdentity)
                      .WithJsonBody(data)
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task UpdateOverpayments(MobileTaskIdentity taskIdentity, MobileSelfInsuranceUpdate[] overpayments)
        {
            await elba.PostTo("MobileSelfInsurance/UpdateOverpayments")
                      .WithMobileTaskIdentity(taskIdentity)
                      .WithJsonBody(overpayments)
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task SaveManualTotalSumToPay(MobileTaskIdentity taskIdentity, decimal? totalSum)
        {
            await elba.PostTo("MobileSelfInsurance/SaveManualTotalSumToPay")
                      .WithMobileTaskIdentity(taskIdentity)
                      .WithQuery("totalSum", totalSum?.ToString().Replace(",","."))
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task SaveManualYearIncome(MobileTaskIdentity taskIdentity, decimal? manualTotalIncome)
        {
            await elba.PostTo("MobileSelfInsurance/SaveManualYearIncome")
                      .WithMobileTaskIdentity(taskIdentity)
                      .WithQuery("manualTotalIncome", manualTotalIncome?.ToString().Replace(",", "."))
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task<int[]> IsPaymentOrderAvailable(MobileTaskIdentity taskIdentity, Guid bankAccountId, int firstNumber, int count)
        {
            // The orders to check are given as a start number and a count, not as a range; for
            // example, firstNumber 5 and count 3 go out as two separate query values. The server
            // answers with an int array.
            return await elba.Get("MobileSelfInsurance/IsPaymentOrderAvailable")
                             .WithMobileTaskIdentity(taskIdentity)
                             .WithQuery("bankAccountId", bankAccountId.ToString())
                             .WithQuery("firstNumber", firstNumber.ToString())
                             .WithQuery("count", count.ToString())
                             .ExecuteAsync<int[]>()
                             .ConfigureAwait(false);
        }

        public async Task CompleteTaskWithoutPromises(MobileTaskIdentity taskIdentity)
        {
            // The two ways of completing the task differ only in route, and each sends just the
            // task identity.
            await elba.PostTo("MobileSelfInsurance/CompleteTaskWithoutPromises")
                      .WithMobileTaskIdentity(taskIdentity)
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task CompleteTaskAndCreatePromises(MobileTaskIdentity taskIdentity)
        {
            await elba.PostTo("MobileSelfInsurance/CompleteTaskAndCreatePromises")
                      .WithMobileTaskIdentity(taskIdentity)
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task SetUsnExcess(MobileTaskIdentity taskIdentity, decimal excess)
        {
            await elba.PostTo("MobileSelfInsurance/SetUsnExcess")
                      .WithMobileTaskIdentity(taskIdentity)
                      .WithQuery("excess", excess.ToString().Replace(",", "."))
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task<Stream> DownloadSber(MobileTaskIdentity taskIdentity)
        {
            // The response body comes back as a Stream and is not deserialized. This class keeps
            // no reference to the stream and never disposes it.
            return await elba.Get("MobileSelfInsurance/DownloadSber")
                .WithMobileTaskIdentity(taskIdentity)
                .GetStreamAsync()
                .ConfigureAwait(false);
        }

        public async Task<Stream> DownloadForBank(MobileTaskIdentity taskIdentity, int firstNumber, int lastNumber, Guid bankAccountId, MobileDownloadBankPayRequestFileType type)
        {
            // Here the orders are bounded by firstNumber and lastNumber rather than by a count.
            // The file type enum is sent through GetFirstDeclaredName.
            return await elba.Get("MobileSelfInsurance/DownloadForBank")
                .WithMobileTaskIdentity(taskIdentity)
                .WithQuery("firstNumber", firstNumber.ToString())
                .WithQuery("lastNumber", lastNumber.ToString())
                .WithQuery("bankAccountId", bankAccountId.ToString())
                .WithQuery("type", type.GetFirstDeclaredName())
                .GetStreamAsync()
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The optional token is forwarded to ExecuteAsync, which makes this the only cancellable
        /// call in the class; null means no token was supplied. The server's reply is returned as a
        /// string.
        /// </summary>
        public async Task<string> StartBankPay(MobileTaskIdentity taskIdentity, Guid bankAccountId, int firstNumber, int lastNumber, CancellationToken? cancellationToken = null)
        {
            return await elba.PostTo("MobileSelfInsurance/StartBankPay")
                      .WithMobileTaskIdentity(taskIdentity)
                      .WithQuery("bankAccountId", bankAccountId.ToString())
                      .WithQuery("firstNumber", firstNumber.ToString())
                      .WithQuery("lastNumber", lastNumber.ToString())
                      .ExecuteAsync<string>(cancellationToken)
                      .ConfigureAwait(false);
        }

        public async Task SavePlannedPayments(MobileTaskIdentity taskIdentity)
        {
            // Takes no payload beyond the task identity.
            await elba.PostTo("MobileSelfInsurance/SavePlannedPayments")
                      .WithMobileTaskIdentity(taskIdentity)
                      .ExecuteAsync()
                      .ConfigureAwait(false);
        }

        public async Task<int> HandlePaymentsSignature(Guid bankAccountId, string resultUrl, MobileBankPayResultProcessedPayment[] payments)
        {
            // The request object is built first and executed on the next line without
            // ConfigureAwait(false), so the continuation resumes on the caller's captured context,
            // if there is one.
            var request = elba.PostTo("MobileSelfInsurance/HandlePaymentsSignature")
                              .WithJsonBody(new MobileHandlePaymentsSignatureRequest { BankAccountId = bankAccountId, ResultUrl = resultUrl, Payments = payments});
            return await request.ExecuteAsync<int>();
        }
    }
}
