/*
 * Shows the current keys read-only and takes new keys, one per line. On the button, the non-empty
 * lines are trimmed and appended to lic.txt in the ExMixedFolders directory under common
 * application data. It then sets restart, so the caller knows keys were added. With no new lines
 * the window only closes and restart stays false.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Shows the licence keys in lic.txt and adds new ones; the licence connector activates them afterwards
    /// </summary>
    public class LicenseInput : Window
    {
        /// <summary>
        /// True when keys were added: the caller starts the activation and closes the configuration
        /// </summary>
        public bool restart;
        /// <summary>
        /// Multi-line input with its own scroll bar; it is read only when the button is clicked.
        /// </summary>
        private readonly TextBox newKeys = new TextBox { AcceptsReturn = true, Height = 80, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

        public LicenseInput(string keys, int mailboxes)
        {
            Title = Properties.Resources.txt_EnterLic;
            Width = 460;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            // The first placeholder of the resource text gets "-", the second the mailbox count.
            panel.Children.Add(new TextBlock { Text = String.Format(Properties.Resources.txt_licInfo, "-", mailboxes) });
            panel.Children.Add(new TextBox { Text = keys, IsReadOnly = true, Height = 80, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new Thickness(0, 4, 0, 4) });
            panel.Children.Add(new TextBlock { Text = Properties.Resources.txt_EnterLic });
            panel.Children.Add(newKeys);
            Button activate = new Button { Content = Properties.Resources.txt_LicEnter, Width = 100, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            activate.Click += Activate_Click;
            panel.Children.Add(activate);
            Content = panel;
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            // CR and LF both split, and empty entries are dropped, so "A\r\n\r\nB" gives two keys.
            string[] lines = newKeys.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines.Length > 0)
            {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\ExMixedFolders\\lic.txt";
                // Append mode keeps the keys already in the file and creates the file if it is
                // missing. The ExMixedFolders directory must already exist.
                using (TextWriter writer = new StreamWriter(path, true, Encoding.Default))
                {
                    foreach (string line in lines)
                        writer.WriteLine(line.Trim());
                }
                // Set only after the writer is closed; if writing throws, the handler exits before
                // this line and the window stays open.
                restart = true;
            }
            Close();
        }
    }
}
