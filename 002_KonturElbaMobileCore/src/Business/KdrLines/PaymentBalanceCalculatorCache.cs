/*
 * Caches the header balance data for the payment list and recomputes it only when a snapshot of
 * the underlying data changes. Each GetBalanceData call builds a Milestone from the line count,
 * latest update time, table revisions, balance delta and organization id, then compares it with
 * the stored one. It either returns the stored result or runs CalculateData, which decides whether
 * cash is shown and asks PaymentBalanceCalculator for the figures. The milestone and balance
 * fields are shared across calls, and ResetMilestone clears the milestone so the next call
 * recomputes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class PaymentBalanceCalculatorCache
    {
        private readonly IProfiler profiler;
        private readonly OrganizationRepository organizationRepository;
        private readonly IOrganizationScope organizationScope;
        private readonly PaymentBalanceCalculator calculator;

        /// <summary>
        /// Falls back to LteOooOrIp when no organization is stored, which selects the first hasCash
        /// branch in CalculateData.
        /// </summary>
        private MobileLegalFormType LegalForm => organizationRepository.Get()?.LegalForm ?? MobileLegalFormType.LteOooOrIp;

        public PaymentBalanceCalculatorCache(IProfiler profiler,
            OrganizationRepository organizationRepository,
            IOrganizationScope organizationScope, PaymentBalanceCalculator calculator)
        {
            this.profiler = profiler;
            this.organizationRepository = organizationRepository;
            this.organizationScope = organizationScope;
            this.calculator = calculator;
        }

        /// <summary>
        /// The snapshot the cached balance belongs to. It is null before the first call and after
        /// ResetMilestone, and since Equals(null) returns false, either case forces a recompute.
        /// </summary>
        private Milestone milestone;
        private KdrLineListHeaderBalanceData balance;

        private Milestone CreateMilestone()
        {
            // The most recently updated line supplies the Updated part of the snapshot. With no
            // lines, default(DateTime) is used.
            var lastKdrLine = organizationScope
                .Select<KdrLine>()
                .OrderByDescending(x => x.Updated)
                .FirstOrDefault();
            var lastKdrLineDate = lastKdrLine?.Updated ?? default(DateTime);

            var kdrLinesCount = organizationScope.GetCount<KdrLine>();

            var organization = organizationRepository.Get();
            return new Milestone
            {
                Count = kdrLinesCount,
                Updated = lastKdrLineDate,
                Delta = organization?.BalanceDelta,
                KdrLinesRevision = organizationScope.GetLastRevision<KdrLine>(),
                BankAccountsRevision = organizationScope.GetLastRevision<BankAccount>(),
                OrganizationId = organization?.Id,
            };
        }

        public KdrLineListHeaderBalanceData GetBalanceData(KdrLineListFilterData filterData = null)
        {
            // A null filter is replaced by an empty one. The filter is not part of the milestone,
            // so with unchanged data any filter gets back the balance stored by the last
            // recompute.
            filterData = filterData ?? KdrLineListFilterData.CreateEmpty();

            var newMilestone = CreateMilestone();

            if (newMilestone.Equals(milestone))
            {
                return balance;
            }

            milestone = newMilestone;
            balance = CalculateData(filterData);
            return balance;
        }

        public void ResetMilestone()
        {
            milestone = null;
        }

        /// <summary>
        /// Operation codes excluded from the cash check for LteOooOrIp organizations. Cash lines
        /// with these codes do not by themselves make the cash balance visible.
        /// </summary>
        private static readonly string[] nonSignificantOperations =
        {
            "к_выдачаЗп",
            "к_выдачаЗпНесколькимСотрудникам",
            "к_выдачаПодотчет",
            "к_уплатаНалогов",
            "к_уплатаСтрахВзносЗаСотрудников",
            "к_возвратПодотчетных",
            "к_возвратПереплатыЗп",
        };

        private KdrLineListHeaderBalanceData CalculateData(KdrLineListFilterData filterData)
        {
            using (profiler.Step($"{nameof(CalculateData)}"))
            {
                // For LteOooOrIp, cash is shown only if some cash line has document type "ПКО" and
                // an operation code outside the excluded list. For other legal forms a nonzero
                // cash delta is enough; otherwise any cash line counts. The || skips the query
                // when the delta is nonzero.
                var hasCash = LegalForm == MobileLegalFormType.LteOooOrIp
                    ? profiler.Step("hasCash", () =>
                    {
                        return organizationScope
                            .Select<KdrLine>()
                            .Where(x => x.FormOfMoney == MobileFormOfMoney.Cash && x.KdrDocumentTypeCode == "ПКО" &&
                                        !nonSignificantOperations.Contains(x.OperationTypeCode))
                            .Any();
                    })
                    : organizationRepository.Get().BalanceDelta.CashBalanceDelta != 0 ||
                      profiler.Step("hasCash", () =>
                      {
                          return organizationScope
                              .Select<KdrLine>()
                              .Where(x => x.FormOfMoney == MobileFormOfMoney.Cash)
                              .Any();
                      });

                // A non-cash filter hides cash regardless of the data. That also skips
                // CalculateCashBalance below, since CashBalance is then zero.
                if (filterData.FormOfMoney.HasValue)
                {
                    if (filterData.FormOfMoney == MobileFormOfMoney.NonCash)
                    {
                        hasCash = false;
                    }
                }

                using (profiler.Step("new KdrLineListHeaderBalanceData"))
                {
                    var organization = organizationRepository.Get();
                    // UsnDateUpdate is the last update formatted as day and genitive month,
                    // lower-cased. When LastUpdate is null, a fixed literal is used instead.
                    var data = new KdrLineListHeaderBalanceData
                    {
                        ShowCashBalance = hasCash,
                        CashBalance = hasCash ? calculator.CalculateCashBalance(filterData) : decimal.Zero,
                        BanksBalances = calculator.CalculateBankBalances(filterData),
                        Turnovers = calculator.CalculateTurnovers(filterData),
                        UsnTax = organization.UsnTax,
                        UsnDateUpdate = organization.LastUpdate != null
                            ? DateTimeHelpers.FormatDayMonthGenitive(organization.LastUpdate.Value).ToLowerInvariant()
                            : "сегодня"
                    };

                    return data;
                }
            }
        }

        /// <summary>
        /// A snapshot compared field by field. Setters are public but getters are private, so the
        /// values are read only inside Equals.
        /// </summary>
        private class Milestone : IEquatable<Milestone>
        {
            public DateTime Updated { private get; set; }

            public MobileBalanceDelta Delta { private get; set; }

            public long KdrLinesRevision { private get; set; }

            public long BankAccountsRevision { private get; set; }

            public long Count { private get; set; }

            public Guid? OrganizationId { private get; set; }

            public bool Equals(Milestone other)
            {
                if (other == null)
                {
                    return false;
                }

                if (Count != other.Count)
                {
                    return false;
                }

                if (Updated != other.Updated)
                {
                    return false;
                }

                if (KdrLinesRevision != other.KdrLinesRevision)
                {
                    return false;
                }

                if (BankAccountsRevision != other.BankAccountsRevision)
                {
                    return false;
                }

                if (OrganizationId != other.OrganizationId)
                {
                    return false;
                }

                // Delta is compared first by null-ness, then by cash delta, then the bank
                // dictionaries by null-ness, count and each key/value pair. Example: {A: 5, B: 3}
                // against {A: 5, B: 4} has equal counts, but MatchDeltas fails for B, so the
                // snapshots differ.
                if (other.Delta == null)
                {
                    return Delta == null;
                }

                if (Delta == null)
                {
                    return false;
                }

                if (Delta.CashBalanceDelta != other.Delta.CashBalanceDelta)
                {
                    return false;
                }

                if (other.Delta.BanksBalanceDelta == null)
                {
                    return Delta.BanksBalanceDelta == null;
                }

                if (Delta.BanksBalanceDelta == null)
                {
                    return false;
                }

                if (other.Delta.BanksBalanceDelta.Count != Delta.BanksBalanceDelta.Count)
                {
                    return false;
                }

                // Equal counts plus every key of other found here with the same value means both
                // dictionaries hold the same pairs, because dictionary keys are unique.
                return other.Delta.BanksBalanceDelta.All(MatchDeltas);
            }

            private bool MatchDeltas(KeyValuePair<Guid, decimal> other)
            {
                return Delta.BanksBalanceDelta.TryGetValue(other.Key, out var value) && value == other.Value;
            }
        }
    }
}
