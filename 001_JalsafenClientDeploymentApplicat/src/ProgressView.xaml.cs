using System.Windows.Media;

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
            ApplicationName = info.productName;

            InitializeComponent();
            this.DataContext = this;

            parentForm.Title = info.formTitle;
            parentForm.WindowTitle = info.formTitle;
            parentForm.SwitchUserInterfacePiece(this);

            // The same white label as MaintenanceView.
            if (!string.IsNullOrEmpty(whiteLabel) && whiteLabel.ToUpper() == "ZENMEBEX")
            {
                ImageSource image = Utilities.Bitmap2BitmapImage(WhiteLabelResources.GetImage("BgZenmebex") as System.Drawing.Bitmap);
                if (image != null)
                    parentForm.Background = new ImageBrush(image);

                txtAppName.Foreground = new SolidColorBrush(Colors.White);
            }
        }
        #endregion Constructors

        #region Properties
        public string ApplicationName { get; private set; }
        #endregion Properties
    }
}
