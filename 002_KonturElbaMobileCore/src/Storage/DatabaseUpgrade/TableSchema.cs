/*
 * Describes a table for comparison during upgrades, as the table name and a map from column name
 * to the property's CLR type name. Two schemas differ when a column is added, removed or renamed,
 * or when a property's Type.Name changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Storage.ApplicationStorage;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage.DatabaseUpgrade
{
    public class TableSchema
    {
        public string TypeName { get; set; }

        public Dictionary<string, string> FieldsAndTypes { get; set; }

        public static TableSchema Create(Type type)
        {
            return new TableSchema
            {
                TypeName = TableHelpers.GetTableName(type),
                FieldsAndTypes = ReflectionHelpers
                    .GetProperties(type, BindingFlags.Public)
                    .ToDictionary(TableHelpers.GetColumnName, c => c.PropertyType.Name)
            };
        }

        public override string ToString()
        {
            // Shows only the number of columns, not their names or types.
            return $"TypeName: {TypeName}, FieldsAndTypes:{FieldsAndTypes.Count}";
        }
    }
}
