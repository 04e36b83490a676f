/*
 * Carries the document type whose creation needs a paid tariff. The handler turns it into a
 * message naming that type in genitive plural.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;


namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class NotPaidDocumentCreationLimitedException : Exception
    {
        public MobileDocumentType DocumentType
        {
            get;
            private set;
        }

        public NotPaidDocumentCreationLimitedException(MobileDocumentType documentType)
        {
            this.DocumentType = documentType;
        }
    }
}
