using System.Configuration;
using System.Windows;
using System.Windows.Media;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// This object contains elements like image locations and colors.
    /// </summary>
    public class LoginUIConfiguration
    {
        #region Properties
        /// <summary>
        /// Name of the white-label image shown as the small logo; empty for the default logo.
        /// </summary>
        public string SmallLogo { get; set; }

        /// <summary>
        /// Name of the white-label image shown as the large logo; empty for the default logo.
        /// </summary>
        public string LargeLogo { get; set; }

        /// <summary>
        /// The brush that error and message views are painted with.
        /// </summary>
        public Brush WindowBackground { get; set; }
        #endregion Properties
    }

    /// <summary>
    /// Reads the one LoginUIConfiguration from the application's appSettings.
    /// </summary>
    public class LoginUIConfigurationManager
    {
        #region Member Variables
        private static readonly LoginUIConfigurationManager m_instance = new LoginUIConfigurationManager();
        private LoginUIConfiguration m_loginConfiguration;
        #endregion Member Variables

        #region Constructors
        private LoginUIConfigurationManager()
        {
            // An absent setting leaves the logo name empty and the background plain.
            string background = ConfigurationManager.AppSettings["WindowBackground"];
            m_loginConfiguration = new LoginUIConfiguration
            {
                SmallLogo = ConfigurationManager.AppSettings["SmallLogo"] ?? string.Empty,
                LargeLogo = ConfigurationManager.AppSettings["LargeLogo"] ?? string.Empty,
                WindowBackground = string.IsNullOrEmpty(background) ? SystemColors.WindowBrush : (Brush)new BrushConverter().ConvertFromString(background)
            };
        }
        #endregion Constructors

        #region Properties
        public static LoginUIConfigurationManager Instance
        {
            get { return m_instance; }
        }

        public LoginUIConfiguration LoginConfiguration
        {
            get { return m_loginConfiguration; }
        }
        #endregion Properties
    }
}
