/*
 * Lists the document statuses that count as needing the user's attention.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public static class MobileDocumentStatusNeedAttention
    {
        /// <summary>
        /// The elements are nullable so Contains can take a MobileDocumentStatus? directly; null is
        /// not among the entries.
        /// </summary>
        public static readonly MobileDocumentStatus?[] Statuses = new MobileDocumentStatus?[]
        {
            MobileDocumentStatus.New,
            MobileDocumentStatus.AtRouting,
            MobileDocumentStatus.Draft,
            MobileDocumentStatus.Error,
            MobileDocumentStatus.WaitingForVerification,
            MobileDocumentStatus.Resending,
            MobileDocumentStatus.WillSendViaAlternateChannel,
        };
    }
}
