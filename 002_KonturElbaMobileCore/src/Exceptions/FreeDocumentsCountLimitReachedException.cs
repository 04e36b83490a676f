/*
 * Carries the document type whose free creation limit was reached. The handler prompts
 * registration for bills and invoices and asks for a paid tariff otherwise.
 */
using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class FreeDocumentsCountLimitReachedException : Exception
    {
        public MobileDocumentType DocumentType
        {
            get;
            private set;
        }

        public FreeDocumentsCountLimitReachedException(MobileDocumentType documentType)
        {
            this.DocumentType = documentType;
        }
    }
}
