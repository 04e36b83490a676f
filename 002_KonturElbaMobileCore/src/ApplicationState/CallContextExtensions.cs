/*
 * Reads a call-context value by key and returns it as the requested type.
 */
using System;

namespace Kontur.Elba.Mobile.Core.ApplicationState
{
  public static class CallContextExtensions
  {
    public static T GetOrDefault<T>(this ICallContext callContext, string key)
    {
      var obj = callContext.GetOrDefault(key);
      // A missing value gives default(T), so for a value type such as int the result is 0.
      if (obj == null)
        return default(T);
      if (obj is T)
        return (T) obj;
      // A value of any other type throws, naming the key and both types.
      throw new InvalidOperationException("value for key [" + key + "] expected to be of type [" + typeof (T).Name + "] but it's [" + obj.GetType().Name + "]");
    }
  }
}
