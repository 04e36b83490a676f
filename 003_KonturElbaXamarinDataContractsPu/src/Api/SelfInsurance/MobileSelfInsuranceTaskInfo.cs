/*
 * Describes a self-insurance contributions task for the mobile client: a status and error text,
 * promised and fixed contributions, overpayments, lists of payments, limits on the sum to pay,
 * automatic and manual sums and incomes, payment options and informational messages. Status takes
 * its values from the nested TaskStatus enum. BanksInformation maps a Guid to the settings of one
 * bank. UMoneyPayments and YandexPayments are two names for one stored array.
 */
using System;
using System.Collections.Generic;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobileSelfInsuranceTaskInfo
    {
        public TaskStatus Status { get; set; }
        public string ErrorText { get; set; }
        public MobilePromisedContribution SelfFfoms { get; set; }
        public MobilePromisedContribution PfrInsuranceFixed { get; set; }
        public MobileContributionFixedPayment[] FixedContributions { get; set; }
        public decimal PfrInsuranceFloat { get; set; }
        public decimal PfrInsuranceFloatLimit { get; set; }
        public MobileContributionPayment[] Overpayments { get; set; }
        public MobileContributionFixedPayment[] Payments { get; set; }
        public MobileContributionFixedPayment[] PaymentsMax { get; set; }
        public MobilePatents MobilePatents { get; set; }
        public bool HideOverpaymentsSection { get; set; }
        public string OverpaymentDocumentUrl { get; set; }
        public decimal MaxSumToPay { get; set; }
        public decimal MinSumToPay { get; set; }
        public bool CanEditSum { get; set; }
        public bool CanCompleteTaskWithoutContributions { get; set; }
        /// <summary>
        /// The manual values may be null and sit beside their automatic counterparts, such as
        /// ManualSumToPay next to AutomaticCalculatedSum.
        /// </summary>
        public decimal? ManualSumToPay { get; set; }
        public decimal AutomaticCalculatedSum { get; set; }
        public decimal AutoYearIncome { get; set; }
        public decimal? ManualYearIncome { get; set; }
        public decimal? UsnIncome { get; set; }
        public decimal? EnvdTotalIncome { get; set; }
        public decimal PaidLimitedByCalculatedTotal { get; set; }
        public bool ShowPayUntilQuarterEndMessage { get; set; }
        public string PayUntilQuarterEndMessage { get; set; }

        /// <summary>
        /// Has no storage of its own: it reads and writes YandexPayments, so setting either
        /// property changes both. A serializer that sets both keeps whichever array it assigns
        /// last.
        /// </summary>
        public MobileSelfInsuranceUMoneyPayment[] UMoneyPayments
        {
            get => YandexPayments;
            set => YandexPayments = value;
        }

        public MobileSelfInsuranceUMoneyPayment[] YandexPayments { get; set; }
        public MobileQrCodePayment[] QrCodePayments { get; set; }
        public int PaymentOrderCount { get; set; }
        public Dictionary<Guid, MobileSelfInsuranceBankTaskInfo> BanksInformation { get; set; }
        public bool? SufferedFfromCovid { get; set; }
        public bool ShowCovidMessage { get; set; }
        public string CovidMessage { get; set; }
        public bool ShowUsnExcessBlock { get; set; }
        public MobileUsnExcess UsnExcess { get; set; }

        /// <summary>
        /// Members get explicit values so that the uppercase aliases below can reuse them, running
        /// from Error at 0 to MissingPatentsTaxBases at 5.
        /// </summary>
        public enum TaskStatus
        {
            Error = 0,
            PromisedContributions = 1,
            Pay = 2,
            MissingRequisites = 3,
            Covid = 4,
            MissingPatentsTaxBases = 5,

            /// <summary>
            /// Each alias equals one earlier member, so both names parse to the same value; for
            /// example, NORMAL and Pay are both 2.
            /// </summary>
            FAILED = Error,
            HAS_PROMISES = PromisedContributions,
            NORMAL = Pay,
            MISSING_SERVER_REQUISITES = MissingRequisites,
            COVID = Covid,
            PATENTS = MissingPatentsTaxBases,
        }
    }
}
