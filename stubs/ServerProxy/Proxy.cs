// Stand-in for the firm's server sign-in (Jalsafen.ServerProxyLight), whose server can't be
// had here: it answers from the users file that ships beside this assembly.
using System;
using System.IO;
using System.Linq;

namespace Jalsafen.Client.Deployment.ServerProxy
{
    /// <summary>
    /// Modes in which a client may sign in to the firm's server.
    /// </summary>
    public enum ClientMode : long
    {
        ReadOnly = 1
    }

    /// <summary>
    /// Information that the server hands back with a sign-in.
    /// </summary>
    public class Message
    {
    }

    /// <summary>
    /// Signs users in to the firm's server.
    /// </summary>
    public class Proxy
    {
        #region Member Variables
        private string m_usersFile;
        #endregion Member Variables

        #region Constructors
        /// <summary>
        /// Uses ServerProxyUsers.txt beside this assembly: one "user@firm password" line a user.
        /// </summary>
        public Proxy()
        {
            m_usersFile = Path.Combine(Path.GetDirectoryName(typeof(Proxy).Assembly.Location), "ServerProxyUsers.txt");
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Returns 0 when the user of that firm and the password match a line, -2 when none does,
        /// and -1 when the server (the users file) can't be reached.
        /// </summary>
        public int Authenticate(string userName, string password, long clientMode, string firm, out Message info)
        {
            info = new Message();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(m_usersFile);
            }
            catch (Exception)
            {
                return -1;
            }

            string login = userName + "@" + firm + " " + password;
            return lines.Any(l => string.Equals(l.Trim(), login, StringComparison.Ordinal)) ? 0 : -2;
        }
        #endregion Public Methods
    }
}
