// Stands in for SQLite.Net-PCL (the app's patched fork), over sqlite-net-pcl: the connection the
// app's DbConnection wraps. sqlite-net opens the database, runs the statements, keeps the
// transactions and savepoints and reads the table info; the schema, the primary-key SQL and the
// reading of rows into objects are done here from this library's TableMapping, with SQLite.Net-PCL's
// rules: DateTime stored as UTC ticks and read back as UTC, NULL read as default(T).
extern alias sqlitenet;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SQLitePCL;
using SQLite.Net.Exceptions;
using SQLite.Net.Interop;

namespace SQLite.Net
{
    public interface ITraceListener
    {
        void Receive(string message);
    }

    public interface IBlobSerializer
    {
    }

    public interface IContractResolver
    {
    }

    public class SQLiteConnection
    {
        #region Attributes

        private sqlitenet::SQLite.SQLiteConnection _Db;
        private Dictionary<Type, TableMapping> _Mappings = new Dictionary<Type, TableMapping>();
        private ITraceListener _TraceListener;

        #endregion

        #region Constructor

        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks = true, IBlobSerializer serializer = null,
            IDictionary<string, TableMapping> tableMappings = null, IDictionary<Type, string> extraTypeMappings = null, IContractResolver resolver = null)
            : this(sqlitePlatform, databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks, serializer, tableMappings, extraTypeMappings, resolver)
        {
        }

        /// <summary>
        /// Only what the app passes is supported: DateTime as ticks and no serializer, preset
        /// mappings, extra type mappings or resolver.
        /// </summary>
        public SQLiteConnection(ISQLitePlatform sqlitePlatform, string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true, IBlobSerializer serializer = null,
            IDictionary<string, TableMapping> tableMappings = null, IDictionary<Type, string> extraTypeMappings = null, IContractResolver resolver = null)
        {
            // SQLite.Net-PCL accepts all of these options. Here any value other than the defaults
            // throws NotSupportedException before the database is opened.
            if (!storeDateTimeAsTicks || serializer != null || tableMappings != null || extraTypeMappings != null || resolver != null)
                throw new NotSupportedException("Only storeDateTimeAsTicks = true without serializer, mappings or resolver is supported.");
            Platform = sqlitePlatform;
            _Db = new sqlitenet::SQLite.SQLiteConnection(databasePath, (sqlitenet::SQLite.SQLiteOpenFlags)openFlags, true);
        }

        #endregion

        #region Properties

        public ISQLitePlatform Platform { get; private set; }

        public IDbHandle Handle
        {
            get { return new DbHandle(_Db.Handle); }
        }

        public string DatabasePath
        {
            get { return _Db.DatabasePath; }
        }

        public bool IsInTransaction
        {
            get { return _Db.IsInTransaction; }
        }

        public ITraceListener TraceListener
        {
            get { return _TraceListener; }
            set
            {
                _TraceListener = value;
                _Db.Tracer = value == null ? null : new Action<string>(value.Receive);
                _Db.Trace = value != null;
            }
        }

        #endregion

        #region Transactions

        public void BeginTransaction()
        {
            _Db.BeginTransaction();
        }

        public void Commit()
        {
            _Db.Commit();
        }

        public void Rollback()
        {
            _Db.Rollback();
        }

        public void Close()
        {
            _Db.Close();
        }

        #endregion

        #region Schema

        /// <summary>
        /// createFlags is ignored here, and each Type gets one cached mapping per connection. In
        /// SQLite.Net-PCL the flags shape the mapping, for example by adding an implicit primary
        /// key.
        /// </summary>
        public TableMapping GetMapping(Type type, CreateFlags createFlags = CreateFlags.None)
        {
            TableMapping map;
            if (!_Mappings.TryGetValue(type, out map))
            {
                map = new TableMapping(type);
                _Mappings[type] = map;
            }
            return map;
        }

        public TableMapping GetMapping<T>(CreateFlags createFlags = CreateFlags.None)
        {
            return GetMapping(typeof(T), createFlags);
        }

        public List<ColumnInfo> GetTableInfo(string tableName)
        {
            return _Db.GetTableInfo(tableName).Select(c => new ColumnInfo { Name = c.Name }).ToList();
        }

        /// <summary>
        /// Creates the table, or adds the columns it lacks (with their DEFAULT), then the indexes.
        /// </summary>
        public void CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            // Because the flags have no effect, ImplicitPK or AutoIncPK add no key here, unlike
            // SQLite.Net-PCL; a type without [PrimaryKey] gets a table with no key.
            TableMapping map = GetMapping(typeof(T), createFlags);
            List<ColumnInfo> existing = GetTableInfo(map.TableName);
            if (existing.Count == 0)
            {
                Execute("create table \"" + map.TableName + "\"(" + string.Join(", ", map.Columns.Select(c => c.Declaration)) + ")");
            }
            else
            {
                foreach (TableMapping.Column column in map.Columns.Where(c => !existing.Any(e => string.Equals(e.Name, c.PropertyName, StringComparison.OrdinalIgnoreCase))))
                {
                    Execute("alter table \"" + map.TableName + "\" add column " + column.Declaration);
                }
            }
            foreach (TableMapping.Column column in map.Columns.Where(c => c.IsIndexed))
            {
                Execute("create index if not exists \"" + map.TableName + "_" + column.PropertyName + "\" on \"" + map.TableName + "\"(\"" + column.PropertyName + "\")");
            }
        }

        /// <summary>
        /// When the condition holds, adds the columns missing from the table (never changes keys or
        /// drops columns).
        /// </summary>
        public void AlterTable<T>(bool conditionToApply, CreateFlags createFlags = CreateFlags.None)
        {
            if (conditionToApply)
            {
                CreateTable<T>(createFlags);
            }
        }

        #endregion

        #region Writing

        public int Execute(string query, params object[] args)
        {
            try
            {
                return _Db.Execute(query, Values(args));
            }
            catch (sqlitenet::SQLite.SQLiteException ex)
            {
                throw Error(ex);
            }
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            try
            {
                return _Db.ExecuteScalar<T>(query, Values(args));
            }
            catch (sqlitenet::SQLite.SQLiteException ex)
            {
                throw Error(ex);
            }
        }

        public int Insert(object obj)
        {
            return Insert(obj, "insert");
        }

        public int InsertOrReplace(object obj)
        {
            return Insert(obj, "insert or replace");
        }

        public int InsertAll(IEnumerable objects, bool runInTransaction = true)
        {
            int count = 0;
            Action insert = () =>
            {
                foreach (object obj in objects)
                    count += Insert(obj);
            };
            if (runInTransaction)
                _Db.RunInTransaction(insert);
            else
                insert();
            return count;
        }

        public int InsertOrReplaceAll(IEnumerable objects)
        {
            int count = 0;
            _Db.RunInTransaction(() =>
            {
                foreach (object obj in objects)
                    count += InsertOrReplace(obj);
            });
            return count;
        }

        public int Delete(object objectToDelete)
        {
            TableMapping map = GetMapping(objectToDelete.GetType());
            return Delete(map, PrimaryKey(map).Property.GetValue(objectToDelete));
        }

        public int Delete<T>(object primaryKey)
        {
            return Delete(GetMapping(typeof(T)), primaryKey);
        }

        public int DeleteAll<T>()
        {
            return Execute("delete from \"" + GetMapping(typeof(T)).TableName + "\"");
        }

        /// <summary>
        /// A plain insert leaves out the auto-increment key; both forms write the new rowid back to it.
        /// </summary>
        private int Insert(object obj, string verb)
        {
            // A null object throws here at obj.GetType(), so Insert and InsertOrReplace fail on
            // null. SQLite.Net-PCL instead returns 0 for a null object and writes nothing.
            TableMapping map = GetMapping(obj.GetType());
            TableMapping.Column[] columns = verb == "insert" ? map.Columns.Where(c => !c.IsAutoInc).ToArray() : map.Columns;
            int count = Execute(verb + " into \"" + map.TableName + "\"(" + string.Join(", ", columns.Select(c => "\"" + c.PropertyName + "\""))
                + ") values (" + string.Join(", ", columns.Select(c => "?")) + ")", columns.Select(c => c.Property.GetValue(obj)).ToArray());
            if (map.PK != null && map.PK.IsAutoInc)
            {
                Type type = Nullable.GetUnderlyingType(map.PK.Property.PropertyType) ?? map.PK.Property.PropertyType;
                map.PK.Property.SetValue(obj, Convert.ChangeType(raw.sqlite3_last_insert_rowid(_Db.Handle), type));
            }
            return count;
        }

        private int Delete(TableMapping map, object primaryKey)
        {
            return Execute("delete from \"" + map.TableName + "\" where \"" + PrimaryKey(map).PropertyName + "\" = ?", primaryKey);
        }

        #endregion

        #region Reading

        public TableQuery<T> Table<T>() where T : class
        {
            return new TableQuery<T>(this);
        }

        public T Find<T>(object pk) where T : class
        {
            return (T)Find(pk, GetMapping(typeof(T)));
        }

        public object Find(object pk, TableMapping map)
        {
            return Query(map, "select * from \"" + map.TableName + "\" where \"" + PrimaryKey(map).PropertyName + "\" = ?", pk).FirstOrDefault();
        }

        public List<T> Query<T>(string query, params object[] args) where T : class
        {
            return Query(GetMapping(typeof(T)), query, args).Cast<T>().ToList();
        }

        /// <summary>
        /// One new object per row; each result column sets the mapped property of the same name
        /// (case-insensitive), a NULL giving the property type's default.
        /// </summary>
        public List<object> Query(TableMapping map, string query, params object[] args)
        {
            if (_TraceListener != null)
                _TraceListener.Receive("Executing Query: " + query);
            sqlite3_stmt stmt;
            if (raw.sqlite3_prepare_v2(_Db.Handle, query, out stmt) != raw.SQLITE_OK)
                throw Error(null);
            try
            {
                object[] values = Values(args);
                for (int i = 0; i < values.Length; i++)
                {
                    Bind(stmt, i + 1, values[i]);
                }
                TableMapping.Column[] columns = new TableMapping.Column[raw.sqlite3_column_count(stmt)];
                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i] = map.FindColumn(raw.sqlite3_column_name(stmt, i).utf8_to_string());
                }
                List<object> rows = new List<object>();
                int result;
                while ((result = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                {
                    object row = Activator.CreateInstance(map.MappedType);
                    for (int i = 0; i < columns.Length; i++)
                    {
                        if (columns[i] != null)
                            columns[i].Property.SetValue(row, Read(stmt, i, columns[i].Property.PropertyType));
                    }
                    rows.Add(row);
                }
                if (result != raw.SQLITE_DONE)
                    throw Error(null);
                return rows;
            }
            finally
            {
                raw.sqlite3_finalize(stmt);
            }
        }

        #endregion

        #region Helpers

        private static TableMapping.Column PrimaryKey(TableMapping map)
        {
            return map.PK ?? throw new NotSupportedException(map.TableName + " has no primary key");
        }

        /// <summary>
        /// DateTime values are stored as the ticks of their UTC time.
        /// </summary>
        private static object[] Values(object[] args)
        {
            return args.Select(a => a is DateTime ? ((DateTime)a).ToUniversalTime().Ticks : a).ToArray();
        }

        private static void Bind(sqlite3_stmt stmt, int index, object value)
        {
            if (value == null)
                raw.sqlite3_bind_null(stmt, index);
            else if (value is string || value is Guid)
                raw.sqlite3_bind_text(stmt, index, value.ToString());
            else if (value is byte[])
                raw.sqlite3_bind_blob(stmt, index, (byte[])value);
            else if (value is double || value is float || value is decimal)
                raw.sqlite3_bind_double(stmt, index, Convert.ToDouble(value));
            else
                raw.sqlite3_bind_int64(stmt, index, Convert.ToInt64(value));
        }

        private static object Read(sqlite3_stmt stmt, int index, Type type)
        {
            if (raw.sqlite3_column_type(stmt, index) == raw.SQLITE_NULL)
                return null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string))
                return raw.sqlite3_column_text(stmt, index).utf8_to_string();
            if (type == typeof(Guid))
                return new Guid(raw.sqlite3_column_text(stmt, index).utf8_to_string());
            if (type == typeof(byte[]))
                return raw.sqlite3_column_blob(stmt, index).ToArray();
            if (type == typeof(double) || type == typeof(float) || type == typeof(decimal))
                return Convert.ChangeType(raw.sqlite3_column_double(stmt, index), type);
            long value = raw.sqlite3_column_int64(stmt, index);
            if (type == typeof(DateTime))
                return new DateTime(value, DateTimeKind.Utc);
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// The last failure as SQLite.Net-PCL reported it: "Constraint" for a UNIQUE / PRIMARY KEY
        /// failure, SQLite's own text otherwise.
        /// </summary>
        private Exception Error(Exception inner)
        {
            int code = raw.sqlite3_extended_errcode(_Db.Handle);
            return new SQLiteException((code & 0xff) == raw.SQLITE_CONSTRAINT && code != raw.SQLITE_CONSTRAINT_NOTNULL
                ? "Constraint" : raw.sqlite3_errmsg(_Db.Handle).utf8_to_string(), inner);
        }

        #endregion

        public class ColumnInfo
        {
            public string Name { get; internal set; }
        }
    }
}
