/*
 * Maps a table name to the names of the tables chained to it; here the table for KdrLine is paired
 * with the table for KdrLineFTSIndex. The map is built once and cannot be changed afterwards.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;

namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public static class ChainedUpdateTypesProvider
    {
        public static readonly ReadOnlyDictionary<string, string[]> Types = new ReadOnlyDictionary<string, string[]>(
            new Dictionary<string, string[]>
            {
                {
                     TableHelpers.GetTableName(typeof(KdrLine)),
                     new[]
                     {
                          TableHelpers.GetTableName(typeof(KdrLineFTSIndex))
                     }
                },
            }
        );
    }
}
