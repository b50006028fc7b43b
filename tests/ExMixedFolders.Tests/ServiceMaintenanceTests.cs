using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using Xunit;

namespace ExMixedFolders.Tests
{
    // J2: 003 through its own Main: the ServiceController stand-in starts mono-service on 004's ExMixedFolders.exe,
    // whose Main refuses for want of a licence; the host ends and the stand-in reports the service stopped.
    public class ServiceMaintenanceTests
    {
        internal static readonly string ServiceExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExMixedFolders.exe");
        static readonly string ErrorLog = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExMixedFolders", "errors.log");

        // the refusal logged since `since` by the service host: its domain is named after the exe's path, which the
        // line carries (Logger's formula); in-process refusals of other tests carry the test domain's name
        internal static string HostRefusal(DateTime since)
        {
            // Every occurrence of the name is removed, in directories as well, and the bracket
            // anchors the tag where the domain name starts: "/opt/app/ExMixedFolders.exe" gives
            // "[/opt/app/".
            string tag = "[" + ServiceExe.Replace("ExMixedFolders", "").Replace(".exe", "");
            // An ordinal comparison of this fixed-width stamp orders like the times themselves, so
            // a line that starts with a stamp at or after `since` compares as 0 or more.
            string from = since.ToString("yyyy-MM-dd HH:mm:ss.fff");
            // Up to 300 passes with 100 ms between them, about 30 s; each pass rereads the whole
            // file, shared so the host can keep writing it.
            for (int i = 0; i < 300; i++, Thread.Sleep(100))
                if (File.Exists(ErrorLog))
                    using (var reader = new StreamReader(new FileStream(ErrorLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                            if (string.CompareOrdinal(line, from) >= 0 && line.Contains(tag) && line.Contains("Licence: Licence refused")) return line;
                    }
            // Null only when no matching line appeared within the 30 s.
            return null;
        }

        /// <summary>
        /// The controller type is taken from the named assembly, so the test sees the controller
        /// that assembly uses rather than the framework's.
        /// </summary>
        internal static ServiceControllerStatus StatusAfterStart(string assembly, string service)
        {
            Type type = Assembly.Load(assembly).GetType("System.ServiceProcess.ServiceController");
            object controller = Activator.CreateInstance(type, service);
            type.GetMethod("WaitForStatus", new[] { typeof(ServiceControllerStatus), typeof(TimeSpan) })
                .Invoke(controller, new object[] { ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30) });
            return (ServiceControllerStatus)type.GetProperty("Status").GetValue(controller);
        }

        [Fact]
        public void RestartStartsTheServiceWhoseMainRefusesWithoutALicence()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ExMixedFolders.Tests003");
            Directory.CreateDirectory(dir);
            // Process-wide, and set before Main runs so that Main can read them.
            Environment.SetEnvironmentVariable("EXMIXEDFOLDERS_LOCK_DIR", dir);
            Environment.SetEnvironmentVariable("EXMIXEDFOLDERS_SERVICE_EXE", ServiceExe);
            // Taken before Main, so a refusal logged during Main compares at or after it.
            DateTime started = DateTime.Now;

            Assembly.Load("ServiceMaintenance").GetType("ServiceMaintenance.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });

            Assert.NotNull(HostRefusal(started));
            Assert.Equal(ServiceControllerStatus.Stopped, StatusAfterStart("ServiceMaintenance", "ExMixedFolders"));
        }
    }
}
