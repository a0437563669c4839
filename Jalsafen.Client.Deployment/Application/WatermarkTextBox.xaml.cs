using System.Windows;
using System.Windows.Controls;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// An input field that holds plain text, or hidden text when IsPassword is set.
    /// </summary>
    public partial class WatermarkTextBox : UserControl
    {
        #region Dependency Properties
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(WatermarkTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty PasswordProperty = DependencyProperty.Register(
            "PasswordText", typeof(string), typeof(WatermarkTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPasswordChanged));
        #endregion Dependency Properties

        #region Constructors
        public WatermarkTextBox()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Properties
        /// <summary>
        /// The plain text typed into the field.
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// The hidden text typed into the password box.
        /// </summary>
        public string PasswordText
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        /// <summary>
        /// Shows the password box in place of the text box.
        /// </summary>
        public bool IsPassword
        {
            get { return txtCustomPasswordBox.Visibility == Visibility.Visible; }
            set
            {
                txtCustomPasswordBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                txtCustomTextBox.Visibility = value ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        #endregion Properties

        #region Event Handlers
        /// <summary>
        /// PasswordBox.Password can't be bound, so the two are kept in step here; the comparison
        /// stops the change from echoing back.
        /// </summary>
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = ((WatermarkTextBox)d).txtCustomPasswordBox;
            string value = (string)e.NewValue ?? string.Empty;
            if (box.Password != value)
            {
                box.Password = value;
            }
        }

        private void txtCustomPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (PasswordText != txtCustomPasswordBox.Password)
            {
                PasswordText = txtCustomPasswordBox.Password;
            }
        }
        #endregion Event Handlers
    }
}
