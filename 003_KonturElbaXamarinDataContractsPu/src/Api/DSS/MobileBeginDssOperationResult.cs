/*
 * Result of beginning a DSS operation: a saga id that may be null, certificate details and the
 * operation's status.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS
{
    public class MobileBeginDssOperationResult
    {
        public Guid? DssSagaId { get; set; }
        public MobileCertificateInfoViewData CertificateInfo { get; set; }
        public MobileDssOperationStatus Status { get; set; }
    }
}
