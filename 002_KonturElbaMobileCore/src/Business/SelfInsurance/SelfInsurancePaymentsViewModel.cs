/*
 * Shows a year's self-insurance payments as two sums, pension insurance plus 1% and medical
 * insurance, each with an optional overpayment warning. Tapping either sum opens
 * SelfInsurancePaymentsListViewModel as a modal for that tax receiver. When the modal closes, its
 * Output result replaces the task information here, so both sums and both warnings are recomputed
 * from the new data.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.ModelBinding.ViewModel;
using Kontur.Elba.Mobile.Core.UI;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsurancePaymentsViewModel : SelfIncuranceTwoSumEditingViewModel, IModalPage
    {
        public override string Title => $"Платежи за {taskIdentity.Year} год";
        public override string Subtitle => null;
        public override bool EditingEnabled => true;
        public override string Sum1 => CalculateSum(MobileTaxReceiver.SelfInsurance);

        public override string SumHint1 => "Пенсионное страхование + 1%";

        public override string SumWarning1 => CalculateOverpayment(MobileTaxReceiver.SelfInsurance);

        public override string Sum2 => CalculateSum(MobileTaxReceiver.MedicalInsurance);

        public override string SumHint2 => "Медицинское страхование";

        public override string SumWarning2 => CalculateOverpayment(MobileTaxReceiver.MedicalInsurance);

        /// <summary>
        /// Displays what was paid, capped at the maximum due. For example, 60 000 paid against 55
        /// 000 due shows 55 000. The excess is reported separately by CalculateOverpayment.
        /// </summary>
        private string CalculateSum(MobileTaxReceiver type)
        {
            var payments = information.Payments.Where(x => x.Type == type).Sum(x => x.Sum);
            var paymentsMax = information.PaymentsMax.Where(x => x.Type == type).Sum(x => x.Sum);
            var result = payments > paymentsMax ? paymentsMax : payments;

            return result.FormatMoneyWithCopecksAndSpaces();
        }

        private string CalculateOverpayment(MobileTaxReceiver type)
        {
            // Zero or negative overpayment gives null, so no warning is shown for that sum.
            var overpayment = information.CalculatePaymentOverpayment(type);
            return overpayment <= 0
                ? null
                : "Переплата в этом году: " + overpayment.FormatMoneyWithCopecksAndSpaces(roubleSign: true) + " ₽";
        }

        /// <summary>
        /// Returns the raw task information, not the wrapper that the list modal returns.
        /// </summary>
        public object Output() => information;

        /// <summary>
        /// The list modal gets the current information and task. Its result must be a
        /// SelfInsuranceViewModelInitInformation, because the callback casts it directly.
        /// </summary>
        public override IActionResult ChangeSum1()
        {
            return ElbaViewModel.GoToModal<SelfInsurancePaymentsListViewModel, SelfInsurancePaymentsListViewModel.InitData>(
                new SelfInsurancePaymentsListViewModel.InitData
                {
                    Title = "Пенсионное страхование + 1%",
                    TaxReceiver = MobileTaxReceiver.SelfInsurance,
                    Year = taskIdentity.Year,
                    Information = new SelfInsuranceViewModelInitInformation(information, task)
                },
                result =>
                {
                    // The local name shadows the field, so the field is written through this. Only
                    // information and taskIdentity are replaced; task keeps its value.
                    var information = (SelfInsuranceViewModelInitInformation)result;
                    this.information = information.Information;
                    taskIdentity = information.Task.Identity;
                }
            );
        }
        
        /// <summary>
        /// Same flow as ChangeSum1, but for the medical insurance receiver.
        /// </summary>
        public override IActionResult ChangeSum2()
        {
            return ElbaViewModel.GoToModal<SelfInsurancePaymentsListViewModel, SelfInsurancePaymentsListViewModel.InitData>(
                new SelfInsurancePaymentsListViewModel.InitData
                {
                    Title = "Медицинское страхование",
                    TaxReceiver = MobileTaxReceiver.MedicalInsurance,
                    Year = taskIdentity.Year,
                    Information = new SelfInsuranceViewModelInitInformation(information, task)
                },
                result =>
                {
                    var information = (SelfInsuranceViewModelInitInformation)result;
                    this.information = information.Information;
                    taskIdentity = information.Task.Identity;
                }
            );
        }
    }
}
