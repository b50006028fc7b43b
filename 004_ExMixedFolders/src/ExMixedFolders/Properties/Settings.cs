namespace ExMixedFolders.Properties
{
    // The service's settings (read from ExMixedFolders.exe.config, defaults below and in app.config).
    [global::System.Configuration.SettingsProvider(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    public sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance. Synchronized wraps it, so the parallel jobs can read settings from
        /// several threads.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every setting here is application-scoped and has no setter: values change only in the
        /// config file. A setting the file lacks takes its DefaultSettingValue.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        // 0: event log, 1: log files, 2: both
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int Logging
        {
            get { return ((int)(this["Logging"])); }
        }

        // 0: errors, 1: info, 2: debug, 3: debug3
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int LogLevel
        {
            get { return ((int)(this["LogLevel"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string LoggingPath
        {
            get { return ((string)(this["LoggingPath"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("")]
        public string DBDataPath
        {
            get { return ((string)(this["DBDataPath"])); }
        }

        // seconds between two runs of the job loop
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("60")]
        public int MaxPollingInterval
        {
            get { return ((int)(this["MaxPollingInterval"])); }
        }

        /// <summary>
        /// Lower bound of the automatic degree of parallelism, 2 by default;
        /// MaxDegreeOfParallelismAutoMax sets the upper bound, 10 by default.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("2")]
        public int MaxDegreeOfParallelismAutoMin
        {
            get { return ((int)(this["MaxDegreeOfParallelismAutoMin"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("10")]
        public int MaxDegreeOfParallelismAutoMax
        {
            get { return ((int)(this["MaxDegreeOfParallelismAutoMax"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool UseFTItemCache
        {
            get { return ((bool)(this["UseFTItemCache"])); }
        }

        /// <summary>
        /// On by default, like FullFolderNames and CanShowNamesInLog below.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool StreamingNotificationAllowed
        {
            get { return ((bool)(this["StreamingNotificationAllowed"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool FullFolderNames
        {
            get { return ((bool)(this["FullFolderNames"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("True")]
        public bool CanShowNamesInLog
        {
            get { return ((bool)(this["CanShowNamesInLog"])); }
        }

        // MIX job (MixJob.ItemChange.cs): read flags are not synchronised / not in public folders; 2 and more: subjects in the sync log
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool DontSyncReadFlags
        {
            get { return ((bool)(this["DontSyncReadFlags"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("False")]
        public bool DontSyncPublicReadFlags
        {
            get { return ((bool)(this["DontSyncPublicReadFlags"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("1")]
        public int LogDetails
        {
            get { return ((int)(this["LogDetails"])); }
        }
    }
}
