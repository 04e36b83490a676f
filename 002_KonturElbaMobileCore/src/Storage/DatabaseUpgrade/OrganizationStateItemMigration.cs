/*
 * A migration that copies rows from the OrganizationStateItemOld table into OrganizationStateItem
 * and then drops the old table. It does nothing when the old type has no Table attribute or its
 * table is absent. Rows are copied one at a time, and a row is skipped when the new table already
 * has one with the same organization and key.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public class OrganizationStateItemMigration : IMigration
    {
        private readonly ISQLite sqLite;

        public OrganizationStateItemMigration(ISQLite sqLite)
        {
            this.sqLite = sqLite;
        }

        public void Run()
        {
            var tableAttribute = (TableAttribute)Attribute.GetCustomAttribute(typeof(OrganizationStateItemOld), typeof(TableAttribute));
            var tableNames = sqLite.GetTableNames();
            // Returning here still counts as success, so the upgrade service records this
            // migration as applied.
            if (tableAttribute == null || !tableNames.Contains(tableAttribute.Name))
                return;
            var oldOrganizationStateItemItems = sqLite.Table<OrganizationStateItemOld>().ToArray();
            foreach (var oldItem in oldOrganizationStateItemItems)
            {
                var newItem = ConvertOrganizationStateItem(oldItem);
                // This check lets a second run after a partial copy add only the rows that are
                // still missing.
                if (!sqLite.Table<OrganizationStateItem>().Any(x => x.OrganizationId == newItem.OrganizationId && x.Key == newItem.Key))
                {
                    sqLite.Save(newItem);
                }
            }
            // The old table is dropped only after every row has been handled. An exception above
            // leaves it in place for the next run.
            sqLite.DropTable(typeof(OrganizationStateItemOld));
        }

        private OrganizationStateItem ConvertOrganizationStateItem(OrganizationStateItemOld oldOrganizationStateItem)
        {
            // The copy is made by SimpleObjectCopier.Clone, which builds an OrganizationStateItem
            // from the old row.
            return (OrganizationStateItem) SimpleObjectCopier.Clone(oldOrganizationStateItem, typeof(OrganizationStateItem));
        }
    }
}
