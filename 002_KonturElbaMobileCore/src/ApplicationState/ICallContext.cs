namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    /// <summary>
    /// Values kept by key for the current flow of execution.
    /// </summary>
    public interface ICallContext
    {
        /// <summary>
        /// Null when nothing is stored under the key.
        /// </summary>
        object GetOrDefault(string key);

        void Set(string key, object value);
    }
}
