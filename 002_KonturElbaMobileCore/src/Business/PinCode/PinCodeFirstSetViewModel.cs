/*
 * Handles PIN creation on first login. The constructor fixes the mode and clears the flag
 * requiring a PIN at the next login. Init stores the shared InitData, and LoadDataAsync starts the
 * server pull, writing its task and progress into that same object. GoToNextScreen hands the
 * object to FirstLoginCompleteViewModel with history reset, so that screen receives the running
 * pull. Init must precede LoadDataAsync, which writes to data.
 */
using System;
using System.Threading.Tasks;

using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Async;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.Infrastructure.PinCode;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;

using Kontur.Elba.Mobile.Core.Business.Welcome;


namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
	public class PinCodeFirstSetViewModel : BasePinCodeSetViewModel, IInitableModel<FirstLoginCompleteViewModel.InitData>, IAsynchronousModel
	{
		private FirstLoginCompleteViewModel.InitData data;
		private readonly IServer server;
	    private readonly IDatabaseUpgradeService databaseUpgradeService;

	    public PinCodeFirstSetViewModel(
			PinCodeSettingsStore pinCodeSettingsStore, 
			IServer server,
			IDatabaseUpgradeService databaseUpgradeService,
			IPinCodeService pinCodeService, 
            IInstallationHistory installationHistory)
			: base(pinCodeSettingsStore, pinCodeService)
		{
			Mode = PinCodeSetPageMode.CreateOnFirstLogin;
			
			this.server = server;
		    this.databaseUpgradeService = databaseUpgradeService;
		    installationHistory.RequirePinCodeSetOnNextLogin = false;
		}

	    public Task<IActionResult> LoadDataAsync(System.Threading.CancellationToken? cancellation)
	    {
	        // Any pending schema upgrade runs synchronously and is persisted before the pull
	        // starts, so the pull writes against the current schema.
	        if (databaseUpgradeService.NeedToUpgrade())
	        {
	            databaseUpgradeService.Upgrade();
                databaseUpgradeService.PersistSchema();
	        }
		    data.Progress = new ContextProgress<double>();
		    // The pull is not awaited. The method returns a completed task at once, and completion
		    // values are reported into data.Progress as they arrive.
		    data.LoadingTask = server.Pull(completion => data.Progress.Report(completion));
			return Task.FromResult<IActionResult>(NoActionResult.Instance);
		}

		public override IActionResult GoToNextScreen()
		{
			return GoTo<FirstLoginCompleteViewModel, FirstLoginCompleteViewModel.InitData>(this.data, ScreenHistory.Reset);
		}

		public void Init(FirstLoginCompleteViewModel.InitData data)
		{
			this.data = data;
			ResetTitle();
		}
	}
}
