/*
 * Loads marketing content asynchronously as a ContentResponse.
 */
namespace Kontur.Elba.Mobile.Core.MarketingContent
{
    using System.Threading.Tasks;

    public interface IContentApi
    {
        Task<ContentResponse> GetContent();
    }
}
