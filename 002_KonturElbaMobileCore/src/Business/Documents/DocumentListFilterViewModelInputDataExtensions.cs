/*
 * Reports whether any user-visible filter is set (contractor, period, type or the attention flag),
 * ignoring Mode and IsCustomChoosedPeriod.
 */
using Kontur.Elba.Mobile.Core.Business.Documents;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public static class DocumentListFilterViewModelInputDataExtensions
    {
        public static bool HaveData(this DocumentListFilterData data)
        {
            return data.Contractor != null
                || data.Period != null
                || data.Type != null
                || data.NeedAttention;
        }
    }
}
