using System.IO;

namespace Kontur.Elba.Mobile.Core.Business
{
    /// <summary>
    /// A screen model that pages through images; the paging screen titles each page with the text
    /// it gives.
    /// </summary>
    public interface IImagesPreviewModel
    {
        string GetPaginatorText(int currentPage);

        /// <summary>
        /// The images, one page each; empty until they are loaded.
        /// </summary>
        Stream[] ImagesStreams { get; }

        bool Loaded { get; }
    }
}
