/*
 * Keeps the current organization's Filter record in memory and persists it through the
 * organization scope. InitFilterData loads the record by the current organization id, or builds an
 * unsaved one, and takes a working copy of its documents dictionary. The documents Save updates
 * one mode in that copy, writes it back and saves the whole record. GetDocumentsFilters, the KDR
 * Save and GetKdrLinesFilters use the loaded record directly, so InitFilterData or a documents
 * Save must run before them.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
    using Kontur.Elba.Mobile.Core.ApplicationState;
    using Kontur.Elba.Mobile.Core.Business.Documents;
    using Kontur.Elba.Mobile.Core.Business.KdrLines;
    using Kontur.Elba.Mobile.Core.Logging;
    using Kontur.Elba.Mobile.Core.Storage;
    using System;
    using System.Collections.Generic;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

    public class FilterRepository
    {
        private Filter filter;

        /// <summary>
        /// Placeholder with null entries for both modes; InitFilterData replaces it with the stored
        /// dictionary.
        /// </summary>
        private Dictionary<DocumentsQuerieMode, DocumentListFilterData> documentsFilter = new Dictionary<DocumentsQuerieMode, DocumentListFilterData>
            {
                { DocumentsQuerieMode.Outcoming, null },
                { DocumentsQuerieMode.Incoming, null },
            };

        private readonly IOrganizationScope organizationScope;
        private readonly IOrganizationContext organizationContext;
        private readonly ILog log;

        public FilterRepository(IOrganizationScope organizationScope, IOrganizationContext organizationContext, ILog log)
        {
            this.organizationScope = organizationScope;
            this.organizationContext = organizationContext;
            this.log = log;
        }

        public void InitFilterData()
        {
            // Looks up the Filter whose Id is the current organization id; a newly built Filter is
            // not persisted until one of the Save methods runs.
            this.filter = organizationScope.GetByIdOrDefault<Filter>(organizationContext.GetOrDefault().Value) ?? new Filter { Id = organizationContext.GetOrDefault() ?? Guid.NewGuid() };
            this.documentsFilter = filter.DocumentsFilter;
        }

        /// <summary>
        /// Drops the cached record and dictionary and reloads both for the current organization.
        /// </summary>
        public void ReinitFilter ()
        {
            this.InitFilterData();
        }

        public void Save(DocumentListFilterData filterData)
        {
            if (this.filter == null)
            {
                this.InitFilterData();
            }

            // Written after InitFilterData, which replaces the dictionary, so a first save keeps
            // the new value.
            this.documentsFilter[filterData.Mode] = filterData;
            this.filter.DocumentsFilter = this.documentsFilter;
            this.organizationScope.Save(filter);
        }

        /// <summary>
        /// Reads the record's freshly deserialized dictionary rather than the working copy. A
        /// missing key, a null entry or any exception all produce an empty filter for the requested
        /// mode, and an exception is also logged.
        /// </summary>
        public DocumentListFilterData GetDocumentsFilters(DocumentsQuerieMode mode)
        {
            try
            {
                if (!this.filter.DocumentsFilter.ContainsKey(mode))
                {
                    return DocumentListFilterData.CreateEmpty(mode);
                }

                return this.filter.DocumentsFilter[mode] ?? DocumentListFilterData.CreateEmpty(mode);
            }
            catch (Exception ex)
            {
                this.log.Error("GetDocumentsFilters error", ex);
                return DocumentListFilterData.CreateEmpty(mode);
            }
        }

        /// <summary>
        /// Replaces the KDR filter and saves the whole record, including the current documents
        /// filter text.
        /// </summary>
        public void Save(KdrLineListFilterData filterData)
        {
            this.filter.KdrLinesFilter = filterData;
            this.organizationScope.Save(filter);
        }

        public KdrLineListFilterData GetKdrLinesFilters()
        {
            return this.filter.KdrLinesFilter;
        }
    }
}
