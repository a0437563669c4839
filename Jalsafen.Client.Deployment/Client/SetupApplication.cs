/*
 * Runs the setup on two threads. Main opens a trace log in the temp folder, reads credentials from
 * the arguments, builds the Shell, starts Run on a background thread and then runs the WPF
 * application on its own thread. Run waits for the Shell and the splash, then drives login, then
 * either maintenance (remove or restore) or type selection, a firm login and the install, and ends
 * with a message or error view. Each modal view is built on the Shell's dispatcher by ShowModal,
 * which blocks the flow thread on m_modalEvent until the view reports; the finally block closes
 * the Shell however Run ends.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Jalsafen.Client.Deployment.Application;
using Jalsafen.Client.Deployment.ClickOnce;
using Jalsafen.Client.Deployment.ServerProxy;

namespace Jalsafen.Client.Deployment.Client
{
    /// <summary>
    /// The non-UI part of the deployment application: it creates the Shell and leads the user
    /// through login, installation or maintenance by invoking the Shell's Construct methods.
    /// </summary>
    public class SetupApplication
    {
        #region Member Variables
        private Shell m_shell;
        /// <summary>
        /// One event serves every modal view in turn; ShowModal resets it before each view.
        /// </summary>
        private ManualResetEvent m_modalEvent = new ManualResetEvent(false);
        /// <summary>
        /// Handed to the Shell; Run waits on it before it shows its first view.
        /// </summary>
        private ManualResetEvent m_readyEvent;
        private SplashInfo m_splashInfo;
        private string m_userName;
        private string m_password;
        private string m_logFile;
        #endregion Member Variables

        #region Public Methods
        /// <summary>
        /// Starts the Shell and the flow; returns when the Shell is closed.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            SetupApplication setup = new SetupApplication();
            setup.m_logFile = Path.Combine(Path.GetTempPath(), "JalsaFen setup.log");
            Trace.Listeners.Add(new TextWriterTraceListener(setup.m_logFile));
            // Each trace line reaches the file at once, so the log named in the ErrorView already
            // holds the exception.
            Trace.AutoFlush = true;

            // "-U <user> -P <password>" log in at once and make the run unattended.
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "-U")
                    setup.m_userName = args[i + 1];
                else if (args[i] == "-P")
                    setup.m_password = args[i + 1];
            }

            setup.m_readyEvent = new ManualResetEvent(false);
            setup.m_splashInfo = new SplashInfo { initializedAsWait = false, pieceReady = new ManualResetEvent(false) };
            setup.m_shell = new Shell(setup.m_readyEvent, setup.m_splashInfo, ConfigurationManager.AppSettings["WhiteLabel"]);

            // A background thread, so the process can end when Application.Run returns even if Run
            // is still blocked on an event.
            Thread flow = new Thread(setup.Run);
            flow.IsBackground = true;
            flow.Start();

            new System.Windows.Application().Run(setup.m_shell);
        }
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Shows each view in turn and acts on its result; any exception ends in the ErrorView.
        /// </summary>
        private void Run()
        {
            // Unattended only when both the user and the password came from the arguments.
            bool silentInstall = !string.IsNullOrEmpty(m_userName) && !string.IsNullOrEmpty(m_password);
            string title = Jalsafen.Client.Deployment.Application.Resources.GetString("UI_SplashTitle");
            try
            {
                m_readyEvent.WaitOne();
                m_splashInfo.pieceReady.WaitOne();

                LoginView login = ShowModal<LoginView>(new Shell.ConstructLoginViewDelegate(m_shell.ConstructLoginView), title, m_userName, m_password, m_modalEvent, false, null);

                string productName = login.Settings.ProductName;
                UserInterfaceInfo info = new UserInterfaceInfo { formTitle = title, productName = productName };
                // The setting may hold environment variables such as %LOCALAPPDATA%; an absent
                // setting makes ExpandEnvironmentVariables throw ArgumentNullException, which ends
                // in the ErrorView.
                DeploymentEngine engine = new DeploymentEngine(Environment.ExpandEnvironmentVariables(ConfigurationManager.AppSettings["InstallFolder"]));
                string done;

                if (engine.IsInstalled(productName))
                {
                    // The view offers restoration and records the user's choice as extra bits in
                    // this same object.
                    MaintenanceInfo maintenanceInfo = new MaintenanceInfo { maintenanceFlags = MaintenanceFlags.RestorationPossible };
                    if (ShowModal<MaintenanceView>(new Shell.ConstructMaintenanceViewDelegate(m_shell.ConstructMaintenanceView), info, maintenanceInfo, m_modalEvent).ModalResult == UserInterfaceModalResult.Cancel)
                        return;

                    // For flags 1|4 = 5, 5 & 4 = 4 removes; for 1|2 = 3, 3 & 4 = 0 restores, as
                    // does any choice without RemoveSelected.
                    if ((maintenanceInfo.maintenanceFlags & MaintenanceFlags.RemoveSelected) == MaintenanceFlags.RemoveSelected)
                    {
                        if (ShowModal<MsgView>(new Shell.ConstructMsgViewDelegate(m_shell.ConstructMsgView), title, "Remove " + productName + "?", MessageBoxButtons.YesNo, m_modalEvent, silentInstall).ModalResult == UserInterfaceModalResult.Cancel)
                            return;
                        engine.Remove(productName);
                        done = productName + " is removed.";
                    }
                    else
                    {
                        // The progress view is not modal: Invoke returns once it is shown, and the
                        // restore runs on this thread.
                        m_shell.Dispatcher.Invoke(new Shell.ConstructProgressViewDelegate(m_shell.ConstructProgressView), info);
                        engine.Restore(productName);
                        done = productName + " is restored.";
                    }
                }
                else
                {
                    if (ShowModal<TypeSelectionView>(new Shell.ConstructTypeSelectionViewDelegate(m_shell.ConstructTypeSelectionView), title, productName, login.UserID, m_modalEvent).ModalResult == UserInterfaceModalResult.Cancel)
                        return;

                    // The credentials of this second login are the ones recorded by Install.
                    LoginView firmLogin = ShowModal<LoginView>(new Shell.ConstructLoginViewDelegate(m_shell.ConstructLoginView), title, null, null, m_modalEvent, true, new Proxy());

                    // The splash stays while the requirements are verified.
                    m_shell.Dispatcher.Invoke(new Shell.ConstructSplashViewDelegate(m_shell.ConstructSplashView));
                    m_splashInfo.pieceReady.WaitOne();

                    m_shell.Dispatcher.Invoke(new Shell.ConstructProgressViewDelegate(m_shell.ConstructProgressView), info);
                    // Runs on the flow thread, so the UI thread stays free to paint the progress
                    // view.
                    engine.Install(productName, firmLogin.Credentials);
                    done = productName + " is installed.";
                }

                ShowModal<MsgView>(new Shell.ConstructMsgViewDelegate(m_shell.ConstructMsgView), title, done, MessageBoxButtons.OK, m_modalEvent, silentInstall);
            }
            catch (Exception e)
            {
                // The whole exception goes to the log; the ErrorView gets only its message and the
                // log path.
                Trace.WriteLine(e.ToString());
                ShowModal<ErrorView>(new Shell.ConstructErrorViewDelegate(m_shell.ConstructErrorView), title, e.Message, null, m_logFile, null, null, m_modalEvent, silentInstall);
            }
            finally
            {
                // The Shell belongs to the UI thread, so it is closed through its dispatcher;
                // closing it ends Application.Run in Main.
                m_shell.Dispatcher.Invoke(new Action(m_shell.Close));
            }
        }

        /// <summary>
        /// Invokes a Construct method of the Shell on its dispatcher, with m_modalEvent among its
        /// arguments, and returns the view once it has set that event.
        /// </summary>
        private T ShowModal<T>(Delegate construct, params object[] args) where T : ModalView
        {
            // Reset before the view is built, so an earlier view's Set cannot release this wait,
            // while a Set made during construction still does.
            m_modalEvent.Reset();
            // Invoke runs the Construct method on the UI thread and returns its result; a view of
            // another type throws InvalidCastException, which Run catches.
            T view = (T)m_shell.Dispatcher.Invoke(construct, args);
            m_modalEvent.WaitOne();
            return view;
        }
        #endregion Private Methods
    }
}
