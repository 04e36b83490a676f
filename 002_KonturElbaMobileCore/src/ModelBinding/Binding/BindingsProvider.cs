/*
 * Holds control-binding hooks that the platform binding registers during construction. Subscribe
 * actions are kept in a list and matched by control type, including base types, together with
 * property name. Validate-event actions are kept in a dictionary keyed by exact control type and
 * property name. Both lookups return null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    public class BindingsProvider : IBindingProvider
    {
        private readonly List<ControlConfiguration> bindings = new List<ControlConfiguration>();

        private readonly Dictionary<CacheKey, Action<object, Action>> onValidateEventActionDictionary =
            new Dictionary<CacheKey, Action<object, Action>>();

        /// <summary>
        /// Value-type dictionary key: two keys are equal when the property names match and the
        /// control Type objects are equal. The hash combines both fields with the usual 397
        /// multiplier and tolerates nulls.
        /// </summary>
        private struct CacheKey : IEquatable<CacheKey>
        {
            public string Property;

            public Type ControlType;

            public override bool Equals(object obj)
            {
                if(ReferenceEquals(null, obj))
                    return false;
                return obj is CacheKey key && Equals(key);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    return ((Property != null ? Property.GetHashCode() : 0) * 397) ^ (ControlType != null ? ControlType.GetHashCode() : 0);
                }
            }

            public bool Equals(CacheKey other)
            {
                return string.Equals(Property, other.Property) && ControlType == other.ControlType;
            }
        }

        public BindingsProvider(IPlatformBinding platformBindingProvider)
        {
            // The platform calls back into DefineMapping and DefineMappingOnValidateEventAction
            // here, so every registration is done before the constructor returns. The platform
            // provider itself is not kept.
            platformBindingProvider.Define(this);
        }

        public Action<object, Action> GetSubscribeAction(Type controlType, string propertyName)
        {
            // Returns the first match in registration order. IsAssignableFrom lets a mapping
            // defined for a base control type also serve derived controls, so an earlier base
            // mapping wins over a later, more specific one.
            return bindings.FirstOrDefault(x => x.ControlType.IsAssignableFrom(controlType) && propertyName == x.Property)?.SubscribeAction;
        }

        public Action<object, Action> GetOnValidateEventAction(Type controlType, string propertyName)
        {
            var key = new CacheKey
            {
                ControlType = controlType,
                Property = propertyName
            };
            // Unlike GetSubscribeAction, this lookup needs the exact control type, with no
            // inheritance. A miss leaves action null.
            onValidateEventActionDictionary.TryGetValue(key, out var action);
            return action;
        }

        public void DefineMapping<TControl, TValue>(
            Expression<Func<TControl, TValue>> property,
            Action<TControl, Action> propertyChangeAction)
            where TControl : class
        {
            // Only the accessed member's name is kept, e.g. "Text" from x => x.Text. A body that
            // is not a member access, such as a method call, makes this cast throw
            // InvalidCastException.
            var memberExpression = (MemberExpression)property.Body;
            bindings.Add(new ControlConfiguration
            {
                ControlType = typeof(TControl),
                Property = memberExpression.Member.Name,
                SubscribeAction = (control, callback) =>
                {
                    // The stored action takes object, so the control is checked here. A control of
                    // the wrong type throws instead of reaching the typed callback.
                    var controlInstance = control as TControl;
                    if (controlInstance == null)
                        throw new InvalidOperationException();

                    propertyChangeAction(controlInstance, callback);
                },
            });
        }

        public void DefineMappingOnValidateEventAction<TControl, TValue>(
            Expression<Func<TControl, TValue>> property,
            Action<TControl, Action> propertyChangeAction)
        {
            var memberExpression = (MemberExpression)property.Body;
            var key = new CacheKey
            {
                ControlType = typeof(TControl),
                Property = memberExpression.Member.Name,
            };

            // Dictionary.Add throws ArgumentException if the same control type and property are
            // registered twice. The direct cast throws if a control of another type is passed
            // later.
            onValidateEventActionDictionary.Add(key, (control, callback) => { propertyChangeAction((TControl)control, callback); });
        }

        private class ControlConfiguration
        {
            public string Property { get; set; }

            public Type ControlType { get; set; }

            public Action<object, Action> SubscribeAction { get; set; }
        }
    }
}
