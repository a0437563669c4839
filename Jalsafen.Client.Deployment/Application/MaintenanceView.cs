/*
 * Lets the user choose between restoring and removing an application. The view presets two radio
 * buttons from the RestorationPossible bit of the MaintenanceInfo it receives, and its radio
 * handlers keep the RestoreSelected and RemoveSelected bits in step with the buttons. OK and
 * Cancel store a modal result and signal the ManualResetEvent from the constructor, then disable
 * the view. The white label "ZENMEBEX" swaps in a background image and white text.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Jalsafen.Client.Deployment.Application 
{
    /// <summary>
    /// Interaction logic for MaintenanceView.xaml
    /// </summary>
    public partial class MaintenanceView : ModalView, INotifyPropertyChanged
    {
        #region Private Members               
        private string m_ApplicationName;
        private UserInterfaceInfo _info;
        /// <summary>
        /// Stored here so that the radio handlers can write the selection bits into its
        /// maintenanceFlags.
        /// </summary>
        private MaintenanceInfo _maintenanceInfo;
        private LoginUIConfiguration m_loginUIConfig;
        private string m_whiteLabel;
        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Constructor for the maintenance choice.
        /// </summary>
        /// <param name="parentForm">parent window</param>
        /// <param name="modalEvent">the value to be set, when the choice is done.</param>
        internal MaintenanceView(Shell parentForm, UserInterfaceInfo info, MaintenanceInfo maintenanceInfo, ManualResetEvent modalEvent, string whiteLabel)
        {
            _info = info;
            _maintenanceInfo = maintenanceInfo;
            _modalEvent = modalEvent;
            UIConfiguration = LoginUIConfigurationManager.Instance.LoginConfiguration;
           
            InitializeComponent();
            // Must follow InitializeComponent, because it sets the radio buttons that
            // InitializeComponent creates.
            InitializeContent();
            parentForm.SwitchUserInterfacePiece(this);
            parentForm.Title = _info.formTitle;
            parentForm.ResizeMode = System.Windows.ResizeMode.NoResize;
            this.DataContext = this;
            
            m_whiteLabel = whiteLabel;
            // The comparison uses ToUpper, so any casing of the label matches; a null or empty
            // label keeps the default look.
            if (!String.IsNullOrEmpty(m_whiteLabel) && m_whiteLabel.ToUpper() == "ZENMEBEX")
            {
                // If the resource cannot be converted to an image, the shell background is left
                // unchanged.
                ImageSource image = Utilities.Bitmap2BitmapImage(WhiteLabelResources.GetImage("BgZenmebex") as System.Drawing.Bitmap);
                if (image != null)
                    parentForm.Background = new ImageBrush(image);
                
                // White text is used so the labels stand out on the replacement background.
                if (txtAppName != null)
                    txtAppName.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
                
                if (txtMaintenance != null)
                    txtMaintenance.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);

                if (txtAppName != null)
                    txtRemoveApp.Foreground = new SolidColorBrush(System.Windows.Media.Colors.White);
            }
        }



        #endregion Constructors

        #region Event Handlers

        private void InitializeContent()
        {
            ApplicationName = _info.productName;
            // One bit drives the controls. With RestorationPossible set, restore is checked and
            // enabled and remove is unchecked; without it, restore is unchecked and disabled and
            // remove is checked.
            radioRestore.IsChecked = ((_maintenanceInfo.maintenanceFlags & MaintenanceFlags.RestorationPossible) == MaintenanceFlags.RestorationPossible);
            radioRestore.IsEnabled = ((_maintenanceInfo.maintenanceFlags & MaintenanceFlags.RestorationPossible) == MaintenanceFlags.RestorationPossible);

            radioRemove.IsChecked = (!((_maintenanceInfo.maintenanceFlags & MaintenanceFlags.RestorationPossible) == MaintenanceFlags.RestorationPossible));
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The result is stored before Set, so the waiting side reads it when it wakes;
            // disabling the view blocks further clicks.
            _modalResult = UserInterfaceModalResult.Ok;
            _modalEvent.Set();
            this.IsEnabled = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel follows the same order as OK, with Cancel as the result.
            _modalResult = UserInterfaceModalResult.Cancel;
            _modalEvent.Set();
            this.IsEnabled = false;
        }

        #endregion Event Handlers

        #region INotifyPropertyChanged Members

        #region Public Properties
        /// <summary>
        /// Get application name.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return m_ApplicationName;
            }
            set
            {
                if (m_ApplicationName != value)
                {
                    m_ApplicationName = value;
                    OnPropertyChanged("ApplicationName");
                }
            }
        }

     
        public LoginUIConfiguration UIConfiguration
        {
            get { return m_loginUIConfig; }
            set
            {
                if (m_loginUIConfig != value)
                {
                    m_loginUIConfig = value;
                    OnPropertyChanged("UIConfiguration");
                }
            }
        }
        #endregion Public Properties
        /// <summary>
        /// Raise event when property has been changed.
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private void radioRemove_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (radioRemove.IsChecked.HasValue &&
                        radioRemove.IsChecked.Value)
            {
                // Only the RemoveSelected bit changes; |= sets it and &= ~ clears it, and all
                // other flags are left untouched.
                _maintenanceInfo.maintenanceFlags |= MaintenanceFlags.RemoveSelected;
            }
            else
            {
                _maintenanceInfo.maintenanceFlags &= ~MaintenanceFlags.RemoveSelected;
            }
        }

        private void radioRestore_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (radioRestore.IsChecked.HasValue &&
                        radioRestore.IsChecked.Value)
            {
                // Handled the same way as RemoveSelected, but for the RestoreSelected bit.
                _maintenanceInfo.maintenanceFlags |= MaintenanceFlags.RestoreSelected;
            }
            else
            {
                _maintenanceInfo.maintenanceFlags &= ~MaintenanceFlags.RestoreSelected;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
