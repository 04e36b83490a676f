/*
 * Reporting task for an organization with completed, expired and future flags, authority, an
 * optional delivery period, reporting period text, type, URL and reporting mode. It also carries
 * the status, description and completion date of the related report.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting
{
    public class MobileTask
    {
        public bool Completed { get; set; }

        public bool Expired { get; set; }

        public bool Future { get; set; }

        public string Caption { get; set; }

        public string Authority { get; set; }

        public bool HasDeliveryPeriod { get; set; }

        public MobilePeriod DeliveryPeriod { get; set; }

        public string ReportingPeriod { get; set; }

        public Guid OrganizationId { get; set; }

        public MobileTaskType Type { get; set; }

        public string Url { get; set; }

        /// <summary>
        /// Compared by value on Name, Year, Month and TaskKey, so a task can be matched to a
        /// MobileReport through this.
        /// </summary>
        public MobileTaskIdentity Identity { get; set; }

        public MobileSentReportStatus? ReportStatus { get; set; }

        public string ReportStatusDescription { get; set; }

        public DateTime? CompletionDate { get; set; }

        public MobileTaskReportingMode ReportingMode { get; set; }
    }
}
