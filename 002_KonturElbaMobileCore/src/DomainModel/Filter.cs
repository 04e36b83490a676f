/*
 * Stored per-organization list filters. Each filter is held as serialized text in its own column
 * and exposed through an Ignore-marked typed property that converts on every access. Document
 * filters are a dictionary keyed by query mode; the KDR lines filter is a single object. Both
 * getters write a serialized empty default into the column when it is empty, so a read can change
 * the stored text.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel
{
    using Business.Documents;
    using Business.KdrLines;

    using Serialization;

    using Storage;

    using System.Collections.Generic;

    [Table("Filter")]
    public class Filter : OrganizationEntity
    {
        public string DocumentsFilterValue { get; set; }

        public string KdrLinesFilterValue { get; set; }

        /// <summary>
        /// Each get returns a freshly deserialized dictionary, so changing its entries has no
        /// effect until the whole dictionary is assigned back through the setter.
        /// </summary>
        [Ignore]
        public Dictionary<DocumentsQuerieMode, DocumentListFilterData> DocumentsFilter
        {
            get
            {
                if (string.IsNullOrEmpty(this.DocumentsFilterValue))
                {
                    this.DocumentsFilterValue = JsonSerializer.SerializeToString(new Dictionary<DocumentsQuerieMode, DocumentListFilterData>());
                }

                return JsonSerializer.Deserialize<Dictionary<DocumentsQuerieMode, DocumentListFilterData>>(this.DocumentsFilterValue);
            }

            set
            {
                this.DocumentsFilterValue = JsonSerializer.SerializeToString(value);
            }
        }

        /// <summary>
        /// An empty column yields the result of KdrLineListFilterData.CreateEmpty, which is also
        /// written into KdrLinesFilterValue.
        /// </summary>
        [Ignore]
        public KdrLineListFilterData KdrLinesFilter
        {
            get
            {
                if (string.IsNullOrEmpty(this.KdrLinesFilterValue))
                {
                    this.KdrLinesFilterValue = JsonSerializer.SerializeToString(KdrLineListFilterData.CreateEmpty());
                }

                return JsonSerializer.Deserialize<KdrLineListFilterData>(this.KdrLinesFilterValue);
            }

            set
            {
                this.KdrLinesFilterValue = JsonSerializer.SerializeToString(value);
            }
        }
    }
}
