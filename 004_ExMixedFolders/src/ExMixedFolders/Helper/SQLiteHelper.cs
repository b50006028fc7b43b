using System;
using System.Data.SQLite;

namespace ExMixedFolders.Helper
{
    /// <summary>
    /// The service's SQLite file of the item links (table items_links, MixJob.ChangeProcess.cs): one connection string,
    /// commands with parameters, one writer at a time.
    /// </summary>
    internal class SQLiteHelper
    {
        private static readonly object lockObj = new object();
        private static SQLiteHelper instance;
        private readonly string connectionString;

        internal SQLiteHelper(string dbfile)
        {
            // Backslashes become the platform separator, e.g. "db\items_links.db" turns into
            // "db/items_links.db" where the separator is '/'.
            connectionString = string.Format("Data Source={0};Version=3;", dbfile.Replace('\\', System.IO.Path.DirectorySeparatorChar));
        }

        /// <summary>The helper of the running service's database (GetDBDataPath of the service).</summary>
        internal static SQLiteHelper sqlitehelper
        {
            get
            {
                // The lock makes the lazy creation happen once, even when several threads ask at
                // the same time.
                lock (lockObj)
                {
                    if (instance == null)
                        instance = new SQLiteHelper(ExMixedFoldersService.GetDBDataPath(ExMixedFoldersService.ServiceExMixedFolders.ServiceName) + "items_links.db");
                    return instance;
                }
            }
        }

        private T Run<T>(string sql, SQLiteParameter[] parameters, Func<SQLiteCommand, T> run)
        {
            // Every command in the process shares lockObj, so only one statement runs at a time.
            // Each call opens its own connection and closes it on return.
            lock (lockObj)
            {
                using (SQLiteConnection connection = new SQLiteConnection(connectionString))
                {
                    connection.Open();
                    using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    {
                        command.Parameters.AddRange(parameters);
                        // The result is taken while the connection is still open, so only plain
                        // values may come back from here, not readers.
                        return run(command);
                    }
                }
            }
        }

        /// <summary>
        /// Calling without parameters passes an empty array, which adds nothing.
        /// </summary>
        internal int ExecuteNonQuery(string sql, params SQLiteParameter[] parameters)
        {
            return Run(sql, parameters, c => c.ExecuteNonQuery());
        }

        internal object ExecuteScalar(string sql, params SQLiteParameter[] parameters)
        {
            return Run(sql, parameters, c => c.ExecuteScalar());
        }
    }
}
