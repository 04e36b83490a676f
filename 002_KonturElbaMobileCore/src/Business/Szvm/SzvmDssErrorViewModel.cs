/*
 * Shows a DSS error or warning screen for a reporting task, and its one close button does
 * something different for each error state. Init copies the state, title and message from InitData
 * and keeps the reporting task. CloseButtonText and Complete switch on the same State, so the
 * label and the action match. Error and any unlisted state close the screen, Warning opens the
 * task on the web, and RequisitesWarning opens the requisites configuration.
 */
using Kontur.Elba.Mobile.Core.Api;
using Kontur.Elba.Mobile.Core.Business.DSS;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.Common;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;

namespace Kontur.Elba.Mobile.Core.Business.Szvm
{
    public class SzvmDssErrorViewModel : DssErrorViewModel, IInitableModel<SzvmDssErrorViewModel.InitData>
    {
        /// <summary>
        /// Device info, endpoint and link helper are used only by the RequisitesWarning branch of
        /// Complete.
        /// </summary>
        private readonly IDeviceInfo deviceInfo;
        private readonly ElbaEndpoint elbaEndpoint;
        private readonly TaskNavigator taskNavigator;
        private readonly IWaitWindow waitWindow;
        private readonly ElbaWebLinkHelper elbaWebLinkHelper;

        public SzvmDssErrorViewModel(
            TaskNavigator taskNavigator, 
            IWaitWindow waitWindow, 
            ElbaWebLinkHelper elbaWebLinkHelper,
            IDeviceInfo deviceInfo,
            ElbaEndpoint elbaEndpoint)
        {
            this.taskNavigator = taskNavigator;
            this.waitWindow = waitWindow;
            this.elbaWebLinkHelper = elbaWebLinkHelper;
            this.deviceInfo = deviceInfo;
            this.elbaEndpoint = elbaEndpoint;
        }

        /// <summary>
        /// The labels follow the branches of Complete in the same order, and any other state gives
        /// an empty label.
        /// </summary>
        public override string CloseButtonText => State == DssErrorState.Error ? "Перейти на список задач" : State == DssErrorState.Warning ? "Открыть задачу в браузере" : State == DssErrorState.RequisitesWarning ? "Открыть реквизиты в браузере" : "";

        public override IActionResult Complete()
        {
            switch (State)
            {
                case DssErrorState.Error:
                    return ElbaViewModel.Close();
                case DssErrorState.Warning:
                    // This reads the ReportingTask stored by Init.
                    return taskNavigator.GoToWebTask(ReportingTask, discardOtherTasksOnBack: false);
                case DssErrorState.RequisitesWarning:
                    return RequisitesHelpers.GoToConfigurationOfRequisites(elbaWebLinkHelper, deviceInfo, elbaEndpoint);
                default:
                    return ElbaViewModel.Close();
            }
        }

        public ReportingTask ReportingTask { get; set; }

        public void Init(InitData data)
        {
            State = data.State;
            // A null message stays null, and the text "a\nb" becomes "a<br>b" so the line break
            // survives markup display.
            Message = data.Message?.Replace("\n", "<br>");
            MessageTitle = data.Title;

            ReportingTask = data.ReportingTask;
        }

        /// <summary>
        /// Filled by the caller and passed to Init, which copies each field into this view model.
        /// </summary>
        public class InitData
        {
            public string Message { get; set; }
            public ReportingTask ReportingTask { get; set; }
            public DssErrorState State { get; set; }
            public string Title { get; set; }
        }

        /// <summary>
        /// The screen has an empty title.
        /// </summary>
        public override string Title => "";
    }
}
