/*
 * Drives the modal filter screen of the documents list. The selected document type, need-attention
 * flag and period live in a DocumentListFilterData held in the base class's filterData field. Type
 * and attention changes replace that object with the value returned by its Change methods. The
 * mode decides which type set and whether the attention option apply, and Output wraps the final
 * filter and the needSave flag for the page that opened the modal.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentsListFilterViewModel : ListFilterBaseViewModel<DocumentListFilterData>, IModalPage
    {
        /// <summary>
        /// Typed view of the base filterData field; the getter casts, so filterData must hold a
        /// DocumentListFilterData.
        /// </summary>
        private DocumentListFilterData documentListFilterData
        {
            get => (DocumentListFilterData) filterData;
            set => filterData = value;
        }

        /// <summary>
        /// Types offered when the mode is outgoing; Warehouse also appears in the incoming set.
        /// </summary>
        private readonly FilterDocumentType?[] OutcomingTypesForFilter = new FilterDocumentType?[]{
            FilterDocumentType.Bill,
            FilterDocumentType.Act,
            FilterDocumentType.DeliveryNote,
            FilterDocumentType.SimplifiedDocument,
            FilterDocumentType.Invoice,
            FilterDocumentType.Contract,
            FilterDocumentType.OtherDocuments,
            FilterDocumentType.Warehouse
        };

        public readonly FilterDocumentType?[] IncomingTypesForFilter = new FilterDocumentType?[]{
            FilterDocumentType.IncomingBill,
            FilterDocumentType.IncomingAct,
            FilterDocumentType.IncomingDeliveryNote,
            FilterDocumentType.Warehouse,
            FilterDocumentType.IncomingSimplifiedDocument
        };

        public DocumentsListFilterViewModel(
            IOrganizationScope organizationScope,
            ContractorAutocompleteFilterSource contractorAutocompleteSource,
            ILog log) : base(organizationScope, contractorAutocompleteSource, log)
        {
        }

        public FilterDocumentType?[] GetOutcomingTypesForFilter()
        {
            return this.OutcomingTypesForFilter;
        }

        public FilterDocumentType? ChoosedType => documentListFilterData.Type;

        /// <summary>
        /// Same condition as IsFilterOfOutcoming: the need-attention option is shown only for
        /// outgoing documents.
        /// </summary>
        public bool ShowNeedAttention => documentListFilterData.Mode == DocumentsQuerieMode.Outcoming;

        public bool IsFilterOfOutcoming => documentListFilterData.Mode == DocumentsQuerieMode.Outcoming;

        public object Output()
        {
            return new ModelOutputResult<DocumentListFilterData>
            {
                NeedSave = needSave,
                Item = this.documentListFilterData
            };
        }

        /// <summary>
        /// Looks the id up in the base filters map and casts the stored value to a document type;
        /// an unknown id yields null, which clears the type filter.
        /// </summary>
        public override IActionResult ChangeType(Guid id)
        {
            FilterDocumentType? type = null;
            if (filters.ContainsKey(id))
                type = (FilterDocumentType) filters[id];
            documentListFilterData = documentListFilterData.ChangeType(type);
            return new NoActionResult();
        }

        /// <summary>
        /// Rebuilds an empty filter but keeps the current Mode, so a reset never switches between
        /// outgoing and incoming lists; needSave lets Output report the change.
        /// </summary>
        public override void ResetFilters()
        {
            filterData = DocumentListFilterData.CreateEmpty(documentListFilterData.Mode);
            needSave = true;
        }
        
        protected override FilterSelectPeriodViewModelInputData GetFilterSelectPeriodViewModelInputData()
        {
            var today = DateTime.Today;

            // Bounds the period picker by the oldest and newest stored document dates; with no
            // documents the range falls back to January 1 of the current year through today.
            var firstDocumentDate = organizationScope.Select<Document>().OrderBy(x=>x.Date).Take(1).FirstOrDefault()?.Date
                ?? new DateTime(today.Year, 1, 1);

            var lastDocumentDate = organizationScope.Select<Document>()
                .OrderByDescending(x => x.Date).Take(1).FirstOrDefault()?.Date ?? today;

            return new FilterSelectPeriodViewModelInputData
            {
                Period = filterData.Period,
                FirstDate = firstDocumentDate,
                LastDate = lastDocumentDate
            };
        }
        
        public bool NeedAttention
        {
            get => documentListFilterData.NeedAttention;
            // The value returned by ChangeAttention replaces the stored filter data.
            set => documentListFilterData = documentListFilterData.ChangeAttention(value);
        }
        
        protected override void init(DocumentListFilterData data) { }
    }
}
