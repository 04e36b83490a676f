/*
 * Organization-owned template with a name, a document type, a template type, a visibility flag, an
 * optional legal form and a list of placeholder names.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents
{
    public class MobileDocumentTemplate : MobileOrganizationEntity
    {
        public string Name { get; set; }

        public MobileDocumentType DocumentType { get; set; }

        public MobileDocumentTemplateType TemplateType { get; set; }

        /// <summary>
        /// Документ скрыт. Причины: 
        /// 1) кастомные шаблоны не соответсвуют организации: ООО или ИП
        /// </summary>
        public bool Hidden { get; set; }

        /// <summary>
        /// Nullable, so a template need not be tied to one legal form.
        /// </summary>
        public MobileLegalFormType? LegalForm { get; set; }

        public bool WithFacture { get; set; }

        /// <summary>
        /// Starts as an empty array rather than null, so it can be enumerated without a null check
        /// unless someone assigns null.
        /// </summary>
        public string[] CustomPlaceholders { get; set; } = new string[0];
    }
}
