using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using Xunit;

namespace ExMixedFolders.Tests
{
    // J1: 001 through its own Main against the AD stand-in (stubs/ActiveDirectory/start.sh: group Sales with
    // alice@ and bob@example.com, Carol without mail and a nested group). Runs with MONO_IOMAP=all.
    public class BuildTasksByAdGroupMembersTests
    {
        const string Tenant = "Tests001";
        static readonly string Domain = "localhost:" + (Environment.GetEnvironmentVariable("AD_STANDIN_PORT") ?? "3890");
        static readonly string Data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ExMixedFolders", Tenant);

        /// <summary>
        /// Captures what Main prints. Console.Out is restored in finally even when Main throws,
        /// which reaches here wrapped in TargetInvocationException.
        /// </summary>
        static string Run(params string[] args)
        {
            var output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                // Main is static and not public, so it is found by reflection on the assembly
                // loaded by name.
                Assembly.Load("BuildTasksByAdGroupMembers").GetType("BuildTasksByAdGroupMembers.Program")
                    .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { args });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void WritesMemberTemplatesDeletesNonMemberJobsAndRestartsTheService()
        {
            string dir = Path.Combine(Path.GetTempPath(), "ExMixedFolders.Tests001");
            if (Directory.Exists(Data)) Directory.Delete(Data, true);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(Data, "Sales-alice@example.com.job.settings.conf"), "alice's job");
            File.WriteAllText(Path.Combine(Data, "Sales-dave@example.com.job.settings.conf"), "dave's job");
            File.WriteAllText(Path.Combine(dir, "template"), "<Mail>%USERMAIL%</Mail>");
            // the tenant's service "runs": its lock file names a live process; started again, it is 004's exe
            Environment.SetEnvironmentVariable("EXMIXEDFOLDERS_LOCK_DIR", dir);
            Environment.SetEnvironmentVariable("EXMIXEDFOLDERS_SERVICE_EXE", ServiceMaintenanceTests.ServiceExe);
            // The sleep process plays the running service. WaitForExit(5000) below checks that
            // Main stopped it.
            Process service = Process.Start("sleep", "60");
            File.WriteAllText(Path.Combine(dir, Tenant + ".lock"), service.Id.ToString());

            DateTime started = DateTime.Now;
            string output = Run(Tenant, Domain, "Sales", Path.Combine(dir, "template"));

            // Only bob gets a template: alice already has a job, dave is no member and Carol has
            // no mail.
            Assert.Equal(new[] { Path.Combine(Data, "Sales-bob@example.com.job.settings.tpl") }, Directory.GetFiles(Data, "*.tpl"));
            Assert.Equal("<Mail>bob@example.com</Mail>", File.ReadAllText(Path.Combine(Data, "Sales-bob@example.com.job.settings.tpl")));
            Assert.Equal("alice's job", File.ReadAllText(Path.Combine(Data, "Sales-alice@example.com.job.settings.conf")));
            // dave is not in Sales, so his job is deleted.
            Assert.False(File.Exists(Path.Combine(Data, "Sales-dave@example.com.job.settings.conf")));
            Assert.True(service.WaitForExit(5000));
            Assert.Contains("Service " + Tenant + " wird gestartet", output);
            Assert.NotNull(ServiceMaintenanceTests.HostRefusal(started));
            Assert.Equal(ServiceControllerStatus.Stopped, ServiceMaintenanceTests.StatusAfterStart("BuildTasksByAdGroupMembers", Tenant));
        }

        [Fact]
        public void WrongArgumentCountPrintsUsageAndMissingTemplateIsReported()
        {
            // Three arguments instead of four print the usage.
            Assert.StartsWith("args: tenant domain group template", Run(Tenant, Domain, "Sales"));
            Assert.Contains("/nonexistent/template doesn't exist", Run(Tenant, Domain, "Sales", "/nonexistent/template"));

            // a group the directory doesn't know is reported, and its jobs are kept
            string template = Path.GetTempFileName();
            Directory.CreateDirectory(Data);
            File.WriteAllText(Path.Combine(Data, "Nobody-erin@example.com.job.settings.conf"), "erin's job");
            Assert.Contains("Group Nobody not found", Run(Tenant, Domain, "Nobody", template));
            Assert.True(File.Exists(Path.Combine(Data, "Nobody-erin@example.com.job.settings.conf")));
            File.Delete(template);
        }
    }
}
