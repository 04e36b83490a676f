/*
 * Drives the DSS confirmation screen for decrypting a letter. Init takes the result of starting
 * the decryption and the letter id, clears two base-class flags, copies the remaining minutes and
 * confirmation wait time, and sets the state from the reported step. The overrides here supply the
 * texts, button titles, status query, retry call and navigation that the DssViewModel base works
 * with. On completion, polling stops, the server is pulled and the letter detail screen opens.
 * Errors open LetterDssErrorViewModel.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Api.Letters;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.DSS;

namespace Kontur.Elba.Mobile.Core.Business.Letters
{
    public class LetterDssViewModel : DssViewModel, IInitableModel<LetterDssViewModel.InitData>
    {
        public class InitData
        {
            public Guid CurrentLetterId { get; }
            public MobileBeginDssOperationResult BeginDssDecryptLettersResult { get; }

            public InitData(MobileBeginDssOperationResult beginDssOperationResult, Guid currentLetterId)
            {
                BeginDssDecryptLettersResult = beginDssOperationResult;
                CurrentLetterId = currentLetterId;
            }
        }

        private readonly IDssDecryptLettersApi dssDecryptLettersApi;
        private readonly IServer server;
        private readonly IClipboard clipboard;
        private readonly IScreenNavigator screenNavigator;

        /// <summary>
        /// Set in Init; used to query the status, to retry with the same certificate and to reopen
        /// the letter after completion.
        /// </summary>
        private Guid currentLetterId;

        protected override string TimeoutErrorText => "Попробуйте открыть документ снова через 30 минут";
        public override bool ShowGotoToTaskListCompleteButton => false;

        /// <summary>
        /// Buttons are hidden while decryption is in progress or completed, and shown in every
        /// other state.
        /// </summary>
        public override bool ShowButtons => State != DssState.InProgress && State != DssState.Completed;

        /// <summary>
        /// Initiation, UnconfirmedOperationInQueue and RequireAdditionalDecryption send the user to
        /// the myDSS app. Timeout restarts decryption. Every other state offers going back.
        /// </summary>
        public override string CompleteButtonTitle
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                    case DssState.UnconfirmedOperationInQueue:
                    case DssState.RequireAdditionalDecryption:
                        return "Перейти в приложение myDSS";
                    case DssState.Timeout:
                        return "Отправить на расшифровку заново";
                    default:
                        return "Вернуться назад";
                }
            }
        }

        /// <summary>
        /// Initiation and RequireAdditionalDecryption share the same title, and so do InProgress
        /// and Completed; unlisted states get an empty title.
        /// </summary>
        public override string ScreenTitle
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                        return "Подтвердите расшифровку";
                    case DssState.RequireAdditionalDecryption:
                        return "Подтвердите расшифровку";
                    case DssState.Timeout:
                        return "Время истекло";
                    case DssState.InProgress:
                    case DssState.Completed:
                        return "Расшифровываем письмо";
                    case DssState.Canceled:
                        return "Вы отменили расшифровку";
                    case DssState.UnconfirmedOperationInQueue:
                        return "Неподтвержденная операция в\u00A0приложении myDSS";
                    case DssState.UnknownError:
                        return "Не получилось расшифровать";
                    case DssState.NoInternet:
                        return "Нет интернета";
                    default:
                        return string.Empty;
                }
            }
        }

        public override string Text
        {
            get
            {
                switch (State)
                {
                    case DssState.Initiation:
                        return $"Подтвердите операцию в\u00A0мобильном приложении myDSS в\u00A0течение {GetMinutesText(RemainingMinutes)}";
                    case DssState.Timeout:
                        // Timeout reports the full SessionConfirmationWaitTime, not the minutes
                        // that were remaining.
                        return $"Вы не подтвердили расшифровку в\u00A0приложении в\u00A0течение {GetMinutesText(SessionConfirmationWaitTime)}. Отправьте документ на расшифровку заново";
                    case DssState.Canceled:
                        return $"Вы отклонили операцию в приложении myDSS";
                    case DssState.UnconfirmedOperationInQueue:
                        return $"Подтвердите её или откажитесь, затем откройте документ заново";
                    case DssState.UnknownError:
                        return "Попробуйте позже. Если ошибка повторится, <a href='#'>напишите в\u00A0поддержку</a>";
                    case DssState.NoInternet:
                        return "Когда интернет появится, расшифровка письма продолжится, а пока можно выйти из письма";
                    case DssState.RequireAdditionalDecryption:
                        return "Вы поменяли сертификат, поэтому операцию нужно подтвердить дважды";
                    default:
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// Non-null only in UnknownError when certificate info exists. It lists the certificate
        /// name and validity dates, with spaces made non-breaking. The same text is copied on long
        /// press and appended to the support chat message.
        /// </summary>
        public override string AdditionalText
        {
            get
            {
                if (State != DssState.UnknownError || BeginDssOperationResult?.CertificateInfo == null)
                {
                    return null;
                }

                return $"Для поддержки: подпись {BeginDssOperationResult.CertificateInfo.Name.ReplaceSpacesWithNbsp()}\n" +
                       $"(срок действия с\u00A0{BeginDssOperationResult.CertificateInfo.ValidFrom.ReplaceSpacesWithNbsp()} " +
                       $"по\u00A0{BeginDssOperationResult.CertificateInfo.ValidTo.ReplaceSpacesWithNbsp()})";
            }
        }

        public LetterDssViewModel(IDialogs dialogs, WaitWindowHelper waitWindowHelper, INetworkAvailability networkAvailability, ISentryAppender sentryAppender,
                                  IApplicationsDetector applicationsDetector, SynchronizationTimestamp synchronizationTimestamp, DssHelper dssHelper,
                                  IDssDecryptLettersApi dssDecryptLettersApi, IServer server, IClipboard clipboard, IScreenNavigator screenNavigator,
                                  ChatScreenNavigationHelper chatScreenNavigationHelper)
            : base(dialogs, waitWindowHelper, networkAvailability, sentryAppender, applicationsDetector, synchronizationTimestamp, dssHelper,
                   chatScreenNavigationHelper)
        {
            this.dssDecryptLettersApi = dssDecryptLettersApi;
            this.server = server;
            this.clipboard = clipboard;
            this.screenNavigator = screenNavigator;
        }

        /// <summary>
        /// The two flags are cleared before the state is set, so nothing from an earlier operation
        /// carries over. Data and its Status are dereferenced directly and must not be null.
        /// SetState runs last, after the minutes and letter id it may depend on are in place.
        /// </summary>
        public void Init(InitData data)
        {
            UserMovedToDssFromUnconfirmedOperationInQueue = false;
            SuccessFromMyDss = false;
            BeginDssOperationResult = data.BeginDssDecryptLettersResult;

            RemainingMinutes = data.BeginDssDecryptLettersResult.Status.RemainingMinutes;
            SessionConfirmationWaitTime = data.BeginDssDecryptLettersResult.Status.SessionConfirmationWaitTime;
            currentLetterId = data.CurrentLetterId;

            SetState(data.BeginDssDecryptLettersResult.Status.Step);
        }

        public override IActionResult AdditionalTextLongClick()
        {
            // In states other than UnknownError, AdditionalText is null, and that is what gets
            // passed to the clipboard.
            clipboard.PutString(AdditionalText);
            return base.AdditionalTextLongClick();
        }

        /// <summary>
        /// Cancelling only closes the screen; no decryption API call is made here.
        /// </summary>
        protected override Task<IActionResult> CancelDssOperation()
        {
            return Task.FromResult((IActionResult)ElbaViewModel.Close());
        }

        /// <summary>
        /// Polling stops first, so GetStatus is not queried during navigation. The server pull is
        /// awaited before the detail screen opens, and LetterDetailViewModel is then opened for
        /// currentLetterId with SkipMyself and forBackPressed.
        /// </summary>
        protected override async Task OnCompleted()
        {
            StopPolling();
            await server.Pull();
            screenNavigator.GoTo(typeof(LetterDetailViewModel), ScreenHistory.SkipMyself, currentLetterId, forBackPressed: true);
        }

        /// <summary>
        /// Restarts decryption of the same letter with the same certificate, for example after a
        /// Timeout.
        /// </summary>
        protected override async Task<MobileBeginDssOperationResult> RetryDssOperation()
        {
            return await dssDecryptLettersApi.BeginDecryptLettersWithSameCertificate(currentLetterId);
        }

        /// <summary>
        /// Without a saga id there is no operation to query, so the status is reported as Success
        /// right away.
        /// </summary>
        protected override Task<MobileDssOperationStatus> GetStatus()
        {
            if (BeginDssOperationResult?.DssSagaId != null)
            {
                return dssDecryptLettersApi.GetDecryptionStatus(currentLetterId, BeginDssOperationResult.DssSagaId.Value);
            }

            return Task.FromResult(new MobileDssOperationStatus { Step = MobileDssSagaStep.Success });
        }

        protected override Task<IActionResult> GoBack()
        {
            return Task.FromResult((IActionResult)ElbaViewModel.Close());
        }

        protected override IActionResult ShowError(DssErrorState errorState, string title, string message)
        {
            return ElbaViewModel.GoToFullscreen<LetterDssErrorViewModel, LetterDssErrorViewModel.InitData>(new LetterDssErrorViewModel.InitData
            {
                State = errorState,
                Title = title,
                Message = message
            }, ScreenHistory.SkipMyself);
        }

        /// <summary>
        /// Only UnknownError opens the support chat, with the certificate details from
        /// AdditionalText added to the message; other states return no action.
        /// </summary>
        public override IActionResult GoToSupport()
        {
            return State == DssState.UnknownError
                ? ChatScreenNavigationHelper.GoToChat($"Привет! Не получилось расшифровать письмо. {AdditionalText}")
                : new NoActionResult();
        }
    }
}
