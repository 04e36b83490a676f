namespace Kontur.Elba.Mobile.Core.ApplicationState
{
    /// <summary>
    /// The token the API requests are made with.
    /// </summary>
    public interface IApiContext
    {
        /// <summary>
        /// Null when no context is set.
        /// </summary>
        RememberToken? GetOrDefault();
    }
}
