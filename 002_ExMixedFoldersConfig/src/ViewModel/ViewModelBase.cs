using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace ExMixedFoldersConfig.ViewModel
{
    /// <summary>
    /// Base of the view models: change notification and the dispatcher of the window's thread
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected ViewModelBase()
        {
            DispatcherObject = Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher;
        }

        /// <summary>
        /// Name of the view model
        /// </summary>
        public virtual string DisplayName { get; protected set; }

        /// <summary>
        /// Dispatcher of the UI thread, for work started from background threads
        /// </summary>
        protected Dispatcher DispatcherObject { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
