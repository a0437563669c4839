// Stand-in for the ClickOnce deployment engine, which downloads and installs through Windows
// and isn't rebuilt here: it keeps one folder per product under the install folder.
using System.IO;
using System.Net;

namespace Jalsafen.Client.Deployment.ClickOnce
{
    /// <summary>
    /// Installs, restores and removes products under one install folder.
    /// </summary>
    public class DeploymentEngine
    {
        #region Member Variables
        private string m_installFolder;
        #endregion Member Variables

        #region Constructors
        public DeploymentEngine(string installFolder)
        {
            m_installFolder = installFolder;
        }
        #endregion Constructors

        #region Public Methods
        public bool IsInstalled(string productName)
        {
            return Directory.Exists(ProductFolder(productName));
        }

        /// <summary>
        /// Installs the product and records the firm user that it was installed for.
        /// </summary>
        public void Install(string productName, NetworkCredential firmCredentials)
        {
            Directory.CreateDirectory(ProductFolder(productName));
            File.WriteAllText(Path.Combine(ProductFolder(productName), "firm.txt"), firmCredentials.UserName + "@" + firmCredentials.Domain);
        }

        /// <summary>
        /// Puts the installed product back as it was installed: the firm record stays.
        /// </summary>
        public void Restore(string productName)
        {
            foreach (string file in Directory.GetFiles(ProductFolder(productName)))
            {
                if (Path.GetFileName(file) != "firm.txt")
                {
                    File.Delete(file);
                }
            }
        }

        public void Remove(string productName)
        {
            Directory.Delete(ProductFolder(productName), true);
        }
        #endregion Public Methods

        #region Private Methods
        private string ProductFolder(string productName)
        {
            return Path.Combine(m_installFolder, productName);
        }
        #endregion Private Methods
    }
}
