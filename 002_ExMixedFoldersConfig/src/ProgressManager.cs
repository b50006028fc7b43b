using System.Runtime.CompilerServices;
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
        // held as object and touched only in the NoInlining methods below, so that the class loads where WPF is
        // missing (the Excel import code, which takes a ProgressManager, is run under Mono by the tests)
        private object window;
        private string title = "";
        private int max = 1, value;
        private bool intermediate;

        public void BeginWaiting()
        {
            if (window == null)
                window = ShowWindow();
            Update();
        }

        public void EndWaiting()
        {
            if (window != null)
                CloseWindow(window);
            window = null;
        }

        public void SetTitle(string text)
        {
            title = text;
            Update();
        }

        public void SetProgressMaxValue(int maxvalue)
        {
            max = maxvalue > 0 ? maxvalue : 1;
            value = 0;
            Update();
        }

        public void ChangeProgress(int progress)
        {
            value = progress;
            Update();
        }

        public void SetIntermediateMode(bool isIntermediate)
        {
            intermediate = isIntermediate;
            Update();
        }

        private void Update()
        {
            if (window != null)
                UpdateWindow(window, title, max, value, intermediate);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object ShowWindow()
        {
            Mouse.OverrideCursor = Cursors.Wait;
            StackPanel panel = new StackPanel();
            panel.Children.Add(new TextBlock { Margin = new Thickness(8) });
            panel.Children.Add(new ProgressBar { Height = 16, Margin = new Thickness(8) });
            Window progresswindow = new Window
            {
                Title = "ExMixedFolders",
                Width = 360,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                ResizeMode = ResizeMode.NoResize,
                Content = panel
            };
            progresswindow.Show();
            return progresswindow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UpdateWindow(object progresswindow, string title, int max, int value, bool intermediate)
        {
            StackPanel panel = (StackPanel)((Window)progresswindow).Content;
            ((TextBlock)panel.Children[0]).Text = title;
            ProgressBar bar = (ProgressBar)panel.Children[1];
            bar.Maximum = max;
            bar.Value = value;
            bar.IsIndeterminate = intermediate;
            // let the window paint while the work runs on the UI thread
            ((Window)progresswindow).Dispatcher.Invoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate { return null; }), null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CloseWindow(object progresswindow)
        {
            Mouse.OverrideCursor = null;
            ((Window)progresswindow).Close();
        }
    }
}
