/*
 * List fragment contract: the same search and filter callbacks, plus an async conditional reload,
 * a settable search-mode flag and a read-only multiselect flag.
 */
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    public interface IBaseListFragment
    {
        Task ReloadDataIfNeed();
        bool InSearchMode { get; set; }
        void OnTextChangedAction(string text);
        void OnSearchEnd();
        void OnSearchBegin();
        bool InMultiselectMode { get; }
        void OnFilterClick();
    }
}
