/*
 * Carries out a close-current-and-previous-screens action result. On the UI thread it asks the
 * screen navigator to close screens, passing the result's SkipScreens value through unchanged.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class CloseFocusCreatingScreenActionExecutor : IActionResultExecutor<CloseCurrentAndPreviosScreensActionResult>
	{
		private readonly IScreenNavigator screenNavigator;
		private readonly IUiThread uiThread;

		public CloseFocusCreatingScreenActionExecutor(IScreenNavigator screenNavigator, IUiThread uiThread)
		{
			this.screenNavigator = screenNavigator;
			this.uiThread = uiThread;
		}

		public void Execute(CloseCurrentAndPreviosScreensActionResult actionResult)
		{
			uiThread.Invoke(() =>
			{
				screenNavigator.CloseCurrentAndPreviousScreens(actionResult.SkipScreens);
			});
		}
	}
}
