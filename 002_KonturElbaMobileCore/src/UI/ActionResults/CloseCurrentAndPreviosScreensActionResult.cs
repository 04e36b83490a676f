/*
 * Asks for the current screen and earlier ones to close.
 */
using System.Diagnostics.CodeAnalysis;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;

namespace Kontur.Elba.Mobile.Core.UI.ActionResults
{
    [ExcludeFromCodeCoverage]
    public class CloseCurrentAndPreviosScreensActionResult : IActionResult
    {
        public int SkipScreens { get; private set; }

        /// <summary>
        /// SkipScreens defaults to 0; how it is counted is up to the executor.
        /// </summary>
        public CloseCurrentAndPreviosScreensActionResult(int skipScreens = 0)
        {
            SkipScreens = skipScreens;
        }
    }
}
