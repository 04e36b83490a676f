namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public class AbonentStateKeyIndexMigration : IMigration
    {
        private readonly ISQLite sqLite;

        public AbonentStateKeyIndexMigration(ISQLite sqLite)
        {
            this.sqLite = sqLite;
        }

        /// <summary>
        /// Drops the unique index on AbonentState's Key that older versions created, so a key
        /// saved by one abonent no longer replaces another abonent's row. It does nothing if the
        /// index is absent, so running it again is harmless.
        /// </summary>
        public void Run()
        {
            sqLite.Execute("DROP INDEX IF EXISTS \"AbonentState_Key\"");
        }
    }
}
