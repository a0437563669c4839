using System;
using System.Threading;

namespace Jalsafen.Client.Deployment.Application
{
    /// <summary>
    /// The choice that a modal view reports.
    /// </summary>
    public enum UserInterfaceModalResult
    {
        Ok,
        Cancel
    }

    /// <summary>
    /// Shared between the non-UI part and the SplashView: pieceReady is set once the splash has
    /// been shown long enough.
    /// </summary>
    public class SplashInfo
    {
        public bool initializedAsWait;
        public ManualResetEvent pieceReady;
    }

    /// <summary>
    /// The title of the window and the product that the views show.
    /// </summary>
    public class UserInterfaceInfo
    {
        public string formTitle;
        public string productName;
    }

    [Flags]
    public enum MaintenanceFlags
    {
        RestorationPossible = 1,
        RestoreSelected = 2,
        RemoveSelected = 4
    }

    /// <summary>
    /// What the MaintenanceView offers and what the user chose there.
    /// </summary>
    public class MaintenanceInfo
    {
        public MaintenanceFlags maintenanceFlags;
    }
}
