/*
 * Expression-tree and reflection helpers. Split walks a lambda body down through member accesses
 * and Convert nodes to a required root node, and Members, ReflectionMembers, Root and
 * GetMemberInfo filter what that walk yields. The other methods are Type extensions over TypeInfo
 * and runtime reflection calls: base-type chains, display names, BindingFlags-style filtering of
 * declared or runtime properties, fields and methods, attribute lookups and assignability checks.
 * HeldAttributeHelpers builds on TryGetCustomAttribute so that an existing value is updated only
 * when the lookup succeeds.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;

    public static class ReflectionHelpers
    {
        /// <summary>
        /// Возвращает обращения к членам в цепочке обращений.
        /// </summary>
        /// <param name="x">Выражение-цепочка обращений.</param>
        /// <returns>Список обращений к членам.</returns>
        public static IEnumerable<MemberExpression> Members(this Expression x)
        {
            // The root defaults to ConstantExpression, so the chain must end in a constant. With
            // any other root, Split throws once the result is enumerated.
            return x.Members<ConstantExpression>();
        }

        public static IEnumerable<MemberExpression> Members<TRoot>(this Expression x) where TRoot : Expression
        {
            // Drops the Convert nodes and the root and keeps member accesses outermost first. For
            // x => x.A.B with TRoot ParameterExpression, this yields x.A.B and then x.A.
            return Split<TRoot>(x).OfType<MemberExpression>();
        }
        
        public static IEnumerable<MemberInfo> ReflectionMembers(this Expression expression)
        {
            return expression.Members().Select(x => x.Member);
        }

        public static TRoot Root<TRoot>(this Expression x) where TRoot : Expression
        {
            // Single needs exactly one TRoot node in the walk, so a chain where an intermediate
            // node is also a TRoot throws here.
            return Split<TRoot>(x).OfType<TRoot>().Single();
        }

        /// <summary>
        /// Split is a lazy iterator, so both InvalidOperationExceptions are raised only when the
        /// result is enumerated, not when Split is called.
        /// </summary>
        public static IEnumerable<Expression> Split<TRoot>(this Expression x) where TRoot : Expression
        {
            var xLambda = x as LambdaExpression;
            if (xLambda == null)
                throw new InvalidOperationException("Ожидалось лямбда выражение");
            Expression xNext;
            // Moves to the member's target object or to the Convert operand, yielding each node
            // before stepping on, with x reused as the next node. The loop stops at the first node
            // that is neither, and that node becomes the candidate root without being yielded
            // inside the loop.
            for (xNext = xLambda.Body; null != (x = Member(xNext) ?? Convert(xNext)); xNext = x)
                yield return xNext;
            // For () => ((Base)c).P with c a constant, the walk yields the P access and the
            // Convert node, and c passes this check when TRoot is ConstantExpression.
            var xRoot = xNext as TRoot;
            if (xRoot == null)
                throw new InvalidOperationException("Ожидалось константное выражение");
            yield return xRoot;
        }

        private static Expression Member(Expression x)
        {
            return (x as MemberExpression)?.Expression;
        }

        private static Expression Convert(Expression x)
        {
            var xUnary = x as UnaryExpression;
            // Only a plain Convert is unwrapped; ConvertChecked and other unary nodes end the
            // walk.
            if (xUnary != null && (xUnary.NodeType == ExpressionType.Convert)) 
                return xUnary.Operand;
            else 
                return null;
        }

        /// <summary>
        /// Получает <c>ReflectionMember</c> из выражения. Выбрасывает исключение при невозможности получить <c>ReflectionMember</c>.
        /// </summary>
        public static MemberInfo GetMemberInfo(this Expression getter)
        {
            // First is the outermost access, which is the last member in the chain: for () =>
            // c.A.B it is B. A body with no member access, such as () => 5, yields no members, and
            // First throws.
            return getter.Members().First().Member;
        }

        public static IEnumerable<Type> ParentsOrSelf(this Type type)
        {
            // For a class deriving directly from object, the result is that class and then object.
            // For an interface, whose BaseType is null, it is only the interface itself.
            return type.Parents().Prepend(type);
        }

        /// <summary>
        /// Возвращает предков указанного типа
        /// </summary>
        /// <param name="type">Класс в котором искать предков</param>
        /// <returns>Список предков</returns>
        private static IEnumerable<Type> Parents(this Type type)
        {
            var current = type.GetTypeInfo();
            while (current.BaseType != null)
            {
                yield return current.BaseType;
                current = current.BaseType.GetTypeInfo();
            }
        }

        /// <summary>
        /// Возвращает отображаемое имя типа.
        /// </summary>
        /// <param name="type">Тип,.</param>
        /// <returns>Отображаемое имя типа.</returns>
        public static string FormatName(this Type type)
        {
            var name = type.Name;
            if (type.GetTypeInfo().IsGenericType)
            {
                // Cuts off the arity suffix and appends the recursively formatted arguments,
                // joined by JoinStrings with ','. For example, Dictionary<string, int> has the
                // Name Dictionary`2 and becomes Dictionary<String,Int32>, and an open List<>
                // becomes List<T>.
                name = name.Substring(0, name.IndexOf("`", StringComparison.InvariantCulture));
                name = $"{name}<{type.GetGenericArguments().Select(FormatName).JoinStrings(",")}>";
            }

            return name;
        }

        /// <summary>
        /// For Serialization:
        /// Returns the instance properties and fields of a type, public and non-public,
        /// including those declared in base classes.
        /// </summary>
        /// <param name="type">Type.</param>
        /// <returns>List of MemberInfo.</returns>
        public static IEnumerable<MemberInfo> AllInstanceMembers(this Type type)
        {
            // Properties are listed before fields. Both are requested with FlattenHierarchy so
            // that inherited members are reached.
            return type.GetProperties(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Concat(type.GetFields(BindingFlags.FlattenHierarchy | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Cast<MemberInfo>());
        }

        public static Type MemberType(this MemberInfo memberInfo)
        {
            var info = memberInfo as PropertyInfo;
            // Only properties and fields are handled; any other member kind gives null.
            if (info != null) return info.PropertyType;

            var fieldInfo = memberInfo as FieldInfo;
            return fieldInfo != null ? fieldInfo.FieldType : null;
        }

        public static bool TryGetCustomAttribute<TAttribute>(this Type memberInfo, out TAttribute result)
        {
            var attrs = GetCustomAttributes<TAttribute>(memberInfo, true).OfType<TAttribute>();
            // Matches come from GetCustomAttributes with inherit set to true, so attributes from
            // base types are among the candidates that TrySingle decides on.
            return attrs.TrySingle(out result); //first or default также достает атребуты, которые на базовых перегружены
        }

        public static bool TryGetCustomAttribute<TAttribute>(this MemberInfo memberInfo, out TAttribute result)
        {
            var attrs = GetCustomAttributes<TAttribute>(memberInfo, true).OfType<TAttribute>();
            // Same lookup through MemberInfo.GetCustomAttributes. For a Type argument, the Type
            // overload is the more specific match and is used instead.
            return attrs.TrySingle(out result); //first or default также достает атребуты, которые на базовых перегружены
        }

        internal static IEnumerable<PropertyInfo> GetProperties(this Type type, BindingFlags flags)
        {
            // Starts from the type's own properties. FlattenHierarchy switches to
            // GetRuntimeProperties, which also includes inherited ones.
            var props = type.GetTypeInfo().DeclaredProperties;
            if (flags.HasFlag(BindingFlags.FlattenHierarchy))
                props = type.GetRuntimeProperties();
            // Filters on the getter, so set-only properties never appear. Visibility narrows only
            // when Public is set: public getters pass, and non-public ones pass only if NonPublic
            // is also set. Instance keeps non-static getters, and Static keeps static ones.
            return props
                .Select(property => new { property, getMethod = property.GetMethod })
                .Where(a => a.getMethod != null)
                .Where(a => !flags.HasFlag(BindingFlags.Public) ||  a.getMethod.IsPublic || flags.HasFlag(BindingFlags.NonPublic) && !a.getMethod.IsPublic)
                .Where(a => !flags.HasFlag(BindingFlags.Instance) ||  !a.getMethod.IsStatic)
                .Where(a => !flags.HasFlag(BindingFlags.Static) ||  a.getMethod.IsStatic)
                .Select(a => a.property);
        }

        public static IEnumerable<FieldInfo> GetFields(this Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.FlattenHierarchy);
        }

        private static IEnumerable<FieldInfo> GetFields(this Type type, BindingFlags flags)
        {
            var fields = type.GetTypeInfo().DeclaredFields;
            if (flags.HasFlag(BindingFlags.FlattenHierarchy))
                fields = type.GetRuntimeFields();
            // Same declared-or-runtime choice and flag filters as GetProperties, but tested on the
            // field itself.
            return fields.Where(f => !flags.HasFlag(BindingFlags.Public) || f.IsPublic || flags.HasFlag(BindingFlags.NonPublic) && !f.IsPublic)
                .Where(f => !flags.HasFlag(BindingFlags.Instance) || !f.IsStatic)
                .Where(f => !flags.HasFlag(BindingFlags.Static) || f.IsStatic);
        }

        public static Attribute[] GetCustomAttributes(this Type type, Type attributeType, bool inherit)
        {
            return type.GetTypeInfo().GetCustomAttributes(attributeType, inherit).Select(x => (Attribute)x).ToArray();
        }

        private static TAttr[] GetCustomAttributes<TAttr>(this MemberInfo type, bool inherit)
        {
            return type.GetCustomAttributes(typeof(TAttr), inherit).Cast<TAttr>().ToArray();
        }

        private static TAttr[] GetCustomAttributes<TAttr>(this Type type, bool inherit)
        {
            return type.GetTypeInfo().GetCustomAttributes(typeof(TAttr), inherit).Cast<TAttr>().ToArray();
        }

        public static Attribute[] GetCustomAttributes(this Type type, bool inherit)
        {
            return type.GetTypeInfo().GetCustomAttributes(inherit).Select(x => (Attribute)x).ToArray();
        }

        public static Type[] GetGenericArguments(this Type type)
        {
            // A constructed List<int> gives [int]. The definition List<> has no arguments, so its
            // parameters [T] are returned. A non-generic type gives an empty array.
            return type.GenericTypeArguments.Length == 0
                ? type.GetTypeInfo().GenericTypeParameters
                : type.GenericTypeArguments;
        }

        public static MethodInfo GetGetMethod(this PropertyInfo property, bool nonPublic = false)
        {
            // Without nonPublic, a non-public getter counts as absent, so null is returned just as
            // for a missing getter.
            if (property.GetMethod == null || !nonPublic && !property.GetMethod.IsPublic) return null;
            return property.GetMethod;
        }

        public static MethodInfo GetSetMethod(this PropertyInfo property, bool nonPublic = false)
        {
            if (property.SetMethod == null || !nonPublic && !property.SetMethod.IsPublic) return null;
            return property.SetMethod;
        }

        public static IEnumerable<Type> GetInterfaces(this Type type)
        {
            return type.GetTypeInfo().ImplementedInterfaces;
        }

        internal static MethodInfo GetMethod(this Type type, string name, BindingFlags flags)
        {
            // Returns the first match by name in enumeration order, so among overloads which one
            // is picked is not fixed. Returns null when nothing matches.
            return type.GetMethods(flags).FirstOrDefault(m => m.Name == name);
        }

        public static MethodInfo GetMethod(this Type type, string name)
        {
            return type.GetMethods(BindingFlags.FlattenHierarchy | BindingFlags.Public).FirstOrDefault(m => m.Name == name);
        }

        private static IEnumerable<MethodInfo> GetMethods(this Type type, BindingFlags flags)
        {
            var methods = type.GetTypeInfo().DeclaredMethods;
            if (flags.HasFlag(BindingFlags.FlattenHierarchy))
                methods = type.GetRuntimeMethods();
            return methods.Where(m => !flags.HasFlag(BindingFlags.Public) || m.IsPublic || flags.HasFlag(BindingFlags.NonPublic) && !m.IsPublic)
                .Where(m => !flags.HasFlag(BindingFlags.Instance) || !m.IsStatic)
                .Where(m => !flags.HasFlag(BindingFlags.Static) || m.IsStatic);
        }

        public static bool IsAssignableFrom(this Type type, Type otherType)
        {
            return type.GetTypeInfo().IsAssignableFrom(otherType.GetTypeInfo());
        }

        public static bool IsInstanceOfType(this Type type, object obj)
        {
            // A null object is never an instance, so false is returned before GetType is called.
            return obj != null && type.IsAssignableFrom(obj.GetType());
        }
        
        public static string CheckForNulls<T>(T item) where T : class
        {
            if(item == null)
                return string.Empty;
            
            // Lists the properties of the static type T, not of item's runtime type, one "Name is
            // null: True/False" line each, joined by newlines. A null item gives an empty string.
            return string.Join("\n",typeof(T).GetProperties().Select(s => $"{s.Name} is null: {s.GetValue(item) == null}"));
        }
    }

    /// <summary>
    /// TryGetCustomAttribute for a value already held: it is replaced only when the type carries
    /// the attribute, else it keeps what it held.
    /// </summary>
    public static class HeldAttributeHelpers
    {
        public static bool TryGetCustomAttribute<TAttribute>(this Type type, ref TAttribute result)
        {
            // A separate local is used because an out argument is always assigned, even when the
            // lookup fails. This way result stays untouched whenever false is returned.
            if (!type.TryGetCustomAttribute(out TAttribute found))
                return false;
            result = found;
            return true;
        }
    }
}
