// Stands in for SQLite.Net-PCL (the app's patched fork), over sqlite-net-pcl: the column attributes
// the models carry. SQLite.Net.TableMapping reads them itself (sqlite-net ignores derived ones).
using System;

namespace SQLite.Net.Attributes
{
    public class PrimaryKeyAttribute : Attribute
    {
    }

    public class AutoIncrementAttribute : Attribute
    {
    }

    public class NotNullAttribute : Attribute
    {
    }

    public class IgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Only named by an alias in BaseModel; the column name is always the property name.
    /// </summary>
    public class ColumnAttribute : Attribute
    {
    }

    public class MaxLengthAttribute : Attribute
    {
        public MaxLengthAttribute(int length)
        {
            Value = length;
        }

        public int Value { get; private set; }
    }

    /// <summary>
    /// Gives the column an index named {table}_{column}; derived attributes count too.
    /// </summary>
    public class IndexedAttribute : Attribute
    {
    }

    /// <summary>
    /// DEFAULT clause of the column, also read by BaseModel as the value of an unset property.
    /// </summary>
    public class DefaultAttribute : Attribute
    {
        public DefaultAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; private set; }
    }
}
