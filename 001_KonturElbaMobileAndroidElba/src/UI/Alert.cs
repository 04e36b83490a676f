/*
 * Shows Android alert dialogs built from platform-neutral alert data and returns the user's
 * outcome as a task of IActionResult. ShowAsync posts the dialog building to the UI thread and
 * returns a TaskCompletionSource's task. Buttons, the dismiss listener or the cancel listener each
 * complete that task with TrySetResult, so whichever sets a result first wins and later attempts
 * are ignored. Button handlers run through InvokeButtonForAlert, which awaits async handlers and
 * sends exceptions to a lazily created ExceptionsHandler. Show is a fire-and-forget wrapper over
 * ShowAsync.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;

using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	using AlertDialog = global::Android.App.AlertDialog;

	public class Alert : IAlert
	{
		/// <summary>
		/// Built from the injected factory only when a button handler first throws, not at
		/// construction.
		/// </summary>
		private readonly Lazy<ExceptionsHandler> exceptionHandler;
		private readonly IUiThread uiThread;
		private readonly AlertDialogHelper alertDialogHelper;

		public Alert(Func<ExceptionsHandler> exceptionsHandlerFactory, IUiThread uiThread, AlertDialogHelper alertDialogHelper)
		{
			this.alertDialogHelper = alertDialogHelper;
			this.exceptionHandler = new Lazy<ExceptionsHandler>(exceptionsHandlerFactory);
			this.uiThread = uiThread;
		}

		public Task<IActionResult> ShowAsync(AlertData data, ButtonForAlert mainAlertButton, bool mainButtonIsDestructive,
			bool hideButtonIsDestructive, ButtonForAlert hideAlertButton,
			Func<IActionResult> onDissmissAction, bool iosLeftAlignedMiniText,
			bool boldOnMainButtonOnIos,
			ButtonForAlert secondButton = null)
		{
			var taskCompletionSource = new TaskCompletionSource<IActionResult>();

			uiThread.Invoke(() =>
			{
				ShowAsyncOnUi(data, mainAlertButton, mainButtonIsDestructive, hideButtonIsDestructive,
					hideAlertButton, taskCompletionSource, onDissmissAction, secondButton);
			});

			return taskCompletionSource.Task;
		}

		public void Show(AlertData data, ButtonForAlert mainAlertButton, bool mainButtonIsDestructive,
			bool hideButtonIsDestructive, ButtonForAlert hideAlertButton, Func<IActionResult> onDissmissAction,
			bool boldMainButtonOnIos, ButtonForAlert secondButton = null)
		{
			// The ShowAsync task is awaited inside Task.Run, so the caller gets no result and any
			// exception stays in that unobserved task.
			Task.Run(async () =>
			{
				await ShowAsync(data, mainAlertButton, mainButtonIsDestructive, hideButtonIsDestructive,
					hideAlertButton, onDissmissAction, false, boldMainButtonOnIos, secondButton);
			});
		}

		private void ShowAsyncOnUi(AlertData data, ButtonForAlert mainAlertButton,
			bool mainButtonIsDestructive, bool hideButtonIsDestructive,
			ButtonForAlert hideAlertButton,
			TaskCompletionSource<IActionResult> taskCompletionSource, Func<IActionResult> onDissmissAction, ButtonForAlert secondButton = null)
		{
			var dialogBuilder = NewBuilder();

			SetData(dialogBuilder, data);
			// With a second button the slots shift: the main button stays positive,
			// hideAlertButton goes to the neutral slot and secondButton to the negative slot, so
			// hideButtonIsDestructive then colours secondButton.
			if (secondButton != null)
			{
				SetMainButton(dialogBuilder, mainAlertButton, taskCompletionSource);
				SetSecondButton(dialogBuilder, hideAlertButton, taskCompletionSource);
				SetHideButton(dialogBuilder, secondButton, taskCompletionSource);
			}
			else
			{
				SetMainButton(dialogBuilder, mainAlertButton, taskCompletionSource);
				SetHideButton(dialogBuilder, hideAlertButton, taskCompletionSource);
			}
			SetOnDissmissAction(dialogBuilder, onDissmissAction, taskCompletionSource);

			var dialog = dialogBuilder.Create();
			// Destructive buttons are coloured red; the colouring is deferred to the Show event
			// because AlertDialog.GetButton returns no button before the dialog is shown.
			if (mainButtonIsDestructive)
				SetButtonColor(dialog, DialogButtonType.Positive, Color.ParseColor("#D50000"));
			if (hideButtonIsDestructive)
				SetButtonColor(dialog, DialogButtonType.Negative, Color.ParseColor("#D50000"));

			alertDialogHelper.ShowSafe(dialog);
		}

		private void SetOnDissmissAction(AlertDialog.Builder dialogBuilder, Func<IActionResult> onDissmissAction, TaskCompletionSource<IActionResult> taskCompletionSource)
		{
			// With a dismiss action, completion comes from the dismiss listener, which Android
			// calls however the dialog closes; without one, only a cancel (back key or outside
			// tap) completes it with NoActionResult, and button presses complete it otherwise.
			if (onDissmissAction != null)
				dialogBuilder.SetOnDismissListener(new DialogOnDismissListener(() =>
				{
					taskCompletionSource.TrySetResult(onDissmissAction());
				}));
			else
				dialogBuilder.SetOnCancelListener(new DialogInterfaceOnCancelListener(() =>
				{
					taskCompletionSource.TrySetResult(new NoActionResult());
				}));
		}

		private void SetMainButton(AlertDialog.Builder builder, ButtonForAlert mainAlertButton,
			TaskCompletionSource<IActionResult> completionSource)
		{
			// The main button is required; a null one throws with the parameter name as the
			// message.
			if (mainAlertButton == null)
			{
				throw new NullReferenceException(nameof(mainAlertButton));
			}

			// The click is posted back to the UI thread so the possibly async handler runs there
			// and its result completes the task.
			builder.SetPositiveButton(mainAlertButton.Text, (_, __) =>
			{
				uiThread.Invoke(async () =>
				{
					await InvokeButtonForAlert(mainAlertButton, completionSource);
				});
			});
		}

		private void SetHideButton(AlertDialog.Builder builder, ButtonForAlert hideAlertButton,
			TaskCompletionSource<IActionResult> completionSource)
		{
			// A null button just leaves the negative slot empty.
			if (hideAlertButton == null)
			{
				return;
			}

			builder.SetNegativeButton(hideAlertButton.Text, (_, __) =>
			{
				uiThread.Invoke(async () =>
				{
					await InvokeButtonForAlert(hideAlertButton, completionSource);
				});
			});
		}

		/// <summary>
		/// Places the given button in the neutral slot; ShowAsyncOnUi passes hideAlertButton here
		/// when a second button exists.
		/// </summary>
		private void SetSecondButton(AlertDialog.Builder builder, ButtonForAlert hideAlertButton,
			TaskCompletionSource<IActionResult> completionSource)
		{
			if (hideAlertButton == null)
			{
				return;
			}

			builder.SetNeutralButton(hideAlertButton.Text, (_, __) =>
			{
				uiThread.Invoke(async () =>
				{
					await InvokeButtonForAlert(hideAlertButton, completionSource);
				});
			});
		}

		private void SetButtonColor(AlertDialog dialog, DialogButtonType buttonType, Color color)
		{
			// Runs on every show of this dialog, once the buttons exist.
			dialog.ShowEvent += (_, __) =>
			{
				var button = dialog.GetButton((int)buttonType);
				// Null-conditional in case the dialog has no button of that type.
				button?.SetTextColor(color);
			};
		}

		private async Task InvokeButtonForAlert(ButtonForAlert button, TaskCompletionSource<IActionResult> completionSource)
		{
			try
			{
				IActionResult result;
				// Async handlers are awaited; either result completes the task unless it is
				// already completed.
				if (button.IsAsync())
					result = await button.AsyncOnClick();
				else
					result = button.OnClick();

				completionSource.TrySetResult(result);
			}
			catch (Exception e)
			{
				// A failing handler completes the task with NoActionResult unless a listener has
				// already completed it.
				exceptionHandler.Value.Handle(e);
				completionSource.TrySetResult(new NoActionResult());
			}
		}

		private void SetData(AlertDialog.Builder builder, AlertData data)
		{
			var title = data.Title;
			var message = data.Message;

			// Title-only alerts get a custom 20sp title view; otherwise the plain title is set and
			// a filled message goes into a 16sp body view. Example: title "A", empty message gives
			// the custom title; title "A", message "B" gives SetTitle("A") plus the message view.
			if (title.IsFilled())
				builder.SetTitle(title);

			if (title.IsFilled() && message.IsNotFilled())
			{
				// Views are built with the context kept for loading resource values, while the
				// builder uses the one kept for showing dialogs.
				var context = ContextKeeper.Instance.SafetyGet(ContextGet.LoadResourceValues);
				var titleView = new SpecialTextView(context);
				titleView.SetTextColor(UIHelpersAndroid.GetColorObjectCrossplatform(context, Resource.Color.text_primary_extradark));
				titleView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 20);
				titleView.Text = title;
				titleView.SetPadding(context.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_start),
					context.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_top),
					context.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_start),
					context.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_bottom));
				builder.SetCustomTitle(titleView);
			}
			else if (message.IsFilled())
			{
				var textContext = ContextKeeper.Instance.SafetyGet(ContextGet.LoadResourceValues);
				var messageView = new SpecialTextView(textContext);
				messageView.SetTextColor(UIHelpersAndroid.GetColorObjectCrossplatform(textContext, Resource.Color.text_primary_extradark));
				messageView.SetTextSize(global::Android.Util.ComplexUnitType.Sp, 16);
				messageView.SetLineSpacing(8, 1);
				messageView.Text = message;
				messageView.SetPadding(textContext.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_start),
					textContext.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_top),
					textContext.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_start),
					textContext.Resources.GetDimensionPixelSize(Resource.Dimension.alert_padding_bottom));
				builder.SetView(messageView);
			}
		}

		private AlertDialog.Builder NewBuilder()
		{
			// Uses the AlertTheme style for every dialog built here.
			return new AlertDialog.Builder(ContextKeeper.Instance.SafetyGet(ContextGet.ShowDialog), Resource.Style.AlertTheme);
		}
	}
}
