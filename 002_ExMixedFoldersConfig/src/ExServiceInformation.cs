/*
 * Implements the callback contract the service calls. With a new instance per call and concurrent
 * calls allowed, calls may come in on worker threads and in parallel. Each method therefore only
 * queues the update onto the UI dispatcher and forwards it to the main window there. If the main
 * window is not a MainWindow when the queued action runs, the update is dropped.
 */
using System;
using System.ServiceModel;
using System.Windows;

namespace ExMixedFoldersConfig
{
    /// <summary>
    /// Receives the status and progress the service sends over the named pipe and hands them to the main window
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ExServiceInformation : IExServiceInformation
    {
        public void serviceStatusInformation(string id, string logtext, bool isError)
        {
            // BeginInvoke does not wait, so the service's call returns before the UI handles it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow window = Application.Current.MainWindow as MainWindow;
                if (window != null)
                    window.servicehost_StatusChanged(id, logtext, isError);
            }));
        }

        public void jobProgress(string mixid, int progress)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                MainWindow window = Application.Current.MainWindow as MainWindow;
                if (window != null)
                    window.servicehost_ProgressChanged(mixid, progress);
            }));
        }
    }
}
