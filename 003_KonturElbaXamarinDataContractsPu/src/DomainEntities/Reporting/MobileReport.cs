using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting
{
    /// <summary>
    /// Organization-owned sent-report record holding a caption, a creation date, an optional send
    /// date, an optional status with text, and the identity of its task.
    /// </summary>
    public class MobileReport : MobileOrganizationEntity
    {
        public string Caption { get; set; }

        public DateTime? SendDate { get; set; }

        public MobileSentReportStatus? Status { get; set; }

        public string StatusDescription { get; set; }

        public DateTime CreationDate { get; set; }

        public MobileTaskIdentity TaskIdentity { get; set; }
    }
}
