/*
 * Wraps a field or property in typed get and set delegates built on reflection, so callers can
 * read and write the member through either typed or object-typed methods. Accessors come from a
 * MemberInfo or from a lambda such as x => x.Name. The constructor rejects a TValue to which the
 * member's type cannot be assigned.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
 
namespace Kontur.Elba.Mobile.Core.Helpers.MemberAccessor
{
    public class MemberAccessor<T, TValue> : IMemberAccessor, ITypedAccessMember<T, TValue>
    {
        private readonly Func<T, TValue> getter;
        private readonly Action<T, TValue> setter;
 
        private MemberAccessor(Func<T, TValue> getter, Action<T, TValue> setter, Type memberType)
        {
            // With TValue as object any member passes; an int member requested as string throws
            // here.
            if (!typeof(TValue).IsAssignableFrom(memberType))
                throw new InvalidCastException($"Type [{typeof(TValue)}] is not assignable from type [{memberType}]");
            this.getter = getter;
            this.setter = setter;
            this.MemberType = memberType;
        }
 
        public static MemberAccessor<T, TValue> FromMemberInfo(MemberInfo memberInfo)
        {
            var fieldInfo = memberInfo as FieldInfo;
            if (fieldInfo != null)
                return new MemberAccessor<T, TValue>(instance => (TValue) fieldInfo.GetValue(instance),
                    (instance, value) => fieldInfo.SetValue(instance, value), memberInfo.MemberType());
            var propInfo = memberInfo as PropertyInfo;
            if (propInfo != null)
            {
                // Passing true includes non-public accessors, so private getters and setters are
                // used too.
                var getMethod = propInfo.GetGetMethod(true);
                if (getMethod == null)
                    throw new InvalidOperationException("member " + memberInfo.Name + " of type " + memberInfo.DeclaringType.Name + " must have getter");
 
                var setMethod = propInfo.GetSetMethod(true);
 
                // A missing setter leaves setter null, so CanSet is false and Set does nothing.
                return new MemberAccessor<T, TValue>(instance => (TValue) getMethod.Invoke(instance, new object[0]),
                    setMethod == null ? null : new Action<T, TValue>((instance, value) => setMethod.Invoke(instance, new object[] { value })), memberInfo.MemberType());
            }
 
            // Reached for any member other than a field or property.
            throw new NotSupportedException("cannot build accessor for member " + memberInfo.Name + ", only properties and fields supported");
        }
 
        public static MemberAccessor<T, TValue> FromExpression(Expression<Func<T, TValue>> expression)
        {
            MemberExpression memberExpression;
            // Unwraps a Convert node, as in x => (object)x.Id, where an int property is boxed.
            if (expression.Body is UnaryExpression && (expression.Body as UnaryExpression).NodeType == ExpressionType.Convert)
                memberExpression = (expression.Body as UnaryExpression).Operand as MemberExpression;
            else
                memberExpression = expression.Body as MemberExpression;
            if (memberExpression == null)
                throw new InvalidOperationException(string.Format("expression {0} must be member expression", expression));
            return FromMemberInfo(memberExpression.Member);
        }
 
        /// <summary>
        /// The untyped entry points cast to T and TValue, so a mismatched argument makes the cast
        /// throw.
        /// </summary>
        public void Set(object entity, object value)
        {
            Set((T) entity, (TValue) value);
        }
 
        public object Get(object entity)
        {
            return Get((T) entity);
        }
 
        /// <summary>
        /// Always true here, since every construction path supplies a getter.
        /// </summary>
        public bool CanGet => getter != null;
        public bool CanSet => setter != null;
        public Type MemberType { get; }
 
        public void Set(T instance, TValue value)
        {
            // Ignored without error for read-only properties.
            if (setter != null) setter(instance, value);
        }
 
        public TValue Get(T instance)
        {
            return getter(instance);
        }
    }
}
