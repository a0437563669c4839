/*
 * Collects a user ID and password in a view placed inside the Shell, then checks them either
 * through the supplied Proxy (when isForProxy is true) or through an AuthorizationClient service
 * call. On success it stores the outcome, sets _modalResult to Ok and signals the ManualResetEvent
 * given to the constructor so the waiting side can continue. The proxy path stores a
 * NetworkCredential in Credentials, and the service path fills the ParamInfoSettings exposed as
 * Settings. Every failure hides the login grid and shows a message panel, which OkButton_Click
 * dismisses. Empty fields are flagged through WPF binding validation, and the view's own
 * IDataErrorInfo members supply the messages.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;
using Jalsafen.Client.Deployment.AuthorizationReference;
using Jalsafen.Client.Deployment.ServerProxy;


namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// For credentails validation.
    /// Interaction logic for LoginView.xaml
    /// </summary>
    public partial class LoginView : ModalView, INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Members

        /// <summary>
        /// FIELD_SEP splits the DynamicAttributes reply into fields, and TAG_VALUE_SEP splits one
        /// field into a tag at index 0 and a value at index 1.
        /// </summary>
        private const char FIELD_SEP = (char)0x0001;
        private const char TAG_VALUE_SEP = (char)0x0002;                      
        private string m_UserID;
        private string m_Password;
        /// <summary>
        /// Chosen in the constructor; Login uses it to pick between AuthenticateForProxy and
        /// Authenticate.
        /// </summary>
        private bool m_isForProxy;
        private Proxy m_proxy;

        /// <summary>
        /// Backing field for Credentials, assigned only after the proxy reports status 0.
        /// </summary>
        private NetworkCredential m_credentials;
       
        private Shell m_parentForm;
        /// <summary>
        /// Created in the constructor and filled by Authenticate from the service reply.
        /// </summary>
        private ParamInfoSettings m_settings;
        private LoginUIConfiguration m_loginUIConfig; 

        /// <summary>
        /// Maps a property name to its current validation message; the indexer adds an entry when
        /// validation fails and removes it when the value becomes valid.
        /// </summary>
        private Dictionary<String, String> Errors = new Dictionary<string, string>();
        #endregion Private Members

        #region Constructors

        /// <summary>
        /// Constructor to control user authentication.
        /// </summary>
        /// <param name="parentForm">parent window</param>
        /// <param name="title">the title of the window.</param>
        /// <param name="modalEvent">the value to be set, when the function validation is done depending on the validation status.</param>
        public LoginView(Shell parentForm, string title, string userName, string password, ManualResetEvent modalEvent, bool isForProxy, Proxy proxy){
      
            m_parentForm = parentForm;
            _modalEvent = modalEvent;
            // Taken from the shared LoginUIConfigurationManager instance and assigned through the
            // property, so PropertyChanged is raised.
            UIConfiguration = LoginUIConfigurationManager.Instance.LoginConfiguration;
            m_isForProxy = isForProxy;
            m_proxy = proxy;
            
            m_settings = new ParamInfoSettings();

            InitializeComponent();
            // Makes XAML bindings resolve against this view's properties and its IDataErrorInfo
            // indexer.
            this.DataContext = this;

            m_parentForm.Title = title;
            parentForm.WindowTitle = title;
            parentForm.SwitchUserInterfacePiece(this);

            this.Loaded +=  new RoutedEventHandler(LoginView_Loaded);

            // Pressing Enter activates the login button; ShowMessageBox moves the default to btnOk
            // and OkButton_Click moves it back.
            btnLogin.IsDefault = true;
            parentForm.Activate();
            // Only when both values are supplied are the fields filled and Login run at once, from
            // inside the constructor and before Loaded fires. If only one value is supplied,
            // neither field is filled.
            if (!String.IsNullOrEmpty(userName) && !String.IsNullOrEmpty(password))
            {
                txtUserID.Text = userName;
                txtPassword.PasswordText = password;
                Login();
            }
        }


         /// <summary>
         /// Loaded Event Handler
         /// </summary>
         private void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing the error templates keeps the fields free of error markers until
            // SetValidationError applies a template again.
            Validation.SetErrorTemplate(txtUserID, null);
            Validation.SetErrorTemplate(txtPassword, null);
            //This is added to setfocus on control. Because setting control focus to te controls
            //in the constructor not working because framework yet not completely loaded all controls. .
            if (txtUserID.Text == null || txtUserID.Text.Length == 0)
            {
                txtUserID.txtCustomTextBox.Focus();
            }
            else if (txtPassword.PasswordText == null || txtPassword.PasswordText.Length == 0)
            {
                txtPassword.txtCustomPasswordBox.Focus();
            }

        }

        /// <summary>
        /// Click Event Handler
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Returns from the message panel to the login controls after any error message.
            grdMsgBox.Visibility = Visibility.Hidden;
            grdLoginControls.Visibility = Visibility.Visible;
            btnLogin.IsDefault = true;
        }


        #endregion Constructors

        #region Event Handlers

        /// <summary>
        /// Login event handler.
        /// </summary>
        private void btnLogin_OnClick(object sender, RoutedEventArgs e)
        {
            Login();
        }

        public void SetErrorTextAndVisibility(Visibility imageVisibility, Visibility textVisisbility, string errText)
        {
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Login function.
        /// </summary>
        private void Login()
        {
            // Clears markers left by a previous attempt before checking again.
            Validation.SetErrorTemplate(txtUserID, null);
            Validation.SetErrorTemplate(txtPassword, null);

            // Passed to Authenticate and shown when the service reply has the wrong layout.
            string downloadErrorStr = "Cannot download application due to unknown error";

            // Only one field is flagged per attempt, with the user ID checked before the password.
            if (txtUserID.Text == null || String.IsNullOrEmpty(txtUserID.Text))
            {
                SetValidationError(txtUserID, WatermarkTextBox.TextProperty, "User ID cannot be empty");
                txtUserID.txtCustomTextBox.Focus();
                return;
            }
            else if (txtPassword.PasswordText == null ||
                    String.IsNullOrEmpty(txtPassword.PasswordText))
            {
                SetValidationError(txtPassword, WatermarkTextBox.PasswordProperty, "Password cannot be empty");
                txtPassword.txtCustomPasswordBox.Focus();
                return;
            }


            // Any exception from either path, including a rethrown service failure or an error
            // from parsing the settings, ends here as a generic message; the modal event stays
            // unsignalled, so the user can try again.
            try
            {
                if (m_isForProxy)
                {
                    // AuthenticateForProxy shows its own message before returning false, so this
                    // branch only returns.
                    if (AuthenticateForProxy())
                    {
                       _modalResult = UserInterfaceModalResult.Ok;
                        _modalEvent.Set();
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                // The return value is not needed here, because Authenticate sets the modal result
                // and signals the event itself on success.
                Authenticate(downloadErrorStr);
            }
            }
            catch (Exception)
            {
                ShowMessageBox("Cannot connect to server due to unknown reason. Please try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
            }
        }

        private bool AuthenticateForProxy()
        {
            NetworkCredential newcredentials = null;

            // The user ID must have the form user@firm. For example, "john@FirmA" gives user
            // "john" and domain "FirmA", while "a@b@c" gives user "a" and domain "b", and "c" is
            // ignored. Input without '@' splits into one element and leads to the message below.
            string[] userAndFirm = txtUserID.Text.Split('@');

            if (userAndFirm.Length >= 2)
            {
                newcredentials = new NetworkCredential(userAndFirm[0], txtPassword.PasswordText, userAndFirm[1]);
            }
            else
            {
                ShowMessageBox("Please provide Firm with User Name (e.g. john@FirmA)", "Login Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;
            }

            Message info;
            // Status 0 means success, -1 means no connection, -2 means invalid credentials, and
            // any other value is reported as an unknown error.
            int status = m_proxy.Authenticate(newcredentials.UserName, newcredentials.Password, (long)ClientMode.ReadOnly, newcredentials.Domain,  out info);
            
            if (status == -1)
            {
                ShowMessageBox("Unable to connect to server", "Login Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;
            }
            else if (status == -2)
            {
                ShowMessageBox("Authentication failed due to invalid credentials", "Login Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;

            }
            else if (status != 0)
            {
                ShowMessageBox("Authentication failed due to unknown error", "Login Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;
            }

            // Stored only after status 0, so Credentials keeps its previous value after a failed
            // attempt.
            Credentials = newcredentials;

            return true;
        }

        private bool Authenticate(string downloadErrorStr)
        {
            // The endpoint is looked up by this configuration name. The client is closed before
            // the reply is examined; when the call throws it is aborted and the exception goes on
            // to the catch in Login.
            AuthorizationClient proxy = new AuthorizationClient("BasicHttpBinding_IAuthorization");
            UpdateInfo info;
            try
            {
                info = proxy.Authenticate(txtUserID.Text, txtPassword.PasswordText);
            }
            catch
            {
                proxy.Abort();
                throw;
            }
            proxy.Close();

            // A reply that lacks either DynamicAttributes or ProductId is reported as invalid
            // credentials, not as a download error.
            if (String.IsNullOrEmpty(info.DynamicAttributes) || String.IsNullOrEmpty(info.ProductId))
            {
                ShowMessageBox("Authentication failed due to invalid credentials", "Login Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;
            }

            m_settings.ProductName = info.ProductId;

            // At least three fields are required; field 0 is not read. The values of fields 1 and
            // 2 are joined by a space, so tag/value pairs "A"+"x" and "B"+"y" give "x y".
            string[] fields = info.DynamicAttributes.Split(FIELD_SEP);
            if (fields.Length < 3)
            {
                ShowMessageBox(downloadErrorStr, "Download Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;
            }

            // Needs both a tag and a value, otherwise the download error is shown.
            string[] pcTagValues = fields[1].Split(TAG_VALUE_SEP);
            if (pcTagValues.Length < 2)
            {
                ShowMessageBox(downloadErrorStr, "Download Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;
            }
            string parameterInfo = pcTagValues[1];

            string[] emailTagValues = fields[2].Split(TAG_VALUE_SEP);
            if (emailTagValues.Length < 2)
            {
                ShowMessageBox(downloadErrorStr, "Download Error", MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
                return false;
            }
            parameterInfo += " " + emailTagValues[1];


            // Parse receives the joined string and Validate runs after it; if either throws,
            // Login's catch shows the connection error and the view does not signal.
            m_settings.Parse(parameterInfo);
            m_settings.Validate();

            // The result is set before the event, so the waiting side reads Ok once it wakes.
            _modalResult = UserInterfaceModalResult.Ok;
            _modalEvent.Set();
            return true;
        }


        /// <summary>
        /// Shows the message inside the view in place of a separate window: the login grid is
        /// hidden, the message grid is shown, and btnOk becomes the default, focused button.
        /// </summary>
        private void ShowMessageBox(string message, string caption, MessageBoxButton messageBoxButton, MessageBoxImage messageBoxImage, MessageBoxResult messageBoxResult)
        {
            btnOk.IsDefault = true;
            btnOk.Focus();
            grdLoginControls.Visibility = Visibility.Hidden;
            grdMsgBox.Visibility = Visibility.Visible;
            txtBoxMessage.Text = message;

        }

        /// <summary>
        /// This function using for textfield validations
        /// </summary>
        /// <param name="txtBox"></param>
        /// <param name="dependencyProperty"></param>
        /// <param name="errorContent"></param>
        public void SetValidationError(WatermarkTextBox txtBox, DependencyProperty dependencyProperty, string errorContent)
        {
            // Returns without showing anything if the property has no binding.
            BindingExpression be = txtBox.GetBindingExpression(dependencyProperty);
            if (be != null)
            {
                // Pushes the control's current value into the bound source, which lets the
                // binding's validation run and set HasError.
                be.UpdateSource();

                if (be.HasError)
                {
                    // The error is attached to this binding expression and carries errorContent as
                    // its message; the template comes from this view's resources.
                    ValidationError valError = new ValidationError(new ExceptionValidationRule(), be);
                    // Mark this control invalid.  
                    Validation.MarkInvalid(be, valError);
                    // To specify a control template for the error that will be shown 
                    // on a per error instance, set the error’s ErrorTemplate property.  
                    // This will override the error template specified on the control.  
                    valError.ErrorContent = errorContent;
                    ControlTemplate t = this.Resources["validationErrorTemplate"] as ControlTemplate;
                    Validation.SetErrorTemplate(txtBox, t);
                }
            }


        }
        #endregion

        #region INotifyPropertyChanged Members

        #region Public Properties
        /// <summary>
        /// Get user ID.
        /// </summary>
        public string UserID
        {
            get
            {
                return m_UserID;
            }
            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (m_UserID != value)
                {
                    m_UserID = value;
                    OnPropertyChanged("UserID");
                }
            }
        }

        /// <summary>
        /// Get password.
        /// </summary>
        public string Password
        {
            get
            {
                return m_Password;
            }
            set
            {
                if (m_Password != value)
                {
                    m_Password = value;
                    OnPropertyChanged("Password");
                }
            }
        }


        /// <summary>
        /// Read-only, so the settings object can be replaced only in the constructor; Authenticate
        /// changes its contents.
        /// </summary>
        public ParamInfoSettings Settings
        {
            get { return m_settings; }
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

        public NetworkCredential Credentials
        {
            get { return m_credentials; }
            set
            {
                if (m_credentials != value)
                {
                    m_credentials = value;
                    OnPropertyChanged("Credentials");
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
            // Copying the delegate is skipped; the null check avoids raising the event when there
            // are no subscribers.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region IDataErrorInfo Members
        /// <summary>
        /// Always null: errors are reported per property through the indexer, never for the whole
        /// object.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        /// <summary>
        /// This indexer validates the specified property.
        /// </summary>
        /// <param name="columnName"></param>
        public string this[string columnName]
        {
            get
            {
                // A non-empty result is recorded in Errors, and an empty or null result clears the
                // entry.
                string Result = Validate(columnName);
                if (!string.IsNullOrEmpty(Result))
                    this.Errors[columnName] = Result;
                else
                    this.Errors.Remove(columnName);
                return Result;
            }
        }

        /// <summary>
        /// This function validates a specific property for the validated class.
        /// </summary>
        /// <param name="property"></param>
        public string Validate(string property)
        {
            // Only UserID and Password have rules; any other name returns null and counts as
            // valid.
            switch (property)
            {
                case "UserID":
                    if (string.IsNullOrEmpty(UserID)) return "User ID cannot be empty";
                    break;

                case "Password":
                    if (string.IsNullOrEmpty(Password)) return "Password cannot be empty";
                    break;

            }

            return null;
        }
        #endregion

    }
}
