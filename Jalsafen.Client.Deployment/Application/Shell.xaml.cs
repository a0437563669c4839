using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.ComponentModel;
using System.Windows.Controls;
using Jalsafen.Client.Deployment.Client;
using System.Windows.Media.Imaging;
using Jalsafen.Client.Deployment.ServerProxy;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// Interaction logic for Shell.xaml
    /// </summary>
    public partial class Shell : Window, INotifyPropertyChanged
    {
        #region Delegates
        /// <summary>
        /// These signatures match the Construct methods, so those methods can be invoked through a
        /// delegate.
        /// </summary>
        public delegate ErrorView ConstructErrorViewDelegate(string title, string message, string description, string logFileLocation, string linkUrl, string linkUrlMessage, ManualResetEvent modalEvent, bool silentInstall);
        public delegate LoginView ConstructLoginViewDelegate(string title, string userName, string password, ManualResetEvent modalEvent, bool isForProxy, Proxy proxy);
        internal delegate MaintenanceView ConstructMaintenanceViewDelegate(UserInterfaceInfo info, MaintenanceInfo maintenanceInfo, ManualResetEvent modalEvent);
        public delegate MsgView ConstructMsgViewDelegate(string title, string message, MessageBoxButtons buttons, ManualResetEvent modalEvent, bool silentInstall);
        internal delegate ProgressView ConstructProgressViewDelegate(UserInterfaceInfo info);
        internal delegate void ConstructSplashViewDelegate();
        public delegate TypeSelectionView ConstructTypeSelectionViewDelegate(string title, string productName, string displayName, ManualResetEvent modalEvent);
        public delegate void ShowSimpleMessageBoxDelegate(string messsage, string caption);
        #endregion Delegates

        #region Member Variables
        private ManualResetEvent onLoadEvent;
        private SplashInfo splashPieceInfo;
        private string m_WindowTitle;
        private WindowView m_currentView;
        private LoginUIConfiguration m_loginConfig;
        /// <summary>
        /// True while the layout differs from the values captured in the m_initial fields;
        /// ResetShellToInitialView restores those values only while this is set.
        /// </summary>
        private bool m_viewChanged;

        //Below variables store the initial values of Autiomatically dynamically computed 
        //layout properties. If view is changed, below properties are retained and layout properties 
        //are set to fixed height and width of the view has been defined.
        //Below properties are set when a dynamic view is loaded to the shell.
        GridLength m_initialGrdDynamicFirstRowHeight;
        Visibility m_initialImgLogoVisibility;
        Visibility m_initialTxtFooterVisibility;
        SizeToContent m_initialSizeToContent;
        double m_initialHeight;
        double m_initialWidth;

        private string m_whiteLabel;
        #endregion Member Variables

        #region Constructors
        /// <summary>
        ///  Constructor of the Shell.
        /// </summary>
        /// <param name="readyEvent">An event to be signaled when the window is ready for user interaction.</param>
        /// <param name="splashInfo">Contains a bitmap to show in a splash screen while the SplashView is being instantiated.</param>
        internal Shell(ManualResetEvent readyEvent, SplashInfo splashInfo, string whiteLabel)
        {
            onLoadEvent = readyEvent;
            splashPieceInfo = splashInfo;
            m_whiteLabel = whiteLabel;
            InitializeComponent();
            // The white label and splash info must be assigned before this call, because the
            // initial SplashView is built from them.
            InitializeContent();
            // Bindings resolve once the DataContext is set, so the title and the splash view set
            // during InitializeContent appear without a separate change notification.
            this.DataContext = this;
            m_viewChanged = false;
        }
        #endregion Constructors

        #region Event Handlers

        /// <summary>
        ///  Allow window to be moved when the banner is dragged with the Left Button.
        /// </summary>
        private void Shell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove throws unless the left button is down, which is why it is only called
                // after that check.
                this.DragMove();
            }
        }

        /// <summary>
        ///  Shell Keydown event
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes the installer window from any view.
                this.Close();
            }
        }

        /// <summary>
        ///  Close Button Click
        /// </summary>
        void btnCloseWindow_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion Event Handlers

        #region Public Methods
        /// <summary>
        /// This internal method constructs a SplashView instance and passes it to the window, replacing the current user interface piece.
        /// </summary>
        internal void ConstructSplashView()
        {
            // set initial values
            ResetShellToInitialView();
            this.CurrentView = new SplashView(this, splashPieceInfo, m_whiteLabel);
        }

        /// <summary>
        ///  public method to be called by non-UI part of application to construct a ErrorView and pass 
        ///  it to the window, replacing the current user interface piece.
        /// </summary>
        public ErrorView ConstructErrorView(string title, string message, string description, string logFileLocation, string linkUrl, string linkUrlMessage, ManualResetEvent modalEvent, bool silentInstall)
        {
            // set initial values
            if (!m_viewChanged)
            {
                m_initialGrdDynamicFirstRowHeight = grdDynamic.RowDefinitions[0].Height;
                m_initialImgLogoVisibility = imgLogo.Visibility;
                m_initialTxtFooterVisibility = txtFooter.Visibility;
                m_initialSizeToContent = this.SizeToContent;
                m_initialHeight = this.Height;
                m_initialWidth = this.Width;
            }

            // set shell layout properties for Error View
            grdDynamic.RowDefinitions[0].Height = new GridLength(0); // firstRow (set to 0 height)
            imgLogo.Visibility = Visibility.Collapsed;
            txtFooter.Visibility = Visibility.Collapsed;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            if (!string.IsNullOrEmpty(m_whiteLabel) && m_whiteLabel.ToUpper() == "ZENMEBEX")
            {
                this.Background = this.UIConfiguration.WindowBackground;
            }

            // set flag, View is changed
            m_viewChanged = true;

            // CurrentView is not set here; the caller must pass the returned view on, for example
            // through SwitchUserInterfacePiece.
            return new ErrorView(this, title, message, description, logFileLocation, linkUrl, linkUrlMessage, modalEvent, silentInstall);
        }

        /// <summary>
        ///  public method to be called by non-UI part of application to construct a MsgView and pass 
        ///  it to the window, replacing the current user interface piece.
        /// </summary>
        public MsgView ConstructMsgView(string title, string message, MessageBoxButtons buttons, ManualResetEvent modalEvent, bool silentInstall)
        {
            // set initial values
            if (!m_viewChanged)
            {
                m_initialGrdDynamicFirstRowHeight = grdDynamic.RowDefinitions[0].Height;
                m_initialImgLogoVisibility = imgLogo.Visibility;
                m_initialTxtFooterVisibility = txtFooter.Visibility;
                m_initialSizeToContent = this.SizeToContent;
                m_initialHeight = this.Height;
                m_initialWidth = this.Width;
            }

            // set shell layout properties for Msg View
            grdDynamic.RowDefinitions[0].Height = new GridLength(0); // firstRow (set to 0 height)
            imgLogo.Visibility = Visibility.Collapsed;
            txtFooter.Visibility = Visibility.Collapsed;
            this.SizeToContent = SizeToContent.WidthAndHeight;
            if (!string.IsNullOrEmpty(m_whiteLabel) && m_whiteLabel.ToUpper() == "ZENMEBEX")
            {
                this.Background = this.UIConfiguration.WindowBackground;
            }

            // set flag, View is changed
            m_viewChanged = true;

            // As with ConstructErrorView, the caller must switch to the returned view.
            return new MsgView(this, title, message, buttons, modalEvent, silentInstall);
        }

        /// <summary>
        /// Undo the effect of changes made to shell by Dynamic views to reset the shell to its initial view.
        /// </summary>
        public void ResetShellToInitialView()
        {
            // Nothing was captured while the flag is false, so restoring then would write default
            // values over the real layout.
            if (m_viewChanged)
            {
                grdDynamic.RowDefinitions[0].Height = m_initialGrdDynamicFirstRowHeight;
                imgLogo.Visibility = m_initialImgLogoVisibility;
                txtFooter.Visibility = m_initialTxtFooterVisibility;
                // SizeToContent is restored before the fixed size captured with it.
                this.SizeToContent = m_initialSizeToContent;
                this.Height = m_initialHeight;
                this.Width = m_initialWidth;

                m_viewChanged = false;
            }
        }

        /// <summary>
        ///  public method to be called by non-UI part of application to construct a LoginView and pass 
        ///  it to the window, replacing the current user interface piece.
        /// </summary>
        public LoginView ConstructLoginView(string title, string userName, string password, ManualResetEvent modalEvent, bool isForProxy, Proxy proxy)
        {
            // Login, type selection and progress views use the initial layout with logo and
            // footer.
            ResetShellToInitialView();
            return new LoginView(this, title, userName, password, modalEvent, isForProxy, proxy);
        }

        /// <summary>
        ///  This public method constructs a TypeSelectionView instance and passes it to the window, replacing the current user interface piece.
        /// </summary>
        public TypeSelectionView ConstructTypeSelectionView(string title, string productName, string displayName, ManualResetEvent modalEvent)
        {
            ResetShellToInitialView();
            if (!string.IsNullOrEmpty(m_whiteLabel) && m_whiteLabel.ToUpper() == "ZENMEBEX")
            {
                imgLogo.Margin = new Thickness(5, 5, 5, 5);
            }
            // The view is always created with false for this argument.
            return new TypeSelectionView(this, title, productName, displayName, false, modalEvent, m_whiteLabel);
        }

        /// <summary>
        /// This internal method constructs a ProgressView instance and passes it to the window, replacing the current user interface piece.
        /// </summary>
        internal ProgressView ConstructProgressView(UserInterfaceInfo info)
        {
            ResetShellToInitialView();
            return new ProgressView(this, info, m_whiteLabel);
        }

        /// <summary>
        /// This internal method constructs a MaintenanceView instance and passes it to the window, replacing the current user interface piece.
        /// </summary>
        internal MaintenanceView ConstructMaintenanceView(UserInterfaceInfo info, MaintenanceInfo maintenanceInfo, ManualResetEvent modalEvent)
        {
            // No reset here, so the flag and captured values stay as they were and a later
            // ResetShellToInitialView still restores the layout recorded before the last Error or
            // Msg view.
            imgLogo.Visibility = Visibility.Visible;
            txtFooter.Visibility = Visibility.Visible;

            return new MaintenanceView(this, info, maintenanceInfo, modalEvent, m_whiteLabel);
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// This method initializes content of the window
        /// </summary>
        private void InitializeContent()
        {
            // Splash is the initial user interface piece shown when the application starts.
            this.CurrentView = new SplashView(this, this.splashPieceInfo, m_whiteLabel);

            // Signal readiness once the window has loaded.
            this.Loaded += Shell_Loaded;
            // Loaded here, before Shell_Loaded can run, because the logo choice and the error and
            // message backgrounds read this configuration.
            m_loginConfig = LoginUIConfigurationManager.Instance.LoginConfiguration;
        }

        /// <summary>
        /// This method signal the OnLoadEvent
        /// </summary>
        private void Shell_Loaded(object sender, RoutedEventArgs e)
        {
            string logoFile = string.Empty;
            // For this label the large logo is preferred and the small one is the fallback; for
            // any other label, or none, the order is reversed. If both are empty, SetImage shows
            // the default logo.
            if (!string.IsNullOrEmpty(m_whiteLabel) && m_whiteLabel.ToUpper() == "ZENMEBEX")
            {
                logoFile = m_loginConfig.LargeLogo;

                if (string.IsNullOrEmpty(logoFile))
                {
                    logoFile = m_loginConfig.SmallLogo;
                }
            }
            else
            {
                logoFile = m_loginConfig.SmallLogo;
                if (string.IsNullOrEmpty(logoFile))
                {
                    logoFile = m_loginConfig.LargeLogo;
                }
            }

            SetImage(imgLogo, logoFile);

            // Signal our event when the window finishes loading.
            onLoadEvent.Set();
        }

        /// <summary>
        /// This method set the proper image to Image object.
        /// </summary>
        public static void SetImage(Image image, string logoLocation)
        {
            // Both an empty location and an image that cannot be loaded fall back to the default
            // logo.
            if (!string.IsNullOrEmpty(logoLocation))
            {
                using (System.Drawing.Image img = WhiteLabelResources.GetImage(logoLocation))
                {
                    if (img == null)
                    {
                        SetDefaultJalsafenImage(image);
                    }
                    else
                    {
                        // Copying to bytes lets the using block dispose the System.Drawing image
                        // while the WPF bitmap keeps its own copy of the data.
                        byte[] bytes = ImageToByteArray(img);

                        BitmapImage imageSource = new BitmapImage();
                        imageSource.BeginInit();
                        // The stream is not closed here because the bitmap reads its data from it.
                        imageSource.StreamSource = new System.IO.MemoryStream(bytes);
                        imageSource.EndInit();
                        image.Source = imageSource;
                    }
                }
            }
            else
            {
                SetDefaultJalsafenImage(image);
            }
        }

        /// <summary>
        ///  This method sets the default logo image.
        /// </summary>
        private static void SetDefaultJalsafenImage(Image image)
        {
            BitmapImage imageSource = new BitmapImage();
            imageSource.BeginInit();
            // Relative pack URI to an image resource compiled into this assembly.
            imageSource.UriSource = new Uri("/Jalsafen.Client.Deployment;component/Application/JalsaFen_Logo_Small.png", UriKind.Relative);
            imageSource.EndInit();
            image.Source = imageSource;
        }

        /// <summary>
        ///  This method converts an image to a byte array.
        /// </summary>
        public static byte[] ImageToByteArray(System.Drawing.Image imageIn)
        {
            var converter = new System.Drawing.ImageConverter();
            // ImageConverter serialises the image into an encoded byte array that BitmapImage can
            // decode.
            return (byte[])converter.ConvertTo(imageIn, typeof(byte[]));
        }
        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// public method to replace the current UI piece with a new view.
        /// Used by the UI side of the application.  
        /// </summary>
        public void SwitchUserInterfacePiece(WindowView view)
        {
            // The view is shown through the CurrentView binding of the ContentControl; the shell
            // layout is not touched here.
            this.CurrentView = view;
        }
        #endregion Public Methods

        #region Properties
        /// <summary>
        /// Allows the program to set this shell window's title.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return m_WindowTitle;
            }
            set
            {
                if (m_WindowTitle != value)
                {
                    m_WindowTitle = value;
                }

                // The notification is raised even when the value is unchanged.
                OnPropertyChanged("WindowTitle");
            }
        }

        /// <summary>
        /// Allows any class to inspect or change the current view.
        /// </summary>
        public WindowView CurrentView
        {
            get
            {
                return m_currentView;
            }
            set
            {
                if (m_currentView != value)
                {
                    m_currentView = value;
                    // Unlike WindowTitle and UIConfiguration, this notifies only on a real change,
                    // so assigning the same view again does not refresh the ContentControl.
                    OnPropertyChanged("CurrentView");
                }
            }
        }

        /// <summary>
        /// Allows any class to inspect or change the current loginConfig.
        /// </summary>
        public LoginUIConfiguration UIConfiguration
        {
            get
            {
                return m_loginConfig;
            }
            set
            {
                if (m_loginConfig != value)
                {
                    m_loginConfig = value;
                }

                // Raised on every set, even when the configuration is unchanged.
                OnPropertyChanged("UIConfiguration");
            }
        }

        #endregion Properties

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
