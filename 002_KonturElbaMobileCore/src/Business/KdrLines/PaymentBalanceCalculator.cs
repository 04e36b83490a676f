/*
 * Computes the header figures for the payment list: the cash balance, per-currency bank balances
 * and per-currency period turnovers. Each method asks PaymentsAggregationProvider for totals under
 * the given filter. It then merges in the organization's stored balance delta or the set of open
 * bank accounts read through the organization scope. Each calculation runs inside profiler steps,
 * and the methods keep no state between calls.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Profiler;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;

namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    public class PaymentBalanceCalculator
    {
        private readonly OrganizationRepository organizationRepository;
        private readonly IOrganizationScope organizationScope;
        private readonly PaymentsAggregationProvider paymentsAggregationProvider;
        private readonly IProfiler profiler;

        public PaymentBalanceCalculator(
            OrganizationRepository organizationRepository,
            IOrganizationScope organizationScope,
            PaymentsAggregationProvider paymentsAggregationProvider,
            IProfiler profiler)
        {
            this.organizationRepository = organizationRepository;
            this.organizationScope = organizationScope;
            this.paymentsAggregationProvider = paymentsAggregationProvider;
            this.profiler = profiler;
        }

        public decimal CalculateCashBalance(KdrLineListFilterData filter)
        {
            using (profiler.Step($"{nameof(CalculateCashBalance)}"))
            {
                // The stored cash delta is added on top of the provider's aggregated cash balance.
                // Get() is dereferenced directly, so an organization record has to exist.
                var delta = organizationRepository.Get().BalanceDelta.CashBalanceDelta;
                var value = paymentsAggregationProvider.GetCashBalance(filter);
                return delta + value;
            }
        }

        public CurrencyBalance[] CalculateBankBalances(KdrLineListFilterData filterData)
        {
            // A cash-only filter yields an empty array. A null or non-cash form of money goes on
            // to the full calculation.
            if (filterData.FormOfMoney.HasValue)
            {
                if (filterData.FormOfMoney == MobileFormOfMoney.Cash)
                {
                    return new CurrencyBalance[0];
                }
            }

            // Per-account deltas are keyed by bank account id and joined to accounts below.
            var banksBalanceDeltas = organizationRepository.Get().BalanceDelta.BanksBalanceDelta.EmptyIfNull();
            using (profiler.Step($"{nameof(CalculateBankBalances)}"))
            {
                var bankDeltas = profiler.Step("bankDeltas", () =>
                {
                    // The inner join keeps only deltas whose key matches an open account and tags
                    // each with that account's currency. ToArray pulls the accounts into memory
                    // before the join with the dictionary.
                    return organizationScope
                        .Select<BankAccount>()
                        .Where(x => !x.Closed)
                        .ToArray()
                        .Join(banksBalanceDeltas,
                            account => account.Id,
                            delta => delta.Key,
                            (account, delta) => new CurrencyBalance
                            {
                                CurrencyCharCode = account.CurrencyCharCode,
                                Sum = delta.Value
                            })
                        .ToArray();
                });
                var bankBalances = paymentsAggregationProvider.GetBankBalances(filterData);

                return profiler.Step("final bank sum", () =>
                {
                    // Provider balances and account deltas are summed per currency. Ordering by
                    // CurrencyCharCode != "RUB" puts RUB first, because false sorts before true,
                    // and the rest follow alphabetically. Example: provider USD 10 and RUB 100
                    // plus a RUB delta of 5 give [RUB 105, USD 10].
                    return bankBalances
                        .Concat(bankDeltas)
                        .GroupBy(x => x.CurrencyCharCode)
                        .Select(x => new CurrencyBalance
                        {
                            CurrencyCharCode = x.Key, Sum = x.Sum(y => y.Sum)
                        })
                        .OrderBy(x => x.CurrencyCharCode != "RUB")
                        .ThenBy(x => x.CurrencyCharCode)
                        .ToArray();
                });
            }
        }

        public CurrencyTurnover[] CalculateTurnovers(KdrLineListFilterData filter)
        {
            // The default label is the current month name with a fixed prefix. A filter period
            // replaces it with the period's formatted, lower-cased form.
            var periodName = $"за {DateTimeHelpers.GetMonthName(DateTimeHelpers.Now)}";
            if (filter.Period != null)
            {
                periodName = DateTimeHelpers.GetDDMMYYYY(filter.Period).ToLowerInvariant();
            }

            using (profiler.Step($"{nameof(CalculateTurnovers)}"))
            {
                var monthPayments = profiler.Step("monthPayments", () =>
                {
                    var turnovers = paymentsAggregationProvider.GetPeriodTurnovers(filter).ToArray();
                    // The turnover with a null currency code is the cash one. SingleOrDefault
                    // throws if the provider returns more than one entry with the same key.
                    var cashMonthPayment = turnovers.SingleOrDefault(x => x.CurrencyCharCode == null);
                    var rubMonthPayment = turnovers.SingleOrDefault(x => x.CurrencyCharCode == "RUB");
                    // When both exist, cash income and outcome are folded into the RUB entry and
                    // the cash entry is removed, so ToDictionary never receives a null key.
                    // Example: RUB income 100 plus cash income 30 gives RUB income 130.
                    if (cashMonthPayment != null && rubMonthPayment != null)
                    {
                        rubMonthPayment.Income += cashMonthPayment.Income;
                        rubMonthPayment.Outcome += cashMonthPayment.Outcome;
                        turnovers = turnovers.Except(cashMonthPayment).ToArray();
                    }

                    // With no RUB entry, the cash entry itself is relabelled as the RUB turnover.
                    if (cashMonthPayment != null && rubMonthPayment == null)
                    {
                        cashMonthPayment.CurrencyCharCode = "RUB";
                    }

                    return turnovers.ToDictionary(x => x.CurrencyCharCode);
                });

                // The label is written onto the provider's turnover objects in place.
                foreach (var payment in monthPayments.Values)
                {
                    payment.PeriodName = periodName;
                }

                using (profiler.Step($"{nameof(CalculateTurnovers)} final"))
                {
                    // The result has RUB first, then each other distinct currency of an open
                    // account. A currency with no turnover gets a new entry carrying only its code
                    // and the label. Currencies found only in the provider's data are dropped.
                    return organizationScope
                        .Select<BankAccount>()
                        .Where(x => !x.Closed)
                        .ToArray()
                        .Select(x => x.CurrencyCharCode)
                        .Prepend("RUB")
                        .Distinct()
                        .Select(x =>
                        {
                            var turnover = monthPayments.GetOrDefault(x);
                            if (turnover == null)
                            {
                                turnover = new CurrencyTurnover
                                {
                                    CurrencyCharCode = x,
                                    PeriodName = periodName
                                };
                            }

                            return turnover;
                        })
                        .ToArray();
                }
            }
        }
    }
}
