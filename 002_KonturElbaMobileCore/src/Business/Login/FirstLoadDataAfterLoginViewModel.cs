/*
 * Shows progress while a loading task started elsewhere finishes after login, then moves on. Init
 * supplies that task together with its progress source. LoadDataAsync copies each progress report
 * into Progress and awaits the task. On success it opens the entry screen and resets history; on
 * any failure it logs the user out and returns to the prelogin screen with an alert. PIN-code
 * locking and the demo registration block are both turned off for this screen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Async;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Exceptions;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.Login
{
    public class FirstLoadDataAfterLoginViewModel : ElbaViewModel, IAsynchronousModel, IInitableModel<FirstLoadDataAfterLoginViewModel.Input>
    {
        private readonly Gateway gateway;
        private readonly IDialogs dialogs;
        private readonly ILog log;
        private readonly Session session;
        private readonly PreloginScreenHelper preloginScreenHelper;
        private readonly LogoutHelper logoutHelper;
        private Input input;
        /// <summary>
        /// The PIN lock cannot interrupt this screen while loading runs.
        /// </summary>
        public override bool CanPinCoded => false;
        public override DemoRegistrationBlockMode DemoRegistrationBlockMode => DemoRegistrationBlockMode.Hidden;

        public FirstLoadDataAfterLoginViewModel(
            IDialogs dialogs, ILog log, Gateway gateway, Session session, PreloginScreenHelper preloginScreenHelper,
            LogoutHelper logoutHelper)
        {
            this.gateway = gateway;
            this.dialogs = dialogs;
            this.log = log;
            this.session = session;
            this.preloginScreenHelper = preloginScreenHelper;
            this.logoutHelper = logoutHelper;
        }


        /// <summary>
        /// Completion as a fraction, written by the progress handler attached in LoadDataAsync.
        /// </summary>
        public double Progress { get; private set; }
        /// <summary>
        /// Turns the fraction into a whole percentage; for example 0.37 gives 37, and the cast
        /// truncates, so 0.999 gives 99.
        /// </summary>
        public int AndroidProgress => (int)(Progress * 100);

        public void Init(Input theInput)
        {
            input = theInput;
        }

        /// <summary>
        /// Progress and LoadingTask must belong to the same job, since progress is shown from the
        /// first while the second is awaited.
        /// </summary>
        public class Input
        {
            public ContextProgress<double> Progress { get; set; }
            public Task LoadingTask { get; set; }
        }

        /// <summary>
        /// Init must have run, because input is read here without a null check. The cancellation
        /// token is not consulted.
        /// </summary>
        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // A handler is added on every call and is not removed here.
            input.Progress.OnProgress += completion =>
            {
                this.Progress = completion;
            };
            try
            {
                // Awaiting the task rethrows its failure here, where the catch blocks sort it.
                await input.LoadingTask;
            }
            catch (NetworkUnavailableException)
            {
                // The user is logged out before the screen switches, so the prelogin screen opens
                // with no session.
                logoutHelper.Logout();
                return preloginScreenHelper.GoToAndReset(new AlertData()
                {
                    Message = "Изменения сохранены в приложении и будут отражены в системе при обновлении данных",
                    Title = "Нет соединения с интернетом"
                });
            }
            catch (Exception exception)
            {
                // Unexpected failures are logged as warnings before the same logout and return to
                // the prelogin screen.
                log.Warning("FirstLoadDataAfterLoginViewModel Exception", exception);
                logoutHelper.Logout();
                return preloginScreenHelper.GoToAndReset(new AlertData()
                {
                    Message = "Что-то пошло не так. Попробуйте позже или напишите нам об ошибке.",
                });
            }
            return new GoToFullscreenActionResult(gateway.GetEntryModel(true), ScreenHistory.Reset); //хочу сбросить историю
        }
    }
}
