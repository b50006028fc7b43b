using System.Windows;
using ExMixedFoldersConfig.Properties;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// The configuration window's application; the first argument names the tenant (the service), as in the other programs
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The tenant: the name of the service whose configuration is edited (null: "ExMixedFolders")
        /// </summary>
        public string Mandant { get; private set; }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0)
                Mandant = e.Args[0];
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            Settings.Default.Save();
        }
    }
}
