/*
 * Reads the ServerApplicationOption rows in the database as booleans, using the first row whose
 * key matches.
 */
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Storage.ApplicationStorage
{
    public class ServerApplicationOptionHelper
    {
        private readonly Database database;

        public ServerApplicationOptionHelper(Database database)
        {
            this.database = database;
        }

        public bool GetBoolOrFalse(string key)
        {
            var option = database.Select<DomainModel.Groups.ServerApplicationOption>().FirstOrDefault(x => x.Key == key);
            if (option == null)
                return false;

            // A failed TryParse leaves false, so a missing row and an unparsable value both read
            // as false. "True" or "true" give true, while "1" gives false.
            bool.TryParse(option.Value, out var boolResult);
            return boolResult;
        }
    }
}
