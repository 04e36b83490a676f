/*
 * Turns a document list filter into display strings: one overload lists a short label for each
 * active criterion, and the others render a single criterion, returning an empty string when it is
 * unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class DocumentsListViewFilterTextGenerator
    {
        public string[] GetText(DocumentListFilterData filterData)
        {
            // A filter without data gives an empty array, not null.
            if(!filterData.HaveData()) return new string[0];

            // Labels follow a fixed order of type, contractor, period, attention; a filter with
            // only a type and NeedAttention set yields two strings.
            List<string> filterTexts = new List<string>();
            if (filterData.Type != null)
            {
                // The type's genitive plural title is lowercased and placed after the "Только "
                // prefix.
                filterTexts.Add("Только " + filterData.Type.GetGenetiveMultipleTitle().ToLowerInvariant());
            }

            if (filterData.Contractor != null)
            {
                filterTexts.Add(filterData.Contractor.GetShortName());
            }

            if (filterData.Period != null)
            {
                filterTexts.Add(filterData.Period.GetDDMMYYYY());
            }

            if (filterData.NeedAttention)
            {
                filterTexts.Add("Требующие внимания");
            }

            return filterTexts.ToArray();
        }

        public string GetText(FilterDocumentType? type)
        {
            // The trailing ?? also turns a null title into an empty string.
            return type.HasValue ? type.GetGenetiveMultipleTitle() ?? "" : "";
        }

        public string GetText(Contractor contractor)
        {
            return contractor?.GetContractorNameWithEndSplitIfNeed() ?? "";
        }

        public string GetText(MobileNullablePeriod period)
        {
            return period?.GetShortSpellingPeriod() ?? "";
        }

        public string GetText(bool needAttention)
        {
            return !needAttention ? "" : "Требующие внимания";
        }
    }
}
