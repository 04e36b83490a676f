/*
 * Final Szvm screen after a successful send. Init stores the sent report's URL and lowers the
 * reports badge count by one. LoadDataAsync pulls data from the server, and ViewStatus opens the
 * stored URL.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    public class SzvmProcessingViewStep3Model : ElbaViewModel, IInitableModel<string>, IAsynchronousModel
    {
        private readonly IBadgeCounterRepository badgeCounterRepository;
        private readonly Server server;

        private string url;

        public override string Title => "Отчётность";

        public SzvmProcessingViewStep3Model(IBadgeCounterRepository badgeCounterRepository, Server server)
        {
            this.badgeCounterRepository = badgeCounterRepository;
            this.server = server;
        }

        public void Init(string inputUrl)
        {
            url = inputUrl;
            var taskListCount = badgeCounterRepository.GetCount(BadgeCounterType.ReportsBadgeCounter);
            // The decrement stops at zero: 3 becomes 2, and 0 stays 0.
            badgeCounterRepository.Save(BadgeCounterType.ReportsBadgeCounter, taskListCount == 0 ? 0 : taskListCount - 1);
        }

        /// <summary>
        /// Static, so one value is shared by all instances; step 2 sets it after a successful send.
        /// </summary>
        public static bool NeedCloseStep1Screen { get; set; } = false;

        public IActionResult ViewStatus()
        {
            return new GoToUrlActionResult(url);
        }

        public async Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            // Awaited before returning, so an exception from the pull reaches the caller.
            await server.Pull(null);

            return new NoActionResult();
        }
    }
}
