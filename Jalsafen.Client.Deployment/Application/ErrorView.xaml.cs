/*
 * Shows an error screen inside the installer shell and reports how it was dismissed to a thread
 * waiting on a ManualResetEvent. The constructor stores the messages, hooks the shell's Closed
 * event, swaps this view into the shell and binds the view to itself, and for silent installs it
 * starts a five-second auto-close timer. The OK button, the timer and the shell closing each set
 * the modal result and then signal the event. The details button opens the log file in Notepad.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : ModalView, INotifyPropertyChanged
    {
        private string _errorMessage;
        private string _description;
        private string _linkUrl;
        private string _linkUrlMessage;
        private string _logFileLocation;

        Shell _parentForm = null;

        public ErrorView(Shell parentForm, string errorTitle, string errorMessage, string description, string logFileLocation, string linkUrl, string linkUrlMessage, ManualResetEvent modalEvent, bool silentInstall)
        {
            _errorMessage = errorMessage;
            _description = description;
            _logFileLocation = logFileLocation;
            _linkUrl = linkUrl;
            _linkUrlMessage = linkUrlMessage;
            // Ok is the default result until one of the close paths sets it again.
            _modalResult = UserInterfaceModalResult.Ok;
            _modalEvent = modalEvent;

            _parentForm = parentForm;
            // Closing the shell by any route but Close lands in ParentForm_Closed, which sets the
            // event so the waiting installer is never left blocked.
            _parentForm.Closed += ParentForm_Closed;

            // Load the UI configuration for the login screen.
            UIConfiguration = LoginUIConfigurationManager.Instance.LoginConfiguration;

            // InitializeComponent must run first, because InitializeContent reads btnDetails,
            // which the XAML load creates.
            InitializeComponent();
            InitializeContent();

            parentForm.SwitchUserInterfacePiece(this);
            parentForm.Title = errorTitle;
            parentForm.WindowTitle = errorTitle;
            parentForm.ResizeMode = ResizeMode.NoResize;
            // Binding to itself lets the XAML bind directly to ErrorText, Description, the
            // visibility properties and UIConfiguration.
            this.DataContext = this;

            if (silentInstall)
            {
                // In silent mode the view closes itself with Ok after five seconds, so no user
                // input is needed.
                StartCloseTimer(5);
            }
        }

        /// <summary>
        /// Reached when the shell closes while still hooked, which reports Cancel, wakes the waiter
        /// and disables the view.
        /// </summary>
        private void ParentForm_Closed(object sender, EventArgs e)
        {
            _modalResult = UserInterfaceModalResult.Cancel;
            _modalEvent.Set();
            this.IsEnabled = false;
        }

        private void InitializeContent()
        {
            ErrorText = _errorMessage;
            Description = _description;

            // Only null disables the button. An empty string leaves it enabled, while
            // DetailBtnVisibility collapses it for both null and empty.
            if (_logFileLocation == null)
            {
                this.btnDetails.IsEnabled = false;
            }
        }

        public string ErrorText
        {
            get { return _errorMessage; }
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                }
                // PropertyChanged is raised on every set, even when the value is unchanged.
                OnPropertyChanged("ErrorText");
            }
        }

        public string Description
        {
            get { return _description; }
            set
            {
                if (_description != value)
                {
                    _description = value;
                }
                OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Computed from Description on each read: a null or empty description collapses its area.
        /// </summary>
        public Visibility DescriptionVisibility
        {
            get
            {
                if (!string.IsNullOrEmpty(Description))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility DetailBtnVisibility
        {
            get
            {
                // A location of "" or null gives Collapsed; any other string gives Visible.
                if (!string.IsNullOrEmpty(_logFileLocation))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        private LoginUIConfiguration m_loginUIConfig = null;
        
        /// <summary>
        /// This object contains elements like image locations and colors.
        /// </summary>
        public LoginUIConfiguration UIConfiguration
        {
            get { return m_loginUIConfig; }
            set
            {
                // Unlike ErrorText, this property notifies only when the reference actually
                // changes.
                if (m_loginUIConfig != value)
                {
                    m_loginUIConfig = value;
                    OnPropertyChanged("UIConfiguration");
                }
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Close()
        {
            // The result is set before the event is signalled, so the woken thread reads Ok.
            _modalResult = UserInterfaceModalResult.Ok;
            _modalEvent.Set();
            this.IsEnabled = false;
            // Unhooked first, so closing the shell here does not turn the Ok result into Cancel.
            _parentForm.Closed -= ParentForm_Closed;
            _parentForm.Close();
        }

        private void btnDetails_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The log path is passed to Notepad as its argument; only a Win32Exception from
                // the launch is swallowed.
                Process.Start("notepad.exe", _logFileLocation);
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Do not show any failure messages.
            }
        }

        private void StartCloseTimer(double time)
        {
            // A DispatcherTimer ticks on the UI thread, so TimerTick can call Close and touch the
            // shell directly.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(time);
            timer.Tick += TimerTick;
            timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Stopping the timer and unhooking the handler makes it fire exactly once.
            DispatcherTimer dispatchTimer = (DispatcherTimer)sender;
            dispatchTimer.Stop();
            dispatchTimer.Tick -= TimerTick;

            Close();
        }

        #region PropertyChanged

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
