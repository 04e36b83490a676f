/*
 * Computes money totals for the current organization by building SQLite query text and running it
 * through the database wrapper: a cash balance, bank balances, and income and outcome turnovers
 * per currency. Each public method starts from prepared text in the nested Queries class, appends
 * conditions from the list filter, and binds the organization id as the first positional
 * parameter. The turnover methods share one helper that also stores the date range in instance
 * fields, which the caller reads right after the helper returns.
 */
namespace Kontur.Elba.Mobile.Core.Business.KdrLines
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using Kontur.Elba.Mobile.Core.ApplicationState;
    using Kontur.Elba.Mobile.Core.DomainModel;
    using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
    using Kontur.Elba.Mobile.Core.Helpers;
    using Kontur.Elba.Mobile.Core.Storage;
    using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
    using FormOfMoney = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments.MobileFormOfMoney;

    public class PaymentsAggregationProvider
    {
        private readonly IOrganizationContext organizationContext;
        private readonly ISQLite sqLiteDatabase;
        private readonly OrganizationRepository organizationRepository;

        private DateTime dateTo;
        private DateTime dateFrom;

        public PaymentsAggregationProvider(
            IOrganizationContext organizationContext,
            ISQLite sqLiteDatabase,
            OrganizationRepository organizationRepository)
        {
            this.organizationContext = organizationContext;
            this.sqLiteDatabase = sqLiteDatabase;
            this.organizationRepository = organizationRepository;
        }

        /// <summary>
        /// Sums cash lines as a signed balance up to the period end, or up to the current local
        /// time when the filter has no end date; credits count negative, so 1000 received and 300
        /// paid out gives 700.
        /// </summary>
        public decimal GetCashBalance(KdrLineListFilterData filter)
        {
            var legalFormType = this.organizationRepository.Get().LegalForm;
            var organizationId = this.organizationContext.GetOrDefault();
            // Individual entrepreneurs and other legal forms start from separate base queries;
            // both take the organization id as their first parameter.
            var sb = legalFormType == MobileLegalFormType.ИндивидуальныйПредприниматель
                          ? new StringBuilder(Queries.QueryCashBalanceIP)
                          : new StringBuilder(Queries.QueryCashBalanceUL);

            // The end date gets a 23:59:59 time so every line dated on that day is still counted.
            sb.Append(
                filter.Period?.EndDate != null
                    ? $" AND Date <= '{filter.Period.EndDate.Value:yyyy-MM-dd 23:59:59}'"
                    : " AND Date <= DATETIME('now','localtime')");

            // For individual entrepreneurs the lines are further limited to two document type
            // codes, bound after the organization id in placeholder order.
            if (legalFormType == MobileLegalFormType.ИндивидуальныйПредприниматель)
                sb.Append(" AND (KdrDocumentTypeCode=? OR KdrDocumentTypeCode=?)");
            return legalFormType == MobileLegalFormType.ИндивидуальныйПредприниматель
                       ? this.sqLiteDatabase.Query<SumObject>(sb.ToString(), organizationId, "РКО", "ПКО").First().Sum1
                       : this.sqLiteDatabase.Query<SumObject>(sb.ToString(), organizationId).First().Sum1;
        }

        /// <summary>
        /// With an empty filter it reads a view holding one row per organization and currency,
        /// creating the view on first use; otherwise it sums bank-form lines directly, restricted
        /// by the filter's account and end date.
        /// </summary>
        public IEnumerable<CurrencyBalance> GetBankBalances(KdrLineListFilterData filter)
        {
            if (!filter.HaveData())
            {
                // IF NOT EXISTS keeps the first definition; since the view text uses
                // DATETIME('now'), its cutoff is taken when the view is queried, not when it is
                // created.
                this.sqLiteDatabase.Execute($"CREATE VIEW IF NOT EXISTS {TableHelpers.GetTableName<CurrencyBalance>()} AS {Queries.ViewSelectStatement}");
                return this.sqLiteDatabase.Query<CurrencyBalance>(
                    Queries.QueryBankBalances, this.organizationContext.GetOrDefault()).ToArray();
            }

            var sb = new StringBuilder()
                .Append("SELECT CurrencyCharCode, SUM(CASE WHEN IsCredit THEN -Sum ELSE Sum END) AS Sum")
                .Append($" FROM {TableHelpers.GetTableName<KdrLine>()}")
                .Append(" WHERE OrganizationId=? ")
                .Append($" AND FormOfMoney={(int)FormOfMoney.Bank}");
            // A chosen account limits lines to that account, open or closed. Without one, the two
            // clauses together keep only lines that have an account which is not marked closed.
            if (filter.HaveData() && filter.BankAccount != null)
            {
                sb.Append($" AND BankAccountId = '{filter.BankAccount.Id}'");
            }
            else
            {
                sb.Append(" AND (BankAccountId NOT IN (SELECT Id FROM BankAccount WHERE Closed != 0) OR BankAccountId IS NULL)");
                sb.Append(" AND BankAccountId IS NOT NULL");
            }

            if (filter.HaveData() && filter.Period?.EndDate != null)
                sb.Append($" AND Date <= '{filter.Period.EndDate.Value:yyyy-MM-dd 23:59:59}'");
            else
                sb.Append(" AND Date <= DATETIME('now','localtime')");
            return this.sqLiteDatabase.Query<CurrencyBalance>(sb.ToString(), this.organizationContext.GetOrDefault()).ToArray();
        }


        /// <summary>
        /// Income and outcome per currency for lines within the filter period or, without a full
        /// period, the current month so far.
        /// </summary>
        public IEnumerable<CurrencyTurnover> GetPeriodTurnovers(KdrLineListFilterData filter)
        {
            var sb = new StringBuilder(Queries.QueryTurnovers);
            this.AppendPartQueryForGettingTurnovers(sb, filter);
            return this.sqLiteDatabase.Query<CurrencyTurnover>(
                sb.ToString(),
                this.organizationContext.GetOrDefault(),
                this.dateFrom,
                this.dateTo).ToArray();
        }

        /// <summary>
        /// Also leaves out operation types the helper lists as not real money, and keeps closed
        /// accounts when no account is selected.
        /// </summary>
        public IEnumerable<CurrencyTurnover> GetRealTurnovers(KdrLineListFilterData filter)
        {
            var sb = new StringBuilder(Queries.QueryRealTurnovers);
            this.AppendPartQueryForGettingTurnovers(sb, filter, isLookUpInClosedBankAccounts: true);
            return this.sqLiteDatabase.Query<CurrencyTurnover>(
                sb.ToString(),
                this.organizationContext.GetOrDefault(),
                this.dateFrom,
                this.dateTo).ToArray();
        }

        /// <summary>
        /// Must run before the query arguments are read: it appends conditions after the base
        /// query's date placeholders, ends the text with GROUP BY, and fills dateFrom and dateTo,
        /// the second and third parameters.
        /// </summary>
        private void AppendPartQueryForGettingTurnovers(StringBuilder queryBuilder, KdrLineListFilterData filter, bool isLookUpInClosedBankAccounts = false)
        {
            if (filter.HaveData() && filter.BankAccount != null)
                queryBuilder.Append($" AND BankAccountId = '{filter.BankAccount.Id}'");
            else if (!isLookUpInClosedBankAccounts)
                queryBuilder.Append(" AND (BankAccountId NOT IN (SELECT Id FROM BankAccount WHERE Closed != 0) OR BankAccountId IS NULL)");

            // Both period ends are needed, else the current month is used. The upper bound is the
            // day after the end date because the query compares with '<', so an end on day D keeps
            // every line of D.
            if (filter.HaveData() && filter.Period?.EndDate != null && filter.Period?.StartDate != null)
            {
                this.dateTo = filter.Period.EndDate.Value.AddDays(1);
                this.dateFrom = filter.Period.StartDate.Value;
            }
            else
            {
                // Default range runs from the first of the current month to the start of tomorrow,
                // so on the 17th it covers the 1st through the 17th.
                var today = DateTimeHelpers.Today;
                this.dateTo = DateTimeHelpers.Today.AddDays(1);
                this.dateFrom = new DateTime(today.Year, today.Month, 1);
            }

            // An empty Guid on the contractor selects lines that have no contractor at all.
            if (filter.HaveData() && filter.Contractor != null)
                queryBuilder.Append(
                    filter.Contractor.Id != Guid.Empty
                        ? $" AND ContractorId = '{filter.Contractor.Id}'"
                        : " AND ContractorId IS NULL");

            if (filter.HaveData() && filter.FormOfMoney != null)
                if (filter.FormOfMoney != null)
                {
                    queryBuilder.Append($" AND FormOfMoney = '{(int)filter.FormOfMoney}'");
                }

            queryBuilder.Append(" GROUP BY CurrencyCharCode");
        }

        private static class Queries
        {
            /// <summary>
            /// Excludes lines tied to a closed bank account while keeping lines with no account.
            /// </summary>
            public const string ForClosedBankAccountsFilter =
                " AND (BankAccountId NOT IN (SELECT Id FROM BankAccount WHERE Closed != 0) OR BankAccountId IS NULL)";

            public static readonly string QueryCashBalanceUL = new StringBuilder()
                .Append("SELECT SUM(CASE WHEN IsCredit THEN -Sum ELSE Sum END) AS Sum1")
                .Append($" FROM {TableHelpers.GetTableName<KdrLine>()}")
                .Append($" WHERE OrganizationId=? AND FormOfMoney={((int)FormOfMoney.Cash).ToString()}")
                .Append(" AND (BankAccountId NOT IN (SELECT Id FROM BankAccount WHERE Closed != 0) OR BankAccountId IS NULL)")
                .ToString();

            public static readonly string QueryCashBalanceIP = new StringBuilder()
                .Append("SELECT SUM(CASE WHEN IsCredit THEN -Sum ELSE Sum END) AS Sum1")
                .Append($" FROM {TableHelpers.GetTableName<KdrLine>()}")
                .Append($" WHERE OrganizationId=? AND FormOfMoney={((int)FormOfMoney.Cash).ToString()}")
                .Append(" AND (BankAccountId NOT IN (SELECT Id FROM BankAccount WHERE Closed != 0) OR BankAccountId IS NULL)")
                .ToString();

            /// <summary>
            /// Reads from the view created in GetBankBalances, which must exist before this text
            /// runs.
            /// </summary>
            public static readonly string QueryBankBalances = new StringBuilder()
                .Append("SELECT CurrencyCharCode, Sum")
                .Append($" FROM {TableHelpers.GetTableName<CurrencyBalance>()}")
                .Append(" WHERE OrganizationId=?")
                .ToString();

            /// <summary>
            /// Parameters in order are organization id, inclusive start and exclusive end; callers
            /// append further AND clauses and the grouping.
            /// </summary>
            public static readonly string QueryTurnovers = new StringBuilder()
                .Append("SELECT CurrencyCharCode,")
                .Append(" SUM(CASE WHEN IsCredit THEN 0 ELSE Sum END) AS Income,")
                .Append(" SUM(CASE WHEN IsCredit THEN Sum ELSE 0 END) AS Outcome")
                .Append($" FROM {TableHelpers.GetTableName<KdrLine>()}")
                .Append(" WHERE OrganizationId=?")
                .Append(" AND Date >= ?")
                .Append(" AND Date < ?")
                .ToString();

            public static readonly string QueryRealTurnovers = new StringBuilder()
                .Append("SELECT CurrencyCharCode,")
                .Append(" SUM(CASE WHEN IsCredit THEN 0 ELSE Sum END) AS Income,")
                .Append(" SUM(CASE WHEN IsCredit THEN Sum ELSE 0 END) AS Outcome")
                .Append($" FROM {TableHelpers.GetTableName<KdrLine>()}")
                .Append(" WHERE OrganizationId=?")
                .Append(" AND Date >= ?")
                .Append(" AND Date < ?")
                .Append($" AND OperationTypeCode NOT IN ({OperationTypeHelper.NotRealMoneyOperationTypes()})")
                .ToString();

            /// <summary>
            /// Bank-form lines up to now with an open account, summed with credits negative and
            /// grouped so each organization and currency gets one row.
            /// </summary>
            public static readonly string ViewSelectStatement = new StringBuilder()
                .Append("SELECT OrganizationId, CurrencyCharCode, SUM(CASE WHEN IsCredit THEN -Sum ELSE Sum END) AS Sum")
                .Append($" FROM {TableHelpers.GetTableName<KdrLine>()} WHERE ")
                .Append($" FormOfMoney={(int)FormOfMoney.Bank}")
                .Append(" AND BankAccountId IS NOT NULL")
                .Append(" AND Date<=DATETIME('now','localtime')")
                .Append(" AND (BankAccountId NOT IN (SELECT Id FROM BankAccount WHERE Closed != 0) OR BankAccountId IS NULL)")
                .Append(" GROUP BY OrganizationId, CurrencyCharCode")
                .ToString();
        }
    }

    /// <summary>
    /// Row shape for the cash balance queries; the property name must match the Sum1 alias for the
    /// result to map onto it.
    /// </summary>
    public class SumObject
    {
        public decimal Sum1 { get; set; }
    }
}
