/*
 * Works out table and column names for mapped types. A non-empty Table or Column attribute name
 * wins, and otherwise the type or member name is used. GetColumnNames lists all public instance
 * property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Storage
{
    public static class TableHelpers
    {
        public static string GetTableName<T>()
        {
            return GetTableName(typeof(T));
        }

        public static string GetTableName(Type type)
        {
            TableAttribute attribute;
            if (!type.TryGetCustomAttribute(out attribute) || string.IsNullOrEmpty(attribute.Name))
            {
                // type.Name has no namespace, so two types with the same short name and no
                // attribute map to the same table.
                return type.Name;
            }
            return attribute.Name;
        }

        public static string GetColumnName(MemberInfo type)
        {
            ColumnAttribute attribute;
            if (!type.TryGetCustomAttribute(out attribute) || string.IsNullOrEmpty(attribute.Name))
            {
                // Used the same way for members: a missing attribute or an empty Name gives the
                // member's own name.
                return type.Name;
            }
            return attribute.Name;
        }

        public static IEnumerable<string> GetColumnNames<T>()
        {
            return GetColumnNames(typeof(T));
        }

        public static IEnumerable<string> GetColumnNames(Type type)
        {
            // Neither ColumnAttribute nor IgnoreAttribute is consulted. A type derived from Entity
            // therefore lists Id, Deleted, RemoteRevision and Created along with its own
            // properties.
            return type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy).Select(x => x.Name).ToArray();
        }
    }
}
