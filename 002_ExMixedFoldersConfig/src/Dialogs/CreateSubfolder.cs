/*
 * Builds a window in code that asks for a subfolder name and an editable folder class. Only the OK
 * button fills FolderName and FolderType. A window closed any other way leaves both null, which
 * the caller can read as cancelled.
 */
using System.Windows;
using System.Windows.Controls;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Asks for the name and the type of a new subfolder; an empty type keeps the parent's folder class
    /// </summary>
    public class CreateSubfolder : Window
    {
        /// <summary>
        /// Stays null unless OK was clicked; then holds the trimmed text, which may be empty.
        /// </summary>
        public string FolderName { get; private set; }
        public string FolderType { get; private set; }

        public CreateSubfolder(string folderclass)
        {
            Title = Properties.Resources.txt_addSubfolder;
            Width = 320;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            TextBox name = new TextBox();
            // Editable, so any class can be typed; it starts with the parent's class, or empty
            // when that is null.
            ComboBox type = new ComboBox { IsEditable = true, ItemsSource = new[] { "", "IPF.Note", "IPF.Appointment", "IPF.Contact", "IPF.Task" }, Text = folderclass ?? "" };
            StackPanel panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(new TextBlock { Text = Properties.Resources.txt_Foldername });
            panel.Children.Add(name);
            panel.Children.Add(new TextBlock { Text = Properties.Resources.txt_Foldertype, Margin = new Thickness(0, 4, 0, 0) });
            panel.Children.Add(type);
            Button ok = new Button { Content = "OK", Width = 80, Margin = new Thickness(0, 8, 0, 0), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            ok.Click += (s, e) => { FolderName = name.Text.Trim(); FolderType = type.Text.Trim(); Close(); };
            panel.Children.Add(ok);
            Content = panel;
            // Focus goes to the name box once the window is loaded, so typing starts there.
            Loaded += (s, e) => name.Focus();
        }
    }
}
