/*
 * Describes how the document editor should open: new document, duplicate, edit, based on another
 * document, or from recognition. The constructor is private, so instances come only from the
 * static factories, and each factory sets its own mix of Id, Type, Duplicate, Recognition,
 * template and items. In the template branches, the null case just leaves DocumentTemplate at its
 * default null, the same result the other branch would give.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class EditDocumentInputModel
    {
        public enum DocumentCreatingMode
        {
            Normal,
            ForPlannedPayment
        }

        public MobileDocumentType? Type { get; private set; }
        public Guid? ContractorId { get; private set; }
        /// <summary>
        /// Guid.Empty is used by NewDocument for a document that does not exist yet; every other
        /// factory carries an existing document's id.
        /// </summary>
        public Guid Id { get; private set; }
        public DocumentTemplate DocumentTemplate { get; private set; }
        public bool Duplicate { get; private set; }
        public bool Recognition { get; private set; }
        public DocumentItem[] Items { get; private set; }

        /// <summary>
        /// Only NewDocument sets this; instances from the other factories keep the enum default,
        /// Normal.
        /// </summary>
        public DocumentCreatingMode CreatingMode { get; set; }

        private EditDocumentInputModel()
        {
        }

        public static EditDocumentInputModel NewDocument(MobileDocumentType type, DocumentTemplate documentTemplate = null, Guid? contractorId = null,
            DocumentCreatingMode mode = DocumentCreatingMode.Normal)
        {
            if (documentTemplate == null)
            {
                return new EditDocumentInputModel
                {
                    Type = type,
                    Id = Guid.Empty,
                    ContractorId = contractorId,
                    CreatingMode = mode
                };
            }
            return new EditDocumentInputModel
            {
                Type = type,
                Id = Guid.Empty,
                ContractorId = contractorId,
                DocumentTemplate = documentTemplate,
                CreatingMode = mode
            };
        }

        public static EditDocumentInputModel DuplicateDocument(Guid id, DocumentTemplate documentTemplate = null)
        {
            if (documentTemplate == null)
            {
                return new EditDocumentInputModel
                {
                    Id = id,
                    Duplicate = true
                };
            }
            return new EditDocumentInputModel
            {
                Id = id,
                Duplicate = true,
                DocumentTemplate = documentTemplate
            };
        }

        /// <summary>
        /// Editing sets only Id, so Type stays null and Duplicate and Recognition stay false.
        /// </summary>
        public static EditDocumentInputModel EditDocument(Guid id)
        {
            return new EditDocumentInputModel
            {
                Id = id
            };
        }

        /// <summary>
        /// Like DuplicateDocument, this sets Duplicate to true; it also sets a target Type and may
        /// pass Items, which is how the two cases differ for the consumer.
        /// </summary>
        public static EditDocumentInputModel BaseOnDocument(Guid id, MobileDocumentType type, DocumentTemplate documentTemplate = null, DocumentItem[] items = null)
        {
            if (documentTemplate == null)
            {
                return new EditDocumentInputModel
                {
                    Id = id,
                    Duplicate = true,
                    Type = type,
                    Items = items
                };
            }
            return new EditDocumentInputModel
            {
                Id = id,
                Duplicate = true,
                Type = type,
                DocumentTemplate = documentTemplate,
                Items = items
            };
        }

        /// <summary>
        /// Only Id and Recognition are set; Type, template and items remain null.
        /// </summary>
        public static EditDocumentInputModel RecognitionDocument(Guid id)
        {
            return new EditDocumentInputModel
            {
                Id = id,
                Recognition = true
            };
        }
    }
}
