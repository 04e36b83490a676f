/*
 * Opens screens as Android activities for view model types, and passes results back from closing
 * screens. The callback given to GoTo is parked by target type in ContinuationFirstData. When the
 * intent is built, one entry is pushed onto Continuations for each screen opened: either a wrapper
 * around that callback or null. Closing pops the top entry into ActualCallback, together with the
 * closing modal model's output. CallActualCallback then runs it once and clears it. The view
 * context goes to the new activity through NextScreenViewAndContextKeeper, not through the intent.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.AndroidElba.Screens.Dashboard;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.View;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Android.Support.V7.App;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using SimpleContainer;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.AndroidElba.UI;
using Kontur.Elba.Mobile.Core.Business.Requisites;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class ScreenNavigator : IScreenNavigator
    {
        private readonly IDialogs dialogs;
        private readonly AlertDialogHelper alertDialogHelper;
        public const string TargetModelTypeBundleKey = "TargetModelTypeBundleKey";

        /// <summary>
        /// A later GoTo to the same type replaces the callback stored here. An entry leaves only
        /// when a modal model of that type takes it.
        /// </summary>
        private readonly Dictionary<Type, Action<object>> ContinuationFirstData =
            new Dictionary<Type, Action<object>>();

        /// <summary>
        /// The top entry belongs to the current screen. Pops happen on close, on back, on
        /// RemoveLast and in CloseCurrentAndPreviousScreens.
        /// </summary>
        private readonly Stack<Action<object>> Continuations = new Stack<Action<object>>();

        public ScreenNavigator(IDialogs dialogs, AlertDialogHelper alertDialogHelper)
        {
            this.dialogs = dialogs;
            this.alertDialogHelper = alertDialogHelper;
        }

        private Action ActualCallback { get; set; }

        /// <summary>
        /// Runs the pending callback at most once. A second call finds null and does nothing.
        /// </summary>
        public void CallActualCallback()
        {
            ActualCallback?.Invoke();
            ActualCallback = null;
        }

        public void GoTo(Type targetViewModelType, ScreenHistory history, object dataSource)
        {
            GoTo(targetViewModelType, history, dataSource, callback: null);
        }

        public void GoTo(Type targetViewModelType, ScreenHistory historyAction = ScreenHistory.Push, object data = null,
            Action<object> callback = null, bool isFullscreen = false, bool firstStart = false,
            bool forceScreenOpening = false, bool animation = true, bool isModal = false, bool forBackPressed = false,
            bool remainOverlays = false, bool hideAllNotFullscreenOverlays = false)
        {
            // For single-top screens, when the current activity already shows this model type, it
            // is closed first. That pops its stack entry, so the new copy replaces it rather than
            // stacking on it.
            if (typeof(ISingleTopCopyOfScreen).IsAssignableFrom(targetViewModelType))
            {
                var controller = ActivityKeeper.Instance.Activity as IBaseElbaActivity;
                var modelType = controller?.GetModel().GetType();
                if (modelType == targetViewModelType)
                {
                    Close();
                }
            }

            if (hideAllNotFullscreenOverlays)
                alertDialogHelper.HideAll();
            // Read before any navigation happens. It tells whether the PIN screen must be reopened
            // over the target once that starts.
            var pinOverlay = remainOverlays && ActivityKeeper.Instance.Activity is PinCodeEnterActivity;
            // Closed as by the back button: the current screen's entry is popped and its callback runs.
            if (forBackPressed)
                SetActualCallback();
            // Finished by RemoveLast below: the current screen's entry goes with it.
            else if (historyAction == ScreenHistory.RemoveLast && !Continuations.IsEmpty())
                Continuations.Pop();

            // Besides building the intent, this registers the callback and pushes this screen's
            // stack entry.
            var intent = CreateIntent(targetViewModelType, historyAction, data, callback, isModal);
            StartActivityByIntent(intent);
            if (pinOverlay)
                GoTo(typeof(PinCodeEnterViewModel), data: new PinCodeEnterViewModel.InitData { AlreadyLogined = true });
        }

        private static void StartActivityByIntent(Intent intent)
        {
            // When no context is available for starting activities, the fallback context is not an
            // activity. Android then requires NewTask.
            var context = ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity);
            if (context != null)
            {
                context.StartActivity(intent);
                return;
            }

            context = ContextKeeper.Instance.SafetyGet(ContextGet.NonUIAction);
            intent.AddFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
        }

        public void Close()
        {
            // The closing screen's output and its continuation are taken while its activity is
            // still the current one, before Finish.
            SetActualCallback();
            ActivityKeeper.Instance.Activity?.Finish();
        }

        public void DismissModalScreen()
        {
        }

        public void GoToTab(Type tabViewModel)
        {
            // ReorderToFront brings an existing tabbed activity forward instead of creating a new
            // one. The tab to show goes through the static NextTabModelType, which is set before
            // the start.
            var intent = CreateIntent(typeof(MainPageTabbedModel), ScreenHistory.Normal, null);
            intent.SetFlags(ActivityFlags.ReorderToFront);
            MainPageTabbedActivity.NextTabModelType = tabViewModel;
            StartActivityByIntent(intent);
        }

        public void SetActualCallback()
        {
            // Only models that implement IModalPage supply output. For any other screen, the
            // callback receives null.
            var modalPage = (ActivityKeeper.Instance.Activity as IBaseElbaActivity)?.GetModel() as IModalPage;
            object returnData = null;
            if (modalPage != null)
            {
                returnData = modalPage.Output();
            }

            var callbackAction = Continuations.IsEmpty()
                ? null
                : Continuations.Pop();
            if (callbackAction != null)
            {
                // returnData is captured now, so the callback gets the closed screen's output even
                // though it runs later.
                ActualCallback = () => { callbackAction?.Invoke(returnData); };
            }
            else
            {
                ActualCallback = null;
            }
        }

        public void CloseCurrentAndPreviousScreens(int actionResultSkipScreens)
        {
            // Example: with stack [A, B, C] and 2, C and B are popped here and Close pops A, so
            // A's continuation gets the output. The count must not exceed the stack, since Pop
            // throws when it is empty. Only the current activity is finished here.
            for (var i = 0; i < actionResultSkipScreens; ++i)
            {
                Continuations.Pop();
            }

            Close();
        }

        public void GotoDashboardAndShowAlert(string userExceptionText)
        {
            // On the dashboard the message is shown at once. Elsewhere it becomes the data for a
            // dashboard opened with history cleared and fullscreen set.
            if (ActivityKeeper.Instance.Activity is MainPageTabbedActivity)
            {
                dialogs.NewAlert().SetMessage(userExceptionText).Show();
            }
            else
            {
                GoTo(typeof(MainPageTabbedModel), ScreenHistory.ClearHistoryRoot, userExceptionText, null, true);
            }
        }

        private Intent CreateIntent(Type targetViewModelType, ScreenHistory screenHistory, object nextData,
            Action<object> continuation = null, bool isModal = false)
        {
            // Removing and then adding means an earlier callback for the same type is overwritten
            // and never called.
            if (ContinuationFirstData.ContainsKey(targetViewModelType))
            {
                ContinuationFirstData.Remove(targetViewModelType);
            }
            ContinuationFirstData.Add(targetViewModelType, continuation);

            // The factory builds the model's view context and reports the activity type the intent
            // must start.
            var viewContext = Core.Shared.ElbaApplication.Container.Get<ActivityControllerFactory>()
                .GetContext(targetViewModelType, nextData, out var targetViewType);
            NextScreenViewAndContextKeeper.Instance.ViewContext = viewContext;

            var intent = new Intent(ContextKeeper.Instance.SafetyGet(ContextGet.NonUIAction), targetViewType);
            // An entry is pushed for every screen, with or without a continuation, so the pops on
            // close line up with the screens.
            PushModalPageModelToStack(viewContext.Model, isModal);

            switch (screenHistory)
            {
                case ScreenHistory.ClearHistoryRoot:
                    try
                    {
                        // Errors from finishing the task's activities are ignored, so the new root
                        // screen is still started.
                        ActivityKeeper.Instance?.Activity?.FinishAffinity();
                    }
                    catch (Exception)
                    {
                        // ignored
                    }

                    break;
                case ScreenHistory.ClearHistoryRootWithOutRestart:
                    var activity = ActivityKeeper.Instance.Activity;
                    // Only the splash or PIN screen is finished with its affinity. The new screen
                    // starts in a new task kept out of recents; SetFlags replaces any earlier
                    // flags before AddFlags.
                    if (activity is StartSplashActivity || activity is PinCodeEnterActivity)
                        activity?.FinishAffinity();
                    intent.SetFlags(ActivityFlags.NewTask);
                    intent.AddFlags(ActivityFlags.ExcludeFromRecents);
                    break;
                case ScreenHistory.RemoveLast:
                    (ActivityKeeper.Instance.Activity as Android.App.Activity)?.Finish();
                    break;
                case ScreenHistory.Normal:
                case ScreenHistory.Save:
                    break;
                default:
                    // Any unlisted history mode throws before the intent is returned.
                    throw new ArgumentOutOfRangeException(nameof(screenHistory));
            }

            return intent;
        }

        /// <summary>
        /// A continuation is attached only when the model is a modal page or is opened as one; for other pages the
        /// registered continuation stays in the dictionary until the type is opened again.
        /// </summary>
        private void PushModalPageModelToStack(ElbaViewModel model, bool isModal)
        {
            if ((model is IModalPage || isModal) && ContinuationFirstData.ContainsKey(model.GetType()))
            {
                var continuation = ContinuationFirstData[model.GetType()];
                ContinuationFirstData.Remove(model.GetType());
                // The wrapper allows a null callback, for example a modal opened by GoTo without
                // one.
                Continuations.Push(data => continuation?.Invoke(data));
            }
            else
            {
                // A null entry still takes a slot, so later pops stay aligned with the screens.
                Continuations.Push(null);
            }
        }
    }
}
