using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    /// <summary>
    /// A patent card with dates and a name. Its TaxBase is nullable, unlike MobilePatentEntity's.
    /// </summary>
    public class MobilePatentEntry : IMobilePatent
    {
        public Guid Id { get; set; }

        public decimal? TaxBase { get; set; }

        public decimal Income { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Признак того, что период патента содержит дату закрытия (31.12).
        /// </summary>
        public bool PeriodContainsClosingDate { get; set; }

        /// <summary>
        /// Есть выполненные задачи расчета страховых взносов.
        /// </summary>
        public bool HasCompletedTasks { get; set; }
    }
}
