/*
 * Stores a reconciliation act with a contractor and turns its signed total into a debt direction,
 * a display phrase and an unsigned amount. The sign of TotalSum gives the direction: positive maps
 * to ToContractor, negative to FromContractor, and zero or null to Equals. The helper overloads
 * chain through GetSumType.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;

namespace Kontur.Elba.Mobile.Core.DomainModel.ReconciliationAct
{
    [Table("ReconciliationAct")]
    public class ReconciliationAct : OrganizationEntity, IDefineIndexes<ReconciliationAct>
    {
        /// <summary>
        /// Id контрагента
        /// </summary>
        public Guid ContractorId { get; set; }

        /// <summary>
        /// Начало сверки
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// Конец сверки
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Общая сумма задолжености на конец периода сверки
        /// </summary>
        public decimal TotalSum { get; set; }

        /// <summary>
        /// Declares an index on OrganizationId and RemoteRevision for this table.
        /// </summary>
        public void Define(IndexBuilder<ReconciliationAct> builder)
            => builder.Index(x => x.OrganizationId, x => x.RemoteRevision);
    }

    public static class ReconciliationActHelper
    {
        public static string GetSumString(ReconciliationAct act)
        {
            // Cast to decimal? to reach the nullable overload.
            return GetSumString((decimal?)act.TotalSum);
        }

        public static string GetSumString(decimal? totalSum)
        {
            return GetSumString(GetSumType(totalSum));
        }

        public static decimal? GetAbsoluteSum(decimal? totalSum)
        {
            var type = GetSumType(totalSum);
            return GetAbsoluteSum(type, totalSum);
        }

        /// <summary>
        /// Flips the sign only for FromContractor: -150 gives 150. An explicitly given ToContractor
        /// leaves a negative value as it is, and null stays null.
        /// </summary>
        public static decimal? GetAbsoluteSum(ContractorReconciliationInitialSumType type, decimal? totalSum)
        {
            if (type == ContractorReconciliationInitialSumType.FromContractor)
                return -totalSum;
            return totalSum;
        }

        public static string GetSumString(ContractorReconciliationInitialSumType type)
        {
            // The phrases mean: you owe, you are owed, nobody owes anyone. An enum value outside
            // these three throws.
            switch (type)
            {
                case ContractorReconciliationInitialSumType.ToContractor:
                    return "Вы должны";
                case ContractorReconciliationInitialSumType.FromContractor:
                    return "Вам должны";
                case ContractorReconciliationInitialSumType.Equals:
                    return "Никто никому не должен";
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);

            }
        }

        public static ContractorReconciliationInitialSumType GetSumType(decimal? totalSum)
        {
            // A null totalSum fails both lifted comparisons and lands in Equals, the same as zero.
            if (totalSum > 0)
                return ContractorReconciliationInitialSumType.ToContractor;
            if (totalSum < 0)
                return ContractorReconciliationInitialSumType.FromContractor;
            return ContractorReconciliationInitialSumType.Equals;
        }
    }
}
