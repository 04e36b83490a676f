/*
 * Specialises the generic enum attribute cache for EnumMemberDescAttribute and adds a reverse
 * lookup from description text to value.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Mobile.Core.Helpers.Reflection
{
    public class EnumMemberDescAttributesCache : EnumAttributesCache<EnumMemberDescAttribute>
    {
        public bool TryParseByDescription<TEnum>(string s, out TEnum result)
        {
            // The == comparison is exact and case-sensitive, so 'Счёт' does not match 'счёт'.
            return TryFindEnumByAttribute(
                attribute => attribute.Text == s,
                out result);
        }
    }
}
