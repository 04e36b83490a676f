using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Kontur.Elba.Mobile.Core.Helpers.Reflection
{
    /// <summary>
    /// Reads the TAttribute of enum members once per enum type and keeps them. When several
    /// members share a value, the first one declared with the attribute gives it.
    /// </summary>
    public class EnumAttributesCache<TAttribute>
        where TAttribute : Attribute
    {
        private readonly ConcurrentDictionary<Type, EnumMember[]> membersByType =
            new ConcurrentDictionary<Type, EnumMember[]>();

        /// <summary>
        /// Throws when the member of this value has no TAttribute.
        /// </summary>
        public TAttribute GetAttribute<TVal>(TVal enumItem)
            where TVal : struct
        {
            return GetAttributeUnsafe(enumItem);
        }

        /// <summary>
        /// The same as GetAttribute for a boxed value; throws when the value is not an enum.
        /// </summary>
        public TAttribute GetAttributeUnsafe(object enumItem)
        {
            if (enumItem == null)
                throw new ArgumentNullException(nameof(enumItem));
            var enumType = enumItem.GetType();
            if (!enumType.IsEnum)
                throw new ArgumentException($"{enumType} is not an enum", nameof(enumItem));

            var attribute = GetMembers(enumType)
                .Where(x => Equals(x.Value, enumItem))
                .Select(x => x.Attribute)
                .FirstOrDefault();
            if (attribute == null)
                throw new InvalidOperationException($"{enumType}.{enumItem} has no {typeof(TAttribute).Name}");
            return attribute;
        }

        /// <summary>
        /// Finds the first member, in declaration order, whose attribute matches the predicate.
        /// </summary>
        public bool TryFindEnumByAttribute<TEnum>(Func<TAttribute, bool> predicate, out TEnum result)
        {
            result = default(TEnum);
            var enumType = Nullable.GetUnderlyingType(typeof(TEnum)) ?? typeof(TEnum);
            if (!enumType.IsEnum)
                return false;

            foreach (var member in GetMembers(enumType))
            {
                if (predicate(member.Attribute))
                {
                    result = (TEnum)member.Value;
                    return true;
                }
            }
            return false;
        }

        private EnumMember[] GetMembers(Type enumType)
        {
            return membersByType.GetOrAdd(enumType, type => type
                .GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(x => x.MetadataToken)
                .Select(x => new EnumMember(x.GetValue(null), x.GetCustomAttribute<TAttribute>(false)))
                .Where(x => x.Attribute != null)
                .ToArray());
        }

        private class EnumMember
        {
            public EnumMember(object value, TAttribute attribute)
            {
                Value = value;
                Attribute = attribute;
            }

            public object Value { get; }

            public TAttribute Attribute { get; }
        }
    }
}
