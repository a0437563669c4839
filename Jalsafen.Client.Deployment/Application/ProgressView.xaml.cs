/*
 * Shows the product name while the product is installed or restored: the constructor fills
 * ApplicationName, binds the view to itself, puts the form title on the Shell, hands itself to the
 * Shell as its current piece and applies the white label to the name text.
 */
namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// Interaction logic for ProgressView.xaml: shown while the product is installed or
    /// restored.
    /// </summary>
    public partial class ProgressView : WindowView
    {
        #region Constructors
        internal ProgressView(Shell parentForm, UserInterfaceInfo info, string whiteLabel)
        {
            // Set before DataContext is assigned, so the binding reads it when it first attaches.
            ApplicationName = info.productName;

            InitializeComponent();
            this.DataContext = this;

            parentForm.Title = info.formTitle;
            parentForm.WindowTitle = info.formTitle;
            parentForm.SwitchUserInterfacePiece(this);

            Utilities.ApplyWhiteLabel(parentForm, whiteLabel, txtAppName);
        }
        #endregion Constructors

        #region Properties
        public string ApplicationName { get; private set; }
        #endregion Properties
    }
}
