/*
 * Empties the local database's entity tables. Purge truncates every non-abstract entity and
 * full-text entity type that the container reports, and PurgeType truncates just one entity table.
 */
using System;
using System.Linq;
using System.Reflection;
using SimpleContainer;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public class DatabasePurger : IDatabasePurger
    {
        private readonly ISQLite sql;
        private readonly IContainer container;

        public DatabasePurger(ISQLite sql, IContainer container)
        {
            this.sql = sql;
            this.container = container;
        }

        public void Purge()
        {
            // Union merges the two lists and drops types that appear in both, so no table is
            // truncated twice.
            var types = container.GetImplementationsOf(typeof(Entity)).Where(x => !x.GetTypeInfo().IsAbstract)
                .Union(container
                    .GetImplementationsOf(typeof(FulltextEntity)).Where(x => !x.GetTypeInfo().IsAbstract));
            foreach (var type in types)
            {
                // A failing truncate is ignored, so one table that cannot be cleared does not stop
                // the remaining ones from being purged.
                try
                {
                    sql.Truncate(type);
                }
                catch (Exception)
                {
                }
            }
        }

        public void PurgeType<TTable>() where TTable : Entity
        {
            // Unlike Purge, errors from this call reach the caller.
            sql.Truncate(typeof(TTable));
        }
    }
}
