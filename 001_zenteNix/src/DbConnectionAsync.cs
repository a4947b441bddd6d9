/*
 * Exposes the DbConnection operations as tasks that wait for a connection which can be swapped at
 * runtime. SetConnectionAsync is the only writer of _TcsDbConnection. It closes the previous
 * connection, installs a fresh uncompleted source, runs the optional callbacks, then completes the
 * source with the new connection or with the error that creating it raised. Every other method
 * awaits whichever source is current at call time and forwards to the resulting DbConnection
 * synchronously. Calls made while a new connection is being opened therefore wait for it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite.Net.Interop;
using SQLite.Net;
using SQLite;

namespace zenteNix
{
    public class DbConnectionAsync
    {
        /// <summary>
        /// Null until the first SetConnectionAsync, so calls made before then fail on the null
        /// source instead of waiting.
        /// </summary>
        private TaskCompletionSource<DbConnection> _TcsDbConnection;

        /// <summary>
        /// Order of steps: await the old connection, run the before-close callback, close the old
        /// connection, install the new source, run the between callback, then create the new
        /// connection. If funcToSetNewConnection is null, the new source never completes and every
        /// later call waits on it.
        /// </summary>
        public async Task SetConnectionAsync(Func<Task> funcToLaunchBeforeCloseConnection, Func<Task> funcToLaunchBetweenCloseOldConnectionAndOpenNewConnection, Func<Task<DbConnection>> funcToSetNewConnection)
        {
            // True only when a connection source already exists and did not fail to open. The
            // first call therefore skips the closing step.
            if ( true == (_TcsDbConnection is TaskCompletionSource<DbConnection>) && !_TcsDbConnection.Task.IsFaulted )
            {
                DbConnection cnOld = await _TcsDbConnection.Task;
                if ( null != funcToLaunchBeforeCloseConnection )
                {
                    await funcToLaunchBeforeCloseConnection();
                }
                // Close takes the path's lock, so it waits for any locked call still running on
                // the old connection.
                cnOld.Close();
            }
            // Installed before the callbacks run, so calls arriving from here on queue on the new
            // source rather than reaching the closed connection.
            _TcsDbConnection = new TaskCompletionSource<DbConnection>();
            if ( null != funcToLaunchBetweenCloseOldConnectionAndOpenNewConnection )
            {
                await funcToLaunchBetweenCloseOldConnectionAndOpenNewConnection();
            }
            if ( null != funcToSetNewConnection )
            {
                try
                {
                    _TcsDbConnection.SetResult(await funcToSetNewConnection());
                }
                catch (Exception ex)
                {
                    // Waiting calls fail with the same error instead of waiting forever.
                    _TcsDbConnection.SetException(ex);
                    // Rethrown so the caller also sees the failure. The faulted source makes the
                    // next SetConnectionAsync skip the close step.
                    throw;
                }
            }
        }

        /// <summary>
        /// The transaction depth lives in the DbConnection. After a swap, Commit reaches the new
        /// connection with depth 0 and no open transaction, so it does nothing.
        /// </summary>
        public async Task BeginTransaction()
        {
            (await _TcsDbConnection.Task).BeginTransaction();
        }

        public async Task Commit()
        {
            (await _TcsDbConnection.Task).Commit();
        }

        public async Task Rollback()
        {
            (await _TcsDbConnection.Task).Rollback();
        }

        /// <summary>
        /// The await only obtains the connection; the SQLite work itself runs synchronously on the
        /// thread that resumes.
        /// </summary>
        public async Task<int> Insert(object model)
        {
            return (await _TcsDbConnection.Task).Insert(model);
        }

        public async Task<int> Delete(object objectToDelete)
        {
            return (await _TcsDbConnection.Task).Delete(objectToDelete);
        }

        public async Task<int> Delete<T>(object primaryKey)
        {
            return (await _TcsDbConnection.Task).Delete<T>(primaryKey);
        }

        public async Task<int> DeleteAll<T>()
        {
            return (await _TcsDbConnection.Task).DeleteAll<T>();
        }

        public async Task<int> InsertOrReplace(object model)
        {
            return (await _TcsDbConnection.Task).InsertOrReplace(model);
        }

        public async Task<int> InsertAll(IEnumerable<object> models, bool runInTransaction = true)
        {
            return (await _TcsDbConnection.Task).InsertAll(models, runInTransaction);
        }

        public async Task<int> Execute(string query, params object[] args)
        {
            return (await _TcsDbConnection.Task).Execute(query, args);
        }

        public async Task<List<object>> Query(TableMapping map, string query, params object[] args)
        {
            return (await _TcsDbConnection.Task).Query(map, query, args);
        }

        public async Task<List<T>> Query<T>(string query, params object[] args) where T : class
        {
            return (await _TcsDbConnection.Task).Query<T>(query, args);
        }

        public async Task<TableQuery<T>> Table<T>() where T : class
        {
            return (await _TcsDbConnection.Task).Table<T>();
        }

        public async Task CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            (await _TcsDbConnection.Task).CreateTable<T>(createFlags);
        }

        public async Task AlterTable<T>(bool conditionToApply = true, CreateFlags createFlags = CreateFlags.None)
        {
            (await _TcsDbConnection.Task).AlterTable<T>(conditionToApply, createFlags);
        }

        public async Task<int> InsertOrReplaceAll(IEnumerable<object> models)
        {
            return (await _TcsDbConnection.Task).InsertOrReplaceAll(models);
        }

        public async Task<T> ExecuteScalar<T>(string query, params object[] args)
        {
            return (await _TcsDbConnection.Task).ExecuteScalar<T>(query, args);
        }

        public async Task<List<SQLiteConnection.ColumnInfo>> GetTableInfo(string tableName)
        {
            return (await _TcsDbConnection.Task).GetTableInfo(tableName);
        }

        public async Task<TableMapping> GetMapping(Type type, CreateFlags createFlags = CreateFlags.None)
        {
            return (await _TcsDbConnection.Task).GetMapping(type, createFlags);
        }

        public Task<TableMapping> GetMapping<T>()
        {
            // Unlike the other methods, this one runs on a thread-pool thread through Task.Run;
            // the mapping returned is the same.
            return Task.Run<TableMapping>(async () => { return ((await _TcsDbConnection.Task).GetMapping<T>()); } );
        }

        public async Task<T> Find<T>(object pk) where T : class
        {
            return (await _TcsDbConnection.Task).Find<T>(pk);
        }

        public async Task<object> Find(object pk, TableMapping map)
        {
            return (await _TcsDbConnection.Task).Find(pk, map);
        }

        public async Task<IDbHandle> GetHandle()
        {
            // Handle, DatabasePath, Platform and TraceListener are read or written without the
            // path lock.
            return (await _TcsDbConnection.Task).Handle;
        }

        public async Task<string> GetDatabasePath()
        {
            return (await _TcsDbConnection.Task).DatabasePath;
        }

        public async Task<ISQLitePlatform> GetPlatform()
        {
            return (await _TcsDbConnection.Task).Platform;
        }

        public async Task<ITraceListener> GetTraceListener()
        {
            return (await _TcsDbConnection.Task).TraceListener;
        }

        public async Task SetTraceListener(ITraceListener iTraceListener)
        {
            (await _TcsDbConnection.Task).TraceListener = iTraceListener;
        }
    }
}
