// Stands in for SQLite.Net-PCL (the app's patched fork), over sqlite-net-pcl: the table mapping,
// read from the app's attributes (sqlite-net would ignore the derived ones), and Table<T>().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using SQLite.Net.Attributes;

namespace SQLite.Net
{
    /// <summary>
    /// Table named after the type; one column per public instance property that has a setter of any
    /// access (as SQLite.Net-PCL mapped them) and no [Ignore]. A derived property hides a base one of
    /// the same name.
    /// </summary>
    public class TableMapping
    {
        internal TableMapping(Type type)
        {
            MappedType = type;
            // Names always come from the type and its property names here. A [Table] or [Column]
            // attribute is not read, whereas SQLite.Net-PCL takes the table and column names from
            // them.
            TableName = type.Name;
            List<Column> _Columns = new List<Column>();
            HashSet<string> _Names = new HashSet<string>();
            for (Type t = type; t != null; t = t.BaseType)
            {
                foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (_Names.Add(p.Name) && p.CanWrite && !Attribute.IsDefined(p, typeof(IgnoreAttribute)))
                    {
                        _Columns.Add(new Column(p));
                    }
                }
            }
            Columns = _Columns.ToArray();
            PK = Columns.FirstOrDefault(c => c.IsPK);
        }

        public string TableName { get; private set; }

        public Column PK { get; private set; }

        internal Type MappedType { get; private set; }

        internal Column[] Columns { get; private set; }

        internal Column FindColumn(string name)
        {
            return Columns.FirstOrDefault(c => string.Equals(c.PropertyName, name, StringComparison.OrdinalIgnoreCase));
        }

        public class Column
        {
            internal Column(PropertyInfo property)
            {
                Property = property;
                IsPK = Attribute.IsDefined(property, typeof(PrimaryKeyAttribute));
                IsAutoInc = Attribute.IsDefined(property, typeof(AutoIncrementAttribute));
                IsIndexed = Attribute.IsDefined(property, typeof(IndexedAttribute));
            }

            public string PropertyName
            {
                get { return Property.Name; }
            }

            internal PropertyInfo Property { get; private set; }

            internal bool IsPK { get; private set; }

            internal bool IsAutoInc { get; private set; }

            internal bool IsIndexed { get; private set; }

            /// <summary>
            /// Column definition for CREATE TABLE / ADD COLUMN, e.g. "kent_clicompt" integer not null default 0.
            /// </summary>
            internal string Declaration
            {
                get
                {
                    Type type = Nullable.GetUnderlyingType(Property.PropertyType) ?? Property.PropertyType;
                    MaxLengthAttribute maxLength = Property.GetCustomAttribute<MaxLengthAttribute>();
                    DefaultAttribute defaultValue = Property.GetCustomAttribute<DefaultAttribute>();
                    string sql = "\"" + PropertyName + "\" ";
                    if (type == typeof(string))
                        sql += maxLength == null ? "varchar" : "varchar(" + maxLength.Value + ")";
                    else if (type == typeof(Guid))
                        sql += "varchar(36)";
                    else if (type == typeof(byte[]))
                        sql += "blob";
                    else if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                        sql += "float";
                    else if (type == typeof(DateTime) || type == typeof(long) || type == typeof(uint))
                        sql += "bigint";
                    else if (type == typeof(bool) || type == typeof(byte) || type == typeof(short) || type == typeof(int) || type.IsEnum)
                        sql += "integer";
                    else
                        throw new NotSupportedException("Don't know about " + type);
                    if (IsPK)
                        sql += " primary key";
                    if (IsAutoInc)
                        sql += " autoincrement";
                    if (IsPK || Attribute.IsDefined(Property, typeof(NotNullAttribute)))
                        sql += " not null";
                    if (defaultValue != null)
                    {
                        object value = defaultValue.Value;
                        sql += " default " + (value is string ? "'" + ((string)value).Replace("'", "''") + "'"
                            : value is bool ? ((bool)value ? "1" : "0")
                            : Convert.ToString(value, CultureInfo.InvariantCulture));
                    }
                    return sql;
                }
            }
        }
    }

    /// <summary>
    /// All rows of the table, read when enumerated.
    /// </summary>
    public class TableQuery<T> : IEnumerable<T> where T : class
    {
        private SQLiteConnection _Connection;

        internal TableQuery(SQLiteConnection connection)
        {
            _Connection = connection;
        }

        /// <summary>
        /// Enumeration here only runs "select *" over the whole table, reading every row again each
        /// time. SQLite.Net-PCL's TableQuery also offers Where, OrderBy, Take and Count, which this
        /// stub lacks.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _Connection.Query<T>("select * from \"" + _Connection.GetMapping(typeof(T)).TableName + "\"").GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
