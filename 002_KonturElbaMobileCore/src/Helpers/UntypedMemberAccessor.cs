/*
 * Builds an IMemberAccessor for a reflected member, with both owner and value typed as object, for
 * callers that know these types only at runtime.
 */
using System.Reflection;
using JetBrains.Annotations;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class UntypedMemberAccessor
    {
        [NotNull]
        public static MemberAccessor.IMemberAccessor Create([NotNull] MemberInfo memberInfo)
        {
            return MemberAccessor.MemberAccessor<object, object>.FromMemberInfo(memberInfo);
        }
    }
}
