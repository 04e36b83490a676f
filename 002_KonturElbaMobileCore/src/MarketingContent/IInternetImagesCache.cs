namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Keeps images downloaded from the internet in the app's files, by URL.
    /// </summary>
    public interface IInternetImagesCache
    {
        byte[] GetImageIfExists(string url);

        Task LoadImageToCache(string url, CancellationToken? cancellationTokenGlobal);

        void RemoveFromCache(string url);
    }
}
