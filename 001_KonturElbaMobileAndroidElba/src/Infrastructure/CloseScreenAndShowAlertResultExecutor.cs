/*
 * Handles a close-screen-and-show-alert result in two steps: it hands the alert message and
 * buttons to the shared data provider, then closes the current screen through the navigator.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class CloseScreenAndShowAlertResultExecutor : IActionResultExecutor<CloseScreenAndShowAlertResult>
	{
		private readonly ScreenNavigator screenNavigator;
		private readonly CloseScreenAndShowAlertResultDataProvider closeScreenAndShowAlertResultDataProvider;

		public CloseScreenAndShowAlertResultExecutor(
			ScreenNavigator screenNavigator,
			CloseScreenAndShowAlertResultDataProvider closeScreenAndShowAlertResultDataProvider)
		{
			this.screenNavigator = screenNavigator;
			this.closeScreenAndShowAlertResultDataProvider = closeScreenAndShowAlertResultDataProvider;
		}

		public void Execute(CloseScreenAndShowAlertResult actionResult)
		{
			// The data is stored before Close, so the provider already holds the alert when
			// navigation starts; a null AlertMessage means ShowAlertIfNeed will show nothing.
			this.closeScreenAndShowAlertResultDataProvider.SetData(actionResult.AlertMessage, actionResult.MainButton, actionResult.HideButton);
			screenNavigator.Close();
		}
	}
}
