/*
 * Drives the screen shown after a batch of payments ends, choosing its titles, texts and two
 * button actions by a PageMode and a CompleteModeValue. Init copies an InitData, built by one of
 * its four factories, into private properties and reports the mode to analytics. Every public
 * getter and click then looks up States[Mode] and calls the matching delegate with this view
 * model, so all output is computed from the current fields on each read. Init must therefore run
 * before any getter or click. Most finishing buttons await the caller's OnCompleteAction inside
 * waitWindowHelper.Save, then either close or reset history to the main tabbed screen.
 * LoadDataAsync hands over an optional pending action result exactly once.
 */
namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using Business.MainScreen;
    using Helpers;
    using ModelBinding.ActionResults;
    using ModelBinding.ViewModel;
    using Synchronization;
    using UI.ActionResults;
    using UI.Dialogs;
    using Kontur.Elba.Mobile.Core.Helpers;

    public class SelfInsuranceAndPlannedPaymentCompleteViewModel : ElbaViewModel, IInitableModel<SelfInsuranceAndPlannedPaymentCompleteViewModel.InitData>, IAsynchronousModel
    {
        private static string Space = "&nbsp;";
        public static string BR = "<br>";

        private readonly WaitWindowHelper waitWindowHelper;
        private readonly IServer server;

        /// <summary>
        /// Only the PartFail factory sets this, so in every other mode it stays 0 and only the
        /// PartFail texts read it.
        /// </summary>
        private int SuccessPaymentsCount { get; set; }

        /// <summary>
        /// Derived from the two counts: with PaymentsCount 5 and SuccessPaymentsCount 3 it is 2.
        /// Outside PartFail the success count is 0, so it equals PaymentsCount.
        /// </summary>
        private int FailedCount { get { return PaymentsCount - SuccessPaymentsCount; } }

        private string ErrorText { get; set; }

        /// <summary>
        /// A pending action passed through InitData.Standard, held until LoadDataAsync returns it
        /// and clears it.
        /// </summary>
        private IActionResult Result { get; set; }

        private int PaymentsCount { get; set; }

        /// <summary>
        /// Selects between the two variants that most states have for their texts and buttons.
        /// </summary>
        public CompleteModeValue CompleteMode { get; private set; } 

        /// <summary>
        /// Chooses plural wording. Both 0 and 1 payments give the singular texts.
        /// </summary>
        private bool ManyPayments { get { return PaymentsCount > 1; } }

        /// <summary>
        /// Set only by the InternetBank factory. It is read by the GoToInternetBank first button in
        /// PlannedPayment mode and by ClickOnLinkInText.
        /// </summary>
        private string LinkUrl { get; set; }

        public PageMode Mode { get; private set; }

        private Func<Task> OnCompleteAction { get; set; }

        /// <summary>
        /// One entry per PageMode value; all eight values are present, so the States[Mode] lookups
        /// in the getters and clicks find a key. Each delegate receives the view model as data and
        /// reads its private members.
        /// </summary>
        private readonly Dictionary<PageMode, PageState> States = new Dictionary<PageMode, PageState>()
        {
            {
                PageMode.Success,
                new PageState()
                {
                    PageTitle = data => data.ManyPayments ? "Платёжки оплачены" : "Платёжка оплачена",
                    PageText =
                        data =>
                            data.CompleteMode == CompleteModeValue.PlannedPayment
                                ? "В разделе Деньги уже появилось новое списание"
                                : "",
                    MainButtonTitle =
                        data =>
                            data.CompleteMode != CompleteModeValue.PlannedPayment
                                ? (data.Completed ? "Выйти из задачи" : "Завершить задачу")
                                : "К списку платёжек",
                        ClickOnFirstButton = async data => await data.waitWindowHelper.Save(async () =>
                                                                                 {
                                                                                     // The wait window covers all three steps. Pull
                                                                                     // starts only after the completion action finishes,
                                                                                     // and OnClose runs only after both.
                                                                                     await data.OnCompleteAction();
                                                                                     await data.server.Pull();
                                                                                     return data.OnClose();
                                                                                 }),
                        SecondButtonTitle = data => "",
                        ClickOnSecondButton = data => Task.FromResult((IActionResult)new NoActionResult())
                }
            },
            {
                PageMode.GoToInternetBank,
                new PageState()
                {
                    PageTitle = data => data.ManyPayments ? "Платёжки уже в\u00A0интернет-банке" : "Платёжка уже в\u00A0интернет-банке",
                    PageText = data => data.CompleteMode == CompleteModeValue.SelfIncurance ? "<a href=#>Перейдите в\u00A0интернет-банк</a>, чтобы\u00A0продолжить оплату." : "Не забудьте оплатить её там — только тогда платёжка станет оплаченной",
                    MainButtonTitle =
                        data =>
                            data.CompleteMode != CompleteModeValue.PlannedPayment
                                ? (data.Completed ? "Выйти из задачи" : "Завершить задачу")
                                : "Перейти в интернет-банк",
                        ClickOnFirstButton = async data =>
                        {
                            // In PlannedPayment mode the first button just opens LinkUrl and never
                            // runs OnCompleteAction.
                            if (data.CompleteMode == CompleteModeValue.PlannedPayment)
                            {
                                return new GoToUrlActionResult(data.LinkUrl, true);
                            }
                            // In the other mode it finishes the task, then clears screen history
                            // and opens the main tabbed screen.
                            return await data.waitWindowHelper.Save(async () =>
                                                              {
                                                                  await data.OnCompleteAction();
                                                                  return GoToFullscreen<MainPageTabbedModel>(
                                                                      ScreenHistory.Reset);
                                                              });
                        },
                        SecondButtonTitle =
                        data =>
                            data.CompleteMode != CompleteModeValue.PlannedPayment
                                ? (data.Completed ? "" : "Оставить задачку в актуальных")
                                : "К списку платёжек",
                        ClickOnSecondButton = async data =>
                        {
                            // PlannedPayment mode only closes. If the task is already Completed,
                            // the title above is empty, the button is hidden, and a click does
                            // nothing.
                            if (data.CompleteMode == CompleteModeValue.PlannedPayment)
                                return data.OnClose();

                            if (data.Completed)
                            {
                                return new NoActionResult();
                            }
                            // Leaves the task unfinished: no OnCompleteAction runs, but navigation
                            // to the main screen still goes through the wait window.
                            return await data.waitWindowHelper.Save(
                                async () => GoToFullscreen<MainPageTabbedModel>(ScreenHistory.Reset));
                        }
                }
            },
            {
                PageMode.Fail,
                new PageState()
                {
                    PageTitle = data => data.ManyPayments ? "Не получилось оплатить платёжки" : "Не получилось оплатить платёжку",
                    PageText = data => data.ErrorText.IsFilled() ? data.ErrorText : "",
                    MainButtonTitle = data => "Оплатить другим способом",
                    SecondButtonTitle = data => "Заплатить потом",
                    ClickOnFirstButton = data => Task.FromResult(data.OnRestart()),
                    ClickOnSecondButton = data => Task.FromResult(data.OnClose())
                }
            },
            {
                PageMode.PartFail,
                new PageState()
                {
                    PageTitle = data => data.FailedCount > 1 ? string.Format("Не получилось оплатить {0} {1}", data.FailedCount, data.PaymentPlural) : "Не получилось оплатить платёжку",
                    PageText = data =>
                               {
                                   // Builds two sentences separated by "\n". The first gives the
                                   // paid count with a form chosen for that count. The second
                                   // depends on CompleteMode and on whether exactly one payment
                                   // failed. For example, 3 paid and 1 failed produce the "3"
                                   // sentence followed by the single-remaining variant.
                                   var successfulCount = data.SuccessPaymentsCount;
                                   var failedCount = data.FailedCount;

                                   var stringifier = new StringBuilder();
                                   // GetPaymentPluralGenetive supplies the forms used as the
                                   // object of the verb, picked by successfulCount rather than by
                                   // the total.
                                   stringifier.Append(string.Format("Эльба оплатила {0} {1}.\n", successfulCount, data.GetPaymentPluralGenetive(successfulCount)));
                                   if (data.CompleteMode == CompleteModeValue.SelfIncurance)
                                   {
                                       stringifier.Append(failedCount == 1 ? "Оставшуюся одну оплатить не удалось - мы сохранили её в раздел «Платёжки»." : string.Format("Оставшиеся {0} оплатить не удалось - мы сохранили их в раздел «Платёжки».", failedCount));
                                   }
                                   else
                                   {
                                       stringifier.Append(failedCount == 1 ? "Оставшуюся нужно оплатить снова" : string.Format("Оставшиеся {0} нужно оплатить снова", failedCount));
                                   }
                                   return stringifier.ToString();
                               },
                    MainButtonTitle = data => data.CompleteMode == CompleteModeValue.PlannedPayment ? "К списку платёжек" : "Заплатить потом",
                    ClickOnFirstButton = data => Task.FromResult(data.OnClose()),
                    SecondButtonTitle = data => "",
                    ClickOnSecondButton = data => Task.FromResult((IActionResult)new NoActionResult())
                }
            },
            {
                PageMode.DownloadedForBank,
                new PageState()
                {
					PageTitle = data =>
					data.CompleteMode != CompleteModeValue.PlannedPayment
						? (data.ManyPayments ? "Теперь платёжки у" + Space + "вас," + BR + "не" + Space + "забудьте их" + Space + "оплатить" : "Теперь платёжка у" + Space + "вас," + BR + "не" + Space + "забудьте её" + Space + "оплатить")
						: (data.ManyPayments ? "Не\u00A0забудьте оплатить платёжки" : "Не\u00A0забудьте оплатить платёжку"),
                    PageText =
                        data =>
                            data.CompleteMode != CompleteModeValue.PlannedPayment
                                ? ""
                                : (data.ManyPayments ? "После оплаты поменяйте статус этих платёжек на «Оплачено» или подгрузите выписку из банка в браузере" : "После оплаты поменяйте статус этой платёжки на «Оплачено» или подгрузите выписку из банка в браузере"),
                    MainButtonTitle =
                        data =>
                            data.CompleteMode != CompleteModeValue.PlannedPayment
                                ? (data.Completed ? "Выйти из задачи" : "Завершить задачу")
                                : "К списку платёжек",
                        ClickOnFirstButton = async data => await data.waitWindowHelper.Save(async () =>
                                                                                       {
                                                                                           // Unlike the other finishing buttons, this one
                                                                                           // closes through OnClose after completing instead of
                                                                                           // resetting to the main screen.
                                                                                           await data.OnCompleteAction();
                                                                                           return data.OnClose();
                                                                                       }),
                        SecondButtonTitle =
                        data =>
                            data.CompleteMode != CompleteModeValue.PlannedPayment
                                ? (data.Completed ? "" : "Оставить задачку в актуальных")
                                : "",
                        ClickOnSecondButton =
                        data =>
                            data.CompleteMode != CompleteModeValue.PlannedPayment
                                ? Task.FromResult(data.OnClose())
                                : Task.FromResult((IActionResult)new NoActionResult())
                }
            },
            {
                PageMode.PaidInUMoney,
                new PageState()
                {
                    PageTitle = data => "Заплатили взносы в ЮMoney -" + BR + "завершите задачу",
                    PageText = data => "",
                    MainButtonTitle = data => data.Completed ? "Выйти из задачи" : "Завершить задачу",
                    ClickOnFirstButton = async data => await data.waitWindowHelper.Save(async () =>
                                                                               {
                                                                                   await data.OnCompleteAction();
                                                                                   return GoToFullscreen<MainPageTabbedModel>(
                                                                                       ScreenHistory.Reset);
                                                                               }),
                    SecondButtonTitle = data => data.Completed ? "" : "Оставить задачку в актуальных",
                    ClickOnSecondButton = data => Task.FromResult(data.OnClose())
                }
            },
            {
                PageMode.DownloadedQuittanceForSberbank,
                new PageState()
                {
                    PageTitle = data => (data.ManyPayments ? "Теперь квитанции у" + Space + "вас," + BR + "не" + Space + "забудьте их" + Space + "оплатить" : "Теперь квитанция у" + Space + "вас," + BR + "не" + Space + "забудьте её" + Space + "оплатить"),
                    PageText = data => "",
                    MainButtonTitle =
                        data =>
                            data.Completed ? "Выйти из задачи" : "Завершить задачу",
                    ClickOnFirstButton = async data => await data.waitWindowHelper.Save(async () =>
                                                                                       {
                                                                                           await data.OnCompleteAction();
                                                                                           return GoToFullscreen<MainPageTabbedModel>(
                                                                                               ScreenHistory.Reset);
                                                                                       }),
                    SecondButtonTitle =
                        data =>
                          data.Completed ? "" : "Оставить задачку в актуальных",
                    ClickOnSecondButton =
                        data =>Task.FromResult(data.OnClose())
                }
            },
            {
                PageMode.SavedToPlannedPayment,
                new PageState()
                     {
                         PageTitle = data => "Теперь платёжки в" + Space + "Эльбе, не" + Space + "забудьте их оплатить",
                         PageText = data => "",
                         MainButtonTitle =
                             data =>
                                 data.Completed ? "Выйти из задачи" : "Завершить задачу",
                         ClickOnFirstButton = async data => await data.waitWindowHelper.Save(async () =>
                                                                                            {
                                                                                                await data.OnCompleteAction();
                                                                                                return GoToFullscreen<MainPageTabbedModel>(
                                                                                                    ScreenHistory.Reset);
                                                                                            }),
                         SecondButtonTitle =
                             data =>
                               data.Completed ? "" : "Оставить задачку в актуальных",
                         ClickOnSecondButton =
                             data =>Task.FromResult(data.OnClose())
                     }
            }
        };

        /// <summary>
        /// Takes only the services; all page state arrives later through Init.
        /// </summary>
        public SelfInsuranceAndPlannedPaymentCompleteViewModel(WaitWindowHelper waitWindowHelper, IServer server)
        {
            this.waitWindowHelper = waitWindowHelper;
            this.server = server;
        }
        
        private string PaymentPlural { get { return GetPaymentPlural(PaymentsCount); } }

        /// <summary>
        /// StringHelpers.Plural is given three noun forms and picks one by count. PaymentPlural
        /// calls this with the total payment count.
        /// </summary>
        private string GetPaymentPlural(int count)
        {
            return StringHelpers.Plural(count, "платёжка", "платёжки", "платёжек");
        }

        /// <summary>
        /// Same selection as GetPaymentPlural, but with the forms for the object of a verb.
        /// </summary>
        private string GetPaymentPluralGenetive(int count)
        {
            return StringHelpers.Plural(count, "платёжку", "платёжки", "платёжек");
        }

        /// <summary>
        /// The private constructor forces creation through the factories. Each factory sets Mode
        /// plus only the fields its mode reads, so the rest stay null or 0 when Init copies them.
        /// </summary>
        public class InitData
        {
            public PageMode Mode { get; private set; }

            public IActionResult ActionResult { get; private set; }

            public string ErrorText { get; private set; }

            public int SuccessPaymentsCount { get; private set; }

            public string LinkUrl { get; private set; }

            public SpecificData SpecificDataValue { get; private set; }

            private InitData()
            {
            }

            /// <summary>
            /// The only factory that supplies LinkUrl, used by the bank button and by the link in
            /// the page text.
            /// </summary>
            public static InitData InternetBank(string bankUrl, SpecificData specificData)
            {
                return new InitData() { Mode = PageMode.GoToInternetBank, LinkUrl = bankUrl, SpecificDataValue = specificData };
            }

            /// <summary>
            /// Only the success count is given here; the total, and hence FailedCount, comes from
            /// specificData.PaymentsCount.
            /// </summary>
            public static InitData PartFail(int successPaymentsCount, SpecificData specificData)
            {
                return new InitData() { Mode = PageMode.PartFail, SuccessPaymentsCount = successPaymentsCount, SpecificDataValue = specificData };
            }

            /// <summary>
            /// ErrorText is both shown on the page and sent to analytics by Init.
            /// </summary>
            public static InitData Fail(string errorText, SpecificData specificData)
            {
                return new InitData() { Mode = PageMode.Fail, ErrorText = errorText, SpecificDataValue = specificData };
            }

            /// <summary>
            /// Accepts any mode. The optional actionResult is returned once by LoadDataAsync.
            /// LinkUrl, ErrorText and SuccessPaymentsCount stay unset here.
            /// </summary>
            public static InitData Standard(PageMode mode, SpecificData specificData, IActionResult actionResult = null)
            {
                return new InitData() { Mode = mode, ActionResult = actionResult, SpecificDataValue = specificData };
            }

            /// <summary>
            /// Caller-supplied counts, flags and callbacks shared by every mode. All properties are
            /// get-only and set once in the constructor.
            /// </summary>
            public class SpecificData
            {
                public IHandlePaymentsSignatureBehavior HandlePaymentsSignatureBehavior { get; }
                public Func<Task> OnCompleteAction { get; }
                public bool Completed { get; }
                public Func<IActionResult> OnRestart { get;  }
                public Func<IActionResult> OnClose { get; }
                public int PaymentsCount { get; }
                public CompleteModeValue CompleteMode { get; }
                public Action<string> SendAnalytics { get; }

                public SpecificData(int paymentsCount, bool completed, Func<Task> onCompleteAction, Func<IActionResult> onRestart, CompleteModeValue completeMode, Func<IActionResult> onClose, Action<string> sendAnalytics, IHandlePaymentsSignatureBehavior handlePaymentsSignatureBehavior)
                {
                    OnClose = onClose;
                    SendAnalytics = sendAnalytics;
                    OnCompleteAction = onCompleteAction;
                    Completed = completed;
                    OnRestart = onRestart;
                    PaymentsCount = paymentsCount;
                    CompleteMode = completeMode;
                    HandlePaymentsSignatureBehavior = handlePaymentsSignatureBehavior;
                }
            }
        }

        /// <summary>
        /// Adding a value here also needs a States entry; otherwise every getter and click throws
        /// on the dictionary lookup for that mode.
        /// </summary>
        public enum PageMode
        {
            Success,
            GoToInternetBank,
            Fail,
            PartFail,
            DownloadedQuittanceForSberbank,
            DownloadedForBank,
            PaidInUMoney,
            SavedToPlannedPayment
        }

        public enum CompleteModeValue
        {
            SelfIncurance,
            PlannedPayment
        }

        /// <summary>
        /// Six delegates per mode. Titles and texts return strings, and the clicks return the next
        /// action asynchronously.
        /// </summary>
        private class PageState
        {
            public Func<SelfInsuranceAndPlannedPaymentCompleteViewModel, string> PageTitle { get; set; }

            public Func<SelfInsuranceAndPlannedPaymentCompleteViewModel, string> PageText { get; set; }

            public Func<SelfInsuranceAndPlannedPaymentCompleteViewModel, string> MainButtonTitle { get; set; }

            public Func<SelfInsuranceAndPlannedPaymentCompleteViewModel, Task<IActionResult>> ClickOnFirstButton { get; set; }

            public Func<SelfInsuranceAndPlannedPaymentCompleteViewModel, string> SecondButtonTitle { get; set; }

            public Func<SelfInsuranceAndPlannedPaymentCompleteViewModel, Task<IActionResult>> ClickOnSecondButton { get; set; }
        }

        /// <summary>
        /// These getters re-evaluate the current state's delegate on every read, so they reflect
        /// the fields as they are at that moment.
        /// </summary>
        public string PageTitle { get { return States[Mode].PageTitle(this); } }

        public string PageText { get { return States[Mode].PageText(this); } }

        /// <summary>
        /// An empty PageText from the state hides the text block.
        /// </summary>
        public bool ShowPageText
        {
            get { return PageText.IsFilled(); }
        }

        public string MainButtonTitle { get { return States[Mode].MainButtonTitle(this); } }

        public string SecondButtonTitle { get { return States[Mode].SecondButtonTitle(this); } }

        /// <summary>
        /// An empty title hides the button; for example, GoToInternetBank with Completed true in
        /// SelfIncurance mode returns "". The matching click is then never offered.
        /// </summary>
        public bool ShowSecondButton
        {
            get { return SecondButtonTitle.IsFilled(); }
        }

        /// <summary>
        /// Copies InitData first and only then calls SendAnalytics, since the analytics delegate
        /// itself comes from SpecificData. If SendAnalytics is null, the call throws a
        /// NullReferenceException.
        /// </summary>
        public void Init(InitData data)
        {
            Mode = data.Mode;

            Result = data.ActionResult;
            SuccessPaymentsCount = data.SuccessPaymentsCount;
            ErrorText = data.ErrorText;
            LinkUrl = data.LinkUrl;

            OnCompleteAction = data.SpecificDataValue.OnCompleteAction;
            Completed = data.SpecificDataValue.Completed;
            OnRestart = data.SpecificDataValue.OnRestart;
            OnClose = data.SpecificDataValue.OnClose;
            PaymentsCount = data.SpecificDataValue.PaymentsCount;
            CompleteMode = data.SpecificDataValue.CompleteMode;
            SendAnalytics = data.SpecificDataValue.SendAnalytics;

            // The interpolation gives the enum member's name, for example "PartFail".
            SendAnalytics($"{Mode}");

            // A second analytics event with the error text is sent only when an error text was
            // supplied.
            if (ErrorText.IsFilled())
            {
                SendAnalytics("Error " + ErrorText);
            }
        }

        private Action<string> SendAnalytics { get; set; }

        private Func<IActionResult> OnRestart { get; set; }

        private Func<IActionResult> OnClose { get; set; }

        private bool Completed { get; set; }

        /// <summary>
        /// Dispatches to the current mode's first-button delegate and returns its action, which may
        /// come after a wait-window operation.
        /// </summary>
        public async Task<IActionResult> ClickOnFirstButton()
        {
            return await States[Mode].ClickOnFirstButton(this);
        }

        /// <summary>
        /// Same dispatch for the second button. Hidden buttons still have a delegate, usually
        /// returning NoActionResult.
        /// </summary>
        public async Task<IActionResult> ClickOnSecondButton()
        {
            return await States[Mode].ClickOnSecondButton(this);
        }

        /// <summary>
        /// Handles the anchor that GoToInternetBank puts in its text in SelfIncurance mode. Without
        /// LinkUrl, or in PlannedPayment mode, the click does nothing.
        /// </summary>
        public IActionResult ClickOnLinkInText()
        {
            if (CompleteMode == CompleteModeValue.SelfIncurance && LinkUrl.IsFilled())
            {
                return new GoToUrlActionResult(LinkUrl, true);
            }

            return new NoActionResult();
        }

        /// <summary>
        /// Returns the stored Result only once and clears it, so a repeated load gets
        /// NoActionResult. The cancellation token is not read.
        /// </summary>
        public Task<IActionResult> LoadDataAsync(CancellationToken? cancelation)
        {
            if (Result != null)
            {
                var result = Result;
                Result = null;
                return Task.FromResult(result);
            }

            return Task.FromResult((IActionResult)new NoActionResult());
        }
    }
}
