/*
 * Reads and writes byte-array values in a SQLite database file, selected by a path name and an
 * integer, and answers existence and listing queries over the same file. The constructor resolves
 * the file, and openorcreate builds the connection string kept in path, runs the statement
 * LoadString(404710), and creates the file with two setup statements when that fails and the file
 * is absent. Each later method opens its own short-lived connection from path, and every query
 * method except get_config holds the static lockObj while doing so. Text values pass through
 * Sanitize before they go into SQL text. Most methods log failures with Logger and rethrow them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using ExMixedFolders.Logging;

namespace ExMixedFolders.C
{
    /// <summary>
    /// Holds no open connection between calls, only the connection string in path; each method
    /// opens and closes its own connection.
    /// </summary>
    class SQLExecutor
    {
        /// <summary>
        /// Connection string set by openorcreate from dbfile; it stays empty until the constructor
        /// has run openorcreate, and every other method connects with it.
        /// </summary>
        string path = "";
        /// <summary>
        /// Static, so one lock is shared by every instance of this class, even ones on different
        /// database files.
        /// </summary>
        static object lockObj;
        /// <summary>
        /// The initializer uses GetDBDataPath(null), but the constructor always replaces the value
        /// with the one for dbpath.
        /// </summary>
        string dbfile = ExMixedFoldersService.GetDBDataPath(null) + LoadString(404502);
        /// <summary>
        /// A failure on the first openorcreate call is retried once, and a second failure leaves
        /// the constructor. Example: if CreateFile succeeds but a setup statement throws, the retry
        /// finds the file present, so a SQLite failure on the retry is logged instead of thrown.
        /// </summary>
        public SQLExecutor(string dbpath)
        {
            dbfile = ExMixedFoldersService.GetDBDataPath(dbpath) + LoadString(404502);

            try
            {
                openorcreate();
            }
            catch
            {
                openorcreate();
            }
        }

        /// <summary>
        /// Calls HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh before lockObj is created; as
        /// a static constructor this runs once, before any instance exists.
        /// </summary>
        static SQLExecutor()
        {
            HaLjUQeeriAso2wajg.MnpxP20F7NQ9iyV2nZ.dgD6bYjzj5lVh();
            lockObj = new object();
        }

        /// <summary>
        /// Replaces each of five LoadString texts with LoadString(13018), left to right, so later
        /// replacements also see text produced by earlier ones. The argument must be a string: null
        /// throws NullReferenceException and any other type throws InvalidCastException.
        /// </summary>
        public static string Sanitize(object sql)
        {
            return ((string)sql).Replace(LoadString(53728), LoadString(13018)).Replace(LoadString(31020), LoadString(13018)).Replace(LoadString(53734), LoadString(13018)).Replace(LoadString(53742), LoadString(13018)).Replace(LoadString(36920), LoadString(13018));
        }

        /// <summary>
        /// Must run before any other instance method, since it sets path. On a SQLiteException with
        /// dbfile missing it creates the file and runs LoadString(404810) then LoadString(405424)
        /// on one connection, in that order.
        /// </summary>
        void openorcreate()
        {
            lock (lockObj)
            {
                path = string.Format(LoadString(404548), dbfile);
                try
                {
                    using (var dbConnection = new SQLiteConnection(path))
                    {
                        dbConnection.Open();
                        string sql = string.Format(LoadString(404710));

                        using (SQLiteCommand command = new SQLiteCommand(sql, dbConnection))
                        {
                            command.ExecuteNonQuery();
                        }

                    }
                }
                catch (SQLiteException ex)
                {
                    // With the file present, a SQLite failure is logged and swallowed, so the
                    // constructor does not retry and path keeps its value.
                    if (!File.Exists(dbfile))
                    {
                        // Exceptions from creating the file or running the setup statements are
                        // not caught here and reach the constructor's retry.
                        SQLiteConnection.CreateFile(dbfile);
                        using (var dbConnection = new SQLiteConnection(path))
                        {
                            dbConnection.Open();
                            string sql = LoadString(404810);
                            using (var command = new SQLiteCommand(sql, dbConnection))
                            {
                                command.ExecuteNonQuery();
                            }
                            sql = LoadString(405424);
                            using (var command = new SQLiteCommand(sql, dbConnection))
                            {
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                    else
                    {
                        Logger.Log(LoadString(4184), string.Format(LoadString(405596), ex), Logger.loglevel.error);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(405596), ex), Logger.loglevel.error);
                    throw;
                }
            }
        }
        /// <summary>
        /// Returns the byte array in column LoadString(405812) of the first row that
        /// LoadString(405636) yields for the sanitized pathname and at, or null when there is no
        /// row. It reads without taking lockObj. A stored value that is not a byte array, such as a
        /// database null, makes the cast throw, and the general handler logs and rethrows it.
        /// </summary>
        internal byte[] get_config(string pathname, int at)
        {
            byte[] data = null;
            string sql = null;
            // Sanitize and the Format call sit outside the try, so a null pathname throws without
            // being logged.
            pathname = Sanitize(pathname);
            sql = string.Format(LoadString(405636), pathname, at);
            try
            {
                using (var dbConnection = new SQLiteConnection(path))
                {
                    dbConnection.Open();
                    using (var command = new SQLiteCommand(sql, dbConnection))
                    {
                        using (var reader = command.ExecuteReader(CommandBehavior.SingleResult))
                        {
                            bool results = reader.Read();
                            if (results)
                            {
                                data = (byte[])reader[LoadString(405812)];
                            }
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                // When the message contains LoadString(405828) the log entry also carries the SQL
                // text; either way the exception is rethrown.
                if (ex.Message.Contains(LoadString(405828)))
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(405856), pathname, ex, sql), Logger.loglevel.error);
                }
                else
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(405922), pathname, ex), Logger.loglevel.error);
                }
                throw;
            }
            catch (Exception ex)
            {
                Logger.Log(LoadString(4184), string.Format(LoadString(405922), pathname, ex), Logger.loglevel.error);
                throw;
            }

            // Example: a row holding a zero-length array returns null, the same as no row, so
            // callers cannot tell the two apart.
            if (data == null || data.Length == 0)
            {
                return null;
            }
            return data;
        }

        /// <summary>
        /// Writes data for pathname and at under lockObj in two steps, with data bound as the
        /// binary parameter LoadString(406144) each time. The second statement, LoadString(406152),
        /// runs only if the first reports fewer than one affected row. Example: result 0 runs it;
        /// result 1 or more skips it. orgpath and displayname reach only the second statement.
        /// </summary>
        internal void set_config(string pathname, string orgpath, string displayname, int at, byte[] data)
        {
            pathname = Sanitize(pathname);
            lock (lockObj)
            {
                string sql = "";
                try
                {
                    int result = 0;

                    using (var dbConnection = new SQLiteConnection(path))
                    {
                        dbConnection.Open();
                        // at is an int, so its text holds only digits and an optional minus sign;
                        // pathname has already been through Sanitize.
                        sql = string.Concat(new string[] { LoadString(405980), at.ToString(), LoadString(406106), pathname, LoadString(53728) });
                        SQLiteCommand command = new SQLiteCommand(sql, dbConnection);
                        SQLiteParameter parameter = new SQLiteParameter(LoadString(406144), DbType.Binary);
                        parameter.Value = data;
                        command.Parameters.Add(parameter);
                        result = command.ExecuteNonQuery();
                        command.Dispose();
                    }

                    if (result < 1)
                    {
                        using (SQLiteConnection conn = new SQLiteConnection(path))
                        {
                            conn.Open();
                            // A null displayname or orgpath stays null, which string.Format writes
                            // as an empty string.
                            sql = string.Format(LoadString(406152), new object[] { pathname, at.ToString(), displayname == null ? null : Sanitize(displayname), orgpath == null ? null : Sanitize(orgpath) });
                            SQLiteParameter parameter = new SQLiteParameter(LoadString(406144), DbType.Binary);
                            parameter.Value = data;
                            SQLiteCommand Excmd = new SQLiteCommand(sql, conn);
                            Excmd.Parameters.Add(parameter);
                            Excmd.ExecuteNonQuery();
                            Excmd.Dispose();
                        }
                    }

                }
                catch (SQLiteException ex)
                {
                    if (ex.Message.Contains(LoadString(405828)))
                    {
                        Logger.Log(LoadString(4184), string.Format(LoadString(406404), pathname, ex, sql), Logger.loglevel.error);
                    }
                    else
                    {
                        Logger.Log(LoadString(4184), string.Format(LoadString(406460), pathname, ex), Logger.loglevel.error);
                    }
                    throw;
                }
                catch (Exception ex)
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(406508), ex, pathname), Logger.loglevel.error);
                    throw;
                }
            }
        }
        /// <summary>
        /// Builds one list from all paths, each as LoadString(53728) + sanitized path +
        /// LoadString(406558), formats it into LoadString(406566), and returns true when
        /// ExecuteNonQuery reports more than zero rows. Example: for two paths the list holds both
        /// pieces in array order. An empty array leaves the list empty; a null array throws at
        /// paths.Length and is logged and rethrown.
        /// </summary>
        internal bool has_set(string[] paths)
        {
            bool value = false;
            string query = "";
            try
            {
                lock (lockObj)
                {
                    using (var dbConnection = new SQLiteConnection(path))
                    {
                        dbConnection.Open();

                        int count = 0;
                        while (count < paths.Length)
                        {
                            query = string.Concat(query, LoadString(53728), Sanitize(paths[count]), LoadString(406558));
                            count++;
                        }
                        // TrimEnd removes every trailing comma, not only the last one.
                        query = query.TrimEnd(new char[] { ',' });
                        string sql = string.Format(LoadString(406566), query);

                        SQLiteCommand command = new SQLiteCommand(sql, dbConnection);
                        int result = command.ExecuteNonQuery();
                        value = result > 0;

                        command.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // The logged query is the list as far as it was built when the failure happened.
                Logger.Log(LoadString(4184), string.Format(LoadString(406698), ex, query), Logger.loglevel.error);
                throw;
            }
            return value;
        }
        /// <summary>
        /// Returns the first column, read as a string, of each row that LoadString(406774) yields
        /// for the sanitized orgpath, in reader order, or an empty list when there are no rows. It
        /// calls gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18 directly, the same call
        /// LoadString makes.
        /// </summary>
        internal List<string> GetList(string orgpath)
        {
            orgpath = Sanitize(orgpath);
            List<string> resultsData = new List<string>();
            string query = gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(406774);

            try
            {
                lock (lockObj)
                {
                    using (var dbConnection = new SQLiteConnection(path))
                    {
                        dbConnection.Open();
                        query = string.Format(query, orgpath);
                        SQLiteCommand command = new SQLiteCommand(query, dbConnection);
                        // SequentialAccess requires columns to be read in order, which holds
                        // because only column 0 is read.
                        using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess))
                        {
                            while (reader.Read())
                            {
                                resultsData.Add(reader.GetString(0));
                            }
                        }
                        command.Dispose();
                    }
                }
            }
            catch (SQLiteException sqlex)
            {
                if (sqlex.Message.Contains(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(405828)))
                {
                    Logger.Log(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(4184), string.Format(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(406974), orgpath, sqlex, query), Logger.loglevel.error);
                }
                else
                {
                    Logger.Log(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(4184), string.Format(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(407060), orgpath, sqlex), Logger.loglevel.error);
                }
                throw;
            }
            catch (Exception ex)
            {
                Logger.Log(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(4184), string.Format(gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(407060), ex, orgpath), Logger.loglevel.error);
                throw;
            }
            return resultsData;
        }

        /// <summary>Removes every slot of a path (a persisted sub-job, ExMixedFoldersService.SubfolderJobs.cs).</summary>
        internal void DeleteMixJob(string pathname)
        {
            // The value bound to @p is sanitized the same way set_config sanitizes pathname, so it
            // matches the rows that method wrote. Unlike the other methods, failures here are
            // neither caught nor logged.
            pathname = Sanitize(pathname);
            lock (lockObj)
            {
                using (var dbConnection = new SQLiteConnection(path))
                {
                    dbConnection.Open();
                    using (var command = new SQLiteCommand("DELETE FROM config WHERE pathname=@p", dbConnection))
                    {
                        command.Parameters.AddWithValue("@p", pathname);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Formats the sanitized pathname into LoadString(407138) and returns true when
        /// ExecuteNonQuery reports more than zero rows; failures are logged and rethrown.
        /// </summary>
        internal bool has_Folder(string pathname)
        {
            bool value = false;
            pathname = Sanitize(pathname);
            string sql = LoadString(407138);
            try
            {
                lock (lockObj)
                {
                    using (var dbConnection = new SQLiteConnection(path))
                    {
                        dbConnection.Open();

                        sql = string.Format(sql, pathname);
                        SQLiteCommand command = new SQLiteCommand(sql, dbConnection);
                        int result = command.ExecuteNonQuery();
                        value = result > 0;
                        command.Dispose();
                    }
                }
            }
            catch (SQLiteException sqlex)
            {
                if (sqlex.Message.Contains(LoadString(405828)))
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(407260), pathname, sqlex, sql), Logger.loglevel.error);
                }
                else
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(407344), pathname, sqlex), Logger.loglevel.error);
                }
                throw;
            }
            catch (Exception ex)
            {
                Logger.Log(LoadString(4184), string.Format(LoadString(407344), ex, pathname), Logger.loglevel.error);
                throw;
            }
            return value;
        }
        /// <summary>
        /// Single-path overload of has_set, chosen for a string argument; it follows the has_Folder
        /// pattern with LoadString(407420).
        /// </summary>
        internal bool has_set(string pathname)
        {
            bool value = false;
            pathname = Sanitize(pathname);
            string sql = LoadString(407420);
            try
            {
                lock (lockObj)
                {
                    using (var dbConnection = new SQLiteConnection(path))
                    {
                        dbConnection.Open();

                        sql = string.Format(sql, pathname);
                        SQLiteCommand command = new SQLiteCommand(sql, dbConnection);
                        int result = command.ExecuteNonQuery();
                        value = result > 0;
                        command.Dispose();

                    }
                }
            }
            catch (SQLiteException sqlex)
            {
                if (sqlex.Message.Contains(LoadString(405828)))
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(407534), pathname, sqlex, sql), Logger.loglevel.error);
                }
                else
                {
                    Logger.Log(LoadString(4184), string.Format(LoadString(407600), pathname, sqlex), Logger.loglevel.error);
                }
                throw;
            }
            catch (Exception ex)
            {
                Logger.Log(LoadString(4184), string.Format(LoadString(407600), ex, pathname), Logger.loglevel.error);
                throw;
            }
            return value;
        }

        /// <summary>
        /// Every SQL text, connection-string format, log category and log message in this class is
        /// fetched here by numeric id from gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18.
        /// </summary>
        internal static string LoadString(int id)
        {
            return gPOB0kjvl7YURPivub.A2Opx9ZAqoy8chnmJ8.vjR6Pk3o18(id);
        }
    }
}
