/*
 * Adds helpers over any Guid-valued context for the three usual cases: the value must exist, the
 * caller checks whether it exists, or the caller tries to read it.
 */
using System;

using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
  public static class ContextExtensions
  {
    /// <summary>
    /// Use this where a missing context value is a scope error: it throws ScopeViolationException
    /// rather than returning a default.
    /// </summary>
    public static Guid Require<TContext>(this IGenericContext<TContext> context) where TContext : IGenericContext<TContext>
    {
      var guid = context.GetOrDefault();
      if (guid == null)
        throw new ScopeViolationException();
      return guid.Value;
    }

    public static bool Exists<TContext>(this IGenericContext<TContext> context) where TContext : IGenericContext<TContext>
    {
      return context.GetOrDefault() != null;
    }

    public static bool TryGet<TContext>(this IGenericContext<TContext> context, out Guid value) where TContext : IGenericContext<TContext>
    {
      var guid = context.GetOrDefault();
      if (guid != null)
      {
        value = guid.Value;
        return true;
      }
      // On a miss the out value is set to an empty Guid and false is returned.
      value = new Guid();
      return false;
    }
  }
}
