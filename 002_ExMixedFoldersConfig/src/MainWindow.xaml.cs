/*
 * Code-behind for the configuration window of a Windows service that synchronises Exchange folders
 * through the Exchange Web Services client library. When the window loads, it opens a named-pipe
 * WCF host, works out how many mailboxes the licence allows, and loads the XML service-account and
 * job files into the static view model `mainView`. A timer polls the Windows service state. Edits
 * add or remove service connections and jobs in `mainView` and set `IsDirty`. Saving stops the
 * service, writes one file per account and per job, renames orphaned files to .bak, optionally
 * reloads, and restarts the service. A process-wide certificate callback decides, per account
 * setting, whether TLS errors are accepted.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Win32;
using ExMixedFolders;
using ExMixedFolders.Logging;
using ExMixedFoldersConfig.Properties;
using ExMixedFoldersConfig.ViewModel;
using Application = System.Windows.Application;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// WCF host for the `IExServiceInformation` named-pipe endpoint; created once in
        /// Window_Loaded and closed in Window_Closing.
        /// </summary>
        private ServiceHost host;
        /// <summary>
        /// Shared serializer for the *.service.settings.conf files; LoadConfiguration reads with it
        /// and buttonSave_Click writes with it, so both sides use the same XML layout.
        /// </summary>
        private static readonly XmlSerializer serviceserializer = new XmlSerializer(typeof(ExchangeServiceAcc));
        private static readonly XmlSerializer mixjobserializer = new XmlSerializer(typeof(MixJob));
        /// <summary>
        /// Newest job-file write time this window has already accepted. The field initializer runs
        /// before the constructor body, so it already depends on `Application.Current` being the
        /// App with its `Mandant` set. buttonSave_Click compares it with the folder again to notice
        /// changes made elsewhere.
        /// </summary>
        private DateTime LastWriteTimeAsked = GetLastWriteTimeFromJobFolder();
        /// <summary>
        /// Polls the service state; its Elapsed handler runs on a thread-pool thread, not on the UI
        /// thread.
        /// </summary>
        private System.Timers.Timer timer;
        /// <summary>
        /// Mailbox allowance. It is derived from the .sys file length plus subscription counts in
        /// Window_Loaded. It caps how many service accounts LoadConfiguration and buttonIns_Click
        /// accept, and is shown against the credential count by ShowLText.
        /// </summary>
        private int mailboxes;
        private const string sys = ".sys";
        /// <summary>
        /// Semicolon-separated entries written line by line into lic.txt when that file does not
        /// exist; buttonShowLicenses_Click strips these same entries out again before listing keys.
        /// </summary>
        private const string lic_data = "LICENSE-KEY-PLACEHOLDER-1;LICENSE-KEY-PLACEHOLDER-2;LICENSE-KEY-PLACEHOLDER-3;LICENSE-KEY-PLACEHOLDER-4;LICENSE-KEY-PLACEHOLDER-5";
        /// <summary>
        /// Single view model shared by every handler in this window and bound as its DataContext;
        /// being static, any code in the process can reach it.
        /// </summary>
        public static MainViewModel mainView;
        /// <summary>
        /// Holds a reference to the copied job view, not a snapshot: the clone is taken only at
        /// paste time, so edits made between copy and paste show up in the pasted job.
        /// </summary>
        private IMixJobView copiedMixJob = null;
      
        public MainWindow()
        {
            
            InitializeComponent();
            // Registered on `ServicePointManager`, so the callback applies to every
            // `HttpWebRequest` TLS handshake in this process, not only those made by this window.
            ServicePointManager.ServerCertificateValidationCallback = CertificateValidationCallBack;
            
            // Created before `DataContext` is set and before any handler can run, because every
            // handler dereferences `MainWindow.mainView`.
            MainWindow.mainView = new MainViewModel();
            DataContext = MainWindow.mainView;

            // Writes the installed UI culture under HKLM. `CreateSubKey` opens the key if it
            // exists, and this needs write access to the local-machine hive.
            RegistryKey key=Registry.LocalMachine.CreateSubKey(@"Software\Alnelor\ExMixedFolders");
            key.SetValue("ConfigUsersCulture",System.Globalization.CultureInfo.InstalledUICulture.ToString(),RegistryValueKind.String);
            key.Close();

            // The thread is only named when it has no name yet, because a thread's name can be set
            // once and a second assignment throws.
            if (String.IsNullOrEmpty(Thread.CurrentThread.Name))
            {
                Thread.CurrentThread.Name = "C";
            }
            // One-time step: sets the service's start type to delayed automatic via sc.exe.
            // `FirstStart` is cleared and saved only when `Process.Start` returned without
            // throwing; the code does not wait for sc.exe to finish or check its exit code.
            if (Settings.Default.FirstStart)
            {
                try
                {
                    Process.Start(Environment.SystemDirectory + "\\sc.exe", "config ExMixedFolders  start= delayed-auto");
                    Settings.Default.FirstStart = false;
                    Settings.Default.Save();
                }
                catch (Exception)
                {
                }
            }
            // The quick-start menu entry is hidden when its resource string is empty.
            if (String.IsNullOrEmpty(Properties.Resources.mnu_SchnelleinstiegSeite))
            {
                SchnelleinstiegMnu.Visibility = Visibility.Collapsed;
            }


        }

        /// <summary>
        /// The timer is stopped during the handler so ticks cannot overlap. The UI work is
        /// marshalled through `Dispatcher.Invoke` because image visibility can only be changed on
        /// the UI thread. After a successful poll the interval is reset to 3 s; after an exception
        /// it backs off to 10 s before restarting.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            try
            {
                // `Invoke` blocks this pool thread until setServiceStateIcon has run on the UI
                // thread; the empty string argument is ignored by the delegate.
                Dispatcher.Invoke(new DispatcherOperationCallback(delegate
                    {
                        setServiceStateIcon();
                        return null;
                    }), "");


                timer.Interval = 3000;
            }
            catch
            {
                timer.Interval = 10000;
            }
            timer.Start();
        }

        /// <summary>
        /// Give a status update to the user
        /// </summary>
        /// <param name="text">What to say to the user</param>
        private void InfoText(string text)
        {
            Logger.Log("Config", text, Logger.loglevel.info);
            MainWindow.mainView.StatusText = text;
        }

        /// <summary>
        /// Shows exactly one of four status images. Running, Stopped and Paused map to their
        /// images; every other state, such as start or stop pending, shows the unknown image.
        /// Exceptions, for example when the service is not installed, are swallowed and leave the
        /// images unchanged.
        /// </summary>
        private void setServiceStateIcon()
        {
            try
            {
                string serviceName = "ExMixedFolders";

                // Any non-null `Mandant` is taken as the service name, including the default name
                // itself; the Save and Stop handlers skip a `Mandant` equal to "ExMixedFolders",
                // which gives the same result.
                if (((App)Application.Current).Mandant != null) serviceName = ((App)Application.Current).Mandant;

                var dienst = new System.ServiceProcess.ServiceController(serviceName);

                switch (dienst.Status)
                {
                    case System.ServiceProcess.ServiceControllerStatus.Running:
                        imgServiceStateUnknown.Visibility = Visibility.Collapsed;
                        imgServiceStatePaused.Visibility = Visibility.Collapsed;
                        imgServiceStateRunning.Visibility = Visibility.Visible;
                        imgServiceStateStopped.Visibility = Visibility.Collapsed;

                        break;
                    case System.ServiceProcess.ServiceControllerStatus.Stopped:

                        imgServiceStateUnknown.Visibility = Visibility.Collapsed;
                        imgServiceStatePaused.Visibility = Visibility.Collapsed;
                        imgServiceStateRunning.Visibility = Visibility.Collapsed;
                        imgServiceStateStopped.Visibility = Visibility.Visible;
                        break;
                    case System.ServiceProcess.ServiceControllerStatus.Paused:
                        imgServiceStateUnknown.Visibility = Visibility.Collapsed;
                        imgServiceStatePaused.Visibility = Visibility.Visible;
                        imgServiceStateRunning.Visibility = Visibility.Collapsed;
                        imgServiceStateStopped.Visibility = Visibility.Collapsed;
                        break;
                    default:
                        imgServiceStateUnknown.Visibility = Visibility.Visible;
                        imgServiceStatePaused.Visibility = Visibility.Collapsed;
                        imgServiceStateRunning.Visibility = Visibility.Collapsed;
                        imgServiceStateStopped.Visibility = Visibility.Collapsed;
                        break;
                }
            }
            catch 
            {
              
            }
        }

        /// <summary>
        /// Returns true only when the service reports Running; a missing service or any other
        /// exception yields false.
        /// </summary>
        private bool is_serviceRunning()
        {
            try
            {
                string serviceName = "ExMixedFolders";

                if (((App)Application.Current).Mandant != null) serviceName = ((App)Application.Current).Mandant;

                var dienst = new System.ServiceProcess.ServiceController(serviceName);


                if (dienst.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    return true;
                else
                    return false;
            }
            catch
            {
              
            }
            return false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The host is created only once, even if Loaded fires again.
            if (host == null)
            {
                string url = "net.pipe://localhost/ExMixedFoldersConfig";
                if (!string.IsNullOrEmpty(((App)Application.Current).Mandant) && ((App)Application.Current).Mandant != "ExMixedFolders")
                    url += ((App)Application.Current).Mandant;
                try
                {
                    host = new ServiceHost(typeof(ExServiceInformation), new Uri(url));

                    if (host != null)
                    {
                        // The endpoint address is relative to the base URI and uses transport
                        // security mode None. A failure to open, such as the address already being
                        // in use, is only logged, and the window continues without the host.
                        host.AddServiceEndpoint(typeof(IExServiceInformation), new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), "ExMixedFoldersPipeServiceInformation");
                        host.Open();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log("Connect2Service", ex.Message, Logger.loglevel.error);
                }
            }
            // Writes lic.txt only when the data folder already exists and the file is missing. It
            // then starts the connector executable from the install folder and blocks the UI
            // thread for 5 s, inside the using block, before the load continues.
            string lpath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ExMixedFolders\\";

            if (Directory.Exists(lpath))
            {
                lpath += "lic.txt";
                if (!System.IO.File.Exists(lpath))
                {
                    using (TextWriter writer = new StreamWriter(lpath, false, Encoding.Default))
                    {
                        foreach (string l in lic_data.Split(';'))
                        {
                            writer.WriteLine(l);
                        }

                        string ex_path = AppDomain.CurrentDomain.BaseDirectory + "ExWebServiceConnector.exe";
                        //Installationspfad auslesen
                        try
                        {
                            Process.Start(ex_path);
                        }
                        catch
                        {
                        }
                        // This sleep runs while the StreamWriter is still open, so lic.txt is
                        // flushed and closed only after the 5 s wait.
                        System.Threading.Thread.Sleep(5000);
                    }
                }
            }
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ExMixedFolders\\ExMixedFolders.sys";

            if (System.IO.File.Exists(path))
            {
                using (TextReader reader = new StreamReader(path, Encoding.Default))
                {
                    string str = reader.ReadToEnd();
                    // The allowance is the character count of the .sys file plus one. A
                    // 9-character file gives 10; a missing file leaves `mailboxes` at 0, which
                    // disables adding services below.
                    mailboxes = str.Length + 1;
                }
            }
            // Subscription mailboxes are added only when the installation is not licensed as
            // enterprise. Enterprise installations bypass the mailbox limit in LoadConfiguration
            // and buttonIns_Click instead.
            bool enterprise = ExMixedFolders.Helper.EnterpriseLic.IsLicensedAsEnterprise();
            if (!enterprise && ExMixedFolders.Helper.EnterpriseLic.IsLicensedAsSubscription(((App)Application.Current).Mandant))
            {
                mailboxes = mailboxes + ExMixedFolders.Helper.EnterpriseLic.SubscriptionMailboxCount(((App)Application.Current).Mandant);
            }
            // With no allowance at all, both the Add Service button and its context-menu item
            // start disabled.
            buttonInsertService.IsEnabled = ContextMenuItemService.IsEnabled =  mailboxes != 0;

            Logger.Log("Config", "StartLoading", Logger.loglevel.debug);
            // Runs synchronously on the UI thread, so the window stays unresponsive until all
            // files are read.
            LoadConfiguration();
            Logger.Log("Config", "Loading ready", Logger.loglevel.debug);

            // The timer is created once, and the first status message is set here only when the
            // service is not running at load time.
            if (timer == null)
            {
                // Create a timer with a three second interval.
                timer = new System.Timers.Timer(3000);
                // Hook up the Elapsed event for the timer.
                timer.Elapsed += timer_Elapsed;
                timer.Start();
                if (!is_serviceRunning())
                {
                    MainWindow.mainView.StatusText = Properties.Resources.txt_service_stopped;

                }
            }

            try
            {
                // The title shows the assembly file version; tenant instances replace the title
                // with the tenant name, for example "TenantA (x.y.z.w)". A missing attribute makes
                // `attribute.Version` throw, which leaves the title unchanged.
                var attribute = Attribute.GetCustomAttributes(
                Assembly.GetExecutingAssembly(),
                typeof(AssemblyFileVersionAttribute),
                true).FirstOrDefault() as AssemblyFileVersionAttribute;
                if (((App)Application.Current).Mandant != null && ((App)Application.Current).Mandant != "ExMixedFolders")
                    Title = ((App)Application.Current).Mandant + " (" + attribute.Version + ")";
                else
                    Title = Title + " (" + attribute.Version + ")";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler to react on logging because of a status change of filesync
        /// </summary>
        /// <param name="id"></param>
        /// <param name="logtext"></param>
        public void servicehost_StatusChanged(string id, string logtext, bool isError)
        {
            // "LOOPTIME" is a reserved id: its text goes straight to the global status line with a
            // "Looptime: " prefix and is not matched against jobs or accounts.
            if (id == "LOOPTIME")
            {
                MainWindow.mainView.StatusText = "Looptime: " + logtext;
            }
            else
            {
                // Job ids are tried first; only when no job has this id are service accounts
                // searched, so a job and an account with the same id will always resolve to the
                // job.
                if (MainWindow.mainView.Syncjobs != null)
                {
                    bool jobfound = false;
                    foreach (IMixJobView item in MainWindow.mainView.Syncjobs)
                    {
                        if (item.SMixJobID == id)
                        {
                            if (isError) item.ErrorText = logtext;
                            item.StatusText = logtext;
                            // A completion message carries element counts after the prefix: "SYNC
                            // READY 12/40" stores "12/40" in `ElemCounts`.
                            if (logtext.StartsWith("SYNC READY "))
                            {
                                item.ElemCounts = logtext.Replace("SYNC READY ", "");
                            }
                            jobfound = true;
                            break;
                        }
                    }

                    if (!jobfound)
                    {
                        foreach (ExchangeServiceAccView item in MainWindow.mainView.ServiceAccounts)
                        {
                            if (item.Serviceid == id)
                            {
                                if (isError) item.ErrorText = logtext;
                                item.StatusText = logtext;
                                break;
                            }
                        }
                    }
                }
                // Completion messages update only the matching item; every other message is also
                // echoed globally as "id-text".
                if (!logtext.StartsWith("SYNC READY"))
                {
                    MainWindow.mainView.StatusText = String.Format("{0}-{1}", id, logtext);
                }
            }
        }

        /// <summary>
        /// Sets the progress value on the first job whose `SMixJobID` equals `mixid`; an unknown id
        /// is ignored.
        /// </summary>
        public void servicehost_ProgressChanged(string mixid, int progress)
        {
            if (MainWindow.mainView.Syncjobs != null)
            {
                foreach (IMixJobView item in MainWindow.mainView.Syncjobs)
                {
                    if (item.SMixJobID == mixid)
                    {
                        item.Progress = progress;
                        break;
                    }
                }

            }
        }

        /// <summary>
        /// Shows the licence info near the load button
        /// </summary>
        /// <param name="x">How much mailboxes are already defined</param>
        /// <param name="max">How much mailboxes we are allowed to</param>
        private void ShowLText(int x, int max)
        {
            // The text is red when more credentials are in use than allowed, e.g. x=12, max=10;
            // otherwise it is black.
            this.txtLizenzInfo.Text = String.Format(Properties.Resources.txt_licInfo, x, max);
            if (x > max)
            {
                this.txtLizenzInfo.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
            }
            else
            {
                this.txtLizenzInfo.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            }
        }

        /// <summary>
        /// Returns the newest write time among *.job.settings.conf files. If no file is later than
        /// 1 Jan 2000, including the case of no files, it returns today at midnight, so a fresh
        /// installation gets a recent baseline for the staleness check in buttonSave_Click.
        /// </summary>
        private static DateTime GetLastWriteTimeFromJobFolder()
        {
            string[] files = Directory.GetFiles(ExMixedFoldersService.GetDataPath(((App)(Application.Current)).Mandant), "*.job.settings.conf");
            DateTime filedate = new DateTime(2000, 1, 1);

            foreach (string file in files)
            {
                if (File.GetLastWriteTime(file) > filedate)
                {
                    filedate = File.GetLastWriteTime(file);
                }
            }
            // The test checks only the year, so a newest file dated in 2000 also falls back to
            // today.
            if (filedate.Year == 2000)
            {
                filedate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
            }
            return filedate;
        }

        /// <summary>
        /// Method to load the complete Configuration in the background
        /// </summary>
        public void LoadConfiguration()
        {
          
            // This value is not used later in this method; the staleness baseline is kept in
            // `LastWriteTimeAsked` instead.
            DateTime filedate = GetLastWriteTimeFromJobFolder();
            // The subscription licence is fetched before any files are read.
            ExMixedFoldersService.DownloadSubscriptionLicense(((App)(Application.Current)).Mandant);
            var jobload = new ProgressManager();
            jobload.BeginWaiting();
            MainWindow.mainView.ProgressPercentage = 0.1;
            jobload.SetTitle("Loading services");
            // One shared budget of 20 IO retries covers all service and job files together. Once
            // it is used up, a further IOException skips that file without retrying.
            int trycounting = 20;

            // The common data folder is created if missing. The tenant path from GetDataPath is
            // what is actually enumerated below.
            if (!Directory.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ExMixedFolders\"))
            {
                Directory.CreateDirectory(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ExMixedFolders\");
            }
            string path = ExMixedFoldersService.GetDataPath(((App)(Application.Current)).Mandant);
            string[] files;                
            files = Directory.GetFiles(path, "*.service.settings.conf");
   
            jobload.SetProgressMaxValue(files.Length);
            jobload.ChangeProgress(0);
            int prog = 0;          
            bool enterprise = ExMixedFolders.Helper.EnterpriseLic.IsLicensedAsEnterprise();

            foreach (string file in files)
            {
                // The service id comes from the file name: "Main.service.settings.conf" gives
                // "Main". The path is then rebuilt from the data path plus that id.
                string serviceid = Path.GetFileName(file);
                serviceid = serviceid.Replace(".service.settings.conf", "");
                ExchangeServiceAcc enull = new ExchangeServiceAcc();
                enull.Serviceid = serviceid;
                string realpath = path + serviceid + ".service.settings.conf";
                try
                {
                    bool retry;
                    // Each file is retried after a 1 s sleep while it throws IOException (for
                    // example, while locked by the running service) and retries remain. Any other
                    // exception is reported as "id:message" and the loop moves on to the next
                    // file.
                    do
                    {
                        retry = false;
                        try
                        {
                            using (TextReader reader = new StreamReader(realpath))
                            {
                                SetStatusFromAsyncLoadKonfig("loading " + enull.Serviceid);
                                enull = (ExchangeServiceAcc)serviceserializer.Deserialize(reader);
                                SetStatusFromAsyncLoadKonfig("Connecting " + enull.Serviceid);
                            }
                            // Accounts past the allowance are dropped unless enterprise. The
                            // comparison uses `ServiceAccounts`, which the callers have cleared,
                            // so it is the number of views already built that limits loading.
                            if ((MainWindow.mainView.ServiceAccounts.Count < mailboxes) || enterprise)
                            {
                                MainWindow.mainView.UninitializedServiceAccounts.Add(enull);

                                // The Add button stays enabled only while the number of loaded
                                // accounts is still below the allowance; with `mailboxes`=3 it
                                // turns off after the third account.
                                bool enabled = MainWindow.mainView.UninitializedServiceAccounts.Count < mailboxes || enterprise;
                                // `CurrentDispatcher` is the calling thread's dispatcher, so on
                                // the UI thread this Invoke runs the setter synchronously.
                                Dispatcher.CurrentDispatcher.Invoke(new DispatcherOperationCallback(delegate(object arg)
                                {
                                    ContextMenuItemService.IsEnabled = buttonInsertService.IsEnabled = (bool)arg;
                                    return null;
                                }), enabled);
                            }
                            else
                            {
                                // Once an account is over the limit, adding is disabled and the
                                // account is reported as not working.
                                ContextMenuItemService.IsEnabled = buttonInsertService.IsEnabled = false;
                                SetStatusFromAsyncLoadKonfig("~configured service doesn't work~");
                            }

                        }
                        catch (IOException e) {
                            trycounting--;
                            if (trycounting > 0)
                            {
                                SetStatusFromAsyncLoadKonfig("IO Exception, Try again");
                                System.Threading.Thread.Sleep(1000);
                                retry = true;
                            }
                        }
                    } 
                    while (retry);
                }
                catch (Exception ex)
                {
                    SetStatusFromAsyncLoadKonfig(enull.Serviceid + ":" + ex.Message);
                }
                jobload.ChangeProgress(++prog);
            }
            TaskbarItemInfo.ProgressValue = 0.5;
            jobload.SetTitle("Loading jobs");
            string errorfolders = "";
            // Jobs are loaded only if at least one service account was loaded, because a job
            // refers to its accounts by service id.
            if (MainWindow.mainView.UninitializedServiceAccounts.Count > 0)
            {
                files = Directory.GetFiles(path, "*.job.settings.conf");
                prog = 0;
                jobload.SetProgressMaxValue(files.Length);
                foreach (string file in files)
                {
                    string jobid = Path.GetFileName(file);

                    // The job id comes from the file name the same way as service ids, so the id
                    // in the file is what later keeps or orphans the file on save.
                    jobid = jobid.Replace(".job.settings.conf", "");
                    MixJob mj = new MixJob();
                    mj.SMixJobID = jobid;
                    string realpath = path + jobid + ".job.settings.conf";
                    try
                    {
                        bool retry;
                        do
                        {
                            retry = false;
                            try
                            {
                                using (TextReader reader = new StreamReader(realpath))
                                {
                                    try
                                    {

                                        SetStatusFromAsyncLoadKonfig("loading " + mj.SMixJobID);
                                        mj = (MixJob)mixjobserializer.Deserialize(reader);
                                    }
                                    catch (Exception ex)
                                    {
                                        SetStatusFromAsyncLoadKonfig("Job doesn't load " + ex.Message);
                                    }

                                }
                            }
                            catch (IOException e)
                            {
                                SetStatusFromAsyncLoadKonfig("IOException " + mj.SMixJobID);
                                trycounting--;
                                if (trycounting > 0)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    retry = true;
                                }
                            }
                        } while (retry);

                    }
                    catch (Exception ex)
                    {
                        SetStatusFromAsyncLoadKonfig("LS:" + ex.Message);
                    }
                    // Only plain sync jobs are checked for folder ids. A non-GAL, non-CSV job
                    // missing `FolderUniqueId1`, or any such job missing `FolderUniqueId2`, is
                    // listed as damaged; it is still added below.
                    if (!mj.IsCategorySync && !mj.IsBackup && !mj.IsRecover )
                    {
                        if (((mj.FolderUniqueId1 == null) && (mj.IsGAL == false) && (mj.JobType != MixJob.SyncType.CSV)) || (mj.FolderUniqueId2 == null))
                        {
                            SetStatusFromAsyncLoadKonfig("FolderID = null " + mj.SMixJobID);
                            errorfolders += " " + mj.SMixJobID;
                        }
                    }
                    // Jobs whose XML failed to deserialize are still added, as a bare MixJob
                    // carrying only the id from the file name.
                    MainWindow.mainView.UninitializedSyncjobs.Add(mj);
                    jobload.ChangeProgress(++prog);
                }
            }
            // The damaged-job dialog appears only after the progress window has closed and the
            // wait cursor has been reset.
            jobload.EndWaiting();
            Mouse.OverrideCursor = null;
            if (!String.IsNullOrEmpty(errorfolders))
            {
                ErrorMessage em = new ErrorMessage(String.Format(Properties.Resources.txt_conf_damage, errorfolders));
                em.ShowDialog();                
            }
            TaskbarItemInfo.ProgressValue = 0.7;
            // Loading itself leaves the model clean. It is marked dirty again below when jobs
            // exist but the service is stopped, so closing the window asks to save, and saving
            // restarts the service.
            MainWindow.mainView.IsDirty = false;
            // A running or paused service with jobs enables the Stop Service menu item; an
            // unreadable service state changes nothing.
            if (MainWindow.mainView.UninitializedSyncjobs.Count > 0)
            {
                string serviceName = "ExMixedFolders";

                if (((App)Application.Current).Mandant != null) serviceName = ((App)Application.Current).Mandant;

                var dienst = new System.ServiceProcess.ServiceController(serviceName);
                try
                {
                    if (dienst.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {
                        MainWindow.mainView.IsDirty = true;
                    }
                    else
                    {
                        mnuStopService.IsEnabled = true;
                    }
                }
                catch
                {
                }
            }
            TaskbarItemInfo.ProgressValue = 0.8;
            // Counts distinct credentials: the impersonation users and mailboxes of all jobs, then
            // the account user names. A name is counted when it is not already a substring of the
            // concatenated `userlist`. For "a@x" then "a@x" the count is 1. `userlist` is reset
            // before the account loop, but `credentials` keeps accumulating.
            int credentials = 0;
            string userlist = "";
            foreach (MixJob item in MainWindow.mainView.UninitializedSyncjobs)
            {
                if (!String.IsNullOrEmpty(item.ImpersonationUser1))
                {
                    ExchangeServiceAccView svc = GetServiceFromName(item.Servicename1);
                    if (svc != null)
                    {

                        if (!userlist.Contains(item.ImpersonationUser1))
                        {
                            credentials++;
                        }

                        userlist += item.ImpersonationUser1;

                        // Any job with an impersonation user switches its resolved account's
                        // `UseImpersonation` string to "True". Only the view returned by
                        // GetServiceFromName is changed.
                        if (svc.UseImpersonation == false.ToString()) svc.UseImpersonation = true.ToString();

                    }
                }
                if (!String.IsNullOrEmpty(item.ImpersonationUser2))
                {
                    ExchangeServiceAccView svc = GetServiceFromName(item.Servicename2);
                    if (svc != null)
                    {
                        if (!userlist.Contains(item.ImpersonationUser2))
                        {
                            credentials++;
                        }
                        userlist += item.ImpersonationUser2;
                        if (svc.UseImpersonation == false.ToString()) svc.UseImpersonation = true.ToString();
                    }
                }
                if (!String.IsNullOrEmpty(item.Mailbox1))
                {
                    if (!userlist.Contains(item.Mailbox1))
                    {
                        credentials++;
                    }
                    userlist += item.Mailbox1;
                }

                if (!String.IsNullOrEmpty(item.Mailbox2))
                {
                    if (!userlist.Contains(item.Mailbox2))
                    {
                        credentials++;
                    }
                    userlist += item.Mailbox2;
                }
              
            }
            TaskbarItemInfo.ProgressValue = 0.9;
            userlist = "";
            foreach (ExchangeServiceAcc item in MainWindow.mainView.UninitializedServiceAccounts)
            {
                if (!String.IsNullOrEmpty(item.Username))
                {
                    if (!userlist.Contains(item.Username))
                    {
                        credentials++;
                    }

                    userlist += item.Username;
                }


            }
            // Enterprise installations always display a usage of 1 against the allowance, whatever
            // was counted.
            if (enterprise)
                credentials = 1;

            ShowLText(credentials, mailboxes);
            // The mass-generation menu item needs an allowance above 10 mailboxes or an enterprise
            // licence.
            MainWindow.mainView.CanShowMassGenMenuItem = (mailboxes > 10) | enterprise;
            MainWindow.mainView.CanShowEnterpriseMenuItem = enterprise;
            TaskbarItemInfo.ProgressValue = 0;
          
            // Initialize runs last, after both uninitialized lists are complete.
            MainWindow.mainView.Initialize();
        }

        private void SetStatusFromAsyncLoadKonfig(string text)
        {
            Logger.Log("Config", text, Logger.loglevel.info);
            MainWindow.mainView.StatusText = text;
        }


        /// <summary>
        /// Joins the context and error as "context : error" for the status line and the log.
        /// </summary>
        private void Log(string infotext, string error)
        {
            InfoText(infotext + " : " + error);
        }



        /// <summary>
        /// Finds the service URL text box next to the toggled check box. It goes two parents up,
        /// then into the StackPanel named "pnlServiceUrl", then to the child with Uid
        /// "txtServiceUrl". It then copies the check state to every listed service with the same
        /// host, so all connections to one server share the trust setting. Any cast failure, a
        /// non-StackPanel sibling or an unparsable URL ends the method silently.
        /// </summary>
        private void changeTrustEachCertCheckBoxByHostname(object sender, bool check)
        {
            try
            {
                string url = "";
                foreach (object elem in ((StackPanel)((StackPanel)((CheckBox)sender).Parent).Parent).Children)
                {
                    StackPanel article = (StackPanel)elem;
                    if (article.Name == "pnlServiceUrl")
                    {
                        foreach (object elem2 in article.Children)
                        {
                            UIElement stelem = (UIElement)elem2;
                            if (stelem.Uid == "txtServiceUrl")
                            {
                                url = ((TextBox)stelem).Text;
                            }
                        }
                    }
                }
                Uri uri = new Uri(url);

                // The host comparison uses `Uri.Host`, so different paths or ports on the same
                // server count as the same host.
                foreach (ExchangeServiceAccView item in listBoxServices.Items)
                {
                    Uri olduri = new Uri(item.Serviceurl);
                    if (olduri.Host == uri.Host)
                    {
                        item.TrustEachCert = check.ToString();
                        listBoxServices.Items.Refresh();
                    }
                }
            }
            catch {
            }
        }

        private void CheckBox_TrustEachCert_Unchecked(object sender, RoutedEventArgs e)
        {
            changeTrustEachCertCheckBoxByHostname(sender, false);
        }


        private void CheckBox_TrustEachCert_Checked(object sender, RoutedEventArgs e)
        {
            changeTrustEachCertCheckBoxByHostname(sender, true);
        }

        /// <summary>
        /// Handle SelectionChanged and enable the delete button if the service is not used by a job
        /// </summary>
        /// <param name="sender">listbox services</param>
        /// <param name="e"></param>
        private void listBoxServices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A service may be deleted only if no job uses it as either side. On an exception, for
            // example while `Syncjobs` is still null, the button is disabled.
            try
            {
                if (listBoxServices.SelectedItems.Count > 0)
                {
                    ExchangeServiceAccView folder = (ExchangeServiceAccView)listBoxServices.SelectedItem;
                    bool deletable = true;
                    foreach (IMixJobView jobs in MainWindow.mainView.Syncjobs)
                    {
                        if (jobs.Servicename1 == folder.Serviceid)
                        {
                            deletable = false;
                            break;
                        }
                        if (jobs.Servicename2 == folder.Serviceid)
                        {
                            deletable = false;
                            break;
                        }
                    }
                    buttonDelService.IsEnabled=deletable;
                }
            }
            catch
            {
                buttonDelService.IsEnabled = false;
            }
        }



     

       

      
       
  

        private void ServiceIconDoubleClicked(object sender, RoutedEventArgs e)
        {
            // Opens the Windows Services console; reached by double-clicking the status icon.
            Process.Start("services.msc");
        }

        /// <summary>
        /// Extras, Stop service: stops the tenant's service as Save stops it
        /// </summary>
        private void mnuStopService_Click(object sender, RoutedEventArgs e)
        {
            string nameofservice = "ExMixedFolders";
            if (((App)Application.Current).Mandant != null && ((App)Application.Current).Mandant != "ExMixedFolders")
                nameofservice = ((App)Application.Current).Mandant;
            var servicecontroller = new System.ServiceProcess.ServiceController(nameofservice);
            try
            {
                servicecontroller.Stop();
                // Waits up to 20 s. A timeout or missing rights ends in the error dialog, and the
                // menu item stays enabled.
                servicecontroller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(20000));
                mnuStopService.IsEnabled = false;
            }
            catch (System.Exception ex)
            {
                ErrorMessage em = new ErrorMessage("Kein Zugriff auf den Service, (keine Administrationsrechte) \r\n" + ex.Message);
                em.ShowDialog();
            }
        }

        /// <summary>
        /// Save the current configuration and if user wants to keep this configuration open
        /// </summary>
        /// <param name="sender">has to be optional</param>
        /// <param name="e">should be null if configuration should be refreshed</param>
        private void buttonSave_Click(object sender, RoutedEventArgs e)
        {
            // Save is refused when two or more jobs write to the same target. Only the ids of the
            // first two conflicting jobs are listed, even if more conflict.
            List<IMixJobView> dblist = JobsWithSameTargetAndRedArrow();

            if (dblist.Count() > 1)
            {
                string err =dblist.First().SMixJobID;
                err += (", " +dblist[1].SMixJobID);
                System.Windows.MessageBox.Show(Properties.Resources.txt_SameTarget + Environment.NewLine + err, Properties.Resources.txt_SameTargetCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // If job files on disk are newer than this window's last accepted time, another
            // instance has saved meanwhile. The user must confirm overwriting; answering No
            // returns before anything is touched and leaves `IsDirty` set.
            DateTime filechanged = GetLastWriteTimeFromJobFolder();
            if (LastWriteTimeAsked < filechanged)
            {
                if (System.Windows.MessageBox.Show(Properties.Resources.txt_configIsOld_txt + Environment.NewLine + Environment.NewLine + filechanged.ToString() + " > " + LastWriteTimeAsked.ToString() + "!", Properties.Resources.txt_configIsOld_caption, MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.No)
                    return;
            }

            TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Normal;
            TaskbarItemInfo.ProgressValue = 0.1;
            // Focus is moved to the menu so a text box being edited loses focus and pushes its
            // binding into the view model before it is serialized.
            System.Windows.Input.Keyboard.Focus(menu1);
            System.Windows.Input.FocusManager.SetFocusedElement(this, menu1);
            // Cleared before writing. Window_Closing relies on this: if Save returns early,
            // `IsDirty` stays true and the close is cancelled.
            MainWindow.mainView.IsDirty = false;
            Mouse.OverrideCursor = Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            InfoText("");
            string nameofservice = "ExMixedFolders";


            string path = ExMixedFoldersService.GetDataPath(((App)(Application.Current)).Mandant);

            if (((App)Application.Current).Mandant != null && ((App)Application.Current).Mandant != "ExMixedFolders")
                nameofservice = ((App)Application.Current).Mandant;

            var servicecontroller=new System.ServiceProcess.ServiceController(nameofservice);
            try
            {
                int start = Environment.TickCount;
                TimeSpan duration = TimeSpan.FromMilliseconds(20000);
                // The service is stopped before its files are rewritten, so it cannot read
                // half-written files. A failure shows the access dialog, but saving continues
                // anyway.
                if (servicecontroller.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    try
                    {
                        servicecontroller.Stop();

                        MainWindow.mainView.StatusText = Properties.Resources.txt_save;

                        servicecontroller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, duration);
                    }
                    catch (System.Exception ex)
                    {
                        //service konnte nicht angehalten werden, konfig schreiben nicht möglich
                        Mouse.OverrideCursor = null;
                        ErrorMessage em = new ErrorMessage("Kein Zugriff auf den Service, (keine Administrationsrechte) \r\n" + ex.Message);
                        em.ShowDialog();

                    }
                }
            }
            catch
            {
            }

            TaskbarItemInfo.ProgressValue = 0.5;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Each account is written to "<Serviceid>.service.settings.conf", overwriting the
            // file. A write error is shown for that account only; its impersonation script is
            // still generated.
            foreach (ExchangeServiceAccView service in MainWindow.mainView.ServiceAccounts)
            {
                string realpath = path;
                realpath += (service.Serviceid + ".service.settings.conf");
                try
                {
                    using (TextWriter tw = TextWriter.Synchronized(new StreamWriter(realpath, false)))
                    {
                        ExchangeServiceAcc svc = service.GetServiceAcc();
                        serviceserializer.Serialize(tw, svc);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(service.Serviceid + ": " + ex.Message);
                }
                CreateImpersonationCommands4Service(service);

            }
            TaskbarItemInfo.ProgressValue = 0.7;

            // Job files with no matching job in `Syncjobs` are moved to .bak. Despite its name,
            // `removeFile` becomes true when a matching job exists, meaning the file is kept. The
            // old .bak is deleted first because `File.Move` throws when the target exists.
            foreach (string filename in Directory.GetFiles(path, "*.job.settings.conf"))
            {
                string serviceid = System.IO.Path.GetFileName(filename);

                bool removeFile = false;
                foreach (IMixJobView item in MainWindow.mainView.Syncjobs)
                {
                    if (serviceid == item.SMixJobID + ".job.settings.conf")
                    {
                        removeFile = true;
                        break;
                    }
                }

                if (removeFile == false)
                {
                    try
                    {
                        File.Delete(filename.Replace(".conf", ".bak"));
                        try
                        {
                            // If the move fails with an IOException, the .conf file is deleted
                            // instead so it cannot be loaded again.
                            File.Move(filename, filename.Replace(".conf", ".bak"));
                        }
                        catch (System.IO.IOException)
                        {
                            File.Delete(filename);
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Windows.MessageBox.Show("Load:" + ex.Message);
                    }
                }


            }

            foreach (string filename in Directory.GetFiles(path, "*.service.settings.conf"))
            {
                string servicename = System.IO.Path.GetFileName(filename);

               
                // Account files whose id is no longer in `ServiceAccounts` get the same .bak
                // treatment. Here an exception from the first Delete is not caught and aborts the
                // rest of the save.
                if (MainWindow.mainView.ServiceAccounts.Where(sa => sa.Serviceid == servicename.Replace(".service.settings.conf", "")).Count() <= 0)
                {
                    File.Delete(filename.Replace(".conf", ".bak"));
                    try
                    {
                        File.Move(filename, filename.Replace(".conf", ".bak"));
                    }
                    catch (System.IO.IOException)
                    {
                        File.Delete(filename);
                    }
                }
            }

            TaskbarItemInfo.ProgressValue = 0.8;
            foreach (IMixJobView jobview in MainWindow.mainView.Syncjobs)
            {
                string realpath = path;

                // Backslashes and slashes in a job id become '-', so "A/B" is written as
                // "A-B.job.settings.conf".
                realpath += (jobview.SMixJobID.Replace ("\\","-").Replace("/","-") + ".job.settings.conf");

                try
                {
                    using (TextWriter tw = TextWriter.Synchronized(new StreamWriter(realpath, false)))
                    {
                        MixJob job = jobview.GetMixJob();
                        mixjobserializer.Serialize(tw, job);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(jobview.SMixJobID + ": " + ex.Message);
                }
            }
            // The lists are emptied so LoadConfiguration can rebuild them from the files just
            // written. With a null `e`, as from Window_Closing, no reload happens and the window
            // is left without items.
            MainWindow.mainView.ServiceAccounts.Clear();
            MainWindow.mainView.Syncjobs.Clear();
            if (e != null)
                LoadConfiguration();

            TaskbarItemInfo.ProgressValue = 0.9;
            // The service is restarted within one 20 s budget. If the earlier steps took 5000 ms
            // by the tick count, the wait for Running gets 15000 ms. Because `start` is taken
            // inside this block, only the second stop attempt counts against it.
            try
            {
                int start = Environment.TickCount;
                TimeSpan duration = TimeSpan.FromMilliseconds(20000);
                if (servicecontroller.Status != System.ServiceProcess.ServiceControllerStatus.Stopped)
                {
                    try
                    {
                        servicecontroller.Stop();
                        servicecontroller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Stopped, duration);
                    }
                    catch { };
                }

                int ende = Environment.TickCount;

                duration = TimeSpan.FromMilliseconds(20000 - (ende - start));
                MainWindow.mainView.StatusText = "..";

                servicecontroller.Start();
                servicecontroller.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, duration);
                this.mnuStopService.IsEnabled = true;
            }
            catch
            {
            }
            TaskbarItemInfo.ProgressValue = 0;
            MainWindow.mainView.IsDirty = false;
            Mouse.OverrideCursor = null;
            TaskbarItemInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
            // The new baseline is the folder state just written, so the next save does not flag
            // this instance's own files as changed elsewhere.
            LastWriteTimeAsked = GetLastWriteTimeFromJobFolder();
        }

        /// <summary>
        /// Returns every job in a conflicting group. A group is formed by target folder id + target
        /// service + lower-cased target impersonation user, over jobs with `Direction` 3 and GAL
        /// jobs with `Direction` 0. Only the user part is lower-cased, so folder and service ids
        /// must match exactly.
        /// </summary>
        private List<IMixJobView> JobsWithSameTargetAndRedArrow()
        {
            List<IMixJobView> wrongJobs = new List<IMixJobView>();
            var sameTargetFolders =
                MainWindow.mainView.Syncjobs.Where(j => j.Direction == 3 || (j.Direction == 0 && j.IsGAL)).GroupBy(
                    j => j.FolderUniqueId2 + j.Servicename2 + (String.IsNullOrEmpty(j.ImpersonationUser2) ? "" : j.ImpersonationUser2).ToLower()).Where(g => g.Count() > 1);

            foreach (var folder in sameTargetFolders)
            {
                if (folder.Count() > 1)
                {
                    wrongJobs.AddRange(folder.ToList());
                }
            }

            return wrongJobs;
        }

        /// <summary>
        /// When the account uses impersonation, collects the distinct impersonation users of every
        /// `MixJobView` that uses this account on either side. It writes them as Exchange
        /// Management Shell commands to "&lt;Serviceid&gt;_impersonation.txt" in the common data
        /// folder. No file is written when no users are found.
        /// </summary>
        private void CreateImpersonationCommands4Service(ExchangeServiceAccView acc)
        {
            if (Convert.ToBoolean(acc.UseImpersonation))
            {
                try
                {
                    List<string> commands = new List<string>();

                    // This path is built from the common data folder, not from the tenant path
                    // returned by GetDataPath.
                    string impfile = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                 @"\ExMixedFolders\" +
                                 acc.Serviceid +
                                 "_impersonation.txt";

                    foreach (IMixJobView item in MainWindow.mainView.Syncjobs)
                    {
                        if (item is MixJobView)
                        {
                            if (item.Servicename1 == acc.Serviceid)
                            {
                                if (!String.IsNullOrEmpty(item.ImpersonationUser1))
                                {
                                    if (!commands.Contains(item.ImpersonationUser1))
                                        commands.Add(item.ImpersonationUser1);
                                }
                            }
                            if (item.Servicename2 == acc.Serviceid)
                            {
                                if (!String.IsNullOrEmpty(item.ImpersonationUser2))
                                {
                                    if (!commands.Contains(item.ImpersonationUser2))
                                        commands.Add(item.ImpersonationUser2);
                                }
                            }
                        }
                    }
                    if (commands.Count > 0)
                    {
                        using (StreamWriter outputFile = new StreamWriter(impfile))
                        {
                            string condition = "";
                            foreach (string possible in commands)
                            {
                                if (condition != "")
                                {
                                    condition += " -or ";
                                }
                                // Single quotes are doubled for the shell's quoted strings. The
                                // users "a@x" and "o'b@x" give the filter "PrimarySmtpAddress -eq
                                // 'a@x' -or PrimarySmtpAddress -eq 'o''b@x'".
                                condition += String.Format("PrimarySmtpAddress -eq '{0}'", possible.Replace("'", "''"));
                            }
                            outputFile.WriteLine(
                                "# Please check the commands if thea are doing what you like to do! Copy the commands into your Exchange Management Shell");
                            // The scope and role assignment names are fixed, so running the script
                            // for a second account reuses the same names.
                            outputFile.WriteLine("New-managementscope -name:Impersonation4ExMixedFolders -RecipientRestrictionFilter:\"" + condition + "\"");
                            outputFile.WriteLine(String.Format("New-ManagementRoleAssignment -Name:RuleAssignment4ExMixedFolders -Role:ApplicationImpersonation -User:'{0}' -CustomRecipientWriteScope:Impersonation4ExMixedFolders", acc.MailAddress == null ? null : acc.MailAddress.Replace("'", "''")));
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Source);
                }
            }
        }


        
        /// <summary>
        /// Context-menu route to the Add Service handler.
        /// </summary>
        private void ContextMenuItemServiceListbox(object sender, RoutedEventArgs e)
        {
            this.buttonIns_Click(sender, e);
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            // The MenuItem's Tag holds a help file path relative to the install folder; on
            // failure, the dialog caption is the menu header with its access-key underscores
            // removed.
            string url = System.AppDomain.CurrentDomain.BaseDirectory + ((MenuItem)sender).Tag;

            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message + "\r\n\r\n" + url, ((MenuItem)sender).Header.ToString().Replace("_",""));
            }
        }

        /// <summary>
        /// Picks the first free id from "ServiceConnection", "ServiceConnection1",
        /// "ServiceConnection2", and so on. `i` is raised before each check, so the first collision
        /// yields the suffix 1.
        /// </summary>
        private void buttonIns_Click(object sender, RoutedEventArgs e)
        {
            ExchangeServiceAcc newserv = new ExchangeServiceAcc();
            newserv.Serviceid = "ServiceConnection";
            int i = 0;
            for (; ; )
            {
                i++;
                bool inui = true;
                foreach (ExchangeServiceAccView job in MainWindow.mainView.ServiceAccounts)
                {
                    if (job.Serviceid == newserv.Serviceid) { inui = false; break; }
                }
                if (inui) { break; }
                newserv.Serviceid = "ServiceConnection" + i.ToString();
            }
            newserv.Servicenamelocked = false;
            newserv.ImpersonationUser = "";
            newserv.Autodiscover = true.ToString();
            // A new account is allowed while the count is at most the allowance; afterwards the
            // Add controls stay enabled only while the count is strictly below it.
            if (MainWindow.mainView.ServiceAccounts.Count <= mailboxes)
            {
                ExchangeServiceAccView newview = new ExchangeServiceAccView(newserv, MainWindow.mainView);
                MainWindow.mainView.IsDirty = true;
                MainWindow.mainView.AddJobView(newview);
                this.ContextMenuItemService.IsEnabled=this.buttonInsertService.IsEnabled = MainWindow.mainView.ServiceAccounts.Count < mailboxes;
            }
        }

        /// <summary>
        /// display service's impersonation config
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemImpersonationConfigClick(object sender, RoutedEventArgs e)
        {
            // Regenerates the script from the current in-memory jobs before opening it. The script
            // only exists if the account uses impersonation and has users. With no selection, the
            // cast yields null and CreateImpersonationCommands4Service throws on it.
            ExchangeServiceAccView service = (ExchangeServiceAccView)listBoxServices.SelectedItem;
            CreateImpersonationCommands4Service(service);
            string impfile = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                 @"\ExMixedFolders\" +
                                 service.Serviceid +
                                 "_impersonation.txt";
            if (File.Exists(impfile))
                System.Diagnostics.Process.Start(impfile);
        }

        /// <summary>
        /// remove service if not used by a jobs
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItemDelService_Click(object sender, RoutedEventArgs e)
        {
            // Repeats the usage check from listBoxServices_SelectionChanged, because the context
            // menu can be used without that handler having enabled the button.
            ExchangeServiceAccView service = (ExchangeServiceAccView)listBoxServices.SelectedItem;
            bool deletable = true;
            foreach (IMixJobView jobs in MainWindow.mainView.Syncjobs)
            {
                if (jobs.Servicename1 == service.Serviceid)
                {
                    deletable = false;
                    break;
                }
                if (jobs.Servicename2 == service.Serviceid)
                {
                    deletable = false;
                    break;
                }
            }

            if (deletable)
            {
                buttonDelService_Click(sender, e);

            }
            else
            {
                Mouse.OverrideCursor = null;
                ErrorMessage err = new ErrorMessage(Properties.Resources.txt_CantDelService);
                err.ShowDialog();
            }
        }

        /// <summary>
        /// Remove selected Service
        /// </summary>
        /// <param name="sender">delete button</param>
        /// <param name="e">null</param>
        private void buttonDelService_Click(object sender, RoutedEventArgs e)
        {
            // Renames the account's .conf to .bak at once, instead of waiting for Save, and
            // ignores file errors. The account then disappears from the next load even if the
            // window is closed without saving.
            try
            {
                ExchangeServiceAccView toRemove = (ExchangeServiceAccView)listBoxServices.SelectedItem;

                if (toRemove != null)
                {
                    string path = ExMixedFoldersService.GetDataPath(((App)(Application.Current)).Mandant);
                    path += (toRemove.Serviceid + ".service.settings.conf");

                    //remove file to prevent from loading at next start
                    try
                    {
                        File.Delete(path.Replace(".conf", ".bak"));
                    }
                    catch { }
                    try
                    {
                        File.Move(path, path.Replace(".conf", ".bak"));
                    }
                    catch { }
                    //remove current config
                    MainWindow.mainView.ServiceAccounts.Remove(toRemove);

                    MainWindow.mainView.IsDirty = true;
                    this.buttonDelService.IsEnabled = false;
                    // Removing an account frees a slot, so the Add controls are re-enabled when
                    // below the allowance.
                    this.ContextMenuItemService.IsEnabled=this.buttonInsertService.IsEnabled = MainWindow.mainView.ServiceAccounts.Count < mailboxes;
                }
            }
            catch (Exception ex)
            {
                Log("RemoveService", ex.Message);
            }
        }
        #region Jobsfunctions
        /// <summary>
        /// Listbox Job selection handling
        /// set the buttons associated with the job
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listBoxJobs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only enables Delete; an empty selection leaves the button as it was.
            try
            {
                if (listBoxJobs.SelectedItems.Count > 0)
                {

                    this.btn_DelJob.IsEnabled = true;
                }
            }
            catch
            {
                this.btn_DelJob.IsEnabled = false;
            }
        }

        private void ContextMenuItemJobListbox(object sender, RoutedEventArgs e)
        {
            this.btn_InsJob_Click(sender, e);
        }

        /// <summary>
        /// Add a new Job to the data
        /// </summary>
        /// <param name="sender">add-Button</param>
        /// <param name="e">null</param>
        private void btn_InsJob_Click(object sender, RoutedEventArgs e)
        {
            // The sender's Tag selects the job kind ("GAL", "CATEGORY", "BACKUP", "RECOVER",
            // "CSV"); any other value or no Tag creates a plain sync job.
            FrameworkElement b = (FrameworkElement)sender;
            bool isGAL = b.Tag != null && b.Tag.ToString() == "GAL";
            bool isCategory = b.Tag != null && b.Tag.ToString() == "CATEGORY";
            bool isBackup = b.Tag != null && b.Tag.ToString() == "BACKUP";
            bool isRecover = b.Tag != null && b.Tag.ToString() == "RECOVER";
            bool isCSV = b.Tag != null && b.Tag.ToString() == "CSV";
            // A job needs at least one service account; without one, the no-service dialog is
            // shown.
            if (MainWindow.mainView.ServiceAccounts.Count > 0)
            {
                MixJob newjob = new MixJob();
                newjob.IsGAL = isGAL;
                if (isGAL)
                {
                    newjob.Direction = (int)MixJob.SyncDirection.TwoWays;
                    newjob.SMixJobID = "GALJob";
                    newjob.Reset = true;
                }
                else if (isCategory)
                {
                    newjob.Direction = (int)MixJob.SyncDirection.RightToLeft;
                    newjob.IsCategorySync = true;
                    newjob.SMixJobID = "CategorySyncJob";
                    newjob.Reset = true;
                }
                else if (isBackup)
                {
                    newjob.Direction = (int)MixJob.SyncDirection.TwoWays;
                    newjob.IsCategorySync = false;
                    newjob.IsBackup = true;
                    newjob.SMixJobID = "BackupJob";
                    newjob.Reset = true;
                }
                else if (isRecover)
                {
                    newjob.Direction = (int)MixJob.SyncDirection.Settings2Folders;
                    newjob.IsCategorySync = false;
                    newjob.IsRecover = true;
                    newjob.IsBackup = false;
                    newjob.SMixJobID = "RecoverJob";
                    newjob.Reset = true;
                }
                else if (isCSV) 
                {
                    newjob.Direction = (int)MixJob.SyncDirection.TwoWays;
                    newjob.IsCategorySync = false;
                    newjob.IsRecover = false;
                    newjob.IsBackup = false;
                    newjob.JobType = MixJob.SyncType.CSV;
                    newjob.SMixJobID = "ImportJob";
                    newjob.Reset = true;
                } 
                else
                {
                    newjob.Direction = (int)MixJob.SyncDirection.LeftToRight;
                    newjob.JobType = MixJob.SyncType.MIX;
                    newjob.SMixJobID = "SyncJob";
                    newjob.Reset = true;
                }
                // Finds an unused id the same way as for services: "SyncJob", then "SyncJob1",
                // "SyncJob2", and so on, using the prefix of the chosen kind.
                int i = 0;
                for (;;)
                {
                    i++;
                    bool inui = true;
                    foreach (IMixJobView job in MainWindow.mainView.Syncjobs)
                    {
                        if (job.SMixJobID == newjob.SMixJobID) { inui = false; break; }
                    }
                    if (inui) { break; }
                    if (isGAL)
                    {
                        newjob.SMixJobID = "GALJob" + i.ToString();
                    }
                    else if (isCategory)
                    {
                        newjob.SMixJobID = "CategorySyncJob" + i.ToString();
                    }
                    else if (isBackup)
                    {
                        newjob.SMixJobID = "BackupJob" + i.ToString();
                    }
                    else if (isRecover)
                    {
                        newjob.SMixJobID =  "RecoverJob" + i.ToString();
                    }
                    else if (isCSV)
                    {
                        newjob.SMixJobID = "ImportJob" + i.ToString();
                    }
                    else
                    {
                        newjob.SMixJobID = "SyncJob" + i.ToString();
                    }
                }

                ExchangeServiceAccView svc = null;
                ExchangeServiceAccView svcright = null;
                try
                {
                    // CSV and GAL jobs take the first account with `Requested_server_version` >= 2
                    // as their target (`Servicename2`); without one, the Exchange-version dialog
                    // aborts the add.
                    if (newjob.JobType == MixJob.SyncType.CSV)
                    {
                        foreach (ExchangeServiceAccView item in MainWindow.mainView.ServiceAccounts)
                        {
                            if (item.Requested_server_version >= 2)
                            {
                                svcright = item;
                                svc = item;
                                newjob.Servicename2 = item.Serviceid;
                                break;
                            }
                        }
                        if (svc == null)
                        {
                            Mouse.OverrideCursor = null;
                            ErrorMessage err = new ErrorMessage(Properties.Resources.msg_needExchange2010SP1);
                            err.ShowDialog();
                            return;
                        }
                    } else if (isGAL)
                    {

                        foreach (ExchangeServiceAccView item in MainWindow.mainView.ServiceAccounts)
                        {
                            if (item.Requested_server_version >= 2)
                            {
                                svcright = item;
                                svc = item;
                                newjob.Servicename2 = item.Serviceid;
                                break;
                            }
                        }
                        if (svc == null)
                        {
                            Mouse.OverrideCursor = null;
                            ErrorMessage err = new ErrorMessage(Properties.Resources.msg_needExchange2010SP1);
                            err.ShowDialog();
                            return;
                        }
                    }
                    else if (isBackup)
                    {

                        // Backup and recover jobs take the first such account as their source
                        // (`Servicename1`) instead.
                        foreach (ExchangeServiceAccView item in MainWindow.mainView.ServiceAccounts)
                        {
                            if (item.Requested_server_version >= 2)
                            {
                                svcright = item;
                                svc = item;
                                newjob.Servicename1 = item.Serviceid;
                                break;
                            }
                        }
                        if (svcright == null)
                        {
                            Mouse.OverrideCursor = null;
                            ErrorMessage err = new ErrorMessage(Properties.Resources.msg_needExchange2010SP1);
                            err.ShowDialog();
                            return;
                        }
                    }
                    else if (isRecover)
                    {

                        foreach (ExchangeServiceAccView item in MainWindow.mainView.ServiceAccounts)
                        {
                            if (item.Requested_server_version >= 2)
                            {
                                svcright = item;
                                svc = item;
                                newjob.Servicename1 = item.Serviceid;
                                break;
                            }
                        }
                        if (svcright == null)
                        {
                            Mouse.OverrideCursor = null;
                            ErrorMessage err = new ErrorMessage(Properties.Resources.msg_needExchange2010SP1);
                            err.ShowDialog();
                            return;
                        }
                    }
                    else
                    {
                        // Plain and category jobs use the first account as source and, when
                        // present, the second account as target; with a single account both sides
                        // use it.
                        newjob.Servicename1 = (MainWindow.mainView.ServiceAccounts[0].Serviceid);
                        svcright = MainWindow.mainView.ServiceAccounts[0];
                        newjob.Servicename2 = MainWindow.mainView.ServiceAccounts[0].Serviceid;
                        svc = svcright;
                        if (MainWindow.mainView.ServiceAccounts.Count > 1)
                        {
                            newjob.Servicename2 = (MainWindow.mainView.ServiceAccounts[1].Serviceid);
                            svc = MainWindow.mainView.ServiceAccounts[1];
                        }
                    }
                }
                catch
                {
                }

                // The view type matches the kind, and it receives `svcright` and `svc` as the two
                // account views chosen above.
                if (isGAL)
                {
                    MainWindow.mainView.Syncjobs.Add(new GalMixJobView(newjob, MainWindow.mainView, svcright, svc));
                }
                else if (isBackup)
                {
                    MainWindow.mainView.Syncjobs.Add(new BackupJobView(newjob, MainWindow.mainView, svcright, svc));
                }
                else if (isRecover)
                {
                    MainWindow.mainView.Syncjobs.Add(new RecoverJobView(newjob, MainWindow.mainView, svcright, svc));
                }
                else if (isCategory)
                {
                    MainWindow.mainView.Syncjobs.Add(new CategoryMixJobView(newjob, MainWindow.mainView, svcright, svc));
                }
                else if (isCSV)
                {
                    MainWindow.mainView.Syncjobs.Add(new CSVImportJobView(newjob, MainWindow.mainView, svcright, svc));
                }
                else
                {
                    MainWindow.mainView.Syncjobs.Add(new MixJobView(newjob, MainWindow.mainView, svcright, svc));
                }
                // `ScrollIntoView` is given the MixJob, not the view that was added to the list.
                listBoxJobs.ScrollIntoView(newjob);

                MainWindow.mainView.IsDirty = true;
            }
            else
            {
                Mouse.OverrideCursor = null;
                ErrorMessage err = new ErrorMessage(Properties.Resources.txt_NoService);
                err.ShowDialog();
            }
        }

        /// <summary>
        /// Add a new GAL Job to the data
        /// </summary>
        /// <param name="sender">add-Button</param>
        /// <param name="e">null</param>
        private void btn_InsGALJob_Click(object sender, RoutedEventArgs e)
        {
            // Routes to btn_InsJob_Click; the menu item's Tag decides the kind.
            this.btn_InsJob_Click(sender, e);
        }

        /// <summary>
        /// Add a new Categorysync Job to the data
        /// </summary>
        /// <param name="sender">add-Button</param>
        /// <param name="e">null</param>
        private void btn_InscategoryJob_Click(object sender, RoutedEventArgs e)
        {
            this.btn_InsJob_Click(sender, e);
        }



        /// <summary>
        /// Deletes the selected job
        /// </summary>
        /// <param name="sender">menu item</param>
        /// <param name="e">item</param>
        private void MenuItemDelJob_Click(object sender, RoutedEventArgs e)
        {
            this.btn_DelJob_Click(sender, e);
        }


        /// <summary>
        /// Deletes a selected Job from the configuration and move the file to a .bak
        /// </summary>
        /// <param name="sender">delete button</param>
        /// <param name="e">null</param>
        private void btn_DelJob_Click(object sender, RoutedEventArgs e)
        {
            // Deletes "<id>.job.settings.bak" from the common data folder and removes the job from
            // the list. The .conf file stays until the next Save, which moves it to .bak because
            // the job is no longer present.
            try
            {
                IMixJobView toRemove = (IMixJobView)listBoxJobs.SelectedItem;
                if (toRemove != null)
                {
                    string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ExMixedFolders\";
                    path += (toRemove.SMixJobID + ".job.settings.bak");

                    //remove file to prevent from loading at next start
                    try
                    {
                        File.Delete(path);
                    }
                    catch { }

                    //remove current config
                    MainWindow.mainView.Syncjobs.Remove(toRemove);

                    this.btn_DelJob.IsEnabled = false;
                }

                MainWindow.mainView.IsDirty = true;
            }
            catch {
            }

        }

        private void ComboBoxService1Path_Loaded(object sender, RoutedEventArgs e)
        {
            this.BindServiceCombobox(sender);
        }

        private void ComboBoxService2Path_Loaded(object sender, RoutedEventArgs e)
        {
            this.BindServiceCombobox(sender);
        }

        /// <summary>
        /// Fills a service combo box with the current account ids; when exactly one account exists,
        /// it is preselected.
        /// </summary>
        private void BindServiceCombobox(object sender)
        {
            IEnumerable<string> services = MainWindow.mainView.ServiceAccounts.Select(x => x.Serviceid);
            ((ComboBox)sender).ItemsSource = services.ToList();
            if (services.Count() == 1)
            {
                ((ComboBox)sender).SelectedItem = services.First();
            }
        }



        /// <summary>
        /// Enables a collection of elements
        /// </summary>
        /// <param name="sender">the sender control which should be nested</param>
        /// <param name="e"></param>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Enables the impersonation-type and impersonation-user panels that are siblings of
            // the check box's parent panel, found two Parent levels up.
            foreach (object elem in ((StackPanel)((StackPanel)((CheckBox)sender).Parent).Parent).Children)
            {
                UIElement stelem = (UIElement)elem;
                if (stelem.Uid == "sp_ImpType" || stelem.Uid == "sp_ImpUser" )
                {
                    stelem.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Disables a collection of elements
        /// </summary>
        /// <param name="sender">the sender control which should be nested</param>
        /// <param name="e"></param>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Mirror of CheckBox_Checked: disables the same two panels.
            foreach (object elem in ((StackPanel)((StackPanel)((CheckBox)sender).Parent).Parent).Children)
            {
                UIElement stelem = (UIElement)elem;
                if (stelem.Uid == "sp_ImpType" || stelem.Uid == "sp_ImpUser")
                {
                    stelem.IsEnabled = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Asks for saving before application was closed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With unsaved changes, Yes saves without reloading (`e` is null) and cancels the
            // close if the save returned early. Cancel keeps the window open; No closes without
            // saving.
            if (MainWindow.mainView.IsDirty)
            {
                MessageBoxResult res = System.Windows.MessageBox.Show(Properties.Resources.txt_save_oderwas_txt, Properties.Resources.txt_save_oderwas_caption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    this.buttonSave_Click(sender, null);
                    if (MainWindow.mainView.IsDirty)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                else if (res == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
            try
            {
                // The pipe host is closed and the timer stopped in every path that reaches here,
                // including after the Cancel choice.
                if (host != null)
                {
                    host.Close();
                    host = null;
                }
            }
            catch { };
            if (timer != null)
            {
                timer.Stop();
            }
        }

        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {                
                // Stores the pixel height of the first row of the splitter's parent grid in the
                // user settings.
                Settings.Default.SplitterGridHeight = (int) (((GridSplitter) sender).Parent as Grid).RowDefinitions[0].Height.Value;
            }
            catch (Exception)
            {
                
                throw;
            }
            
        }


        /// <summary>
        /// Reads lic.txt, removes the built-in `lic_data` entries, and splits the rest on CR and LF
        /// with empty entries dropped. It keeps each key once, skipping any key already contained
        /// in the collected text, and shows them with the allowance.
        /// </summary>
        private void buttonShowLicenses_Click(object sender, RoutedEventArgs e)
        {
            string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ExMixedFolders\";
            string keys = "";
            using (TextReader reader = new StreamReader(path + "lic.txt", Encoding.Default))
            {
                keys = reader.ReadToEnd();
            }
            foreach (string l in lic_data.Split(';'))
            {
                keys = keys.Replace(l, "");
            }

            string[] lic = keys.Split("\r\n".ToCharArray(),StringSplitOptions.RemoveEmptyEntries);
            keys = "";
            foreach (string item in lic)
            {
                if (!keys.Contains(item))
                {
                    keys += item + "\r\n";
                }
            }
            LicenseInput dialog = new LicenseInput(keys, mailboxes);
            dialog.ShowDialog();
            // When the dialog requests a restart, the connector executable is started for
            // activation and this window closes.
            if (dialog.restart)
            {                  
                //activate old license; user have to check after activation if the license has the wanted amount of mailboxes
                string ex_path = AppDomain.CurrentDomain.BaseDirectory + "ExWebServiceConnector.exe";
                //Installationspfad auslesen
                try
                {
                    Process.Start(ex_path);
                }
                catch { 
                }
                System.Windows.MessageBox.Show(Properties.Resources.txt_Activate,"ExMixedFolders");
                this.Close();
            }
            else
            {             
                System.Windows.MessageBox.Show(Properties.Resources.txt_ActivateLicense, "ExMixedFolders");
         
            }
        }

        private void expander_jobs_Expanded(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree from the expander to its ListBoxItem and selects that item,
            // so expanding a job also selects it; outside a ListBoxItem nothing happens.
            DependencyObject obj = sender as DependencyObject;
            // Find the ListBoxItem
            while (obj != null && !(obj is System.Windows.Controls.ListBoxItem))
                obj = VisualTreeHelper.GetParent(obj);
     
            if (obj == null)
                return;
            int itemIndex = this.listBoxJobs.ItemContainerGenerator.IndexFromContainer(obj);
            listBoxJobs.SelectedIndex = itemIndex;
        }

        private void expander_services_Expanded(object sender, RoutedEventArgs e)
        {
            // Same as the jobs version, for the services list.
            DependencyObject obj = sender as DependencyObject;
            // Find the ListBoxItem
            while (obj != null && !(obj is System.Windows.Controls.ListBoxItem))
                obj = VisualTreeHelper.GetParent(obj);

            if (obj == null)
                return;
            int itemIndex = this.listBoxServices.ItemContainerGenerator.IndexFromContainer(obj);
            listBoxServices.SelectedIndex = itemIndex;
        }

        /// <summary>
        /// Accepts a certificate without policy errors. Otherwise, it accepts only when the request
        /// is an `HttpWebRequest` whose host, lower-cased, equals the host of a listed account with
        /// `TrustEachCert` "True". Both error branches return the same value and differ only in the
        /// logged text; `hostname` records the last compared pair for the second message.
        /// </summary>
        private bool CertificateValidationCallBack(
        object sender,
        System.Security.Cryptography.X509Certificates.X509Certificate certificate,
        System.Security.Cryptography.X509Certificates.X509Chain chain,
        System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            bool returner = false;
            string hostname = "";

            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            try
            {
                // Requests of other types, or any exception while reading the accounts, leave
                // `returner` false.
                HttpWebRequest request = sender as HttpWebRequest;
                if (request != null && request.Address != null)
                {
                    string requestHost = request.Address.Host.ToLower();
                    foreach (ExchangeServiceAccView connection in MainWindow.mainView.ServiceAccounts)
                    {
                        if (connection.TrustEachCert == true.ToString())
                        {
                            Uri uri;
                            if (Uri.TryCreate(connection.Serviceurl, UriKind.Absolute, out uri))
                            {
                                hostname = requestHost + "<->" + uri.Host.ToLower();
                                if (requestHost == uri.Host.ToLower())
                                {
                                    returner = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                Logger.Log("", String.Format("Zertifikat validierung: konnte Konfiguration nicht lesen"), Logger.loglevel.error);
            }

            if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                if (!returner)
                {
                    Logger.Log("", String.Format("Kann Zertifikat nicht vertrauen:1"), Logger.loglevel.error);
                }
                return returner;
            }
            else
            {
                if (!returner)
                {
                    Logger.Log("", String.Format("Kann Zertifikat nicht vertrauen:2" + hostname), Logger.loglevel.error);
                }
                return returner;
            }
        }
        /// <summary>
        /// Generates jobs from the selected job as a template, using the menu item's Tag. Both of
        /// its service names must resolve to accounts. Each generated job is added with
        /// impersonation enabled on both sides. A non-empty debug log is written to
        /// ExMixedFolders.gen.log and opened in Notepad. `IsDirty` is set even when no job is
        /// selected.
        /// </summary>
        private void btn_MassGenJobs_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = (MenuItem)sender;
            IMixJobView job = (IMixJobView)listBoxJobs.SelectedItem;
            if (job != null)
            {
                ExchangeServiceAccView sourceView = this.GetServiceFromName(job.Servicename1);
                ExchangeServiceAccView targetView = this.GetServiceFromName(job.Servicename2);
                var source = sourceView == null ? null : sourceView.GetServiceAcc();
                ExchangeServiceAcc target = targetView == null ? null : targetView.GetServiceAcc();

                if (source != null && target != null)
                {
                    MassgenJobs gen = new MassgenJobs(job.GetMixJob(), (string)mi.Tag, source, target);
                    gen.ShowDialog();
                    foreach (MixJob item in gen.Generatedjobs)
                    {
                        if (item.IsGAL)
                        {
                            MainWindow.mainView.Syncjobs.Add(new GalMixJobView(item, MainWindow.mainView) {IsImpersonationEnabled1 = true,  IsImpersonationEnabled2=true});
                        }
                        else
                        {
                            MainWindow.mainView.Syncjobs.Add(new MixJobView(item, MainWindow.mainView) { IsImpersonationEnabled1 = true, IsImpersonationEnabled2 = true });
                        }
                    }

                    if (gen.Debuglog!=null && gen.Debuglog.Length > 1)
                    {
                        string path = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\ExMixedFolders\ExMixedFolders.gen.log";
                        try
                        {
                            System.IO.File.Delete(path);
                        }
                        catch { };
                        using (TextWriter writer = new StreamWriter(path))
                        {
                            writer.Write(gen.Debuglog);
                        }
                        System.Diagnostics.Process notepad = new System.Diagnostics.Process();
                        notepad.StartInfo.FileName = "notepad";
                        notepad.StartInfo.Arguments = path;
                        notepad.Start();
                    }
                }
            }
            MainWindow.mainView.IsDirty = true;
        }
        /// <summary>
        /// Returns the listed account view with this id. If none is listed, it builds a new view
        /// from the matching entry in `UninitializedServiceAccounts`; this method does not add it
        /// to `ServiceAccounts`. When neither list has the id, `First()` throws and null is
        /// returned.
        /// </summary>
        private ExchangeServiceAccView GetServiceFromName(string servicename)
        {
              //Servicename bei bedarf in 2ten Durchlauf initialisieren
            try
            {
                var txs = from x in MainWindow.mainView.ServiceAccounts
                          where x.Serviceid == servicename
                          select x;

                if (txs.Count() <=0)
                {
                    //Service existiert noch nicht im UI
                    //in Serviceaccounts neu hinzufügen
                    return new ExchangeServiceAccView(MainWindow.mainView.UninitializedServiceAccounts.Where(x => x.Serviceid == servicename).First(),MainWindow.mainView, false);
                }

                return txs.First();

            }catch{
               }
            return null;
        }

        /// <summary>
        /// Opens the account's EWS endpoint in the default handler. A Tag not already containing
        /// "/EWS/Exchange.asmx" (case-insensitive) gets "EWS/Exchange.asmx" if it ends in '/',
        /// otherwise "/EWS/Exchange.asmx". Errors, including a missing Tag, are ignored.
        /// </summary>
        private void btn_TestUri_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = (MenuItem)sender;
                string url = "";
        
                    url = mi.Tag.ToString();

                if (!url.ToUpper().Contains("/EWS/EXCHANGE.ASMX"))
                {
                    if (url.EndsWith("/"))
                    {
                        url += ("EWS/Exchange.asmx");
                    } else {
                        url += ("/EWS/Exchange.asmx");
                    }
                }

                Process proc = new Process();
                proc.StartInfo.FileName = url;
                proc.Start();
            }
            catch
            {
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {

        }

        private void expander_jobs_Collapsed(object sender, RoutedEventArgs e)
        {
         
        }

        private void expander_services_Collapsed(object sender, RoutedEventArgs e)
        {
         
        }


       

        #region "Ctrl-C, Ctrl-V"
  
        /// <summary>
        /// Copy is always offered; executing it with no selection changes nothing.
        /// </summary>
        private void RightClickCopyCmdCanExecuteMixJob(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void RightClickCopyCmdExecutedMixJob(object sender, ExecutedRoutedEventArgs e)
        {
            this.CtrlCCopyCmdExecutedMixJob(sender, e);
        }
        private void CtrlCCopyCmdExecutedMixJob(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.listBoxJobs.SelectedItem != null)
            {
                // Only the reference is kept; see `copiedMixJob`.
                copiedMixJob = (IMixJobView)listBoxJobs.SelectedItem;
            }
        }

      

        /// <summary>
        /// The paste id is the copied id plus ".i" with the smallest unused i from 1. If
        /// "SyncJob.1" exists, the clone becomes "SyncJob.2". GAL jobs get a `GalMixJobView`; all
        /// other kinds get a plain `MixJobView`. Both have impersonation enabled on both sides.
        /// </summary>
        private void RightClickPasteCmdExecutedMixJob(object sender, ExecutedRoutedEventArgs e)
        {


            int i = 1;

            while (MainWindow.mainView.Syncjobs.Where(x=>x.SMixJobID==string.Format(copiedMixJob.SMixJobID + ".{0}", i)).Count() > 0)
            {
                i++;
            }

            
            MixJob mj = copiedMixJob.GetMixJob().cloneAsNewJob(string.Format(copiedMixJob.SMixJobID + ".{0}", i));
            if (mj.IsGAL)
            {
                GalMixJobView ms= new GalMixJobView(mj, MainWindow.mainView);
                MainWindow.mainView.Syncjobs.Add(ms);
                ms.IsImpersonationEnabled1 = true;
                ms.IsImpersonationEnabled2 = true;

                listBoxJobs.ScrollIntoView(ms);
            }
            else
            {
                MixJobView mjr = new MixJobView(mj, MainWindow.mainView);
                mjr.IsImpersonationEnabled1 = true;
                mjr.IsImpersonationEnabled2 = true;
                MainWindow.mainView.Syncjobs.Add(mjr);
                listBoxJobs.ScrollIntoView(mjr);

            }
          
            MainWindow.mainView.IsDirty = true;
        }
        private void RightClickPasteCmdCanExecuteMixJob(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is available only after something has been copied.
            e.CanExecute = copiedMixJob != null;
        }

        /// <summary>
        /// Despite its name, this is the CanExecute handler for the Ctrl+V paste command.
        /// </summary>
        private void CtrlVClickPasteCmdExecutedMixJob(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = copiedMixJob != null;
        }

        private void CtrlVPasteCmdExecutedMixJob(object sender, ExecutedRoutedEventArgs e)
        {
            this.RightClickPasteCmdExecutedMixJob(sender, e);
        }
        #endregion
        /// <summary>
        /// F12 hands the configuration to the view model's `EditInExcel`.
        /// </summary>
        private void WindowKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            
            if (e.Key == System.Windows.Input.Key.F12){

                MainWindow.mainView.EditInExcel();
                
            }
        }

        private void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Opens a fixed web address in the default browser; failures are ignored.
                Process.Start("https://www.alnelor.net");
            }
            catch (Exception) { 
            
            }
            
           
        }
        private void buttonSchnelleinstieg_Click(object sender, RoutedEventArgs e)
        {
            try { 
            
            
                // The menu item's Tag holds the address or file to open.
                string url = ((MenuItem)sender).Tag.ToString();
                Process.Start(url);
            }
            catch (Exception) { 
            }
        }
         


    }
}
