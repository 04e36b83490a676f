/*
 * Starts server-side DSS decryption of letters and reads its progress. A POST begins decrypting
 * letters that share the current letter's certificate. A separate GET, keyed by the letter id and
 * a saga id, returns the operation status. Both return the server contract types without
 * conversion.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace Kontur.Elba.Mobile.Core.Api.Letters
{
    public class DssDecryptLettersApi : IDssDecryptLettersApi
    {
        private readonly IElbaEndpoint elba;

        public DssDecryptLettersApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<MobileBeginDssOperationResult> BeginDecryptLettersWithSameCertificate(Guid currentLetterId)
        {
            // Only the current letter id is sent. The server decides which other letters share its
            // certificate.
            var dssOperationResult = await HttpHelpers.PostTo(elba, "MobileDssDecryptLetters/BeginDecryptLettersWithSameCertificate")
                              .WithQuery("currentLetterId", currentLetterId.ToString())
                              .ExecuteAsync<MobileBeginDssOperationResult>()
                              .ConfigureAwait(false);

            return dssOperationResult;
        }

        public async Task<MobileDssOperationStatus> GetDecryptionStatus(Guid currentLetterId, Guid dssSagaId)
        {
            // Both ids travel as query strings. Each call makes a single request, so any repeated
            // checking is up to the caller.
            var dssOperationResult = await HttpHelpers.Get(elba, "MobileDssDecryptLetters/GetDecryptionStatus")
                                       .WithQuery("currentLetterId", currentLetterId.ToString())
                                       .WithQuery("dssSagaId", dssSagaId.ToString())
                                       .ExecuteAsync<MobileDssOperationStatus>()
                                       .ConfigureAwait(false);

            return dssOperationResult;
        }
    }
}
