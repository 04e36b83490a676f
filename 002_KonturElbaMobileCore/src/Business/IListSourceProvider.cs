using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Business
{
    /// <summary>
    /// Gives a list screen its items page by page, either all of them or those matching a search
    /// text.
    /// </summary>
    public interface IListSourceProvider<T>
    {
        IEnumerable<T> GetItems(int skip, int take);

        IEnumerable<T> GetFilteredByTextItems(int skip, int take, string searchText);
    }
}
