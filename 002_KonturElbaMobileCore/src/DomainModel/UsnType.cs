using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    /// <summary>
    /// The kind of the simplified tax system: 6% of income, or 15% of income minus expenses.
    /// </summary>
    public enum UsnType
    {
        [EnumMemberDesc("Доходы")]
        Usn6,
        [EnumMemberDesc("Доходы")]
        Profit = Usn6,

        [EnumMemberDesc("Доходы минус расходы")]
        Usn15,
        [EnumMemberDesc("Доходы минус расходы")]
        WithExpences = Usn15,
    }
}
