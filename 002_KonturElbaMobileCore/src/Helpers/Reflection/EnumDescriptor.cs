/*
 * Maps enum values to display text taken from their EnumMemberDescAttribute, looked up through one
 * static cache shared by all the methods. The grammatical-case getters (genitive, instrumental,
 * plural genitive, accusative, prepositional) each fall back to the attribute's plain Text when
 * that form is null. A member annotated only with Text therefore still yields a string for every
 * form. The untyped overload and the reverse parse by description go through the same cache.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformTools.EnumDescription;

namespace Kontur.Elba.Mobile.Core.Helpers.Reflection
{
    public static class EnumDescriptor
    {
        /// <summary>
        /// One instance serves every method here, so all lookups and parses share a cache that
        /// lives for the app's lifetime.
        /// </summary>
        private static readonly EnumMemberDescAttributesCache attributesCache = new EnumMemberDescAttributesCache();

        public static string GetDescription<TVal>(this TVal enumItem)
            where TVal : struct
        {
            // No fallback is applied: if Text is null, null is returned.
            return attributesCache.GetAttribute(enumItem).Text;
        }

        public static string GetDescriptionGenitive<TVal>(this TVal enumItem)
            where TVal : struct
        {
            EnumMemberDescAttribute attribute = attributesCache.GetAttribute(enumItem);
            return attribute.TextGenitive ?? attribute.Text;
        }

        public static string GetDescriptionInstrumental<TVal>(this TVal enumItem)
            where TVal : struct
        {
            EnumMemberDescAttribute attribute = attributesCache.GetAttribute(enumItem);
            return attribute.TextInstrumental ?? attribute.Text;
        }

        public static string GetDescriptionGenetiveMultiple<TVal>(this TVal enumItem)
            where TVal : struct
        {
            EnumMemberDescAttribute attribute = attributesCache.GetAttribute(enumItem);
            return attribute.TextGenetiveMultiple ?? attribute.Text;
        }

        public static string GetDescriptionAccusative<TVal>(this TVal enumItem)
            where TVal : struct
        {
            EnumMemberDescAttribute attribute = attributesCache.GetAttribute(enumItem);
            return attribute.TextAccusative ?? attribute.Text;
        }

        public static string GetDescriptionPrepositional<TVal>(this TVal enumItem)
            where TVal : struct
        {
            EnumMemberDescAttribute attribute = attributesCache.GetAttribute(enumItem);
            return attribute.TextPrepositional ?? attribute.Text;
        }
        
        /// <summary>
        /// Accepts a boxed value for callers that know the enum type only at runtime. Only the
        /// plain Text is returned, never a case form.
        /// </summary>
        public static string GetDescriptionByObject(object enumItem)
        {
            return attributesCache.GetAttributeUnsafe(enumItem)
                                  .Text;
        }

        /// <summary>
        /// Matches against the plain Text only, not against any case form. The cache's predicate
        /// decides the match.
        /// </summary>
        public static bool TryParseByDescription<TEnum>(string s, out TEnum result)
        {
            return attributesCache.TryParseByDescription(s, out result);
        }
    }
}
