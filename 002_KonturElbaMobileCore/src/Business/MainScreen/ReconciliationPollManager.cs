/*
 * Decides whether to show an invitation to a mobile survey and handles the user's response to it.
 * The invitation is shown only when the current abonent is marked in ChosenOneRepository for the
 * poll key with the value "Enabled". Closing the invitation and following it both send an
 * analytics event, mark the poll completed on the server, pull fresh data and build a survey URL
 * for the current platform. Closing simply discards that URL.
 */
using System;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using System.Threading.Tasks;

namespace Kontur.Elba.Mobile.Core.Business.MainScreen
{
    public class ReconciliationPollManager
    {
        private readonly UserSettingsRepository userSettingsRepository;
        private readonly ChosenOneRepository chosenOneRepository;
        private readonly AnalyticsSender analyticsSender;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly IMobilePollsApi mobilePollsApi;
        private readonly IServer server;
        private readonly ICurrentPlatformDetector currentPlatformDetector;
        private readonly IUserContext userContext;

        /// <summary>
        /// Serves both as the chosen-one lookup key and as the poll identifier sent to
        /// CompletePoll.
        /// </summary>
        private const string chosenOnePollValue = "MobileFuturePoll";

        public bool Show => HaveChosenOne();

        /// <summary>
        /// Without a stored abonent id the check is false; otherwise the two null arguments are
        /// passed unchanged to the repository lookup.
        /// </summary>
        private bool HaveChosenOne()
        {
            var currentAbonentId = this.userSettingsRepository.GetAbonentIdOrDefault();
            if (currentAbonentId.HasValue)
            {
                return chosenOneRepository.Exists(
                     currentAbonentId,
                     null,
                     null,
                     chosenOnePollValue,
                     "Enabled");
            }
            return false;
        }
        public ReconciliationPollManager(
            UserSettingsRepository userSettingsRepository,
            ChosenOneRepository chosenOneRepository,
            AnalyticsSender analyticsSender,
            WaitWindowHelper waitWindowHelper,
            IMobilePollsApi mobilePollsApi,
            IServer server,
            ICurrentPlatformDetector currentPlatformDetector,
            IUserContext userContext)
        {
            this.userSettingsRepository = userSettingsRepository;
            this.chosenOneRepository = chosenOneRepository;
            this.analyticsSender = analyticsSender;
            this.waitWindowHelper = waitWindowHelper;
            this.mobilePollsApi = mobilePollsApi;
            this.server = server;
            this.currentPlatformDetector = currentPlatformDetector;
            this.userContext = userContext;
        }

        /// <summary>
        /// Closing goes through the same completion path, so the poll is marked complete either
        /// way; the returned action result is dropped.
        /// </summary>
        public async Task ClosePoll()
        {
            await this.GoToPollAndCompletePoll("Закрываем опрос");
        }

        public async Task<IActionResult> GoToReconciliationPoll()
        {
            return await this.GoToPollAndCompletePoll("Переходим по ссылке");
        }

        /// <summary>
        /// The label serves both as the analytics action and as the wait window text. Completion
        /// and the pull finish before the URL is chosen. Android gets one survey link and every
        /// other platform gets the other, each with the current user id appended as a query
        /// parameter.
        /// </summary>
        private async Task<IActionResult> GoToPollAndCompletePoll(string text)
        {
            this.SendAnalytics(text);
            return await this.waitWindowHelper.Wait(async () =>
            {
                await this.mobilePollsApi.CompletePoll(chosenOnePollValue);
                await this.server.Pull();

                if (currentPlatformDetector.GetPlatform() == MobilePlatform.Android)
                {
                    return new GoToUrlActionResult($"https://survey.example/to/V14k74gO?userId={userContext.GetOrDefault()}");
                }
                else
                {
                    return new GoToUrlActionResult($"https://survey.example/to/jrqOiaxP?userId={userContext.GetOrDefault()}");
                }
            }, text);
        }

        private void SendAnalytics(string text)
        {
            this.analyticsSender.Send("FuturePoll", text);
        }

        public static string Text1 = "Привет! Помогите нам сделать мобильное приложение удобнее. Пройдите опрос, он\u00A0займёт 2-3\u00A0минуты.";
    }
}
