using System;
using System.Linq.Expressions;

namespace Kontur.Elba.Mobile.Core.ModelBinding.Binding
{
    /// <summary>
    /// Knows, per control type and property, how to subscribe to the control's changes.
    /// </summary>
    public interface IBindingProvider
    {
        Action<object, Action> GetSubscribeAction(Type controlType, string propertyName);

        Action<object, Action> GetOnValidateEventAction(Type controlType, string propertyName);

        void DefineMapping<TControl, TValue>(
            Expression<Func<TControl, TValue>> property,
            Action<TControl, Action> propertyChangeAction)
            where TControl : class;
    }
}
