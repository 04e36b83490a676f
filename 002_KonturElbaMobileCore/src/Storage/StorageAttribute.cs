/*
 * Attributes that describe how entity properties and classes map to SQLite. Several derive from
 * the sqlite-net attributes, and TableHelpers reads Table and Column to work out table and column
 * names.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Storage
{
    /// <summary>
    /// Plain marker and not the sqlite-net attribute. Entity.Id carries it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PrimaryKeyAttribute : Attribute
    {
    }

    /// <summary>
    /// An index that is always unique: Unique reads true and assignments to it are ignored.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class UniqueAttribute : IndexedAttribute
    {
        public override bool Unique
        {
            get { return true; }
            set { }
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexedAttribute : global::SQLite.IndexedAttribute
    {
        public string Name { get; set; }
        public int Order { get; set; }
        /// <summary>
        /// Overridden so that UniqueAttribute can pin it to true.
        /// </summary>
        public override bool Unique { get; set; }

        public IndexedAttribute()
        {
        }

        /// <summary>
        /// The name and order let several properties share one named index in a set order.
        /// </summary>
        public IndexedAttribute(string name, int order)
        {
            Name = name;
            Order = order;
        }
    }

    /// <summary>
    /// Derives from the sqlite-net attribute, so the property is treated as having no column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : global::SQLite.IgnoreAttribute
    {
    }

    /// <summary>
    /// Keeps its own Name next to the base's name. TableHelpers.GetTableName reads this Name, and
    /// an empty one falls back to the type name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : global::SQLite.TableAttribute
    {
        public string Name { get; set; }

        public TableAttribute(string name) : base(name)
        {
            Name = name;
        }
    }

    /// <summary>
    /// Read by TableHelpers.GetColumnName, where an empty Name falls back to the member name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public string Name { get; set; }

        public ColumnAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class MaxLengthAttribute : Attribute
    {
        /// <summary>
        /// The length given to the constructor.
        /// </summary>
        public int Value { get; private set; }

        public MaxLengthAttribute(int length)
        {
            Value = length;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class CollationAttribute : Attribute
    {
        /// <summary>
        /// The collation name given to the constructor.
        /// </summary>
        public string Value { get; private set; }

        public CollationAttribute(string collation)
        {
            Value = collation;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class NotNullAttribute : Attribute
    {
    }
}
