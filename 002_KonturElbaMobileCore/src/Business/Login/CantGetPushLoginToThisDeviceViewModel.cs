/*
 * Drives the screen shown when the user has not received the push that confirms a login. Init must
 * run first, because the saga token it stores is used both for polling and for resending.
 * LoadDataAsync asks CompletePushAuthentication for the login state, pausing 2 seconds after each
 * "still waiting" answer. When another answer arrives it keeps that result and closes the screen,
 * and Output hands the result back. SendPushAgain asks the server to resend the push, starts a
 * 20-second cooldown and then runs WaitTimer, which counts Counter down once a second and keeps
 * CounterText in step.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Authentication;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Login;
using Organization = Kontur.Elba.Mobile.Core.DomainModel.Organizations.Organization;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class CantGetPushLoginToThisDeviceViewModel : ElbaViewModel, IInitableModel<CantGetPushLoginToThisDeviceViewModel.InitData>, IModalPage,
                                                         IAsynchronousModel
    {
        /// <summary>
        /// TimerCounter seeds Counter, so a nonzero value opens the screen with the resend cooldown
        /// already running.
        /// </summary>
        public class InitData
        {
            public string SagaToken { get; set; }
            public int TimerCounter { get; set; }
        }

        private readonly AuthenticationApi authenticationApi;
        private readonly SupportEmailHelper supportEmailHelper;
        /// <summary>
        /// Makes the check-and-set of SendPushAgainInProgress atomic, so two quick taps cannot both
        /// pass the check.
        /// </summary>
        private object SendPushAgainLockObject = new object();


        /// <summary>
        /// Set by Init and sent unchanged with every resend and polling request.
        /// </summary>
        private string pushSagaToken;


        public CantGetPushLoginToThisDeviceViewModel(AuthenticationApi authenticationApi, SupportEmailHelper supportEmailHelper)
        {
            this.authenticationApi = authenticationApi;
            this.supportEmailHelper = supportEmailHelper;
        }

        public override string Title => "Не получили уведомление";
        public int Counter { get; private set; }
        public string CounterText { get; private set; }
        public bool ResendingInProgress { get; private set; }
        /// <summary>
        /// The countdown text is meant to be visible only while seconds remain.
        /// </summary>
        public bool ShowCounter => Counter > 0;

        /// <summary>
        /// Stays null until the polling in LoadDataAsync ends, so until then Output falls back to
        /// Counter.
        /// </summary>
        private AuthenticationResult authenticationResult;

        /// <summary>
        /// Counts Counter down to zero in one-second steps; for example, 3 produces texts for 3, 2
        /// and 1 and the loop stops at 0. ResendingInProgress turns away a second call while the
        /// loop runs, so the counter is not decremented twice a second.
        /// </summary>
        public async Task<IActionResult> WaitTimer()
        {
            if (Counter > 0 && !ResendingInProgress)
            {
                ResendingInProgress = true;
                while (Counter > 0)
                {
                    // Plural picks which of the three noun forms goes with the current count.
                    CounterText = String.Format("через {0} {1}", Counter, StringHelpers.Plural((decimal)Counter, "секунду", "секунды", "секунд"));
                    await Task.Delay(1000);
                    Counter--;
                }
                ResendingInProgress = false;
            }
            return new NoActionResult();
        }

        /// <summary>
        /// The lock only guards the server call; the countdown is awaited after the flag has been
        /// released.
        /// </summary>
        public async Task<IActionResult> SendPushAgain()
        {
            lock (SendPushAgainLockObject)
            {
                if (SendPushAgainInProgress)
                {
                    return new NoActionResult();    // нельзя нажать пока ответ не вернулся
                }
                SendPushAgainInProgress = true;
            }
            try
            {
                // If ResendPush throws, the finally block still clears the flag, Counter keeps its
                // old value and the exception reaches the caller.
                await authenticationApi.ResendPush(pushSagaToken);
                // 20 seconds must pass before a resend is offered again, and ShowCounter turns
                // true.
                Counter = 20;
            }
            finally
            {
                SendPushAgainInProgress = false;
            }
            // The returned task finishes only when the whole countdown has run.
            return await WaitTimer();
        }
        public IActionResult Support()
        {
            return supportEmailHelper.GetFeedbackActionResult(" (вход по push-уведомлениям)");
        }
        private bool SendPushAgainInProgress;

        /// <summary>
        /// Must run before LoadDataAsync or SendPushAgain, since both use the token stored here.
        /// </summary>
        public void Init(InitData data)
        {
            pushSagaToken = data.SagaToken;
            Counter = data.TimerCounter;
        }

        /// <summary>
        /// Returns the authentication result if polling has finished, or else the remaining
        /// cooldown seconds boxed as an int.
        /// </summary>
        public object Output()
        {
            if (authenticationResult != null)
                return authenticationResult;
            return Counter;
        }

        public async Task<IActionResult> LoadDataAsync(System.Threading.CancellationToken? cancelation)
        {
            AuthenticationResult result = null;
            // The first pass always runs because result starts as null. Any answer other than
            // "still waiting", failures included, ends the loop.
            while (result == null || result.Result == MobileLoginResponse.Result.NeedToWaitPushAnswer)
            {
                // Cancellation is checked only before each request. A request or delay already in
                // progress is not interrupted, and a null token means polling goes on until an
                // answer arrives.
                if (cancelation.HasValue && cancelation.Value.IsCancellationRequested)
                {
                    return new NoActionResult();
                }
                result = await authenticationApi.CompletePushAuthentication(pushSagaToken);
                if (result.Result == MobileLoginResponse.Result.NeedToWaitPushAnswer)
                {
                    await Task.Delay(2000);
                }
            }
            // Stored before the close result is returned, so Output can deliver it to whoever
            // opened the screen.
            this.authenticationResult = result;
            return new CloseScreenActionResult();
        }
    }
}
