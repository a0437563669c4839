/*
 * Confirms the product to install and reports the choice to the waiting flow thread. The
 * constructor fills the bound names, puts the title on the Shell, hands itself over as the current
 * piece and applies the white label. Either button stores a ModalResult, then sets the shared
 * modal event, so the waiter reads the result only after it was stored; a silent install takes the
 * Ok path straight from the constructor.
 */
using System.Threading;
using System.Windows;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// Interaction logic for TypeSelectionView.xaml: confirms the product to install for the
    /// user who logged in.
    /// </summary>
    public partial class TypeSelectionView : ModalView
    {
        #region Constructors
        public TypeSelectionView(Shell parentForm, string title, string productName, string displayName, bool silentInstall, ManualResetEvent modalEvent, string whiteLabel)
        {
            // The waiter resets this event before it builds the view, so a Set from the
            // constructor still releases its later WaitOne.
            _modalEvent = modalEvent;
            ApplicationName = productName;
            DisplayName = displayName;

            InitializeComponent();
            this.DataContext = this;

            parentForm.Title = title;
            parentForm.WindowTitle = title;
            parentForm.SwitchUserInterfacePiece(this);

            Utilities.ApplyWhiteLabel(parentForm, whiteLabel, txtAppName, txtDisplayName);

            // An unattended install has nobody to choose, so it goes on at once.
            if (silentInstall)
            {
                // The args are null; the handler does not read them.
                btnOk_Click(this, null);
            }
        }
        #endregion Constructors

        #region Properties
        public string ApplicationName { get; private set; }

        public string DisplayName { get; private set; }
        #endregion Properties

        #region Event Handlers
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _modalResult = UserInterfaceModalResult.Ok;
            _modalEvent.Set();
            // Disabling the view keeps a second click from reporting another result after the
            // waiter has gone on.
            this.IsEnabled = false;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _modalResult = UserInterfaceModalResult.Cancel;
            _modalEvent.Set();
            this.IsEnabled = false;
        }
        #endregion Event Handlers
    }
}
