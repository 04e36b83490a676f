/*
 * Gives the incoming document types as every MobileDocumentType value not in
 * MobileDocumentTypesOutgoing.Types.
 */
using System;
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public static class MobileDocumentTypesIncoming
    {
        private static MobileDocumentType[] types;
        public static MobileDocumentType[] Types
        {
            get
            {
                // Computed on first read and then cached, so later changes to the outgoing array
                // are not picked up, and every caller gets the same array instance.
                return types ??
                       (types = Enum.GetValues(typeof(MobileDocumentType))
                                    .Cast<MobileDocumentType>()
                                    .Except(MobileDocumentTypesOutgoing.Types)
                                    .ToArray());
            }
        }
    }
}
