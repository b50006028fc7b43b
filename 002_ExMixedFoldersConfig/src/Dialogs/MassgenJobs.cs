/*
 * Takes a list of mail addresses split on line breaks, semicolons and commas. On OK each address
 * becomes a clone of the given job, with that address as the impersonation user of the chosen
 * side. When that side's service exists, each address is first resolved against it; unresolved or
 * failing addresses are logged and skipped. The results go to Generatedjobs and a report per
 * address to Debuglog. The caller reads both after the window closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ExMixedFolders;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Generates copies of a job, one for each mail address the user lists, with the address as the impersonated
    /// user of side 1 or 2 (the tag of the menu item that opened the dialog)
    /// </summary>
    public class MassgenJobs : Window
    {
        /// <summary>
        /// Empty unless OK was clicked; holds one job per accepted address, in list order.
        /// </summary>
        public List<MixJob> Generatedjobs = new List<MixJob>();
        /// <summary>
        /// One line per address: "not found", the exception message, or the new job id. Null if OK
        /// was never clicked.
        /// </summary>
        public string Debuglog;
        private readonly MixJob _job;
        private readonly string _side;
        private readonly ExchangeServiceAcc _source;
        private readonly ExchangeServiceAcc _target;
        private readonly TextBox addresses = new TextBox { AcceptsReturn = true, Height = 200, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public MassgenJobs(MixJob job, string side, ExchangeServiceAcc source, ExchangeServiceAcc target)
        {
            _job = job;
            // Any value other than "2", including null, counts as side 1.
            _side = side == "2" ? "2" : "1";
            _source = source;
            _target = target;
            Title = Properties.Resources.txt_MassGenCaption + " (" + _side + ")";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = Properties.Resources.txt_HowToGenJobsInfo, TextWrapping = TextWrapping.Wrap });
            panel.Children.Add(addresses);
            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            // Example: "a; b,\r\nc" splits into "a", " b" and "c"; Generate trims the leading
            // space.
            ok.Click += (s, e) => { Generate(addresses.Text.Split(new[] { '\r', '\n', ';', ',' }, StringSplitOptions.RemoveEmptyEntries)); Close(); };
            panel.Children.Add(ok);
            Content = panel;
        }

        private void Generate(IEnumerable<string> mails)
        {
            StringBuilder log = new StringBuilder();
            // Each address is checked on the service of the side it will be impersonated on.
            ExchangeService service = _side == "2" ? _target.Service : _source.Service;
            foreach (string entry in mails)
            {
                string mail = entry.Trim();
                if (mail.Length == 0)
                    continue;
                // Without a service the address is taken unchecked.
                if (service != null)
                {
                    try
                    {
                        // Asks the server to resolve the name; zero matches skips the address. An
                        // exception also skips it and goes into the log.
                        if (service.ResolveName(mail).Count == 0)
                        {
                            log.AppendLine(mail + ": not found");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.AppendLine(mail + ": " + ex.Message);
                        continue;
                    }
                }
                // The new id is the old id, "-", then the address; e.g. job "j1" and address "a"
                // give "j1-a".
                MixJob generated = _job.cloneAsNewJob(_job.SMixJobID + "-" + mail);
                if (_side == "2")
                    generated.ImpersonationUser2 = mail;
                else
                    generated.ImpersonationUser1 = mail;
                Generatedjobs.Add(generated);
                log.AppendLine(mail + ": " + generated.SMixJobID);
            }
            Debuglog = log.ToString();
        }
    }
}
