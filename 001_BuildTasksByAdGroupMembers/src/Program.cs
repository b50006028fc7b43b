/*
 * Synchronises per-user job files for one tenant with the users returned by an AD group query.
 * Main writes a template file for each returned user who has no .job.settings.conf yet, filling
 * %USERMAIL% from the template text. It then deletes every .conf file with the same prefix whose
 * name matches no returned user. Both kinds of file live in the tenant folder from GetDataPath.
 * The Windows service named by the tenant argument is stopped before the first write or delete and
 * started at the end whenever it reports Stopped.
 */
using ExMixedFolders.AD;
using System;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace BuildTasksByAdGroupMembers
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            //args: Mandant, Domain, Group, templatefile
            if (args.Length == 4)
            {
                try
                {
                    //Prepare and get simple Variables
                    string MASTER = "ExMixedFolders";

                    if (args[0] != MASTER)
                        MASTER = "ExMixedFolders" + "_" + args[0];

                    // The third argument is both the file-name prefix held in domain and the group
                    // name printed below; the AD query receives the second argument together with
                    // it.
                    string domain = args[2];
                    var sc = new ServiceController(args[0]);
                    var AdUsers = AdQueries.GetAllUsersFromGroup(args[1], domain);
                    Console.WriteLine("Group {0} contains {1} users", args[2], AdUsers.Count());
                    // GetDataPath also creates the tenant folder if missing, so the later
                    // Directory.GetFiles call does not fail on a fresh tenant.
                    string Path = GetDataPath(args[0]);
                    string TemplateFile = args[3];

                    //create new job for the new users, if not exists
                    if (System.IO.File.Exists(TemplateFile))
                    {
                        Console.WriteLine("TPL: " + TemplateFile);
                        string TemplateFileContent = System.IO.File.ReadAllText(TemplateFile);
                        Console.WriteLine("Create template for groupmembers");
                        foreach (string user in AdUsers)
                        {
                            // This checks for the .conf file, while the write below produces a
                            // .tpl file, so a user's template is rewritten on every run until a
                            // .conf for that user exists.
                            if (String.IsNullOrEmpty(GetMixJob(user, args[2], args[0])))
                            {
                                // For example, a template line "mail=%USERMAIL%" and user u1 give
                                // "mail=u1"; every occurrence is replaced.
                                string DBSetting = TemplateFileContent.Replace("%USERMAIL%", user);
                                string JobName = GetMixJobTemplateName(user, domain, args[0]);
                                // The service is stopped only while Running, and WaitForStatus
                                // blocks until it is Stopped, so later users in the loop skip the
                                // stop.
                                if (sc.Status == ServiceControllerStatus.Running)
                                {
                                    sc.Stop();
                                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                                }
                                System.IO.File.WriteAllText(JobName, DBSetting);
                                Console.WriteLine(String.Format("Tasktemplate {0} was created and can be loaded from ExMixedFolders.", JobName));
                            }
                            else
                            {
                                Console.WriteLine(String.Format("Task {0} already exists", user));
                            }
                        }

                        Console.WriteLine("Deleteing exisiting tasks, which users are not in the group.");
                        //remove old jobs - if user is removed from the group
                        foreach (string s in Directory.GetFiles(Path, domain + "-*.job.settings.conf"))
                        {
                            bool exists = false;
                            foreach (string u in AdUsers)
                            {
                                // Bare file names are compared with ordinal, case-sensitive ==, so
                                // a file whose name differs from a user's only by letter case
                                // counts as unmatched and is deleted.
                                if (System.IO.Path.GetFileName(GetMixJobName(u, domain, args[0])) == System.IO.Path.GetFileName(s))
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            if (!exists)
                            {
                                Console.WriteLine(String.Format("Task {0} will be deleted!", System.IO.Path.GetFileNameWithoutExtension(s)));
                                if (sc.Status == ServiceControllerStatus.Running)
                                {
                                    sc.Stop();
                                    sc.WaitForStatus(ServiceControllerStatus.Stopped);
                                }
                                System.IO.File.Delete(s);
                            }
                        }

                        // The service is started whenever it reports Stopped, even if it was
                        // already stopped before this run and no file changed; a failed start is
                        // only printed.
                        if (sc.Status == ServiceControllerStatus.Stopped)
                        {
                            Console.WriteLine("Service {0} wird gestartet", args[0]);
                            try
                            {
                                sc.Start();
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message);
                            }
                        }
                    }
                    else
                        Console.WriteLine(String.Format("{0} doesn't exist", TemplateFile));
                }
                catch (Exception exc)
                {
                    // Any exception from the AD query, service control or file I/O ends the run
                    // here; files written or deleted before it stay as they are.
                    Console.WriteLine(exc);
                }
            }
            else
            {
                Console.WriteLine("args: tenant domain group template");
                Console.WriteLine("");
                Console.WriteLine("In the templates %USERMAIL% will be replaced by the mail from the group.");
                return;
            }
        }

        private static string GetMixJobTemplateName(string user, string group, string mandant)
        {
            string Path = GetDataPath(mandant);
            // For example, user u1 with prefix corp and tenant A gives
            // "<CommonApplicationData>\ExMixedFolders\A\corp-u1.job.settings.tpl".
            return Path + group + "-" + user + ".job.settings.tpl";
        }

        private static string GetMixJobName(string user, string group, string mandant)
        {
            string Path = GetDataPath(mandant);
            return Path + group + "-" + user + ".job.settings.conf";
        }

        /// <summary>
        /// Returns the full .conf path when that file exists, otherwise prints a notice and returns
        /// null; Main only tests the result for null or empty.
        /// </summary>
        private static string GetMixJob(string user, string group, string mandant)
        {
            string Path = GetDataPath(mandant);
            string MixJobName = Path + group + "-" + user + ".job.settings.conf";
            if (!File.Exists(MixJobName))
            {
                Console.WriteLine(String.Format("{0} doesn't exist",MixJobName));
                return null;
            }
            return MixJobName;
        }

        public static string GetDataPath(string mandant)
        {
            string Path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ExMixedFolders\\";
            // A null or empty tenant, or the literal "ExMixedFolders", uses the shared root
            // folder; any other tenant gets its own subfolder.
            if (!String.IsNullOrEmpty(mandant) && mandant != "ExMixedFolders")
                Path = Path + mandant + "\\";
            if (!Directory.Exists(Path))
                Directory.CreateDirectory(Path);
            return Path;
        }
    }
}
