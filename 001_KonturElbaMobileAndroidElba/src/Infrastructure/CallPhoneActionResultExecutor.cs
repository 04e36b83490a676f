/*
 * Handles a call-phone action result by opening the phone dialer with the result's number filled
 * in. The intent is built and started inside the UI-thread invoker, using the context held by the
 * context keeper.
 */
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class CallPhoneActionResultExecutor : IActionResultExecutor<CallPhoneActionResult>
	{
		private readonly UiThreadInvoker uiThreadInvoker;

		public void Execute(CallPhoneActionResult actionResult)
		{
			uiThreadInvoker.Invoke(() =>
			{
				// ActionDial only shows the number in the dialer, so the user still has to press
				// call; the number is appended to "tel:" without encoding.
				var intent = new Intent(Intent.ActionDial, global::Android.Net.Uri.Parse("tel:" + actionResult.Phone));
				ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity).StartActivity(intent);
			});
		}

		public CallPhoneActionResultExecutor(UiThreadInvoker uiThreadInvoker)
		{
			this.uiThreadInvoker = uiThreadInvoker;
		}
	}
}
