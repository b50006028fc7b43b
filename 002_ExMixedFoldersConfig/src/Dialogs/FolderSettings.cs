/*
 * Reads the folder's conflict-resolution property when the window is built and offers it as one of
 * three choices. The index of the chosen entry is the value written back. OK writes and updates
 * the folder only if the choice changed. A service error is shown and keeps the window open.
 */
using System.Windows;
using System.Windows.Controls;
using ExMixedFolders.PropertyInformation;
using Microsoft.Exchange.WebServices.Data;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Shows and changes how Exchange resolves conflicts in a folder (PidTagResolveMethod)
    /// </summary>
    public class FolderSettings : Window
    {
        /// <summary>
        /// The position of each entry is the stored property value, so the order must not change.
        /// </summary>
        private static readonly string[] methods = { "Default", "Last writer wins", "No conflict notification" };

        public FolderSettings(ExchangeService service, Folder folder, string title)
        {
            Title = title;
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ExtendedPropertyDefinition resolveMethod = KnownExtendedProperties.Instance.PidTagResolveMethod;
            int current;
            // If the property is not present on the loaded folder, it is treated as 0.
            if (!folder.TryGetProperty(resolveMethod, out current))
                current = 0;
            // Values outside 0..2 show the first entry while current keeps the real value; e.g. a
            // stored 5 shows "Default", and OK then writes 0 because 0 differs from 5.
            ComboBox method = new ComboBox { ItemsSource = methods, SelectedIndex = current >= 0 && current < methods.Length ? current : 0 };
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = "Conflict resolution" });
            panel.Children.Add(method);
            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            ok.Click += (s, e) =>
            {
                if (method.SelectedIndex != current)
                {
                    try
                    {
                        // Setting the property only changes the local object; Update sends it to
                        // the server.
                        folder.SetExtendedProperty(resolveMethod, method.SelectedIndex);
                        folder.Update();
                    }
                    catch (ServiceResponseException ex)
                    {
                        // Returns without Close, so the user can try again or choose another
                        // value.
                        MessageBox.Show(ex.Message, title);
                        return;
                    }
                }
                Close();
            };
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
