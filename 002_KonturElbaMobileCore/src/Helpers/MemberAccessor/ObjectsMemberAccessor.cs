/*
 * Gives get and set access to the member named at the end of a parameterless lambda such as () =>
 * obj.Name. Parse finds the constant root of the expression and the chain of member accesses from
 * it to the object that owns the final member. It then builds a reflection accessor for that
 * member. The chain is walked again on every access, so each call uses whatever the intermediate
 * members hold at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
 
namespace Kontur.Elba.Mobile.Core.Helpers.MemberAccessor
{
    public class ObjectsMemberAccessor<TValue> : IValueAccessor<TValue>
    {
        private readonly NestedInstanceEvaluator instanceEvaluator;
        private readonly MemberAccessor<object, TValue> accessor;
 
        /// <summary>
        /// Uses the given instance directly as the owner of memberInfo, with no chain.
        /// </summary>
        public ObjectsMemberAccessor(object instance, MemberInfo memberInfo)
            : this(new NestedInstanceEvaluator(instance, Enumerable.Empty<MemberAccessor<object, object>>()), memberInfo)
        {
        }
 
        private ObjectsMemberAccessor(NestedInstanceEvaluator instanceEvaluator, MemberInfo memberInfo)
        {
            this.instanceEvaluator = instanceEvaluator;
            // Evaluates the chain once at construction. A null owner at this point makes GetType
            // throw, and InstanceType is not updated later.
            InstanceType = Instance.GetType();
            PropertyName = memberInfo.Name;
            accessor = MemberAccessor<object, TValue>.FromMemberInfo(memberInfo);
        }
 
        public object Instance => instanceEvaluator.Eval();
        public Type InstanceType { get; }
        public string PropertyName { get; private set; }
 
        public TValue Get()
        {
            return ((ITypedAccessMember<object, TValue>) accessor).Get(Instance);
        }
 
        public void Set(object value)
        {
            // Values of another type, including null, are ignored without error.
            if (value is TValue)
                Set((TValue) value);
        }
 
        public void Set(TValue value)
        {
            accessor.Set(Instance, value);
        }
 
        public static bool TryParse(Expression<Func<TValue>> expression, out ObjectsMemberAccessor<TValue> accessor)
        {
            accessor = null;
            try
            {
                accessor = Parse(expression);
                return true;
            }
            catch (NotAMemberAccessExpression)
            {
                // Only NotAMemberAccessExpression is turned into false. Other exceptions, such as
                // a type mismatch raised by MemberAccessor, still propagate.
                return false;
            }
        }
 
        public static ObjectsMemberAccessor<TValue> Parse(Expression<Func<TValue>> expression)
        {
            MemberExpression memberExpression;
            // A Convert body, such as a value boxed to object, is unwrapped to the member access
            // inside it.
            if (expression.Body.NodeType == ExpressionType.Convert)
                memberExpression = ((UnaryExpression)expression.Body).Operand as MemberExpression;
            else
                memberExpression = expression.Body as MemberExpression;
 
            if (memberExpression == null)
                throw new NotAMemberAccessExpression("expression {0} must be MemberExpression", expression);
 
            var memberInfo = memberExpression.Member;
            var instanceEvaluator = GetInstanceEvaluator(expression);
            return new ObjectsMemberAccessor<TValue>(instanceEvaluator, memberInfo);
        }
 
        private static NestedInstanceEvaluator GetInstanceEvaluator(Expression<Func<TValue>> expression)
        {
            var expressions = expression.Split<ConstantExpression>().Reverse().ToArray();
 
            // After reversing, the sequence must start with a constant, which becomes the root of
            // the chain.
            var constantExpression = expressions.First() as ConstantExpression;
            if (constantExpression == null)
                throw new NotAMemberAccessExpression("no constant expression");
 
            var memberExpressions = expressions.Where(x => x.NodeType == ExpressionType.MemberAccess).ToArray();
 
            for (var i = 0; i < memberExpressions.Length - 1; i++)
                if (!(memberExpressions[i] is MemberExpression))
                    throw new NotAMemberAccessExpression("not a member expession in accessor tree");
 
            // All member accesses except the last become reflection accessors, applied in order
            // starting from the root.
            return new NestedInstanceEvaluator(constantExpression.Value, memberExpressions
                .Take(memberExpressions.Length - 1)
                .Select(x => x as MemberExpression)
                .Select(e =>
                {
                    return MemberAccessor<object, object>.FromMemberInfo(e.Member);
                }));
        }
 
        object IValueAccessor.Get()
        {
            return Get();
        }
 
        public override string ToString()
        {
            string str = null;
            try
            {
                // Any exception from Get is swallowed, so ToString still reports the type and
                // name, with an empty value.
                var value = Get();
                str = value != null ? value.ToString() : null;
            }
            catch (Exception)
            {
            }
            return string.Format("Type: {0}, PropertyName: {1}, Value: {2}", InstanceType, PropertyName, str);
        }
 
 
        /// <summary>
        /// Holds the root object and the accessors that lead from it to the member's owner.
        /// </summary>
        private class NestedInstanceEvaluator
        {
            private readonly object outerInstance;
            private readonly MemberAccessor<object, object>[] expressions;
 
            public NestedInstanceEvaluator(object outerInstance, IEnumerable<MemberAccessor<object, object>> expressions)
            {
                this.outerInstance = outerInstance;
                this.expressions = expressions.ToArray();
            }
 
            public object Eval()
            {
                // Each accessor's result becomes the input of the next; with no accessors, the
                // root itself is returned.
                return expressions.Aggregate(outerInstance, (instance, accessor) => accessor.Get(instance));
            }
        }
    }
}
