namespace Kontur.Elba.Mobile.Core.Infrastructure
{
    /// <summary>
    /// Other applications the app can hand work to.
    /// </summary>
    public enum Applications
    {
        /// <summary>
        /// The cloud signature application.
        /// </summary>
        MyDSS,
        Youtube,
        YandexMaps,

        CryptoPro = MyDSS,
        YouTube = Youtube
    }
}
