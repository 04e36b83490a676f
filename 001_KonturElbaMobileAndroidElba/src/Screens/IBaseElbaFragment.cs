/*
 * Callbacks a fragment receives when search begins or ends, when search text changes and when the
 * filter is clicked.
 */
namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
    public interface IBaseElbaFragment
    {
        void OnSearchEnd();
        void OnSearchBegin();
        void OnTextChangedAction(string text);
        void OnFilterClick();
    }
}
