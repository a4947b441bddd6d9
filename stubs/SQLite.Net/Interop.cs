// Stands in for SQLite.Net-PCL (the app's patched fork), over sqlite-net-pcl: the platform and
// interop types the app names, with the error text read from the native handle.
using System;
using SQLitePCL;
using SQLite.Net.Interop;

namespace SQLite.Net.Interop
{
    public interface IDbHandle
    {
    }

    public interface ISQLiteApi
    {
        string Errmsg16(IDbHandle db);
    }

    public interface ISQLitePlatform
    {
        ISQLiteApi SQLiteApi { get; }
    }

    public enum CreateFlags
    {
        None = 0
    }

    [Flags]
    public enum SQLiteOpenFlags
    {
        ReadOnly = 1,
        ReadWrite = 2,
        Create = 4,
        FullMutex = 0x10000
    }
}

namespace SQLite.Net.Platform.XamarinAndroid
{
    public class SQLitePlatformAndroid : ISQLitePlatform
    {
        public ISQLiteApi SQLiteApi { get; } = new global::SQLite.SQLiteApi();
    }
}

// DbConnection.cs and DbConnectionAsync.cs say `using SQLite;`, so this namespace has to exist; the
// bridge's own internals live here.
namespace SQLite
{
    internal class DbHandle : IDbHandle
    {
        internal DbHandle(sqlite3 db)
        {
            Db = db;
        }

        internal sqlite3 Db { get; private set; }
    }

    internal class SQLiteApi : ISQLiteApi
    {
        public string Errmsg16(IDbHandle db)
        {
            return raw.sqlite3_errmsg(((DbHandle)db).Db).utf8_to_string();
        }
    }
}
