using System.Collections.Concurrent;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    /// <summary>
    /// The application runs one flow for its one user, so the values are kept for the whole
    /// application: a value set on any thread or inside an awaited method is seen everywhere after.
    /// </summary>
    public class CallContext : ICallContext
    {
        private readonly ConcurrentDictionary<string, object> values = new ConcurrentDictionary<string, object>();

        public object GetOrDefault(string key)
        {
            return values.TryGetValue(key, out var value) ? value : null;
        }

        public void Set(string key, object value)
        {
            values[key] = value;
        }
    }
}
