namespace ExMixedFoldersConfig.Properties {

    /// <summary>
    /// The user settings of the configuration window
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        /// <summary>
        /// True until the service has been set to delayed automatic start once
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool FirstStart {
            get {
                return ((bool)(this["FirstStart"]));
            }
            set {
                this["FirstStart"] = value;
            }
        }

        /// <summary>
        /// Height of the services pane above the splitter
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("250")]
        public int SplitterGridHeight {
            get {
                return ((int)(this["SplitterGridHeight"]));
            }
            set {
                this["SplitterGridHeight"] = value;
            }
        }
    }
}
