/*
 * Reports whether a filter narrows the list at all. A null filter, or one whose only value is Type
 * All or null, gives false; CreateEmpty() is an example.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public static class KdrLineListFilterViewModelInputDataExtensions
    {
        public static bool HaveData(this KdrLineListFilterData data)
        {
            return data != null &&
                   (data.Contractor != null ||
                    data.FormOfMoney.HasValue ||
                    data.Period != null ||
                    data.Type != KdrLineIncomingFilterType.All && data.Type.HasValue ||
                    data.BankAccount != null);
        }
    }
}
