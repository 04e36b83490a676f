/*
 * Saga steps numbered 1 to 10, with no member at 0, so a default value has no name. Every name
 * after CloudCertificateError is an alias that takes one of those ten values. An alias can't be
 * told apart from its target, and a switch can't list both as separate cases.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS
{
    public enum MobileDssSagaStep
    {
        Initiation = 1,
        InProgress = 2,
        Completed = 3,
        Canceled = 4,
        UnconfirmedOperationInQueue = 5,
        TimedOut = 6,
        UnknownError = 7,
        RequireAdditionalDecryption = 8,
        HardwareCertificateError = 9,
        CloudCertificateError = 10,

        /// <summary>
        /// Aliases don't always pair as their names suggest. For example,
        /// CloudCertificateNotFoundError equals HardwareCertificateError (9), not
        /// CloudCertificateError (10).
        /// </summary>
        DocumentSigning = Initiation,
        InputNeeded = Initiation,
        DocumentSigningConfirmation = InProgress,
        CreateCancelRequestInternalId = Completed,
        Success = Completed,
        CancelDocumentSignedByDss = Canceled,
        CancelDocumentSignedByDssButNotConfirmed = UnconfirmedOperationInQueue,
        SessionExpired = TimedOut,
        CloudCertificateNotFoundError = HardwareCertificateError,
        CloudCertificateOutdatedError = CloudCertificateError,
    }
}
