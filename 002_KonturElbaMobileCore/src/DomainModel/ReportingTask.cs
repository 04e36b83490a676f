/*
 * Describes one reporting task of an organization as a stored row. Its completion state, report
 * status and reporting mode are what TaskHelpers reads to decide availability and which button to
 * show.
 */
using System;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    public class ReportingTask : OrganizationEntity
    {
        public DateTime? CompletionDate { get;  set; }
        public bool Expired { get; set; }
        public bool Future { get; set; }
        public string Caption { get; set; }
        public string Authority { get; set; }
        public MobileTaskType Type { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// Identity and DeliveryPeriod are marked [Ignore], so they are not columns. The
        /// constructor sets both to empty objects, so neither is null right after construction.
        /// </summary>
        [Ignore]
        public MobileTaskIdentity Identity { get; set; }

        [Ignore]
        public MobilePeriod DeliveryPeriod { get; set; }

        public string ReportingPeriod { get; set; }

        public bool Completed { get; set; }

        public MobileSentReportStatus? ReportStatus { get; set; }

        public MobileTaskReportingMode? ReportingMode { get; set; }

        public string ReportStatusDescription { get; set; }

        public ReportingTask()
        {
            DeliveryPeriod = new MobilePeriod();
            Identity = new MobileTaskIdentity();
        }
    }
}
