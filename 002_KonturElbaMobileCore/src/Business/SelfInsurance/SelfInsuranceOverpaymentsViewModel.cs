/*
 * Modal page for editing last year's overpayments for the Ffoms and Fss receivers. Init must run
 * first: it copies the task identity and sums the saved and automatically calculated overpayments
 * per receiver. The return actions copy the automatic sum back into the editable one. Save sends
 * both sums, then reloads the task info. The caller reads it through Output and gets null unless a
 * change was marked.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsuranceOverpaymentsViewModel : ElbaViewModel, IInitableModel<SelfInsuranceViewModelInitInformation>, IModalPage
    {
        public override string Title => "Переплата с прошлого года";

        private readonly ISelfInsuranceApi selfInsuranceApi;
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly SelfInsuranceAnalitics selfInsuranceAnalitics;
        private MobileSelfInsuranceTaskInfo information;
        private MobileTaskIdentity taskIdentity;
        /// <summary>
        /// Assigned only inside the save delegate after the reload, so it stays null until a save
        /// completes.
        /// </summary>
        private MobileSelfInsuranceTaskInfo newResult;

        public SelfInsuranceOverpaymentsViewModel(
            ISelfInsuranceApi selfInsuranceApi,
            WaitWindowHelper waitWindowHelper,
            SelfInsuranceAnalitics selfInsuranceAnalitics
            )
        {
            this.selfInsuranceApi = selfInsuranceApi;
            this.waitWindowHelper = waitWindowHelper;
            this.selfInsuranceAnalitics = selfInsuranceAnalitics;
            DataChanged = false;
        }

        public void Init(SelfInsuranceViewModelInitInformation data)
        {
            information = data.Information;
            taskIdentity = data.Task.Identity;

            // The saved Fss sums go into the editable PfrInsuranceFixed, and the automatic Fss
            // sums are kept alongside for the return button.
            PfrInsuranceFixed = information.Overpayments.Where(x => x.Type == MobileTaxReceiver.Fss).Sum(x => x.SavedSum);
            PfrInsuranceFixedElba = information.Overpayments.Where(x => x.Type == MobileTaxReceiver.Fss).Sum(x => x.AutomaticSum);

            Ffoms = information.Overpayments.Where(x => x.Type == MobileTaxReceiver.Ffoms).Sum(x => x.SavedSum);
            FfomsElba = information.Overpayments.Where(x => x.Type == MobileTaxReceiver.Ffoms).Sum(x => x.AutomaticSum);
        }

        public decimal FfomsElba { get; set; }

        public decimal? Ffoms { get; set; }

        public decimal PfrInsuranceFixedElba { get; set; }

        public decimal? PfrInsuranceFixed { get; set; }

        /// <summary>
        /// Nullable comparison: once Ffoms is cleared to null it differs from any automatic value,
        /// so the button shows.
        /// </summary>
        public bool ShowFfomsElbaSumReturnButton => FfomsElba != Ffoms;

        public bool ShowPfrInsuranceFixedReturnButton => PfrInsuranceFixedElba != PfrInsuranceFixed;

        private bool DataChanged { get; set; }

        public IActionResult ReturnPfrInsuranceFixedElbaSum()
        {
            // Only the local value changes here; nothing is sent until Save.
            DataChanged = true;
            PfrInsuranceFixed = PfrInsuranceFixedElba;

            return new NoActionResult();
        }

        public IActionResult ReturnFfomsElbaSum()
        {
            DataChanged = true;
            Ffoms = FfomsElba;

            return new NoActionResult();
        }

        public async Task<IActionResult> Save()
        {
            // This is marked before the wait window runs, so Output then returns newResult, which
            // is null if the update or the reload did not complete.
            DataChanged = true;
            return await waitWindowHelper.Save(async () =>
            {
                selfInsuranceAnalitics.SendWithoutPlace("изменили суммы переплат с прошлого года");
                // Both receivers are always sent together, even if only one sum was edited.
                await selfInsuranceApi.UpdateOverpayments(taskIdentity, new []
                {
                    new MobileSelfInsuranceUpdate
                    {
                        Sum =  Ffoms.GetValue(),
                        Type = MobileTaxReceiver.Ffoms
                    },

                    new MobileSelfInsuranceUpdate
                    {
                        Sum =  PfrInsuranceFixed.GetValue(),
                        Type = MobileTaxReceiver.Fss,
                    }
                });

                // The task is reloaded after the update so that the caller receives the server's
                // recalculated information.
                newResult = await selfInsuranceApi.GetTaskInfo(taskIdentity);

                // Close is returned from inside the delegate, so it is reached only after both
                // awaited API calls have returned.
                return Close();
            });
        }

        public object Output()
        {
            // A page closed without saving or using a return button hands back null.
            if (!DataChanged)
                return null;

            return newResult;
        }
    }
}
