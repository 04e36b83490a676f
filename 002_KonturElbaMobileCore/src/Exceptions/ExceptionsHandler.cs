/*
 * Turns a caught exception into user feedback. Handle walks the elements returned by
 * exception.Flatten(). The first element that matches a case decides the outcome and returns at
 * once. If nothing matches, the original exception is logged as an error and rethrown wrapped in a
 * new Exception. Outcomes range from debug logging only for cancellations, through plain or
 * support alerts, to logout with navigation to the login screen, and to prompts to register or
 * pay. Plain alerts go through IDialogs, and support alerts are delegated to
 * DomainExceptionAlertProcessor.
 */
using System.Net.Http;
using Kontur.Elba.Mobile.Core.Api.Exceptions;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

using StringHelpers = Kontur.Elba.Mobile.Core.Helpers.StringHelpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;

using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ApplicationState;
using System;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;

using Newtonsoft.Json;
using System.Net;

namespace Kontur.Elba.Mobile.Core.Exceptions
{
    public class ExceptionsHandler
    {
        private readonly UIObsoleteAppVersionExceptionBox obsoleteAppVersionExceptionBox;
        private readonly Session session;
        private readonly UIUpdatedMarker uiUpdatedMarker;
        private readonly ICurrentPlatformDetector platformDetector;
        private readonly Helpers.LogoutHelper logoutHelper;
        private readonly DomainExceptionAlertProcessor domainExceptionAlertProcessor;
        private readonly IScreenNavigator screenNavigator;
        private readonly ILog log;
        private readonly IDialogs dialogs;

        /// <summary>
        /// Serializes reads of the shared NetworkStateAvailability flag when several failures are
        /// handled at once.
        /// </summary>
        private readonly object networkStateAvailabilityErrorLock = new object();

        public ExceptionsHandler(UIObsoleteAppVersionExceptionBox obsoleteAppVersionExceptionBox, IScreenNavigator screenNavigator, ILog log,
            IDialogs dialogs, Session session, UIUpdatedMarker uiUpdatedMarker, ICurrentPlatformDetector currentPlatformDetector,
            Helpers.LogoutHelper logoutHelper, DomainExceptionAlertProcessor domainExceptionAlertProcessor)
        {
            this.obsoleteAppVersionExceptionBox = obsoleteAppVersionExceptionBox;
            this.session = session;
            this.uiUpdatedMarker = uiUpdatedMarker;
            this.screenNavigator = screenNavigator;
            this.log = log;
            this.dialogs = dialogs;
            this.platformDetector = currentPlatformDetector;
            this.logoutHelper = logoutHelper;
            this.domainExceptionAlertProcessor = domainExceptionAlertProcessor;
        }

        public void Handle(Exception exception)
        {
            var exceptions = exception.Flatten();

            foreach (var e in exceptions)
            {
                // Type patterns are tested from top to bottom, so each subclass case sits above
                // its base. Examples are TaskCanceledException before OperationCanceledException,
                // EntityNotFoundException before ElbaException, and NetworkUnavailableException
                // and RetryRequestException before WebException. Moving a base case above its
                // subclass makes the subclass case unreachable, which the compiler rejects.
                switch (e)
                {
                    // Cancellations are only debug-logged, and the user sees no alert.
                    case System.Threading.Tasks.TaskCanceledException tce:
                        log.Debug("TaskCanceledException", tce);
                        return;

                    case System.OperationCanceledException oce:
                        log.Debug("OperationCanceledException", oce);
                        return;

                    // Assertion failures are logged as warnings without any alert.
                    case AssertionFailureException afe:
                        LogError(afe);
                        return;

                    case ObsoleteAppVersionException ex:
                        this.obsoleteAppVersionExceptionBox.ShowAlertIfNeed();
                        return;

                    case AuthenticationException ex:
                        HandleAuthenticationException();
                        return;

                    case EntityNotFoundException ex:
                        // The UI is marked as needing an update before navigating, then the
                        // dashboard shows the exception's user text as an alert.
                        this.uiUpdatedMarker.SetNeedToUpdate();
                        this.screenNavigator.GotoDashboardAndShowAlert(ex.UserExceptionText);
                        return;

                    case FreeDocumentsCountLimitReachedException ex:
                        HandleFreeDocumentsCountLimitReachedException(ex);
                        return;

                    case NotPaidDocumentCreationLimitedException ex:
                        this.ShowAlert(this.CreateUserShouldPayForDocumentsMessage(ex.DocumentType));
                        return;

                    case NotPaidKdrLineCreationException ex:
                        ShowAlert(this.CreateUserShouldPayForKdrLinesMessage(ex.IsCredit));
                        return;

                    // NetFirstTimeUnavailable returns the stored alert-appeared flag. When it is
                    // true the failure is dropped silently; when it is false the no-network alert
                    // is shown.
                    case NetworkUnavailableException ex:
                        lock (this.networkStateAvailabilityErrorLock)
                        {
                            if (NetworkStateAvailability.Instance.NetFirstTimeUnavailable())
                            {
                                return;
                            }
                        }

                        this.dialogs.ShowNoNetworkAlert();
                        return;

                    // Mobile API errors get a plain alert and API domain errors get the support
                    // alert; both are logged as warnings.
                    case ApiMobileException ex:
                        this.ShowAlert(ex.UserExceptionText);
                        LogError(ex);
                        return;

                    case ApiDomainException ex:
                        ShowDomainExceptionAlert(ex.UserExceptionText);
                        LogError(ex);
                        return;

                    case RetryRequestException ex:
                        // Title and message are fixed texts; the exception's own message only
                        // reaches the log.
                        ShowAlert("Ошибка связи с сервером!", "Сервер не ответил после 5 попыток");
                        LogError(ex);
                        return;

                    // This case also catches ElbaWebException subclasses not matched above, such
                    // as InvalidHttpStatusCodeException. An empty user text falls back to the
                    // generic server connection error.
                    case ElbaWebException ex:
                        ShowAlert(StringHelpers.IsFilled(ex.UserExceptionText) ? ex.UserExceptionText : "Ошибка связи с сервером!");
                        return;

                    case System.Net.WebException ex:
                        ShowAlert("Ошибка связи с сервером!");
                        return;

                    case System.Net.Http.HttpRequestException ex:
                        ShowAlert("Ошибка связи с сервером!");
                        return;

                    // JSON parse failures use the support alert with a fixed text.
                    case JsonReaderException ex:
                        ShowDomainExceptionAlert("Сервер не смог обработать запрос. Попробуйте позже или напишите нам об ошибке. (ошибка разбора JSON)");
                        LogError(ex);
                        return;

                    // An ElbaException without user text is logged, but nothing is shown to the
                    // user.
                    case Exceptions.ElbaException ex:
                        if (StringHelpers.IsFilled(ex.UserExceptionText))
                            ShowAlert(ex.UserExceptionText);
                        LogError(ex);
                        return;

                    // Scope violations are handled the same way as authentication failures.
                    case Storage.ScopeViolationException _:
                        HandleAuthenticationException();
                        return;

                    // Shows the obsolete-version alert unconditionally, unlike the ShowAlertIfNeed
                    // call used for ObsoleteAppVersionException.
                    case ApiRestrictionsException _:
                        this.obsoleteAppVersionExceptionBox.ShowAlert();
                        return;
                }              
            }

            // Reached only when no element matched any case. Wrapping keeps the failure visible to
            // the caller.
            this.log.Error("unhandled exception", exception);
            throw new Exception("unhandled exception", exception);
        }

        private void HandleAuthenticationException()
        {
            // Without a restorable session nothing happens. With one, the user is logged out and
            // the screen history is reset to the prelogin screen, with an alert asking for the
            // password again.
            if (this.session.CanRestore())
            {
                this.logoutHelper.Logout();

                this.screenNavigator.GoTo(LoginModelType, ScreenHistory.Reset,
                    new AlertData()
                    {
                        Message = "Пожалуйста, введите пароль заново"
                    });
            }
        }

        private void HandleFreeDocumentsCountLimitReachedException(FreeDocumentsCountLimitReachedException freeDocumentsCountLimitReachedException)
        {
            // Only bills and invoices get the registration prompt, whose main button pushes the
            // prelogin screen. Other document types get the paid-tariff message.
            if (freeDocumentsCountLimitReachedException.DocumentType == MobileDocumentType.Bill || freeDocumentsCountLimitReachedException.DocumentType == MobileDocumentType.Invoice)
            {
                this.dialogs.NewAlert()
                    .SetMessage("Зарегистрируйтесь, чтобы создать более 5 счетов")
                    .SetMainButton(
                        new ButtonForAlert("Зарегистрироваться", () => this.screenNavigator.GoTo(LoginModelType, ScreenHistory.Push)), 
                        false
                    )
                    .Show();
            }
            else
            {
                this.ShowAlert(this.CreateUserShouldPayForDocumentsMessage(freeDocumentsCountLimitReachedException.DocumentType));
            }
        }

        private string CreateUserShouldPayForKdrLinesMessage(bool isCredit)
        {
            // isCredit true selects "списания" and false selects "поступления" in the message.
            return $"Оплатите любой тариф, чтобы создавать новые {(isCredit ? "списания" : "поступления")}";
        }

        private string CreateUserShouldPayForDocumentsMessage(MobileDocumentType documentType)
        {
            var genetiveMultiple = documentType.GetGenetiveMultipleTitle();

            var platform = this.platformDetector.GetPlatform();
            // Android gets the message on one line; every other platform gets a version broken
            // into four lines with \n.
            switch (platform)
            {
                case MobilePlatform.Android:
                    return $"Оплатите тариф «Бизнес» или «Премиум», чтобы создавать новые {genetiveMultiple}";
                default:
                    return $"Оплатите тариф\n«Бизнес» или «Премиум»,\nчтобы создавать\nновые {genetiveMultiple}";
            }
        }

        private void LogError<TError>(TError exception) where TError : Exception
        {
            // The text is the same fixed string for every exception type; the details travel in
            // the exception passed to the log.
            this.log.Warning("Handled TError", exception);
        }

        private void ShowAlert(string message)
        {
            this.dialogs.NewAlert().SetMessage(message).Show();
        }

        private void ShowDomainExceptionAlert(string message)
        {
            this.domainExceptionAlertProcessor.ShowDomainExceptionAlert(message);
        }

        private void ShowAlert(string message, string title)
        {
            // SetData receives the title first and the message second, the reverse of this
            // method's parameter order.
            this.dialogs.NewAlert().SetData(title, message).Show();
        }

        /// <summary>
        /// The login target is the prelogin screen's model type, used both for re-login and for the
        /// registration prompt.
        /// </summary>
        private Type LoginModelType => PreloginScreenHelper.ModelType;
    }
}
