/*
 * Stores one planned payment of an organization as a table row. The [Table] name maps the class to
 * storage, and Define adds an index on OrganizationId so rows can be looked up by organization.
 * The budget payment details are kept as a JSON string in BudgetPlannedPaymentInfoValue, behind an
 * ignored typed property.
 */
using System;
using System.Linq.Expressions;
using Kontur.Elba.Mobile.Core.Serialization;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Documents;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    [Table(nameof(PlannedPayment))]
    public class PlannedPayment : OrganizationEntity, IDefineIndexes<PlannedPayment>
    {
        public Guid? ContractorId { get; set; }
        public Guid? ContractorBankAccountId { get; set; }
        public decimal Sum { get; set; }
        public decimal TaxSum { get; set; }
        public string Purpose { get; set; }
        public string OperationTypeCode { get; set; }
        public int? Priority { get; set; }
        public DateTime? Date { get; set; }
        public MobilePlannedPaymentStatus Status { get; set; }
        public Guid? KDRLineId { get; set; }
        public int? PaymentNumber { get; set; }
        public Guid? BankAccountId { get; set; }
        public MobileNdsRate NdsRate { get; set; }
        public string Kbk { get; set; }
        public bool Frozen { get; set; }
        public bool FrozenSum { get; set; }
        public bool FrozenTax { get; set; }
        /// <summary>
        /// [Ignore] keeps this property out of the table. The getter returns null when the JSON
        /// string is null or empty, and otherwise deserializes it on each read. Only the setter
        /// writes the string, so changes to a returned object are stored only when it is assigned
        /// back.
        /// </summary>
        [Ignore]
        public MobileBudgetPlannedPaymentInfoView BudgetPlannedPaymentInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(BudgetPlannedPaymentInfoValue))
                {
                    return JsonSerializer.Deserialize<MobileBudgetPlannedPaymentInfoView>(BudgetPlannedPaymentInfoValue);
                }
                return null;
            }
            set
            {
                BudgetPlannedPaymentInfoValue = JsonSerializer.SerializeToString(value);
            }
        }
        public string BudgetPlannedPaymentInfoValue { get; set; }
        public MobilePlannedPaymentType PlannedPaymentType { get; set; }


        /// <summary>
        /// Registers the OrganizationId index with the storage layer's builder, as IDefineIndexes
        /// requires.
        /// </summary>
        public void Define(IndexBuilder<PlannedPayment> builder)
        {
            builder.Index(x => x.OrganizationId);
        }

        public string FakeFieldForUpdate1 { get; set; }
    }
}
