// Stands in for SQLite.Net-PCL (the app's patched fork), over sqlite-net-pcl: its exceptions.
using System;

namespace SQLite.Net.Exceptions
{
    /// <summary>
    /// A failed statement. As in SQLite.Net-PCL, a UNIQUE / PRIMARY KEY failure carries the message
    /// "Constraint" (DbConnection filters on it); every other failure carries SQLite's own text.
    /// </summary>
    public class SQLiteException : Exception
    {
        internal SQLiteException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class SQLException : Exception
    {
        public SQLException(object model, string sqliteMessage, Exception inner) : base(sqliteMessage, inner)
        {
            Model = model;
        }

        public object Model { get; private set; }
    }
}
