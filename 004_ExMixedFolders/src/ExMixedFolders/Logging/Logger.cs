/*
 * Routes log messages to the Windows event log, to text files, or to both, depending on
 * Settings.Default.Logging, and filters debug output by Settings.Default.LogLevel. Every overload
 * ends in Log(id, message, level). That method first sends error and info messages that carry an
 * id to the configurator through the running service. It then writes to the event log and finally
 * appends to service.log, errors.log, a per-job log and dated copies. All file appends and the
 * size-based rotation of service.log share logfilelock. GetLogFilePath picks the output folder,
 * and Clean removes .txt logs older than 30 days.
 */
using System;
using System.Threading;
using ExMixedFolders.Logging;
using System.Diagnostics;
using ExMixedFolders.Properties;
using ExMixedFolders;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security;

namespace ExMixedFolders.Logging
{
    public static class Logger
    {
        /// <summary>
        /// The numeric values are compared with Settings.Default.LogLevel: info needs at least 1,
        /// debug at least 2 and debug3 at least 3. Error is written at any LogLevel.
        /// </summary>
        public enum loglevel { error=0, info=1, debug=2, debug3=3 };
        /// <summary>
        /// One shared instance whose Source is set again on every Log call before writing.
        /// </summary>
        private static EventLog eventLogger;
        private static string[] cmdArgs;
        /// <summary>
        /// Guards the rotation of service.log and every file append, so lines from concurrent
        /// threads do not interleave within a file.
        /// </summary>
        public static object logfilelock;
        /// <summary>
        /// Environment.TickCount deadline for the next size check of service.log.
        /// </summary>
        private static int lastcleanlog = 0;

        //This constructor is being called if any of the static functions are used to initalize the static member variables corresponding to cmdArgs

        static Logger() {
            // Read once. cmdArgs[1] names the batch when the code is not running as the service.
            if (cmdArgs == null) cmdArgs = Environment.GetCommandLineArgs();
            logfilelock = new object();
            // The first rotation check is put off until ten minutes after startup.
            lastcleanlog = Environment.TickCount + 10 * 60 * 1000;
            eventLogger = new EventLog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)] public static void Log(string mix_service_id, string message)
        {
            // Logs at debug level, so the message reaches a sink only when LogLevel is 2 or more.
            Logger.Log(mix_service_id, message, loglevel.debug);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static void Log(string mix_service_id, string message, string detail)
        {
            // The detail goes on its own line after a CRLF, inside the same entry.
            Logger.Log(mix_service_id, message + "\r\n" + detail, loglevel.debug);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogError(string mix_service_id, string message)
        {
            Logger.Log(mix_service_id, message, loglevel.error);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LogInfo(string mix_service_id, string message)
        {
            Logger.Log(mix_service_id, message, loglevel.info);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Log(string mix_service_id, string message, loglevel level)
        {
            string batchFile = null;
            // When the service is not running, a second command-line argument counts as the batch
            // name only if it is a bare word. For example, "Daily" is taken, while "-install" or
            // "C:\x" leaves batchFile null.
            if (ExMixedFoldersService.ServiceExMixedFolders != null) batchFile = ExMixedFoldersService.ServiceExMixedFolders.ServiceName;
            else if (cmdArgs.Length > 1 && !cmdArgs[1].StartsWith("-") && cmdArgs[1].IndexOfAny(new char[] { '/', '\\', ':' }) < 0) batchFile = cmdArgs[1];

            // Debug levels are never forwarded to the configurator.
            if ((level != Logger.loglevel.debug) && (level != Logger.loglevel.debug3))
            {
                // Forwarding needs a non-empty id and a running service with a name. Only the
                // error level sets the error flag.
                if (!string.IsNullOrEmpty(mix_service_id) && (ExMixedFoldersService.ServiceExMixedFolders != null) && (ExMixedFoldersService.ServiceExMixedFolders.ServiceName != null))
                {
                    string m = ExMixedFoldersService.ServiceExMixedFolders.ServiceName;
                    ExMixedFoldersService.sendLogInformationToConfigurator(m, mix_service_id, message, level == Logger.loglevel.error, null);
                }
            }

            // Together with the check below, Logging 0 means event log only, 1 means files only
            // and 2 means both. Null settings skip both sinks.
            if ((Settings.Default != null) && ((Settings.Default.Logging == 0) || (Settings.Default.Logging == 2)))
            {
                try
                {
                    // SourceExists can throw SecurityException when the process may not read every
                    // event log. The catch falls back to "Application" in that case.
                    if (EventLog.SourceExists("ExMixedFolders")) eventLogger.Source = "ExMixedFolders";
                    else eventLogger.Source = "Application";
                }
                catch (SecurityException)
                {
                    eventLogger.Source = "Application";
                }
                // Any failure while writing the entry is swallowed, so file logging still runs.
                try
                {
                    switch (level)
                    {
                        case loglevel.error:
                            eventLogger.WriteEntry(message, EventLogEntryType.Error);
                            break;

                        case loglevel.info:
                            if (Settings.Default.LogLevel >= 1)
                            {
                                eventLogger.WriteEntry(message, EventLogEntryType.Information);
                            }
                            break;

                        case loglevel.debug:
                            if (Settings.Default.LogLevel >= 2)
                            {
                                eventLogger.WriteEntry(message, EventLogEntryType.Information);
                            }
                            break;

                        case loglevel.debug3:
                            if (Settings.Default.LogLevel >= 3)
                            {
                                eventLogger.WriteEntry(message, EventLogEntryType.Information);
                            }
                            break;
                    }
                }
                catch
                {
                }
            }

            if ((Settings.Default == null) || ((Settings.Default.Logging != 1) && (Settings.Default.Logging != 2)))
            {
                return;
            }

            // service.log lives in the batch's data folder, named from GetDataPath(batchFile).
            string logFile = string.Format("{0}service.log", ExMixedFoldersService.GetDataPath(batchFile));
            try
            {
                // A size check runs only after the ten-minute deadline has passed, which keeps
                // FileInfo calls off most Log calls.
                if (lastcleanlog < Environment.TickCount)
                {
                    lock (Logger.logfilelock)
                    {
                        FileInfo logFileInfo = new FileInfo(logFile);
                        // The limit is 10 MB (10,485,760 bytes). If service.log does not exist,
                        // Length throws, the catch skips the deadline update, and the check runs
                        // again on the next call.
                        if (logFileInfo.Length > 10L * 1024 * 1024)
                        {
                            string rotatedLogFile = logFile.Replace("service.log", "service.old.log");
                            // File.Move fails when the target exists, so the previous old log is
                            // removed first. Only one older generation is kept.
                            File.Delete(rotatedLogFile);
                            File.Move(logFile, rotatedLogFile);
                        }
                    }
                    lastcleanlog = Environment.TickCount + 10 * 60 * 1000;
                }
            }
            catch
            {
            }

            try
            {
                string prefix = "";
                // The thread name is used when one is set; otherwise the managed thread id is
                // used.
                string id = Thread.CurrentThread.ManagedThreadId.ToString();
                if (!string.IsNullOrEmpty(Thread.CurrentThread.Name)) id = Thread.CurrentThread.Name;
                bool write = true;
                switch (level)
                {
                    case loglevel.error:
                        prefix = "ERROR";
                        break;
                    case loglevel.info:
                        prefix = "INFO";
                        break;
                    case loglevel.debug3:
                        prefix = "DEBUG3";
                        write = Settings.Default.LogLevel >= 3;
                        break;
                    // Covers debug, which is written only when LogLevel is 2 or more.
                    default:
                        prefix = "DEBUG";
                        write = Settings.Default.LogLevel >= 2;
                        break;
                }
                if (write)
                {
                    // The line reads: timestamp, prefix, the domain name with "ExMixedFolders" and
                    // ".exe" removed followed by the thread id in brackets, then the id and the
                    // message. For the domain "ExMixedFolders.exe" on thread 7, the bracket holds
                    // just "[7]".
                    string line = string.Format("{2} {0} [{4}{5}] {3}: {1}", new object[] { prefix, message, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), mix_service_id, AppDomain.CurrentDomain.FriendlyName.Replace("ExMixedFolders", "").Replace(".exe", ""), id });
                    // Errors land in up to three files: the per-job log, service.log and
                    // errors.log. Other levels go only to service.log.
                    if (level == loglevel.error)
                    {
                        if (!string.IsNullOrEmpty(mix_service_id))
                        {
                            // Built the same way as in DeleteErrorLogs, so that method removes
                            // exactly this file.
                            string jobLogFile = GetLogFilePath(batchFile) + "\\" + mix_service_id + ".log";
                            WriteToBatchFileLog(batchFile, line, jobLogFile);
                        }
                        WriteToTheBatchFile(batchFile, line, logFile);
                        // errors.log sits beside service.log.
                        WriteToErrorLogFile(batchFile, line, logFile.Replace("service.log", "errors.log"));
                    }
                    else
                    {
                        WriteToTheBatchFile(batchFile, line, logFile);
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// These aliases forward unchanged to Log with the given level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static void log(string mix_service_id, string message, loglevel level)
        {
            Logger.Log(mix_service_id, message, level);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static void WriteLine(string mix_service_id, string message, loglevel level)
        {
            Logger.Log(mix_service_id, message, level);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static void msg(string mix_service_id, string message, loglevel level)
        {
            Logger.Log(mix_service_id, message, level);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static void write(object mix_service_id, string message, loglevel level)
        {
            // Convert.ToString turns a null id into an empty string. An empty id skips
            // configurator forwarding and the per-job log.
            Logger.Log(Convert.ToString(mix_service_id), message, level);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static void LogMessage(string message, loglevel level)
        {
            // The empty id skips configurator forwarding and the per-job error log.
            Logger.Log("", message, level);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static void WriteToLogFile(string mix_service_id, string message)
        {
            // Forwards without a level, so the message is logged at debug.
            Logger.Log(mix_service_id, message);
        }

        /// <summary>
        /// Appends one line under logfilelock and ignores any failure. The file is opened and
        /// closed for each line, so it is not held between calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteToBatchFileLog(object mandant, object message, object logFile)
        {
            lock (Logger.logfilelock)
            {
                try
                {
                    TextWriter textWriter = TextWriter.Synchronized(File.AppendText((string)logFile));
                    try
                    {
                        textWriter.WriteLine((string)message);
                        textWriter.Flush();
                    }
                    finally
                    {
                        if (textWriter != null)
                            ((IDisposable)textWriter).Dispose();
                    }
                }
                catch
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteToTheBatchFile(object mandant, object message, object logFile)
        {
            lock (Logger.logfilelock)
            {
                try
                {

                    TextWriter textWriter = TextWriter.Synchronized(File.AppendText((string)logFile));
                    try
                    {
                        textWriter.WriteLine((string)message);
                        textWriter.Flush();
                    }
                    finally
                    {
                        if (textWriter != null)
                            ((IDisposable)textWriter).Dispose();
                    }

                    // The daily copy is written only when a logging folder is configured and
                    // already exists.
                    if (!string.IsNullOrEmpty((string)Settings.Default.LoggingPath))
                    {
                        if (Directory.Exists((string)Settings.Default.LoggingPath))
                        {
                            // A new file starts each calendar day. These .txt files are the ones
                            // Clean deletes after 30 days.
                            string path4 = string.Format("{0}service_{1:yyyyMMdd}.txt", GetLogFilePath((string)mandant), DateTime.Now);
                            if (!string.IsNullOrEmpty(path4))
                            {
                                TextWriter textWriter2 = TextWriter.Synchronized(File.AppendText(path4));
                                try
                                {
                                    textWriter2.WriteLine((string)message);
                                    textWriter2.Flush();
                                }
                                finally
                                {
                                    if (textWriter2 != null)
                                        ((IDisposable)textWriter2).Dispose();
                                }
                            }
                        }
                    }
                }
                catch { /* do nothing in case of log read lock */ }
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void WriteToErrorLogFile(object mandant, object message, object logFile)
        {
            lock (Logger.logfilelock)
            {
                try
                {
                    TextWriter textWriter = TextWriter.Synchronized(File.AppendText((string)logFile));
                    try
                    {
                        textWriter.WriteLine((string)message);
                        textWriter.Flush();
                    }
                    finally
                    {
                        if (textWriter != null)
                            ((IDisposable)textWriter).Dispose();
                    }

                    if (!string.IsNullOrEmpty(Settings.Default.LoggingPath) && Directory.Exists(Settings.Default.LoggingPath))
                    {
                        string errorPath = string.Format("{0}errors_{1:yyyyMMdd}.txt", GetLogFilePath((string)mandant), DateTime.Now);
                        if (!string.IsNullOrEmpty(errorPath))
                        {
                            TextWriter errorWriter = TextWriter.Synchronized(File.AppendText(errorPath));
                            try
                            {
                                errorWriter.WriteLine((string)message);
                                errorWriter.Flush();
                            }
                            finally
                            {
                                if (errorWriter != null)
                                    ((IDisposable)errorWriter).Dispose();
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Returns GetDataPath(mandant) when no LoggingPath is set, and null when the folder cannot
        /// be created. Otherwise it returns LoggingPath with a trailing backslash plus a subfolder
        /// per mandant. For example, "D:\logs" with mandant "Daily" gives "D:\logs\Daily\".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public static string GetLogFilePath(string mandant)
        {
            string path = null;
            if (string.IsNullOrEmpty(Settings.Default.LoggingPath))
            {
                path = ExMixedFoldersService.GetDataPath(mandant);
                return path;
            }
            if (!Directory.Exists(Settings.Default.LoggingPath))
            {
                try
                {
                    Directory.CreateDirectory(Settings.Default.LoggingPath);
                }
                catch { // value not accessible or forbidden path
                }
            }
            if (!Directory.Exists(Settings.Default.LoggingPath))
            {
                // Uses an empty id, so Log skips the per-job path that would call back into this
                // method.
                Log("", "GetLogFilePath(): " + Settings.Default.LoggingPath + "exmixedfolders.exe parameterplatzhalter: ", loglevel.error);
                return path;
            }
            path = Settings.Default.LoggingPath;
            if (!path.EndsWith(@"\")) path += @"\";
            // An empty mandant or "ExMixedFolders" writes straight into the root logging folder.
            if (!string.IsNullOrEmpty(mandant) && (mandant != "ExMixedFolders"))
            {
                //merge the default logging path with one folder per mandant
                path = path + mandant + @"\";
            }

            // If creating the subfolder fails, the path is still returned, and the callers' own
            // catches absorb the failed writes.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch { // value not accessible or forbidden path
                }
            }
            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteErrorLogs(string jobname, string mandant)
        {
            // Removes the per-job error log that Log writes for error messages with this id.
            string fi = GetLogFilePath(mandant) + "\\" + jobname + ".log";
            try
            {
                File.Delete(fi);
            }
            catch
            {

            }
        }

        //clean all old (30 days old) logfiles
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Clean(string mandant)
        {
            // Deletes .txt files last written more than 30 days ago, first in the log folder and
            // then in the data folder. Any exception stops the sweep and is logged as an error
            // under the id "CLEANUPLOG".
            try
            {
                // When GetLogFilePath returns null, GetFiles throws. The catch then logs that
                // error and skips the data-folder sweep.
                String[] allogfiles = System.IO.Directory.GetFiles(GetLogFilePath(mandant), "*.txt");
                for (int i = 0; i < allogfiles.Length; i++)
                {
                    String thefile = allogfiles[i];
                    // The cutoff is relative to the current time, so a file written 31 days ago is
                    // removed and one written 29 days ago is kept.
                    if (System.IO.File.GetLastWriteTime(thefile) < DateTime.Now.AddDays(-30)) System.IO.File.Delete(thefile);
                }

                //clean batch logfiles
                allogfiles = System.IO.Directory.GetFiles(ExMixedFoldersService.GetDataPath(mandant), "*.txt");
                for (int i = 0; i < allogfiles.Length; i++)
                {
                    string thefile = allogfiles[i];
                    if (System.IO.File.GetLastWriteTime(thefile) < DateTime.Now.AddDays(-30)) System.IO.File.Delete(thefile);
                }
            }
            catch (Exception e)
            {
                Log("CLEANUPLOG", e.Message, loglevel.error);
            }
        }
    }
}
