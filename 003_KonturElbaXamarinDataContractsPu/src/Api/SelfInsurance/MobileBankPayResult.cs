/*
 * Reports the outcome of a bank payment run in one of three states. Because the constructor is
 * private, the only way to build an instance is through the three static factories. Fail joins
 * error texts with newlines. Success carries the processed payments. InProcess carries only a
 * count. Each factory sets its own fields and leaves the rest at their defaults.
 */
using System.Linq;
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    using System.Collections.Generic;

    public class MobileBankPayResult
    {
        public MobileBankPayResultStatus Status { get; set; }

        public string Error { get; set; }

        public int Processed { get; set; }

        public MobileBankPayResultProcessedPayment[] ProcessedPayments { get; set; }

        private MobileBankPayResult()
        {
        }

        public static MobileBankPayResult Fail(IEnumerable<string> errors)
        {
            // Distinct drops repeated messages, so errors "A", "B", "A" become "A\nB". Passing
            // null for errors makes Distinct throw.
            return new MobileBankPayResult
            {
                Status = MobileBankPayResultStatus.Failed,
                Error = string.Join("\n", errors.Distinct())
            };
        }

        public static MobileBankPayResult Success(MobileBankPayResultProcessedPayment[] processedPayments)
        {
            return new MobileBankPayResult()
            {
                Status = MobileBankPayResultStatus.Success,
                ProcessedPayments = processedPayments
            };
        }

        public static MobileBankPayResult InProcess(int processed)
        {
            return new MobileBankPayResult()
            {
                Status = MobileBankPayResultStatus.InProcess,
                Processed = processed
            };
        }
    }
}
