/*
 * Turns a tapped push notification into app navigation: OnClick records an analytics event,
 * switches on the notification type, deserializes the JSON payload where the type needs one, and
 * sends the user to a screen, a tab or a URL through the screen navigator. Where a PIN code must
 * be entered first, the real target is passed to PinCodeEnterViewModel as its next screen, in some
 * branches also through its static ForceData field. OnGet updates the reports badge and the task
 * list marker, and OnClick also calls it for new reports. The static CurrentViewModelType is read
 * for incoming documents and cleared after the switch.
 */
using System;
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.BadgeNotifications;
using Kontur.Elba.Mobile.Core.Business;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.DocumentsRecognition;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Letters;
using Kontur.Elba.Mobile.Core.Business.Login;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Business.Szvm;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Chat;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Infrastructure;
using Kontur.Elba.Mobile.Core.PlatformDetecting;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;
using Newtonsoft.Json.Linq;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
    public class PushNotificationProcessor
    {
        /// <summary>
        /// Static, so all instances share it; OnClick reads it only for incoming documents and sets
        /// it to null after the switch, except when a login push returns early for an
        /// unauthenticated user.
        /// </summary>
        public static Type CurrentViewModelType { get; set; }
        private readonly IBadgeCounterRepository badgeCounterRepository;
        private readonly TaskListUpdateMarker taskListUpdateMarker;
        private readonly IScreenNavigator screenNavigator;
        private readonly IUrlOpener urlOpener;
        private readonly PersistentAuthenticationContext authenticationContext;
        private readonly DebugModeDetector debugModeDetector;
        private readonly IPinCodeService pinCodeService;
        private readonly ChatClient chatClient;
        private readonly SynchronizationTimestamp synchronizationTimestamp;
        private readonly MobilePlatform platform;
        private readonly AnalyticsWrapper analytics;
        private readonly IAbonentContext abonentContext;

        public PushNotificationProcessor(IBadgeCounterRepository badgeCounterRepository,
            TaskListUpdateMarker taskListUpdateMarker,
            IScreenNavigator screenNavigator,
            IUrlOpener urlOpener,
            PersistentAuthenticationContext authenticationContext,
            DebugModeDetector debugModeDetector,
            ICurrentPlatformDetector currentPlatformDetector,
            IPinCodeService pinCodeService,
            ChatClient chatClient,
            SynchronizationTimestamp synchronizationTimestamp,
            AnalyticsWrapper analytics,
            IAbonentContext abonentContext)
        {
            this.badgeCounterRepository = badgeCounterRepository;
            this.taskListUpdateMarker = taskListUpdateMarker;
            this.screenNavigator = screenNavigator;
            this.urlOpener = urlOpener;
            this.authenticationContext = authenticationContext;
            this.debugModeDetector = debugModeDetector;
            this.pinCodeService = pinCodeService;
            this.chatClient = chatClient;
            this.synchronizationTimestamp = synchronizationTimestamp;
            this.analytics = analytics;
            this.abonentContext = abonentContext;
            // The platform is read once here, and every later iOS/Android branch compares against
            // this cached value.
            platform = currentPlatformDetector.GetPlatform();
        }

        /// <summary>
        /// Types with no case below get only the analytics event and the reset of
        /// CurrentViewModelType.
        /// </summary>
        public void OnClick(MobilePushNotificationType type, string dataString, bool inApplication)
        {
            // Sent before any payload parsing, so the click is counted even if a deserialization
            // below throws.
            SendAnalitics(type.GetFirstDeclaredName());

            switch (type)
            {
                case MobilePushNotificationType.NewReports:
                    // OnGet reads NewTaskCount from this same payload, so a new-reports payload
                    // carries both the count and the task identity fields.
                    OnGet(type, dataString);
                    var identity = JsonSerializer.Deserialize<PushTaskIdentity>(dataString);
                    var viewModelInput = new TasksListViewModel.TasksListViewModelInput();
                    // Only a task named "Szvm", in any letter case, gets a scroll target; for any
                    // other name the task list opens with no target.
                    if(identity.TaskName.EqualsIgnoreCase("Szvm"))
                        viewModelInput.ScrollToMobileTaskIdentity = new MobileTaskIdentity() {Name = identity.TaskName, Year = identity.Year, Month = identity.Month, TaskKey = identity.TaskKey};
                    screenNavigator.GoTo<TasksListViewModel>(data: viewModelInput);
                    break;
                case MobilePushNotificationType.KdrLine:
                    screenNavigator.GoToTab<KdrLineListViewModel>();
                    break;
                case MobilePushNotificationType.Reminder:
                    screenNavigator.GoTo<TasksListViewModel>();
                    break;
                case MobilePushNotificationType.SpecialOffer:
                case MobilePushNotificationType.Promo:
                    // An empty payload, or one whose Url is null, falls through to the dashboard
                    // tab; a Url is opened instead of the tab.
                    if (dataString.IsFilled())
                    {
                        var specialOfferData = JsonSerializer.Deserialize<SpecialOfferData>(dataString);
                        if (specialOfferData.Url != null)
                        {
                            urlOpener.OpenUrl(specialOfferData.Url);
                            break;
                        }
                    } 
                    screenNavigator.GoToTab<DashboardViewModel>();
                    break;
                case MobilePushNotificationType.InviteUserToOrganization:
                case MobilePushNotificationType.UserLoginToOrganization:
                    // Returning here skips the CurrentViewModelType reset at the end of OnClick.
                    if (!authenticationContext.IsAuthenticated()) return;
                    var pushData = JsonSerializer.Deserialize<PushData>(dataString);
                    // The saga token is added to the question only in debug mode; otherwise the
                    // suffix is an empty string.
                    var saga = debugModeDetector.IsDebug ? " [Saga " + pushData.SagaToken + "]" : "";
                    var inputData = new PushLoginViewModel.InputData
                    {
                        SagaToken = pushData.SagaToken,
                        Question = "Вы спрашиваете разрешение на\u00a0вход в\u00a0Эльбу?" + saga
                    };
                    
                    // When a PIN is required, the login question is shown only after the PIN
                    // screen, which receives it as its next screen and data.
                    if (pinCodeService.NeedToShow())
                    {
                        var showPushLoginScreenData = new PinCodeEnterViewModel.InitData
                        {
                            AlreadyLogined = true,
                            NextScreenType = typeof(PushLoginViewModel),
                            NextScreenData = inputData
                        };

                        // On iOS with the app not in the foreground there is no navigation; the
                        // data is left in PinCodeEnterViewModel.ForceData for the PIN screen to
                        // use.
                        if (platform == MobilePlatform.Ios && !pinCodeService.IsForeground())
                        {
                    PinCodeEnterViewModel.ForceData = showPushLoginScreenData;
                    break;
                        }
                        // PushAndRemoveFromRecent is used for both the PIN screen and the direct
                        // login screen in this case.
                        screenNavigator.GoTo<PinCodeEnterViewModel>(ScreenHistory.PushAndRemoveFromRecent, showPushLoginScreenData);
                        break;
                    }
                    screenNavigator.GoTo<PushLoginViewModel>(ScreenHistory.PushAndRemoveFromRecent, inputData);
                    break;
                case MobilePushNotificationType.UserResetOrganizationPassword:
                {
                        // Both objects come from the same payload: the first supplies SagaToken
                        // and the second supplies the debug suffix.
                        var pushDataActivity = JsonSerializer.Deserialize<PushData>(dataString);
                        var pushDataReset = JsonSerializer.Deserialize<PushData>(dataString);
                        var sagaActivity = debugModeDetector.IsDebug ? " [Saga " + pushDataReset.SagaToken + "]" : "";

                        var inputDataActivity = new PushLoginViewModel.InputData()
                        {
                            SagaToken = pushDataActivity.SagaToken,
                            Question = "Вы хотите восстановить пароль?" + sagaActivity
                        };

                        // Here the PIN check applies only on Android; on iOS the password-reset
                        // question opens directly, with no foreground check as in the login case.
                        if (IsPinCodeNeedToShowAndroid())
                    {
                        screenNavigator.GoTo<PinCodeEnterViewModel>(ScreenHistory.PushAndRemoveFromRecent, new PinCodeEnterViewModel.InitData
                        {
                            AlreadyLogined = true,
                            NextScreenType = typeof(PushLoginViewModel),
                            NextScreenData = inputDataActivity
                        });
                        break;
                    }
                        screenNavigator.GoTo<PushLoginViewModel>(ScreenHistory.PushAndRemoveFromRecent, inputDataActivity);
                        break;
                }
                case MobilePushNotificationType.ChatMessage:
                {
                    var chatPushData = JsonSerializer.Deserialize<ChatPushData>(dataString);
                    // The message is marked read before any navigation, whether or not a PIN is
                    // then required.
                    chatClient.NotifyMessageRead(chatPushData.Id);

                    // Only iOS routes the chat through the PIN screen here. It both navigates and
                    // sets ForceData with the same data, and NextScreenData is null because the
                    // chat screen is opened without input. On Android the chat opens directly.
                    if (IsPinCodeNeedToShowIos())
                    {
                        var needOpenChatPinCodeData = new PinCodeEnterViewModel.InitData
                        {
                            AlreadyLogined = true,
                            NextScreenType = typeof(ChatViewModel),
                            NextScreenData = null
                        };
                        screenNavigator.GoTo<PinCodeEnterViewModel>(ScreenHistory.Push, needOpenChatPinCodeData);
                        PinCodeEnterViewModel.ForceData = needOpenChatPinCodeData;
                        break;
                    }
                    screenNavigator.GoTo<ChatViewModel>();
                    break;
                }
                case MobilePushNotificationType.IncomingDocument:
                    // Set before the checks below, so the documents list opens on the incoming tab
                    // on every path, including the early break.
                    DocumentsListViewModel.ForceDocumentsListTab = DocumentTabType.Incoming;
                    synchronizationTimestamp.ForceSynchronzation();
                    // On the document recognition screen no navigation happens, but the forced tab
                    // and the synchronization above still apply.
                    if (CurrentViewModelType == typeof(DocumentRecognitionViewModel))
                        break;

                    // On Android the PIN data only goes into ForceData, with the new-documents tab
                    // as NextScreenTab, and the app switches to that tab instead of opening the
                    // PIN screen.
                    if (IsPinCodeNeedToShowAndroid())
                    {
                        PinCodeEnterViewModel.ForceData = new PinCodeEnterViewModel.InitData
                        {
                            AlreadyLogined = true,
                            NextScreenTab = typeof (ModerNewDocumentsListsViewModel)
                        };
                        screenNavigator.GoToTab<ModerNewDocumentsListsViewModel>();
                    }
                    else if (IsPinCodeNeedToShowIos())
                    {
                        var inputPinCodeData = new PinCodeEnterViewModel.InitData
                        {
                            AlreadyLogined = true,
                            NextScreenTab = typeof (DocumentsListViewModel)                            
                        };

                        // On iOS the PIN screen is pushed, and the same data is also placed in
                        // ForceData with the documents list as its next tab.
                        screenNavigator.GoTo<PinCodeEnterViewModel>(ScreenHistory.Push, inputPinCodeData);
                        PinCodeEnterViewModel.ForceData = inputPinCodeData;
                    }
                    else
                        screenNavigator.GoToTab(platform == MobilePlatform.Ios ? typeof(DocumentsListViewModel) : typeof(ModerNewDocumentsListsViewModel));
                    break;
                case MobilePushNotificationType.LetterFromGM:
                    var data = JsonSerializer.Deserialize<LetterData>(dataString);
                    // The organization id goes to LetterListViewModel through a static field,
                    // before synchronization is forced and the list is opened.
                    LetterListViewModel.NewOrganizationId = data.OrganizationId;
                    synchronizationTimestamp.ForceSynchronzation();
                    screenNavigator.GoTo(typeof(LetterListViewModel), ScreenHistory.Push, null, null, false, false, true, true);
                    break;
            }
            // Runs after every case that breaks, so the value checked for incoming documents
            // applies to one click only.
            CurrentViewModelType = null;
        }

        /// <summary>
        /// The platform is checked first, so NeedToShow is not called on other platforms.
        /// </summary>
        private bool IsPinCodeNeedToShowIos()
        {
            return platform == MobilePlatform.Ios && pinCodeService.NeedToShow();
        }

        private bool IsPinCodeNeedToShowAndroid()
        {
            return platform == MobilePlatform.Android && pinCodeService.NeedToShow();
        }

        /// <summary>
        /// Ignores every type except NewReports. The payload must be JSON with an integer
        /// NewTaskCount. A count of zero or less leaves the saved badge unchanged, but the task
        /// list is still marked for update; for example, NewTaskCount 3 saves 3 as the reports
        /// badge.
        /// </summary>
        public void OnGet(MobilePushNotificationType type, string dataString)
        {
            if (type != MobilePushNotificationType.NewReports)
                return;
            var newTaskCount = JToken.Parse(dataString).Value<int>("NewTaskCount");
            if (newTaskCount > 0)
                badgeCounterRepository.Save(BadgeCounterType.ReportsBadgeCounter, newTaskCount);
            taskListUpdateMarker.SetNeedUpdate();
        }

        public void SendAnalitics(string action)
        {
            // The abonent context value becomes the event label, or null when no context exists.
            analytics.SendEvent("ClicksOnPush", action, abonentContext.GetOrDefault()?.ToString());
        }

        public class SpecialOfferData
        {
            public string Url { get; set; }
        }

        /// <summary>
        /// OnClick uses Id to mark the chat message read.
        /// </summary>
        public class ChatPushData
        {
            public Guid Id { get; set; }
            public string SagaToken { get; set; }
        }

        public class PushData
        {
            public string SagaToken { get; set; }
        }

        /// <summary>
        /// These fields are copied into MobileTaskIdentity when the task is named Szvm.
        /// </summary>
        private class PushTaskIdentity
        {
            public string TaskName { get; set; }
            public int Year { get; set; }
            public int Month { get; set; }
            public string TaskKey { get; set; }
        }

        /// <summary>
        /// Payload of a LetterFromGM push; its id is handed to LetterListViewModel.
        /// </summary>
        private class LetterData
        {
            public Guid OrganizationId { get; set; }
        }
    }
}
