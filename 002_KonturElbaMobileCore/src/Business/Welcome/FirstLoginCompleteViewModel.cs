/*
 * Runs the screen shown right after a first login: it builds a list of app features for the user
 * type, makes sure the initial data load is running, and then moves on to the main app, a loading
 * screen or the prelogin screen. Init stores the loading task, progress and the new user's INN;
 * LoadDataAsync upgrades the local database if needed, starts a server pull when no loading task
 * was passed in, and for a new user with an INN attaches a continuation that merges organization
 * details from the Focus API into the saved organization. GoToNextScreen then checks that same
 * loading task, so LoadDataAsync must run before it. Network errors and other failures of the load
 * both log the user out and reset to the prelogin screen with an alert.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Focus;
using Kontur.Elba.Mobile.Core.Api.Updates;
using Kontur.Elba.Mobile.Core.Async;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Business.Welcome
{
	public class FirstLoginCompleteViewModel : ElbaViewModel, IAsynchronousModel, IInitableModel<FirstLoginCompleteViewModel.InitData>
	{
		public class Input
		{
			public bool IsNewUser { get; set; }
			public Task<bool> LoadingTask { get; set; }
			public Progress<int> Progress { get; set; }
		}

		public class InitData
		{
			public string Inn { get; }
			public bool IsNewUser { get; }
			public MobileUserType? UserType { get; }
			public ContextProgress<double> Progress { get; set; }
			public Task LoadingTask { get; set; }

			public InitData(bool isNewUser, MobileUserType? userType, string inn = null, ContextProgress<double> progress = null, Task loadingTask = null)
			{
				Inn = inn;
				IsNewUser = isNewUser;
				UserType = userType;
				Progress = progress;
				LoadingTask = loadingTask;
			}
		}

		private readonly IServer server;
		private readonly IDatabaseUpgradeService databaseUpgradeService;
		private readonly ILog log;
		private readonly ICurrentPlatformDetector currentPlatformDetector;
		private readonly PreloginScreenHelper preloginScreenHelper;
		private readonly LogoutHelper logoutHelper;
		private readonly IFocusApi focusApi;
		private readonly OrganizationRepository organizationRepository;
		private readonly OrganizationLocalDataRepository organizationLocalDataRepository;
		private readonly Gateway gateway;
		private Task loadingTask;
		private ContextProgress<double> progress;

		public string Text { get; private set; }
		public bool IsNewUser { get; private set; }

		public override DemoRegistrationBlockMode DemoRegistrationBlockMode => DemoRegistrationBlockMode.Hidden;
		public override bool CanPinCoded => false;

		private string NewUserInn { get; set; }

		public FirstLoginCompleteViewModel(
			IServer server,
			Gateway gateway,
			IDatabaseUpgradeService databaseUpgradeService,
			ILog log,
			ICurrentPlatformDetector currentPlatformDetector,
			PreloginScreenHelper preloginScreenHelper,
			LogoutHelper logoutHelper,
			IFocusApi focusApi,
			OrganizationRepository organizationRepository,
			OrganizationLocalDataRepository organizationLocalDataRepository)
		{
			this.gateway = gateway;
			this.server = server;
			this.databaseUpgradeService = databaseUpgradeService;
			this.log = log;
			this.currentPlatformDetector = currentPlatformDetector;
			this.preloginScreenHelper = preloginScreenHelper;
			this.logoutHelper = logoutHelper;
			this.focusApi = focusApi;
			this.organizationRepository = organizationRepository;
			this.organizationLocalDataRepository = organizationLocalDataRepository;
		}

		public void Init(InitData initData)
		{
			// The INN is kept only for a new user with a filled INN; otherwise it is null and the
			// Focus lookup in LoadDataAsync is skipped.
			NewUserInn = initData.IsNewUser && initData.Inn.IsFilled() ? initData.Inn : null;
			IsNewUser = initData.IsNewUser;
			loadingTask = initData.LoadingTask;
			progress = initData.Progress;
			string split;
			string signSpace;
			// iOS receives plain text line breaks and a non-breaking space character, while other
			// platforms receive HTML markup for the same layout.
			if (currentPlatformDetector.GetPlatform() == MobilePlatform.Ios)
			{
				split = "\n";
				signSpace = "\u00A0";
			}
			else
			{
				split = "<br/>";
				signSpace = "&nbsp;";
			}

			Text = $"✓ Выставлять счета, акты, договоры и{signSpace}накладные{split}✓ Работать с{signSpace}контрагентами";
			// A null UserType also differs from Organization, so users of unknown type see the
			// longer list as well.
			if (initData.UserType != MobileUserType.Organization)
			{
				Text += $"{split}✓ Учитывать доходы и{signSpace}расходы{split}✓ Следить за{signSpace}отчётностью{split}✓ Работать с{signSpace}платёжками";
			}
		}

		public Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
		{
			// Runs before the pull is started, so the loaded data is written against the upgraded
			// schema.
			if (databaseUpgradeService.NeedToUpgrade())
			{
				databaseUpgradeService.Upgrade();
				databaseUpgradeService.PersistSchema();
			}
			if (progress == null)
				progress = new ContextProgress<double>();
			// A loading task passed through InitData is reused as it is; only without one does a
			// fresh pull start, reporting its completion into progress.
			if (loadingTask == null)
				loadingTask = server.Pull(new ProgressPublisher(completion => progress.Report(completion)));

			if (NewUserInn.IsFilled())
			{
				// The continuation runs whether the load succeeded or failed, is not awaited, and
				// any error inside it is swallowed, so this method returns at once regardless of
				// the Focus call.
				loadingTask.ContinueWith(async antecedent =>
				{
					try
					{
						var org = organizationRepository.Get();
						var organization = org.Clone();
						var focusOrg = await focusApi.GetOrganization(NewUserInn);
						organization = RequisitesHelpers.Merge(organization, focusOrg);
						if (!string.IsNullOrEmpty(organization.Inn))
						{
							organizationLocalDataRepository.UpdateLocalData(data => data.FromFocus = true);
							// The registration date is locked only when it is set and the legal
							// form is Ip.
							organization.RegistrationDateLocked = organization.RegistrationDate.HasValue
							                                      && organization.LegalForm == MobileLegalFormType.Ip;
							organizationRepository.Save(organization);
						}
					}
					catch (Exception)
					{
						//Не обращаем внимание на ошибку - не получилось загрузить организацию, что поделаешь. 
					}
				});
			}

			return Task.FromResult((IActionResult)new NoActionResult());
		}

		public async Task<IActionResult> GoToNextScreen()
		{
			try
			{
				// While loading is still running, control passes to the loading screen with the
				// same task and progress instead of waiting here.
				if (!loadingTask.IsCompleted)
				{
					var input = new FirstLoadDataAfterLoginViewModel.Input
					{
						LoadingTask = loadingTask, 
						Progress = progress
					};
					return GoTo<FirstLoadDataAfterLoginViewModel, FirstLoadDataAfterLoginViewModel.Input>(input, ScreenHistory.Reset);
				}
				// Awaiting an already completed task rethrows its exception, which sends a failed
				// load to the handlers below.
				await loadingTask;
			}
			catch (Exceptions.NetworkUnavailableException)
			{
				logoutHelper.Logout();
				return preloginScreenHelper.GoToAndReset(new AlertData
					{
						Message = "Изменения сохранены в приложении и будут отражены в системе при обновлении данных",
						Title = "Нет соединения с интернетом",
					});
			}
			catch (Exception ex)
			{
				log.Warning("FirstLoginCompleteViewModel Exception", ex);
				logoutHelper.Logout();
				return preloginScreenHelper.GoToAndReset(new AlertData
					{
						Message = "Что-то пошло не так. Попробуйте позже или напишите нам об ошибке."
					});
			}
			// Reached only after a successful load; the screen history is reset so the user cannot
			// navigate back to this screen.
			return new GoToFullscreenActionResult(gateway.GetEntryModel(true), ScreenHistory.Reset);
		}
	}
}
