/*
 * Rejects an outgoing document number already used by another document of the same type within the
 * same calendar year. Empty numbers and incoming documents pass without a lookup. The error
 * message names the document and uses a past participle in the matching grammatical form.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public class UniqueNumberValidator : IValidator<string>
    {
        private readonly IOrganizationScope organizationScope;
        private readonly Document documentToValidate;

        public UniqueNumberValidator(
            IOrganizationScope organizationScope, 
            Document documentToValidate)
        {
            this.organizationScope = organizationScope;
            this.documentToValidate = documentToValidate;
        }

        public ValidationResult Validate(string value)
        {
            if (value.IsNotFilled())
                return ValidationResult.Success();

            // Incoming documents pass whatever their number.
            if (DocumentHelpers.IsIncoming(documentToValidate.Type))
                return ValidationResult.Success();

            var number = value;
            var date = documentToValidate.Date;
            // A document with no date is checked against the current year. The window runs from
            // the year's first second to its last whole second.
            var beginYear = new DateTime((date ?? DateTime.Now).Year, 1, 1);
            var endYear = (beginYear.AddYears(1)).AddSeconds(-1);

            // The document's own Id is excluded, so re-saving it unchanged passes. Types are
            // compared as ints, and documents with no date never count as duplicates.
            var isAlreadyExists = organizationScope.Select<Document>()
                .Where(x => 
                    x.Number == number && 
                    x.Id != documentToValidate.Id && 
                    x.Date != null && (int)x.Type == (int)documentToValidate.Type && 
                    x.Date >= beginYear && x.Date <= endYear)
                .FirstOrDefault();

            return isAlreadyExists == null
                ? ValidationResult.Success()
                : ValidationResult.Error($"{documentToValidate.GetStandardTitle()} с таким номером в этом году уже {GetCreatedTitle(documentToValidate.Type)}");
        }

        /// <summary>
        /// Waybill and Invoice take the feminine "создана"; every other type gets "создан".
        /// </summary>
        private string GetCreatedTitle(MobileDocumentType type)
        {
            var femaleDocuments = new[]
            {
                MobileDocumentType.Waybill, 
                MobileDocumentType.Invoice
            };
            return femaleDocuments.Contains(type) ? "создана" : "создан";
        }
    }
}
