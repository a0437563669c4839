/*
 * Shows a message panel inside the Shell host window and hands the user's choice back to a caller
 * waiting on a ManualResetEvent. The constructor places the panel in the host, relabels the two
 * buttons and picks an icon to match the requested MessageBoxButtons, then binds the view to
 * itself. Each way out stores a result in the inherited _modalResult, disables the panel, detaches
 * from the host's Closed event and then sets the event. Those ways out are a button click, the
 * host window closing, or the silent-install timer. The caller should read the result only after
 * the event is signaled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Forms;

using drawing = System.Drawing;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using Common = Jalsafen.Client.Deployment.Application;

namespace Jalsafen.Client.Deployment.Application
{
    public partial class MsgView : ModalView, System.ComponentModel.INotifyPropertyChanged
    {
        #region Members

        private string _message;
        /// <summary>
        /// Host window the panel is shown in; its Closed handler is removed on every exit so a
        /// later close cannot signal the event a second time.
        /// </summary>
        private Shell _parentForm;
        private LoginUIConfiguration m_loginUIConfig;
        private MessageBoxButtons _buttons;
        /// <summary>
        /// Assigned only for silent installs and null otherwise, which is why the click handlers
        /// check it before stopping it.
        /// </summary>
        private DispatcherTimer _closeTimer;

        #endregion Members

        #region Methods

        public MsgView(Shell parentForm, string title, string message, MessageBoxButtons buttons, System.Threading.ManualResetEvent modalEvent, bool silentInstall)
        {
            _message = message;
            // Default result, overwritten by whichever exit path runs first.
            _modalResult = UserInterfaceModalResult.Ok;
            _modalEvent = modalEvent;

            _parentForm = parentForm;
            // Closing the host ends the prompt as Cancel through Close, so the waiting caller is
            // not left blocked.
            _parentForm.Closed += new System.EventHandler(ParentForm_Closed);

            _buttons = buttons;

            UIConfiguration = LoginUIConfigurationManager.Instance.LoginConfiguration;

            InitializeComponent();
            // Must follow InitializeComponent because it writes to pictureIcon, which exists only
            // after the markup is loaded.
            InitializeContent();

            parentForm.SwitchUserInterfacePiece(this);
            parentForm.Title = title;
            parentForm.WindowTitle = title;
            parentForm.ResizeMode = ResizeMode.NoResize;
            
            // Only YesNo, RetryCancel and OK are handled; any other value leaves the button labels
            // unchanged and the icon unset.
            if (buttons == MessageBoxButtons.YesNo)
            {
                btnOK.Content = "Yes";
                btnCancel.Content = "No";
            }
            else if (buttons == MessageBoxButtons.RetryCancel)
            {
                btnOK.Content = "Retry";
                btnCancel.Content = "Cancel";
            }
            else if (buttons == MessageBoxButtons.OK)
            {
                btnOK.Content = "OK";
                btnCancel.Visibility = Visibility.Collapsed;
            }

            // Makes the Message and UIConfiguration bindings resolve against this panel.
            this.DataContext = this;
            
            if (silentInstall)
            {
               // With no user present, the prompt closes itself as Cancel after 5 seconds.
               StartCloseTimer(5);
            }
        }

        private void InitializeContent()
        {
            if (_buttons == MessageBoxButtons.YesNo)
            {
                pictureIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Jalsafen.Client.Deployment;component/Resources/ask.png"));
            }
            else if (_buttons == MessageBoxButtons.RetryCancel)
            {
                pictureIcon.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Jalsafen.Client.Deployment;component/Resources/warning.png"));
            }
            else if (_buttons == MessageBoxButtons.OK)
            {
                pictureIcon.Source = Common.Utilities.Bitmap2BitmapImage(Jalsafen.Client.Deployment.Application.Resources.GetImage("information.bmp") as drawing.Bitmap);

                drawing.Bitmap imageBitmap = (drawing.Bitmap)Jalsafen.Client.Deployment.Application.Resources.GetImage("information.bmp");
                // Turns the bitmap's default transparent color transparent before the bitmap is
                // converted for WPF.
                imageBitmap.MakeTransparent();

                pictureIcon.Source = Common.Utilities.Bitmap2BitmapImage(imageBitmap);
            }

            // Message already holds _message, but the setter notifies even when the value is
            // equal, so this refreshes the binding.
            Message = _message;
        }

        #endregion

        #region Properties

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;                    
                }

                // Raised on every assignment, unlike UIConfiguration, which notifies only on a
                // real change.
                OnPropertyChanged("Message");
            }
        }

        public LoginUIConfiguration UIConfiguration
        {
            get
            { return m_loginUIConfig; }

            set
            {
                if (m_loginUIConfig != value)
                {
                    m_loginUIConfig = value;

                    OnPropertyChanged("UIConfiguration");
                }
            }
        }
        #endregion Properties

        #region EventHandlers

        /// <summary>
        /// The time is in seconds; the timer is kept so a button click can stop it before it fires.
        /// </summary>
        private void StartCloseTimer(double time)
        {
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(time);
            timer.Tick += new System.EventHandler(this.TimerTick);
            timer.Start();
            _closeTimer = timer;
        }

        private void TimerTick(object sender, System.EventArgs e)
        {
            // Stopping and unhooking the timer makes the tick fire once, so Close runs only one
            // time from this timer.
            DispatcherTimer timer = ((DispatcherTimer)sender);
            timer.Stop();
            timer.Tick -= new System.EventHandler(this.TimerTick);
            Close();
        }

        /// <summary>
        /// Shared exit for the timer and the host closing, and both count as Cancel; it leaves the
        /// timer to TimerTick, which has already stopped it.
        /// </summary>
        private void Close()
        {
            _modalResult = UserInterfaceModalResult.Cancel;
            this.IsEnabled = false;
            _parentForm.Closed -= new System.EventHandler(ParentForm_Closed);
            _modalEvent.Set();
        }


        void ParentForm_Closed(object sender, System.EventArgs e)
        {
            Close();
        }

        void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The result is stored before the event is set, and the panel is disabled so a second
            // click cannot overwrite it after the caller resumes; neither can the silent-install
            // timer nor the host window closing, as both are released here.
            _modalResult = UserInterfaceModalResult.Ok;
            this.IsEnabled = false;
            if (_closeTimer != null) _closeTimer.Stop();
            _parentForm.Closed -= new System.EventHandler(ParentForm_Closed);
            _modalEvent.Set();
        }

        /// <summary>
        /// Serves the "No" and "Cancel" labels alike, so both report Cancel.
        /// </summary>
        void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            _modalResult = UserInterfaceModalResult.Cancel;
            this.IsEnabled = false;
            if (_closeTimer != null) _closeTimer.Stop();
            _parentForm.Closed -= new System.EventHandler(ParentForm_Closed);
            _modalEvent.Set();
        }

        #endregion EventHandlers

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged Members
    }
}
