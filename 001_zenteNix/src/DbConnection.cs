/*
 * Wraps a SQLite.Net SQLiteConnection so that most database calls hold a lock object shared by
 * every wrapper opened on the same database path string. It also adds nested-transaction counting
 * on top of the library's single transaction. The constructors register the path's lock object in
 * a static dictionary, and each locked method looks it up and holds it for the duration of the
 * call. BeginTransaction, Commit and Rollback share the per-instance _CallStack depth: only the
 * outermost begin opens a real transaction, only the commit that brings the depth back to zero
 * commits it, and any rollback discards everything at once. The TransactionRollbacked and
 * TransactionEnded events report how that outermost transaction finished.
 */
#region Using

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SQLite;
using SQLite.Net;
using SQLite.Net.Interop;

#endregion

namespace zenteNix
{
    //http://sqlite-net.codeplex.com
    public class DbConnection
    {
        /// <summary>
        /// Signature of the handlers that Rollback runs while the transaction is still open, just
        /// before the underlying rollback.
        /// </summary>
        public delegate void TransactionRollbackedHandler();

        /// <summary>
        /// Signature of the handlers told whether the outermost transaction was committed or rolled
        /// back.
        /// </summary>
        public delegate void TransactionEndedHandler(TransactionEndedEventArgs e);

        #region Attributes

        /// <summary>
        /// Key into _DicoLockToken, set once by the constructor. Every locked method looks up its
        /// lock object by this string.
        /// </summary>
        private string _DatabasePath;
        private SQLiteConnection _Cn;

        /// <summary>
        /// Shared by all instances and holds one lock object per path string. Paths that differ as
        /// strings, even when they name the same file, get separate lock objects.
        /// </summary>
        private static ConcurrentDictionary<string, object> _DicoLockToken = new ConcurrentDictionary<string, object>();
        private object _Token = new object();
        public object LOCK_TOKEN
        {
            // Returns the same object the methods lock on, so locking it from outside serializes
            // with every locked call of every wrapper on this path.
            get { return DbConnection._DicoLockToken[_DatabasePath]; }
        }

        #endregion

        #region TransactionStack

        /// <summary>
        /// Nesting depth of BeginTransaction calls on this instance only, not shared with other
        /// wrappers of the same path. For example, Begin and Begin give 2; a Commit gives 1 and
        /// commits nothing; a second Commit gives 0 and really commits.
        /// </summary>
        private int _CallStack;

        #endregion

        /// <summary>
        /// Cleared by the outermost Commit and after firing in Rollback, so handlers attached
        /// during one transaction do not carry over to the next.
        /// </summary>
        public event TransactionRollbackedHandler TransactionRollbacked;

        /// <summary>
        /// Cleared only after a rollback; after a commit its handlers stay attached and fire again
        /// at the next transaction end.
        /// </summary>
        public event TransactionEndedHandler TransactionEnded;

        #region Constructor

        public DbConnection(ISQLitePlatform sqlitePlatform, string databasePath, bool storeDateTimeAsTicks = true, IBlobSerializer serializer = null,
            IDictionary<string, TableMapping> tableMappings = null,
            IDictionary<Type, string> extraTypeMappings = null, IContractResolver resolver = null)
        {
            _DatabasePath = databasePath;
            object token;
            // TryGetValue followed by TryAdd can race. The losing constructor's TryAdd returns
            // false and its local object is dropped, so the locked methods always use the first
            // object stored for the path.
            if (!DbConnection._DicoLockToken.TryGetValue(databasePath, out token))
            {
                token = new object();
                DbConnection._DicoLockToken.TryAdd(databasePath, token);
            }
            // The token is stored before the connection exists, so the dictionary indexer used by
            // every locked method finds the key.
            _Cn = new SQLiteConnection(sqlitePlatform, databasePath, storeDateTimeAsTicks, serializer, tableMappings, extraTypeMappings, resolver);
        }

        /// <summary>
        /// Same registration as the other constructor, with the open flags passed through to the
        /// connection.
        /// </summary>
        public DbConnection(ISQLitePlatform sqlitePlatform, string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks = true, IBlobSerializer serializer = null,
            IDictionary<string, TableMapping> tableMappings = null,
            IDictionary<Type, string> extraTypeMappings = null, IContractResolver resolver = null)
        {
            _DatabasePath = databasePath;
            object token;
            if (!DbConnection._DicoLockToken.TryGetValue(databasePath, out token))
            {
                token = new object();
                DbConnection._DicoLockToken.TryAdd(databasePath, token);
            }
            _Cn = new SQLiteConnection(sqlitePlatform, databasePath, openFlags, storeDateTimeAsTicks, serializer, tableMappings, extraTypeMappings, resolver);
        }
   
        #endregion

        #region Methods

        public void BeginTransaction()
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                _CallStack++;
                // The real transaction starts only on the step from 0 to 1. If the connection is
                // already in a transaction, for example one begun through Execute, the depth still
                // grows but no second begin is issued.
                if ( this.Cn.IsInTransaction == false && _CallStack == 1 )
                {
                    this.Cn.BeginTransaction();
                }
            }
        }

        public void Commit()
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                // A Commit while no transaction is open is ignored and leaves the depth unchanged.
                // This is what makes an outer Commit harmless after an inner Rollback.
                if ( this.Cn.IsInTransaction == true )
                {
                    _CallStack--;
                    // Inner commits only decrement the depth, so work stays uncommitted until the
                    // outermost Commit.
                    if ( _CallStack == 0 )
                    {
                        TransactionRollbacked = null; // Il faut enlever le TransactionRelease pour éviter de le lancer en cas de super commit;
                        this.Cn.Commit();
                        if ( this.TransactionEnded != null )
                        {
                            TransactionEndedEventArgs eArgs = new TransactionEndedEventArgs();
                            eArgs.Committed = true;
                            this.TransactionEnded(eArgs);
                        }
                    }
                }
            }
        }

        public void Rollback()
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                // Rollback at any depth resets the depth to 0 and undoes the whole transaction.
                // For example, at depth 2 a Rollback leaves 0 with no transaction open, so the
                // outer Commit that follows finds IsInTransaction false and does nothing. At depth
                // 0 nothing runs and no event fires.
                if ( _CallStack > 0 )
                {
                    _CallStack = 0;
                    try
                    {
                        // Handlers run before the library rollback, while the transaction's
                        // changes are still visible.
                        if ( this.TransactionRollbacked != null )
                        {
                            this.TransactionRollbacked();
                            this.TransactionRollbacked = null;
                        }
                        this.Cn.Rollback();
                    }
                    finally
                    {
                        // Inside finally, TransactionEnded with Committed false is raised and
                        // cleared even when a handler or the rollback throws.
                        if ( this.TransactionEnded != null )
                        {
                            TransactionEndedEventArgs eArgs = new TransactionEndedEventArgs();
                            eArgs.Committed = false;
                            this.TransactionEnded(eArgs);
                            this.TransactionEnded = null;
                        }
                    }
                }
            }
        }

        public void VACUUM()
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                // SQLite refuses VACUUM inside a transaction, so the call is silently skipped
                // while one is open.
                if ( true != this.Cn.IsInTransaction )
                {
                    this.Cn.Execute("VACUUM");
                }
            }
        }

        public int Insert(object model)
        {
            try
            {
                // The lock is released before the catch runs, because the catch is outside the
                // lock block.
                lock ( DbConnection._DicoLockToken[_DatabasePath] )
                {
                    return _Cn.Insert(model);
                }
            }
            catch ( SQLite.Net.Exceptions.SQLiteException ex ) when (ex.Message == "Constraint") // Permet qu'un message d'erreur puisse remonter lors des fait des contraintes.
            {
                throw new SQLite.Net.Exceptions.SQLException(model, this.Platform.SQLiteApi.Errmsg16(this.Handle), ex);
            }
        }

        public int Delete(object objectToDelete)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return _Cn.Delete(objectToDelete);
            }
        }

        public int Delete<T>(object primaryKey)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return _Cn.Delete<T>(primaryKey);
            }
        }

        public int DeleteAll<T>()
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return _Cn.DeleteAll<T>();
            }
        }

        /// <summary>
        /// Overload de SQLiteConnection car celle-ci refuse les contraintes
        /// </summary>
        /// <param name="model">Elément à ajouter</param>
        /// <returns></returns>
        public int InsertOrReplace(object model)
        {
            try
            {
                lock ( DbConnection._DicoLockToken[_DatabasePath] )
                {
                    return _Cn.InsertOrReplace(model);
                }
            }
            catch ( SQLite.Net.Exceptions.SQLiteException ex ) when (ex.Message == "Constraint")
            {
                throw new SQLite.Net.Exceptions.SQLException(model, this.Platform.SQLiteApi.Errmsg16(this.Handle), ex);
            }
        }

        public int InsertAll(IEnumerable<object> models, bool runInTransaction = true)
        {
            int intInsert = 0;
            try
            {
                lock ( DbConnection._DicoLockToken[_DatabasePath] )
                {
                    // On a constraint failure the batch is replayed row by row through Insert, so
                    // the failing row raises the detailed SQLException. The models sequence is
                    // enumerated a second time for this replay.
                    return _Cn.InsertAll(models,runInTransaction);
                }
            }
            catch ( SQLite.Net.Exceptions.SQLiteException ex ) when (ex.Message == "Constraint")
            {
                foreach ( object model in models )
                {
                    // Each pass overwrites intInsert, so the method returns the last single
                    // Insert's result, not a sum.
                    intInsert = this.Insert(model);
                }
            }
            return intInsert;
        }

        public int Execute(string query, params object[] args)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return _Cn.Execute(query, args);
            }
        }

        public ITraceListener TraceListener
        {
            get
            {
                return this._Cn.TraceListener;
            }
            set
            {
                this._Cn.TraceListener = value;
            }
        }

        public List<object> Query(TableMapping map, string query, params object[] args)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return _Cn.Query(map, query, args);
            }
        }

        public List<T> Query<T>(string query, params object[] args) where T : class
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return _Cn.Query<T>(query, args);
            }
        }

        public TableQuery<T> Table<T>() where T : class
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                // The lock covers only building the TableQuery; running it later happens outside
                // this lock.
                return _Cn.Table<T>();
            }
        }

        public void Close()
        {
            // Waits for a locked call on the same path to end, and leaves the transaction depth as
            // it is.
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                this._Cn.Close();
            }
        }

        public void CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                _Cn.CreateTable<T>(createFlags);
            }
        }

        /// <summary>
        /// Ajoute un créé les colonnes qui n'existe pas dans la table.
        /// A ne jamais utiliser pour changer les primarykeys ou effacer des colonnes
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void AlterTable<T>(bool conditionToApply, CreateFlags createFlags = CreateFlags.None)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                // Forwards conditionToApply and the flags unchanged to the library's AlterTable.
                this._Cn.AlterTable<T>(conditionToApply, createFlags);
            }
        }

        /// <summary>
        /// Overload de SQLiteConnection car celle-ci refuse les contraintes
        /// </summary>
        /// <param name="models">Eléments à ajouter</param>
        /// <returns></returns>
        public int InsertOrReplaceAll(IEnumerable<object> models)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                // Unlike InsertOrReplace, no constraint exception is rewrapped here; library
                // exceptions pass through as thrown.
                return this._Cn.InsertOrReplaceAll(models);
            }
        }

        public T ExecuteScalar<T>(string query, params object[] args)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return _Cn.ExecuteScalar<T>(query, args);
            }
        }

        #endregion

        #region Propriétés

        // N'est pas thread safe
        public IDbHandle Handle
        {
            get
            {
                // Read without the path lock.
                return this._Cn.Handle;
            }
        }

        // N'est pas thread safe
        public string DatabasePath
        {
            get
            {
                // Returns the connection's own path, not the _DatabasePath string used as the lock
                // key.
                return this._Cn.DatabasePath;
            }
        }

        // N'est pas thread safe
        public ISQLitePlatform Platform
        {
            get
            {
                return this._Cn.Platform;
            }
        }

        /// <summary>
        /// Private alias of _Cn used by the transaction and VACUUM methods.
        /// </summary>
        private SQLiteConnection Cn
        {
            get { return _Cn; }
        }

        #endregion

        #region Méthodes Patch V3.6

        public List<SQLiteConnection.ColumnInfo> GetTableInfo(string tableName)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return this.Cn.GetTableInfo(tableName);
            }
        }

        public TableMapping GetMapping(Type type, CreateFlags createFlags = CreateFlags.None)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return this._Cn.GetMapping(type, createFlags);
            }
        }

        public TableMapping GetMapping<T>()
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                // Always uses CreateFlags.None; use GetMapping(Type, CreateFlags) to pass other
                // flags.
                return this._Cn.GetMapping<T>(CreateFlags.None);
            }
        }

        public T Find<T>(object pk) where T : class
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return this._Cn.Find<T>(pk);
            }
        }

        public object Find(object pk, TableMapping map)
        {
            lock ( DbConnection._DicoLockToken[_DatabasePath] )
            {
                return this._Cn.Find(pk, map);
            }
        }

        #endregion
    }
}
