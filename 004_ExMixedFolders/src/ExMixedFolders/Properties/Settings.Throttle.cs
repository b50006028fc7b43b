namespace ExMixedFolders.Properties
{
    // The retries of a request the server refuses as busy (MixJob.ItemProperties.cs FindByIDProperty2).
    public sealed partial class Settings
    {
        /// <summary>
        /// Application-scoped, so read-only at run time. By default a busy request is retried 5
        /// times, 5 seconds apart, unless the config file sets other values.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("5")]
        public int ThrottleRetries
        {
            get { return ((int)(this["ThrottleRetries"])); }
        }

        [global::System.Configuration.ApplicationScopedSetting()]
        [global::System.Configuration.DefaultSettingValue("00:00:05")]
        public global::System.TimeSpan ThrottleRetriesDelay
        {
            get { return ((global::System.TimeSpan)(this["ThrottleRetriesDelay"])); }
        }
    }
}
