/*
 * Checks date comparisons against a real SQLite file in the temp folder. The test saves one
 * organization, one rouble bank account and five money lines dated relative to today, then asks
 * the aggregation provider for balances and turnovers with no filter and with a period that ends
 * today. The file is disposed and deleted in finally, even when an assertion fails.
 */
using System;
using System.IO;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Configuration;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Logging;
using Kontur.Elba.Mobile.Core.Storage;
using Kontur.Elba.Mobile.Shared.Storage;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// Dates as the app's database keeps them: the money SQL compares stored dates with SQLite's own date text
    /// (DATETIME('now','localtime'), a period's last day up to 23:59:59).
    /// </summary>
    public class DatesTests
    {
        /// <summary>
        /// Money of today counts in the bank and cash balances (the money list's and the dashboard's money card) and in a period
        /// that ends today, with yesterday's; money dated tomorrow stays out.
        /// </summary>
        [Fact]
        public void TodaysIncomeCountsInTheBalances()
        {
            var organizationId = Guid.NewGuid();
            // A fresh GUID in the name keeps concurrent runs from sharing one file.
            var path = Path.Combine(Path.GetTempPath(), "dates-" + Guid.NewGuid().ToString("N") + ".db3");
            var types = new[] { typeof(Organization), typeof(BankAccount), typeof(KdrLine) };
            // The container knows only the three entity types this test stores, and its resolver
            // returns null for everything.
            var container = new SimpleContainer.Container(types, (type, key) => null, null);
            var sqlite = new SQLiteDatabase(container, new IndexFactory(container, typeof(Entity)),
                new DatabaseSettings { Path = path, ConfigStrings = new string[0] }, new Log("dates", null, null));
            try
            {
                var database = new Database(sqlite);
                var context = new FixedOrganizationContext(organizationId);
                database.Save(new Organization { Id = organizationId, LegalForm = MobileLegalFormType.ИндивидуальныйПредприниматель });
                var account = new BankAccount { Id = Guid.NewGuid(), OrganizationId = organizationId, CurrencyCharCode = "RUB" };
                database.Save(account);
                // The lines are bank 20000 today, 3000 yesterday and 700 tomorrow, and cash 1000
                // today and 500 yesterday. Only bank lines carry the account id.
                foreach (var (days, form, sum) in new[] { (0, MobileFormOfMoney.Bank, 20000m), (-1, MobileFormOfMoney.Bank, 3000m),
                             (1, MobileFormOfMoney.Bank, 700m), (0, MobileFormOfMoney.Cash, 1000m), (-1, MobileFormOfMoney.Cash, 500m) })
                    database.Save(new KdrLine
                    {
                        OrganizationId = organizationId, Date = DateTime.Today.AddDays(days), FormOfMoney = form, Sum = sum,
                        BankAccountId = form == MobileFormOfMoney.Bank ? account.Id : (Guid?)null, CurrencyCharCode = "RUB",
                        KdrDocumentTypeCode = form == MobileFormOfMoney.Bank ? "ПП" : "ПКО"
                    });
                var money = new PaymentsAggregationProvider(context, sqlite, new OrganizationRepository(database, null, context));
                // The period runs from yesterday to today, so its end is today's date, which the
                // SQL extends to 23:59:59.
                var endingToday = KdrLineListFilterData.CreateEmpty()
                    .ChangePeriod(new MobileNullablePeriod { StartDate = DateTime.Today.AddDays(-1), EndDate = DateTime.Today });

                // Bank balance 20000 + 3000 = 23000; tomorrow's 700 must stay out. Assert.Single
                // also checks that the one account yields exactly one balance.
                Assert.Equal(23000m, Assert.Single(money.GetBankBalances(KdrLineListFilterData.CreateEmpty())).Sum);
                // Cash balance 1000 + 500 = 1500.
                Assert.Equal(1500m, money.GetCashBalance(KdrLineListFilterData.CreateEmpty()));
                // Same sums under the period filter, so a line dated today must still fall inside
                // a period ending today.
                Assert.Equal(23000m, Assert.Single(money.GetBankBalances(endingToday)).Sum);
                Assert.Equal(1500m, money.GetCashBalance(endingToday));
                // Income sums bank and cash within the period: 20000 + 3000 + 1000 + 500 = 24500.
                Assert.Equal(24500m, Assert.Single(money.GetPeriodTurnovers(endingToday)).Income);
            }
            finally
            {
                // The connection is disposed first so the file is no longer held open when it is
                // deleted.
                sqlite.Dispose();
                File.Delete(path);
            }
        }
    }
}
