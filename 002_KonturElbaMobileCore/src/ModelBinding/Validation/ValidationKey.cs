/*
 * Identifies a validated property by the chain of members in an expression. Equality and hashing
 * ignore members whose type is assignable to ElbaViewModel. Paths that differ only in which
 * view-model member they pass through therefore compare equal. ToString still shows the full path.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Validation
{
    public class ValidationKey : IEquatable<ValidationKey>
    {
        private readonly MemberInfo[] membersPath;

        private ValidationKey(params MemberInfo[] membersPath)
        {
            this.membersPath = membersPath;
        }

        public static ValidationKey FromMember(MemberInfo memberInfo)
        {
            return new ValidationKey(memberInfo);
        }

        public static ValidationKey FromExpression<T>(Expression<Func<T>> expression)
        {
            // The stored order is the order returned by the Members helper.
            return new ValidationKey(expression.Members().Select(x => x.Member).ToArray());
        }

        public bool Equals(ValidationKey other)
        {
            if (other is null) return false;

            if (ReferenceEquals(this, other)) return true;

            // For example, paths Name-through-viewModelA and Name-through-viewModelB both reduce
            // to just Name here, so the two keys are equal.
            var membersPath = this.membersPath.Where(m => !IsModelAccess(m)).ToArray();
            var otherMembersPath = other.membersPath.Where(m => !IsModelAccess(m)).ToArray();

            if (membersPath.Length != otherMembersPath.Length)
                return false;
            
            // The members are compared pairwise, so order matters: the same members in a different
            // order do not make an equal key.
            for(int i = 0; i < membersPath.Length; i++)
                if (membersPath[i] != otherMembersPath[i])
                    return false;

            return true;
        }

        private static bool IsModelAccess(MemberInfo memberInfo)
        {
            // True when the member's type, as given by the MemberType helper, is ElbaViewModel or
            // derives from it.
            return typeof(ElbaViewModel).GetTypeInfo().IsAssignableFrom(memberInfo.MemberType().GetTypeInfo());
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Only keys of exactly the same runtime type can be equal.
            return obj.GetType() == GetType() && Equals((ValidationKey)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hash = 17;
                // This uses the same filter as Equals, so keys that are equal always get equal
                // hashes. Hashing is 17 then hash*31+member for each member kept.
                foreach (var member in membersPath.Where(m => !IsModelAccess(m)))
                    hash = hash * 31 + member.GetHashCode();
                return hash;
            }
        }

        public static bool operator ==(ValidationKey left, ValidationKey right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ValidationKey left, ValidationKey right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // The path is reversed and joined with dots. View-model members are kept here,
            // although equality ignores them.
            return membersPath.Reverse().Select(x => x.Name).JoinStrings(".");
        }
    }
}
