using System;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    /// <summary>
    /// Save request for a promised contribution. FormOfMoney and BankAccountId decide whether a
    /// bank operation card is created.
    /// </summary>
    public class PromisedContributionSaveData
    {
        /// <summary>
        /// Если не null, то будет создана карточка операции по банку, дата и номер платежки заполнятся. Иначе будут просто заполнены дата и номер
        /// </summary>
        public MobileFormOfMoney? FormOfMoney { get; set; }
        /// <summary>
        /// Если не null, то будет создана карточка операции по банку, дата и номер платежки заполнятся. Иначе будут просто заполнены дата и номер
        /// </summary>
        public Guid? BankAccountId { get; set; }
        public MobilePromisedContribution Promise { get; set; }
        public DateTime SelectedDate { get; set; }
        public string DocumentNumber { get; set; }
        public decimal SelectedSum { get; set; }
    }
}
