/*
 * Asks for the file at FilePath to be opened.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    public class OpenFileActionResult : IActionResult
    {
        public string FilePath { get; }

        public OpenFileActionResult(string filePath)
        {
            FilePath = filePath;
        }
    }
}
