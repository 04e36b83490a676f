/*
 * Lists a self-insurance task's ЮMoney payments and lets the user open each one in a modal payment
 * browser, then complete or leave the task. Init turns the payments into list rows. Returning from
 * a payment's browser marks that row paid, and the paid flags together with the task's completed
 * state decide the button state and the warning. Completing calls the API, pulls fresh data, and
 * resets navigation to the main tabbed page.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reports;
using Kontur.Elba.Mobile.Core.Business.MainScreen;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsuranceUMoneyListViewModel : ElbaViewModel, IInitableModel<SelfInsuranceViewModelInitInformation>
    {
        private readonly WaitWindowHelper waitWindowHelper;
        private readonly ISelfInsuranceApi selfInsuranceApi;
        private readonly IServer server;

        public UMoneyPaymentsListItem[] Items { get; private set; }
        public override string Title => "Оплата ЮMoney";
        private SelfInsuranceViewModelInitInformation Data { get; set; }

        /// <summary>
        /// Only payment rows are counted, so the text row never blocks completion. With no
        /// payments, All over an empty set is true and the button is enabled.
        /// </summary>
        public bool CompleteEnabled => Items.Where(x => x.Type == ItemViewType.Item).All(x => x.Paid) || Data.Task.Completed;
        public string CompleteButtonTitle => Data.Task.Completed ? "Выйти из задачи" : "Завершить задачу";
        public bool ShowCloseButton => !Data.Task.Completed;
        /// <summary>
        /// Shows a warning when the task is already completed but some payment row is still unpaid.
        /// </summary>
        public bool ShowBottomWarningForCompletedTask => Items.Where(x => x.Type == ItemViewType.Item).Any(x => !x.Paid) && Data.Task.Completed;

        public SelfInsuranceUMoneyListViewModel(WaitWindowHelper waitWindowHelper, ISelfInsuranceApi selfInsuranceApi, IServer server)
        {
            this.waitWindowHelper = waitWindowHelper;
            this.selfInsuranceApi = selfInsuranceApi;
            this.server = server;
        }

        public void Init(SelfInsuranceViewModelInitInformation data)
        {
            Data = data;
            var paymentsCount = data.Information.UMoneyPayments.Length;
            // One payment gets the plain title "Платёжка". Three payments become "Платёжка №1" to
            // "№3" with Index 0–2.
            var list = data.Information.UMoneyPayments.Select((x, index) =>
                new UMoneyPaymentsListItem
                {
                    Title = paymentsCount == 1 ? "Платёжка" : $"Платёжка №{index + 1}",
                    Type = ItemViewType.Item,
                    UMoneyData = x,
                    Index = index,
                    Sum = MoneyHelpers.FormatMoneyWithCopecksAndSpaces(x.Sum)
                }).ToList();

            // With more than one payment, a trailing text row is appended, so three payments give
            // four rows.
            if (paymentsCount > 1)
            {
                list.Add(new UMoneyPaymentsListItem
                {
                    Type = ItemViewType.Text
                });
            }

            Items = list.ToArray();
        }

        public IActionResult GoToDetail(UMoneyPaymentsListItem uMoneyPaymentsListItem)
        {
            // The callback ignores the modal's output and marks the row paid whenever the browser
            // returns a result.
            return GoToModalFullScreen<SelfInsuranceUMoneyPaymentBrowserViewModel, SelfInsuranceUMoneyPaymentBrowserViewModel.InitData>(new SelfInsuranceUMoneyPaymentBrowserViewModel.InitData(uMoneyPaymentsListItem.UMoneyData),
                _ => 
                {
                    uMoneyPaymentsListItem.Paid = true;
                    // Items gets a new array holding the same row objects, so the property
                    // receives a fresh reference after a row changes.
                    Items = Items.ToArray();
                    return;
                });
        }

        public async Task<IActionResult> Complete()
        {
            // Both the task completion and the pull run inside the wait-window helper. Navigation
            // to the main page happens only after both finish.
            return await waitWindowHelper.Save(async () =>
            {
                    await selfInsuranceApi.CompleteTaskAndCreatePromises(Data.Task.Identity);
                    await server.Pull();
                    return GoToFullscreen<MainPageTabbedModel>(ScreenHistory.Reset);
            });
        }

        public IActionResult Cancel()
        {
            return GoToFullscreen<MainPageTabbedModel>(ScreenHistory.Reset);
        }

        public class UMoneyPaymentsListItem
        {
            public string Sum { get; set; }
            public ItemViewType Type { get; set; }
            public string Title { get; set; }
            public bool Paid { get; set; }
            public MobileSelfInsuranceUMoneyPayment UMoneyData { get; set; }
            public int Index { get; set; }
        }

        public enum ItemViewType
        {
            Item,
            Text,
            /// <summary>
            /// An alias with the same value as Item, so the two compare equal.
            /// </summary>
            UMoneyItem = Item,
        }
    }
}
