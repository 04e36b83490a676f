/*
 * Asks the user a yes/no question for a reporting task and saves the answer. Init stores the task,
 * any earlier answer and the title. The two boolean properties both read and write one nullable
 * answer. Save refuses to run until an answer is chosen, saves it behind a wait window, then
 * navigates back to the task through the task navigator.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.Tasks;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class CovidTaskViewModel : ElbaViewModel, IInitableModel<CovidTaskViewModel.InitData>
    {
        private readonly ICovidHelpApi covidHelpApi;
        private readonly TaskNavigator taskNavigator;
        private readonly WaitWindowHelper waitWindowHelper;
        private ReportingTaskListView ReportingTaskListView { get; set; }
        
        /// <summary>
        /// Null means no answer yet, and true and false map to the two options, so IsSuffered and
        /// IsNotSuffered are never both true.
        /// </summary>
        private bool? Suffered { get; set; }

        public CovidTaskViewModel(ICovidHelpApi covidHelpApi, TaskNavigator taskNavigator, WaitWindowHelper waitWindowHelper)
        {
            this.covidHelpApi = covidHelpApi;
            this.taskNavigator = taskNavigator;
            this.waitWindowHelper = waitWindowHelper;
        }

        /// <summary>
        /// This overload sets only the task, leaving Suffered null and the title unchanged, so the
        /// save button starts disabled.
        /// </summary>
        public void Init(ReportingTaskListView reportingTaskListView)
        {
            ReportingTaskListView = reportingTaskListView;
        }

        public void Init(InitData data)
        {
            ReportingTaskListView = data.Task;
            Suffered = data.Suffered;
            Title = data.Title;
        }

        public bool IsSuffered
        {
            get => Suffered == true;
            // The assigned value is ignored: any write selects this answer, and IsNotSuffered then
            // reads false.
            set => Suffered = true;
        }

        public bool IsNotSuffered
        {
            get => Suffered == false;
            set => Suffered = false;
        }

        /// <summary>
        /// Becomes true as soon as either option property is written once.
        /// </summary>
        public bool SaveButtonEnabled => Suffered != null;

        public async Task<IActionResult> Save()
        {
            // Covers the same null case that disables the save button and returns an alert asking
            // for an answer instead of calling the API.
            if (Suffered == null)
                return new AlertActionResult("Необходимо выбрать ответ");
            
            await waitWindowHelper.Save(async () =>
            {
                await covidHelpApi.Save(ReportingTaskListView.Task.Identity, new MobileCovidHelpSaveModel()
                {
                    Suffered = Suffered.Value
                });
            });
            // Reached only after the wait-window save completes, so an exception from the API
            // skips the navigation.
            return await taskNavigator.GoToTask(ReportingTaskListView, "");
        }
        
        public IActionResult GoToHelpLink()
        {
            return new GoToUrlActionResult("https://support.example/enquiry/1497");
        }


        public class InitData
        {
            public string Title { get; set; }
            public ReportingTaskListView Task { get; set; }
            public bool? Suffered { get; set; }
        }
    }
}
