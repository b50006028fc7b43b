/*
 * Builds an error window in code with a single button that closes it.
 */
using System.Windows;
using System.Windows.Controls;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Shows an error text the user can select and copy
    /// </summary>
    public class ErrorMessage : Window
    {
        public ErrorMessage(string message)
        {
            Title = "ExMixedFolders";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            // A read-only, borderless text box instead of a label, so the text wraps yet can be
            // selected and copied.
            panel.Children.Add(new TextBox { Text = message, IsReadOnly = true, TextWrapping = TextWrapping.Wrap, BorderThickness = new Thickness(0) });
            // Default and cancel together make both Enter and Escape close the window.
            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true, IsCancel = true };
            ok.Click += (s, e) => Close();
            panel.Children.Add(ok);
            Content = panel;
        }
    }
}
