using System;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    /// <summary>
    /// One id of the current authentication context; TContext tells which one.
    /// </summary>
    public interface IGenericContext<TContext>
    {
        /// <summary>
        /// Null when no context is set.
        /// </summary>
        Guid? GetOrDefault();
    }
}
