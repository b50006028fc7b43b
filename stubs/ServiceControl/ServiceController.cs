// Stand-in for System.ServiceProcess.ServiceController (System.ServiceProcess.dll) on Linux, where Mono's throws
// NotImplementedException and there is no Windows service manager. It shadows the framework's class (warning CS0436).
// A service runs in Mono's service host:  mono-service -l:<lock folder>/<service name>.lock <service exe> <service name>
// and that host keeps its pid in the lock file while the service runs. Settings (environment variables):
//   EXMIXEDFOLDERS_SERVICE_EXE  the service's exe (default: ExMixedFolders.exe beside the running program)
//   EXMIXEDFOLDERS_LOCK_DIR     the folder of the lock files (default: the temp folder, /tmp/)
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace System.ServiceProcess
{
    public class ServiceController
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; set; }

        public ServiceControllerStatus Status
        {
            get { return ProcessId() > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Start()
        {
            string exe = Environment.GetEnvironmentVariable("EXMIXEDFOLDERS_SERVICE_EXE")
                ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExMixedFolders.exe");
            if (!File.Exists(exe))
                throw new InvalidOperationException(string.Format("Cannot start service {0} on computer '.'.", ServiceName),
                    new FileNotFoundException("The service's exe was not found.", exe));
            Directory.CreateDirectory(Path.GetDirectoryName(LockFile));
            if (ProcessId() == 0)
                File.Delete(LockFile); // left by a host that ended: mono-service starts over no lock file
            var host = new ProcessStartInfo("mono-service", string.Format("-l:{0} {1} {2}", LockFile, exe, ServiceName));
            host.UseShellExecute = false;
            host.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process script = Process.Start(host)) // the mono-service script sends the host to the background
                script.WaitForExit();
        }

        public void Stop()
        {
            int pid = ProcessId();
            if (pid == 0 || kill(pid, 15) != 0)
                throw new InvalidOperationException(string.Format("Cannot stop {0} service on computer '.'.", ServiceName));
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime start = DateTime.UtcNow;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow - start > timeout)
                    throw new System.ServiceProcess.TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        private string LockFile
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("EXMIXEDFOLDERS_LOCK_DIR") ?? Path.GetTempPath(), ServiceName + ".lock"); }
        }

        // The pid in the lock file while that process lives (a process that ended and was not reaped yet, state Z, does not).
        private int ProcessId()
        {
            try
            {
                int pid;
                if (!int.TryParse(File.ReadAllText(LockFile).Trim(), out pid))
                    return 0;
                string stat = File.ReadAllText("/proc/" + pid + "/stat");
                return stat.Substring(stat.LastIndexOf(')') + 1).Trim()[0] != 'Z' ? pid : 0;
            }
            catch (IOException)
            {
                return 0;
            }
        }

        [DllImport("libc", SetLastError = true)]
        private static extern int kill(int pid, int sig);
    }
}
