using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// A small progress window shown while the configuration loads, an Excel table is read or a folder is backed up
    /// </summary>
    public class ProgressManager
    {
        private Window window;
        private readonly TextBlock title = new TextBlock { Margin = new Thickness(8) };
        private readonly ProgressBar bar = new ProgressBar { Height = 16, Margin = new Thickness(8), Maximum = 1 };

        public void BeginWaiting()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            if (window != null)
                return;
            StackPanel panel = new StackPanel();
            panel.Children.Add(title);
            panel.Children.Add(bar);
            window = new Window
            {
                Title = "ExMixedFolders",
                Width = 360,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Content = panel
            };
            window.Show();
            Refresh();
        }

        public void EndWaiting()
        {
            Mouse.OverrideCursor = null;
            if (window != null)
                window.Close();
            window = null;
        }

        public void SetTitle(string text)
        {
            title.Text = text;
            Refresh();
        }

        public void SetProgressMaxValue(int max)
        {
            bar.Maximum = max > 0 ? max : 1;
            bar.Value = 0;
        }

        public void ChangeProgress(int value)
        {
            bar.Value = value;
            Refresh();
        }

        public void SetIntermediateMode(bool intermediate)
        {
            bar.IsIndeterminate = intermediate;
        }

        // let the window paint while the work runs on the UI thread
        private void Refresh()
        {
            if (window != null)
                window.Dispatcher.Invoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate { return null; }), null);
        }
    }
}
